/*
 * Polls the menu actions of Rewired player 0 every frame and forwards them to the UIControllerList
 * singleton. Direction presses map to Next and Previous, confirm is split into separate press and
 * release calls, and back fires on button release.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class MenuInputController : MonoBehaviour {

    private Player player;

    private bool doMenuLeft;
    private bool doMenuRight;
    private bool doMenuUp;
    private bool doMenuDown;
    private bool doConfirmDown;
    private bool doConfirmUp;
    private bool doBack;

    private void Awake () {
        player = ReInput.players.GetPlayer(0);
    }

    void Update()
    {
        GetInput();
        ProcessInput();
    }

    void GetInput()
    {
        // Button-down flags are true only on the frame of the press, so a held direction moves the
        // selection once.
        doMenuLeft = player.GetButtonDown("MenuLeft");
        doMenuRight = player.GetButtonDown("MenuRight");
        doMenuDown = player.GetButtonDown("MenuDown");
        doMenuUp = player.GetButtonDown("MenuUp");

        doConfirmDown = player.GetButtonDown("MenuConfirm");
        doConfirmUp = player.GetButtonUp("MenuConfirm");
        doBack = player.GetButtonUp("MenuBack");
    }

    void ProcessInput()
    {

        // Only the axis matching the list's layout is read: in horizontal mode up and down are
        // ignored, and left and right otherwise.
        if (UIControllerList.instance.inputDirection == UIControllerList.VerHor.horizontal)
        {
            if (doMenuLeft)
                SelectPrevious();

            if (doMenuRight)
                SelectNext();
        }
        else
        {
            if (doMenuDown)
                SelectNext();

            if (doMenuUp)
                SelectPrevious();
        }

        // If press and release land in the same frame, both are dispatched, press first.
        if (doConfirmDown)
            SelectConfirmPress();

        if (doConfirmUp)
            SelectConfirmRelease();

        if (doBack)
            SelectBack();

    }

    void SelectNext()
    {
        UIControllerList.instance.Next();
    }

    void SelectPrevious()
    {
        UIControllerList.instance.Previous();
    }

    void SelectBack()
    {
        UIControllerList.instance.Back();
    }

    void SelectConfirmPress()
    {
        UIControllerList.instance.ExecuteStart();
    }

    void SelectConfirmRelease()
    {
        UIControllerList.instance.ExecuteRelease();
    }
}
