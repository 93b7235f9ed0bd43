using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolreVio.ScreenControl
{
    /// <summary>
    /// Shows one element E per item T, keeping elements that still match an item, animating out the
    /// rest, and reusing inactive instances instead of instantiating new ones.
    /// </summary>
    public class ListController<E, T> : ScreenElement where E : ListElement<T>
    {
        public event Action<E> onListElementInteracted = (E i) => { };

        //The list elements the list is made up of
        public E elementPrefab;
        //The existing instances of the list elements
        protected List<E> elements;
        //The instances of finished elements ready to be given new values
        protected List<E> instances;

        public Transform targetContainer;

        public GameObject noItemsIndicator;

        /// <summary>
        /// Holds the caller's list itself, not a copy; it is read again when delayed removals
        /// finish.
        /// </summary>
        List<T> items;
        int removeCount;
        bool clearing;
        
        //Depending on the selection type, this list can handle keeping track of selected items in the list of many different ways
        public SelectionType selectionType;
        /// <summary>
        /// Stays null until the first interaction with selection enabled.
        /// </summary>
        public List<E> selectedElements { get; private set;}

        //Fills the list with new items from a list of items
        public void FillList(List<T> items)
        {
            this.items = items;

            //Check if the list is not empty
            if(elements != null && elements.Count > 0)
            {
                ClearListContent();
            }
            //if the list is empty, we can simply start the setup process
            else
            {
                StartListContent();
            }
        }

        void ClearListContent()
        {
            // While set, removals that finish immediately do not start the rebuild; the check at
            // the end handles that case.
            clearing = true;

            //List of elements which are to remain in the list after the clearing process
            List<E> preservedElements = new List<E>();
            //The element to start the search at
            int startAt = 0;

            //Go through every item provided, to see what element should be in it's place
            for(int i = 0; i < items.Count; i++)
            {
                //Loop through elements, starting at where the startAt index is at
                for(int o = startAt; o < elements.Count; o++)
                {
                    //Check if this item is the same as the item we are looking for,
                    //if this is the item we are looking for, then save it into the
                    //preservedElements.
                    if(elements[o].ContainsItem(items[i]))
                    {
                        // Matching only moves forward, so preserved elements keep their old
                        // relative order. Example: elements for A, B, C and new items C, A: C
                        // matches the third element, A is not searched before it, so only C is
                        // kept.
                        preservedElements.Add(elements[o]);
                        startAt = o + 1;
                        break;
                    }

                    //If we did not find an appropriate item this round, simply move
                    //on to the next item in the items list. The loop progresses.
                }
            }

            //Find any elements which were not preserved, and remove those.
            for(int i = 0; i < elements.Count; i++)
            {
                if(!preservedElements.Contains(elements[i]))
                {
                    // Counted before StartRemove, since the callback may run inside that call.
                    removeCount++;
                    elements[i].StartRemove(RemoveCompleted);
                }
            }
            
            //Set the reference to the preserved elements.
            elements = preservedElements;
            
            //Define that clearing is complete
            clearing = false;

            //If no elements were set to removing, we can simply start the
            //list setup process.
            if(removeCount == 0)
            {
                // Also reached when every removal finished immediately; otherwise the last
                // RemoveCompleted starts the rebuild.
                StartListContent();
            }
        }

        void StartListContent()
        {
            // A null or empty list only shows noItemsIndicator, which must be assigned.
            if(items == null || items.Count == 0)
            {
                noItemsIndicator.SetActive(true);
                return;
            }
            else
            {
                noItemsIndicator.SetActive(false);
            }

            //Define the list of instanced elements, for reusing
            //old elements rather than creating new copies.
            //This also makes sure that the preserved are in the correct
            //order.
            if(instances == null) instances = new List<E>();

            if(elements == null) elements = new List<E>();
            E instance = null;
            int finishedElements = 0;

            //Run through the items, and match them up with the appropriate, or new, instances.
            for(int i = 0; i < items.Count; i++)
            {
                //Get the reference to the current item
                T item = items[i];
                instance = null;

                //First check if there is an element preserved we can use
                if(finishedElements < elements.Count && elements[finishedElements].ContainsItem(item))
                {
                    E preservedElement = elements[finishedElements];
                    preservedElement.transform.SetSiblingIndex(i);
                    
                    instance = preservedElement;
                    finishedElements++;
                }

                //If no element has been found that could be preserved, search for an instance
                if(instance == null)
                {
                    // An inactive instance has finished removing and is free to reuse.
                    for(int o = 0; o < instances.Count; o++)
                    {
                        //Found a used instance we can reuse
                        if(!instances[o].gameObject.activeSelf)
                        {
                            instance = instances[o];
                            break;
                        }
                    }

                    //If no instance was found, we have to create a new one.
                    if(instance == null)
                    {
                        //Check if the targetContainer has been set.
                        Transform parent = targetContainer == null ? transform : targetContainer;

                        //Create the new element instance
                        instance = Instantiate(elementPrefab, parent);
                        instances.Add(instance);
                        // Subscribed once at creation; reused instances keep that handler.
                        instance.onInteract += ElementInteracted;
                    }

                    // Only new or reused instances are set up; preserved elements keep their
                    // earlier setup.
                    instance.SetListElement(i, item);

                    //Position the instance appropriately
                    instance.transform.SetSiblingIndex(i);

                    //Add the instance to the elements list
                    elements.Insert(finishedElements, instance);
                    finishedElements++;
                }
            }
        }

        //Removal call back
        public void RemoveCompleted()
        {
            removeCount--;

            //Check if we are not currently clearing the list through the FillList method,
            //and we removed the very last element.
            if(!clearing && removeCount == 0)
            {
                // The rebuild waits for the last removal animation.
                StartListContent();
            }
        }

        public void ElementInteracted(ListElement<T> element)
        {
            E realElement = (E)element;

            // Listeners hear of the interaction before the selection changes.
            onListElementInteracted(realElement);

            //Handle selection logic
            if(selectionType != SelectionType.disabled)
            {
                //Define the selection list, if not defined
                if(selectedElements == null)
                {
                    selectedElements = new List<E>();
                }

                //Multi isn't just one selected at a time, so we don't go through
                //this process in that option.
                if(selectionType != SelectionType.multi)
                {
                    //Deselect everything but this selected item
                    for(int i = 0; i < selectedElements.Count; i++)
                    {
                        // Single and lockedSingle drop every other selection; stepping back after
                        // RemoveAt avoids skipping one.
                        if(selectedElements[i] != realElement)
                        {
                            selectedElements[i].Deselect();
                            selectedElements.RemoveAt(i);
                            i--;
                        }
                    }
                }

                //If the item is not selected, we select it.
                if(!realElement.isSelected)
                {
                    realElement.Select();
                    selectedElements.Add(realElement);
                }
                else
                {
                    // lockedSingle keeps a selected element selected; other types toggle it off.
                    if(selectionType != SelectionType.lockedSingle)
                    {
                        //If the item is selected, we deselect it.
                        realElement.Deselect();
                        selectedElements.Remove(realElement);
                    }
                }
            }
        }
    }
}
