using System;
using UnityEngine;

namespace SolreVio.ScreenControl
{
    /// <summary>
    /// ContainsItem returns false here, so without an override nothing is preserved and every
    /// refill removes all elements.
    /// </summary>
    public class ListElement<T> : ScreenElement
    {
        public event Action<ListElement<T>> onInteract = (ListElement<T> i) => { };

        //The item fed into this element
        public T item { get; protected set;}
        public bool isRemoving { get; private set; }
        public ScreenInteractable button { get; private set; }
        
        public bool isSelected { get; private set; }

        Action onRemoveComplete;

        public virtual void Awake()
        {
            button = gameObject.GetComponent<ScreenInteractable>();

            if(button != null)
            {
                // Elements count as interacted on pointer release.
                button.onInteractRelease += OnElementInteract;
            }
        }

        //All parameters sent in from the list
        public virtual void SetListElement(int i, T item)
        {
            //It is important to keep track of the item, because the list
            //isn't always exactly following the order of the elements, and
            //this allows for proper preservations in those cases.
            this.item = item;

            //Perform additional setup by the customized element.
        }

        public virtual bool ContainsItem(T item)
        {
            return false;
        }

        public void StartRemove(Action callback)
        {
            isRemoving = true;
            
            // Stored before OnRemove, since the default OnRemove completes at once.
            onRemoveComplete = callback;

            OnRemove();
        }

        protected virtual void OnRemove()
        {
            //Finish the removal process by default.
            CompleteRemove();
        }

        protected void CompleteRemove()
        {
            // The isRemoving guard fires the callback at most once per removal.
            if(isRemoving)
            {
                //Remove the element. It flags it as finished in the list,
                //ready for reusal with new args.
                gameObject.SetActive(false);
                isRemoving = false;

                // Runs after deactivation and with the flag cleared, so a rebuild started from here
                // can already reuse this instance, and even remove it again.
                onRemoveComplete();
            }
        }

        public virtual void OnElementInteract()
        {
            onInteract(this);
        }

        public virtual void Select()
        {
            // Only sets the flag; the controller keeps selectedElements in step.
            isSelected = true;
        }

        public virtual void Deselect()
        {
            isSelected = false;
        }
    }
}
