/*
 * Receives pointer and selection callbacks from Unity's EventSystem, records press, hover and
 * selection state, and raises them again as plain events that ScreenInteraction components and
 * list elements subscribe to. Nothing is handled while interactable is false, and selection
 * callbacks also need canBeSelected. State and eventData are updated whatever the owning screen's
 * state, but events fire only while that screen is open.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SolreVio.ScreenControl
{
    public class ScreenInteractable : ScreenElement, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, ISelectHandler, IDeselectHandler
    {
        [Tooltip("Whether this element is interactable in any way")]
        public bool interactable = true;
        [Tooltip("Whether this element is a selectable one")]
        public bool canBeSelected;

        /// <summary>
        /// Every event starts with an empty handler, so each can be raised without a null check.
        /// </summary>
        public event Action onInteractStart = () => { };
        public event Action onInteractRelease = () => { };
        public event Action onInteractEnd = () => { };

        public event Action onHoverOn = () => { };
        public event Action onHoverOff = () => { };

        public event Action onSelected = () => { };
        public event Action onDeselected = () => { };

        public bool isLeftDown { get; private set; }
        public bool isRightDown { get; private set; }
        public bool isHoverOver { get; private set; }
        public bool isSelected { get; private set; }
        public PointerEventData eventData { get; private set; }

        public void OnPointerDown(PointerEventData eventData)
        {
            if(!interactable) return;

            InteractStart(eventData);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if(!interactable) return;

            InteractRelease(eventData);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if(!interactable) return;

            InteractHoverOver(eventData);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if(!interactable) return;

            InteractHoverOff(eventData);
        }

        public void OnSelect(BaseEventData eventData)
        {
            if(!interactable || !canBeSelected) return;

            InteractSelected();
        }

        public void OnDeselect(BaseEventData eventData)
        {
            if(!interactable || !canBeSelected) return;

            InteractDeselected();
        }

        /// <summary>
        /// These public methods can be called directly, which bypasses the interactable and
        /// canBeSelected checks in the EventSystem handlers; the open-screen check still applies.
        /// </summary>
        public void InteractStart(PointerEventData eventData)
        {
            this.eventData = eventData;

            isLeftDown = true;

            // The flag is set even while the screen is not open, so the recorded state stays
            // accurate across opening and closing.
            if(screen.isOpen)
            {
                onInteractStart();
            }
        }

        public void InteractRelease(PointerEventData eventData)
        {
            this.eventData = eventData;

            isLeftDown = false;

            if(screen.isOpen)
            {
                // onInteractEnd fires first, so handlers on it, such as the quit, URL and
                // drop-down button actions, run before handlers on onInteractRelease, such as
                // ListElement and navigation.
                onInteractEnd();
                onInteractRelease();
            }
        }

        public void InteractHoverOver(PointerEventData eventData)
        {
            this.eventData = eventData;

            isHoverOver = true;

            if(screen.isOpen)
            {
                onHoverOn();
            }
        }

        public void InteractHoverOff(PointerEventData eventData)
        {
            this.eventData = eventData;

            isHoverOver = false;

            if(screen.isOpen)
            {
                onHoverOff();
            }
        }

        public void InteractSelected()
        {
            isSelected = true;

            if(screen.isOpen)
            {
                onSelected();
            }
        }

        public void InteractDeselected()
        {
            isSelected = false;

            if(screen.isOpen)
            {
                onDeselected();
            }
        }
    }
}
