using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using SolreVio.ScreenControl;

/// <summary>
/// Lets a gamepad step through the interactables of a screen, press them and go back. The list of
/// the screen open now is the static instance.
/// </summary>
public class UIControllerList : ScreenElement {
    public enum VerHor { vertical, horizontal }

    // Enabled lists in the order they were enabled; the last one is the current one.
    private static List<UIControllerList> enabledLists = new List<UIControllerList>();
    public static UIControllerList instance {
        get { return enabledLists.Count > 0 ? enabledLists[enabledLists.Count - 1] : lastDisabled; }
    }
    private static UIControllerList lastDisabled;

    [Tooltip("Whether the list is walked with up/down or left/right")]
    public VerHor inputDirection = VerHor.vertical;

    private ScreenInteractable selected;

    private void OnEnable() {
        enabledLists.Remove(this);
        enabledLists.Add(this);
    }

    private void OnDisable() {
        enabledLists.Remove(this);
        lastDisabled = this;
    }

    public void Next() {
        Move(1);
    }

    public void Previous() {
        Move(-1);
    }

    /// <summary>
    /// The items are found at each move, so lists whose children change still work. Moves stop at
    /// the ends; with nothing selected (or the selection gone) Next picks the first item and
    /// Previous the last.
    /// </summary>
    private void Move(int step) {
        List<ScreenInteractable> items = new List<ScreenInteractable>(GetComponentsInChildren<ScreenInteractable>());
        if (items.Count == 0) {
            return;
        }

        int index = selected != null ? items.IndexOf(selected) : -1;
        int newIndex;
        if (index < 0) {
            newIndex = step > 0 ? 0 : items.Count - 1;
        } else {
            newIndex = Mathf.Clamp(index + step, 0, items.Count - 1);
        }

        Select(items[newIndex]);
    }

    private void Select(ScreenInteractable item) {
        if (item == selected) {
            return;
        }

        if (selected != null) {
            selected.OnDeselect(new BaseEventData(EventSystem.current));
        }

        selected = item;
        selected.OnSelect(new BaseEventData(EventSystem.current));
    }

    public void ExecuteStart() {
        if (selected != null) {
            selected.OnPointerDown(new PointerEventData(EventSystem.current));
        }
    }

    public void ExecuteRelease() {
        if (selected != null) {
            selected.OnPointerUp(new PointerEventData(EventSystem.current));
        }
    }

    /// <summary>
    /// Goes back only from a screen with something before it on the navigation stack.
    /// </summary>
    public void Back() {
        if (ScreenSwitchControl.instance.navigationStack.stack.IndexOf(screen) > 0) {
            ScreenSwitchControl.OpenPreviousScreen(screen);
        }
    }
}
