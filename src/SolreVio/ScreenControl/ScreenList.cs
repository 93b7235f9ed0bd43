using UnityEngine;
using System.Collections.Generic;

namespace SolreVio.ScreenControl
{
    /// <summary>
    /// Lays out child RectTransforms end to end along one axis and sizes the scroll content to
    /// their total length.
    /// </summary>
    public class ScreenList : ScreenElement
    {
        public enum ListDirection
        {
            down,
            up,
            left,
            right
        }

        public RectTransform scrollViewContents;
        public ListDirection direction;
        public bool autoCleanup = true;

        // The list of items in their current positions - updated when items are added or removed via methods
        public List<RectTransform> items;

        /// <summary>
        /// Running total of item sizes. It is both the next append offset and the content length.
        /// </summary>
        private float workingPos;
        private Vector2 v2;

        private void Awake()
        {
            // Editor placed items are never positioned since they're never added by the method - fix that
            UpdateListPositions();
        }

        public RectTransform AddListItem(RectTransform item, int index = -1)
        {
            // No duplicates
            if (items != null && items.Contains(item))
            {
                return item;
            }

            // Assign the parent transform (in case it isn't already parented)
            item.SetParent(scrollViewContents);

            float itemSize = GetItemSize(item);
            // Appending places the item at the current end of the list.
            float itemPosition = workingPos;

            workingPos += itemSize;

            // If inserted, we must move all of the items after the new item down by the size of the new item
            if (index >= 0 && index < items.Count)
            {
                // When inserting, the offset is the summed size of the items before the index.
                // Example: sizes 40 and 60 with index 1 give 40.
                itemPosition = 0f;
                for (int i = 0; i < items.Count; i++)
                {
                    if (i < index)
                    {
                        itemPosition += GetItemSize(items[i]);
                    }
                    else
                    {
                        MoveItem(items[i], itemSize);
                    }
                }
            }

            // Position the item
            PositionItem(item, itemPosition);

            // Adjust list and add item
            if (items == null)
            {
                items = new List<RectTransform>();
            }

            if (index < 0)
            {
                items.Add(item);
            }
            else
            {
                items.Insert(index, item);
            }

            // Finally, stretch the content object over the new space
            UpdateContentSize();

            return item;
        }

        public void RemoveListItem(RectTransform item)
        {
            if (items == null)
            {
                return;
            }

            // Remove item from list
            int index = items.IndexOf(item);
            if (index >= 0)
            {
                float itemSize = GetItemSize(item);

                items.Remove(item);

                // If found, then move all of the items after it up to cover its space
                if (itemSize > 0f)
                {
                    workingPos -= itemSize;
                    for (int i = index; i < items.Count; i++)
                    {
                        MoveItem(items[i], -itemSize);
                    }

                    // And finally, shrink the content object to match the list
                    UpdateContentSize();
                }                
            }
        }

        public void ClearList()
        {
            if (items == null || items.Count == 0)
            {
                return;
            }

            // Destroy all the list items
            for (int i = 0; i < items.Count; i++)
            {
                // The list owns its items: clearing destroys their GameObjects rather than just
                // detaching them.
                Destroy(items[i].gameObject);
            }

            // Rebuild list
            items = new List<RectTransform>();

            // Clear content size
            workingPos = 0f;
            UpdateContentSize();
        }

        // Position the items in their list positions
        public void UpdateListPositions()
        {
            if (items == null || items.Count == 0)
            {
                return;
            }

            workingPos = 0f;
            for (int i = 0; i < items.Count; i++)
            {
                // Entries whose objects were destroyed elsewhere are dropped here so the layout
                // skips them.
                if (items[i] == null)
                {
                    items.RemoveAt(i);
                    i--;
                    continue;
                }

                PositionItem(items[i], workingPos);
                workingPos += GetItemSize(items[i]);
            }

            UpdateContentSize();
        }

        private void LateUpdate()
        {
            // Because Unity is hysterical, the items in the list don't update size unless the content gets remade
            // so, if the AutoCleaup is set to true, regenerate the list every LateUpdate call
            if (autoCleanup)
            {
                UpdateListPositions();
            }
        }

        private float GetItemSize(RectTransform item)
        {
            // Vertical lists use height and horizontal lists use width.
            return (direction == ListDirection.down || direction == ListDirection.up ? item.rect.height : item.rect.width);
        }

        private void PositionItem(RectTransform item, float position)
        {
            v2 = item.anchoredPosition;
            switch (direction)
            {
                case ListDirection.down:
                    v2.x = 0f;
                    // Down and left grow in the negative direction from the anchor.
                    v2.y = -position;
                    break;

                case ListDirection.up:
                    v2.x = 0f;
                    v2.y = position;
                    break;

                case ListDirection.left:
                    v2.x = -position;
                    v2.y = 0f;
                    break;

                case ListDirection.right:
                    v2.x = position;
                    v2.y = 0f;
                    break;
            }

            item.anchoredPosition = v2;
        }

        private void MoveItem(RectTransform item, float move)
        {
            v2 = item.anchoredPosition;

            switch (direction)
            {
                case ListDirection.down:
                    v2.y -= move;
                    break;

                case ListDirection.up:
                    v2.y += move;
                    break;

                case ListDirection.left:
                    v2.x -= move;
                    break;

                case ListDirection.right:
                    v2.x += move;
                    break;
            }

            item.anchoredPosition = v2;
        }

        private void UpdateContentSize()
        {
            v2 = scrollViewContents.sizeDelta;

            if (direction == ListDirection.down || direction == ListDirection.up)
            {
                v2.y = workingPos;
            }
            else
            {
                v2.x = workingPos;
            }

            scrollViewContents.sizeDelta = v2;
        }
    }
}
