/*
 * Base for behaviours that react to a ScreenInteractable: on Awake it looks one up from this
 * object or its parents and binds seven virtual handlers to the matching events, all of which do
 * nothing by default. Subclasses override only the handlers they need.
 */
using UnityEngine;

namespace SolreVio.ScreenControl
{
    [RequireComponent(typeof(ScreenInteractable))]
    public class ScreenInteraction : ScreenElement
    {
        ScreenInteractable _interactable;
        public ScreenInteractable interactable
        {
            get
            {
                this.GetComponentInParentCached(ref _interactable);
                return _interactable;
            }
        }

        /// <summary>
        /// Overrides must call base.Awake, as DropDownPanelButton does, or none of the handlers are
        /// bound.
        /// </summary>
        protected virtual void Awake()
        {
            interactable.onInteractStart += InteractStart;
            interactable.onInteractRelease += InteractRelease;
            interactable.onInteractEnd += InteractEnd;

            interactable.onHoverOn += HoverOver;
            interactable.onHoverOff += HoverOff;

            interactable.onSelected += Selected;
            interactable.onDeselected += Deselected;
        }

        protected virtual void InteractStart()
        {
            //Do nothing
        }
        
        protected virtual void InteractRelease()
        {
            //Do nothing
        }
        
        protected virtual void InteractEnd()
        {
            //Do nothing
        }
        
        protected virtual void HoverOver()
        {
            //Do nothing
        }
        
        protected virtual void HoverOff()
        {
            //Do nothing
        }

        protected virtual void Selected()
        {
            //Do nothing
        }

        protected virtual void Deselected()
        {
            //Do nothing
        }
    }
}
