/*
 * Records the order in which screens were opened, newest last, and answers history queries such as
 * the latest or previous screen on a layer. UpdateStack applies one switch in a fixed order: trim
 * history above screens being reopened, append new screens, drop closing screens that no later
 * same-layer screen replaces, then thin the caller's open list to one screen per layer. It returns
 * the switch direction: 1 when every opening screen is new, and -1 when any was already recorded
 * or nothing opens. Setup must run first, since the list is created there.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolreVio.ScreenControl
{
    public class NavigationStack : MonoBehaviour, ISingletonComponent
    {
        /// <summary>
        /// Index 0 is the oldest entry. A screen is never appended twice, since AddOpeningToStack
        /// checks Contains first.
        /// </summary>
        public List<ScreenBase> stack { get; private set; }

        public void Setup()
        {
            stack = new List<ScreenBase>();
        }

        /// <summary>
        /// Scans from the end, so the most recent entry on the layer wins; returns null when the
        /// layer has none.
        /// </summary>
        public ScreenBase GetLastOfLayer(int layer)
        {
            for (int i = (stack.Count - 1); i >= 0; i--)
            {
                if (stack[i].layer == layer)
                {
                    return stack[i];
                }
            }

            return null;
        }

        /// <summary>
        /// With no argument, returns the entry just below the top on any layer; with a screen,
        /// returns the nearest earlier entry on that screen's layer. For a stack [A(1), B(2),
        /// C(1)], GetPrevious() gives B and GetPrevious(C) gives A. Fewer than two entries gives
        /// null, and so does a screen not in the stack, because its index of -1 makes the search
        /// start at -2.
        /// </summary>
        public ScreenBase GetPrevious(ScreenBase from = null)
        {
            if (stack.Count >= 2)
            {
                int fromLayer = from != null ? from.layer : -1;
                int lookFromIndex = (from != null ? (stack.IndexOf(from) - 1) : stack.Count - 2);
                int foundIndex = -1;

                for (int i = lookFromIndex; i >= 0; i--)
                {
                    // fromLayer is ignored if we don't have it, which means we can find any previous screen.
                    // Useful, for example, if we just opened a new layer and we want to close everything
                    if (fromLayer < 0 || stack[i].layer == fromLayer)
                    {
                        foundIndex = i;
                        break;
                    }
                }

                if (foundIndex >= 0)
                {
                    return stack[foundIndex];
                }
            }

            return null;
        }

        /// <summary>
        /// Results keep stack order, oldest first, and are an empty list rather than null when
        /// nothing matches.
        /// </summary>
        public List<ScreenBase> GetAllOfLayer(int layer)
        {
            List<ScreenBase> list = new List<ScreenBase>();

            if (stack.Count > 0)
            {
                for (int i = 0; i < stack.Count; i++)
                {
                    if (stack[i].layer == layer)
                    {
                        list.Add(stack[i]);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Like GetAllOfLayer, but matches any layer in the given list, still in stack order.
        /// </summary>
        public List<ScreenBase> GetAllOfLayers(List<int> layers)
        {
            List<ScreenBase> list = new List<ScreenBase>();

            if (stack.Count > 0)
            {
                for (int i = 0; i < stack.Count; i++)
                {
                    if (layers.Contains(stack[i].layer))
                    {
                        list.Add(stack[i]);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// The order matters. The trim must see the original positions of reopened screens. Closing
        /// screens are checked against entries after them, and those include newly opened screens
        /// only once they are appended. A null close list is allowed; a null open list becomes
        /// empty, which gives direction -1.
        /// </summary>
        public int UpdateStack(List<ScreenBase> open, List<ScreenBase> close)
        {
            if (open == null)
            {
                open = new List<ScreenBase>();
            }
            int direction = UpdateStackWithOpening(open);
            AddOpeningToStack(open);
            RemoveClosingFromStack(open, close);
            // Runs after the stack is updated, so the stack keeps every opening screen while the
            // caller's list is left with the last one of each layer.
            ClearLayerDuplicates(open);
            return direction;
        }

        /// <summary>
        /// Same scan as GetLastOfLayer: returns the newest entry on the layer, or null.
        /// </summary>
        public ScreenBase GetScreenOnLayer(int layer)
        {
            for (int i = (stack.Count - 1); i >= 0; i--)
            {
                if (stack[i].layer == layer)
                {
                    return stack[i];
                }
            }
            return null;
        }

        /// <summary>
        /// With several opening screens, each layer holding a reopened screen is cut from its
        /// lowest recorded index upward. This removes the reopened screen too, so AddOpeningToStack
        /// appends it at the end. With one screen, only same-layer entries above it go and it keeps
        /// its place. Example: for stack [A1, B2, C1, D1], opening C alone leaves [A1, B2, C1];
        /// opening C with a new E2 leaves [A1, B2], which the append turns into [A1, B2, C1, E2].
        /// </summary>
        private int UpdateStackWithOpening(List<ScreenBase> open)
        {
            if (open == null || open.Count == 0)
            {
                return -1;
            }

            int direction = 1;

            if (open.Count > 1)
            {
                List<int> layerList = new List<int>();
                List<int> firstIndices = new List<int>();

                // Collects, per layer, the lowest stack index among the opening screens already
                // recorded; screens not yet in the stack are ignored here.
                for (int i = 0; i < open.Count; i++)
                {
                    int index = stack.IndexOf(open[i]);
                    if (index != -1)
                    {
                        direction = -1;
                        int layer = open[i].layer;
                        int layerIndex = layerList.IndexOf(layer);
                        if (layerIndex == -1)
                        {
                            layerList.Add(layer);
                            firstIndices.Add(index);
                        }
                        else if (index < firstIndices[layerIndex])
                        {
                            firstIndices[layerIndex] = index;
                        }
                    }
                }

                for (int i = 0; i < layerList.Count; i++)
                {
                    for (int j = firstIndices[i]; j < stack.Count; j++)
                    {
                        if (stack[j].layer == layerList[i])
                        {
                            stack.RemoveAt(j);
                            // Later layers' first indices above it shift down with the removal.
                            for (int k = i + 1; k < firstIndices.Count; k++)
                            {
                                if (firstIndices[k] > j)
                                {
                                    firstIndices[k]--;
                                }
                            }
                            // Steps back so the entry that slid into index j after RemoveAt is
                            // also checked.
                            j--;
                        }
                    }
                }
            }
            else
            {
                // If the screen is already on the stack, remove all screens on top of it
                int index = stack.IndexOf(open[0]);
                if (index != -1)
                {
                    direction = -1;
                    int layer = open[0].layer;

                    for (int i = (index + 1); i < stack.Count; i++)
                    {
                        if (stack[i].layer == layer)
                        {
                            stack.RemoveAt(i);
                            i--;
                        }
                    }
                }
            }

            return direction;
        }

        private void AddOpeningToStack(List<ScreenBase> open)
        {
            for (int i = 0; i < open.Count; i++)
            {
                if (!stack.Contains(open[i]))
                {
                    stack.Add(open[i]);
                }
            }
        }

        /// <summary>
        /// A closing screen stays in the history while a later entry on its layer is open, opening,
        /// or in the open list, so it can be returned to. Example: with stack [A1, B1], closing A
        /// while opening B keeps A, but closing B with nothing after it removes B. Screens not in
        /// the stack are skipped.
        /// </summary>
        private void RemoveClosingFromStack(List<ScreenBase> open, List<ScreenBase> close)
        {
            if (close == null || close.Count == 0)
            {
                return;
            }

            for (int i = 0; i < close.Count; i++)
            {
                // See if we need to remove this item from the navigation stack
                // It only needs to be removed if it's not on any "Open" layers
                bool containedInOpen = false;

                int stackIndex = stack.IndexOf(close[i]);
                if (stackIndex != -1)
                {
                    int layer = close[i].layer;

                    for (int j = (stackIndex + 1); j < stack.Count; j++)
                    {
                        if (stack[j].layer == layer)
                        {
                            if (stack[j].isOpen || open.Contains(stack[j]))
                            {
                                containedInOpen = true;
                                break;
                            }
                        }
                    }

                    if (!containedInOpen)
                    {
                        stack.RemoveAt(stackIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only the last screen of each layer in the caller's open list. Example: [A1, C2,
        /// B1] becomes [C2, B1]. When B is reached, A is removed, the index steps back one because
        /// the removed entry sat earlier, and B becomes the kept screen for layer 1.
        /// </summary>
        private void ClearLayerDuplicates(List<ScreenBase> open)
        {
            if (open != null && open.Count > 1)
            {
                List<int> layers = new List<int>();
                List<ScreenBase> layerScreens = new List<ScreenBase>();

                for (int i = 0; i < open.Count; i++)
                {
                    int layer = open[i].layer;
                    int layerIndex = layers.IndexOf(layer);
                    if (layerIndex == -1)
                    {
                        layers.Add(layer);
                        layerScreens.Add(open[i]);
                    }
                    else
                    {
                        open.Remove(layerScreens[layerIndex]);
                        i--;
                        layerScreens[layerIndex] = open[i];
                    }
                }
            }
        }
    }
}
