/*
 * Drives menu components with simulated Rewired buttons and clicks, then checks scene swaps,
 * reopening a menu after it is reloaded, gamepad selection and back navigation, and the quit and
 * URL buttons. Some tests build their UI inside a builder passed to Engine.RegisterScene, so the
 * captured locals are filled only when LoadScene runs that builder, and they are filled again each
 * time the scene is reloaded. Tap spreads a press and its release over separate frames.
 */
using System;
using System.IO;
using Rewired;
using SolreVio.SceneControl;
using SolreVio.ScreenControl;
using UnityEngine;
using Xunit;
using static SolreVio.Tests.ScreenTests;

namespace SolreVio.Tests
{
    public class MenuTests : WorldTest
    {
        /// <summary>
        /// Presses the action for player 0, advances a frame, releases it and advances another, so
        /// the press and the release each land on a frame of their own.
        /// </summary>
        static void Tap(string action)
        {
            ReInput.PressButton(0, action);
            Frames(1);
            ReInput.ReleaseButton(0, action);
            Frames(1);
        }

        [Fact]
        public void SceneSwapButtonLoadsTheTargetSceneAtTheEndOfTheFrame()
        {
            // Captured by the builder lambda and null until LoadScene("menu") runs it; the test
            // reaches the menu's objects only through these.
            ScreenInteraction_SceneSwap swap = null;
            GameObject level = null;
            Engine.RegisterScene("menu", () =>
            {
                Transform ui = Ui();
                ScreenBase s = Scr(ui);
                swap = Child("Play", s.transform).AddComponent<ScreenInteraction_SceneSwap>();
                swap.targetScene = "game";
                ui.gameObject.SetActive(true);
                s.Open();
            });
            Engine.RegisterScene("game", () => level = new GameObject("Level"));
            Engine.LoadScene("menu");

            // The click alone must not swap: right after it the button still exists and the game
            // builder has not run.
            Click(swap);
            Assert.True(swap != null && level == null);
            // One frame later the menu objects are destroyed, and Unity's overloaded == makes the
            // destroyed component equal null, while the game builder has made the level.
            Frames(1);
            Assert.True(swap == null && level != null && Engine.sceneName == "game");
        }

        [Fact]
        public void MenuLoadedAgainOpensItsFirstScreenAndSwitches()
        {
            ScreenBase main = null, options = null;
            ScreenInteraction_Navigation open = null;
            ScreenInteraction_SceneSwap again = null;
            Engine.RegisterScene("menu", () =>
            {
                Transform ui = Ui();
                main = Scr(ui);
                options = Scr(ui);
                ScreenLinker linker = Scr(ui, 1).gameObject.AddComponent<ScreenLinker>(); // a hidden screen's catcher
                linker.linkToLayer = 0;
                linker.linkType = ScreenLinkType.linkedToAny;
                open = Nav(Child("List", main.transform).AddComponent<UIControllerList>(), NavigationType.openTarget, options);
                Child("List", options.transform).AddComponent<UIControllerList>();
                again = Child("Again", main.transform).AddComponent<ScreenInteraction_SceneSwap>();
                again.targetScene = "menu";
                ui.gameObject.AddComponent<ScreenOpenOnStart>().openScreens.Add(main);
                ui.gameObject.SetActive(true);
                new GameObject("Input").AddComponent<MenuInputController>();
            });
            Engine.LoadScene("menu");
            Frames(1);

            // Reloads the same scene. The builder runs again and reassigns main, options, open and
            // again to the new objects, so the asserts below check the rebuilt menu and not the
            // first one.
            Click(again);
            // Two frames leave room for the end-of-frame swap and for the reloaded scene to open
            // its start screen.
            Frames(2);
            Assert.True(main.isOpen);
            // The screen stack holds only the new main screen, so nothing from the first load is
            // left stacked.
            Assert.Equal(new[] { main }, Stack);
            Click(open);
            // Back from options, opened by the navigation button, must return to main and close
            // options.
            Tap("MenuBack");
            Assert.True(main.isOpen && !options.isOpen);
        }

        [Fact]
        public void MenuBackOnTheFirstScreenLeavesItOpen()
        {
            Transform ui = Ui();
            ScreenBase main = Scr(ui);
            ScreenInteractable close = Nav(Child("List", main.transform).AddComponent<UIControllerList>(), NavigationType.close).interactable;
            close.canBeSelected = true;
            ui.gameObject.AddComponent<ScreenOpenOnStart>().openScreens.Add(main);
            ui.gameObject.SetActive(true);
            new GameObject("Input").AddComponent<MenuInputController>();
            Frames(1);

            // Back on the only open screen must not close it, and the following MenuDown still
            // reaches the list and selects the close button.
            Tap("MenuBack");
            Tap("MenuDown");
            Assert.True(main.isOpen && close.isSelected);
            Click(close); // the mouse closes the last screen: no list is enabled, and the pad input goes on
            // After the mouse has closed main, these pad presses must not bring it back.
            Tap("MenuBack");
            Tap("MenuUp");
            Assert.False(main.isOpen);
        }

        [Fact]
        public void GamepadMovesTheSelectionPressesButtonsAndGoesBack()
        {
            Transform ui = Ui();
            ScreenBase a = Scr(ui), b = Scr(ui);
            UIControllerList listA = Child("List", a.transform).AddComponent<UIControllerList>();
            UIControllerList listB = Child("List", b.transform).AddComponent<UIControllerList>();
            listB.inputDirection = UIControllerList.VerHor.horizontal;
            ScreenInteractable play = Nav(listA, NavigationType.openTarget, b).interactable;
            ScreenInteractable other = Child("Other", listA.transform).AddComponent<ScreenInteractable>();
            ScreenInteractable onB = Child("OnB", listB.transform).AddComponent<ScreenInteractable>();
            play.canBeSelected = other.canBeSelected = onB.canBeSelected = true;
            int deselected = 0;
            play.onDeselected += () => deselected++;
            ui.gameObject.SetActive(true);
            a.Open();
            new GameObject("Input").AddComponent<MenuInputController>();

            // With nothing selected, the first MenuDown selects the first selectable item, play.
            Tap("MenuDown");
            Assert.True(play.isSelected);
            Tap("MenuDown");
            // Moving on deselects play and raises its onDeselected exactly once.
            Assert.True(other.isSelected && !play.isSelected && deselected == 1);
            Tap("MenuUp");
            Assert.True(play.isSelected && !other.isSelected);
            // Confirm acts on release: while the button is held, play is only pressed down and b
            // stays closed.
            ReInput.PressButton(0, "MenuConfirm");
            Frames(1);
            Assert.True(play.isLeftDown && !b.isOpen);
            ReInput.ReleaseButton(0, "MenuConfirm");
            // On release, the target b opens and a closes.
            Frames(1);
            Assert.True(b.isOpen && !a.isOpen);

            Tap("MenuDown"); // b's list runs left and right
            Assert.False(onB.isSelected);
            Tap("MenuRight");
            Assert.True(onB.isSelected);
            // Back from b returns to a, the screen it was opened from.
            Tap("MenuBack");
            Assert.True(a.isOpen && !b.isOpen);
        }

        [Fact]
        public void QuitAndUrlButtonsActOnReleaseWhileTheirScreenIsOpen()
        {
            Transform ui = Ui();
            ScreenBase s = Scr(ui);
            var quit = Child("Quit", s.transform).AddComponent<ScreenInteraction_Quit>();
            var url = Child("Site", s.transform).AddComponent<ScreenInteraction_URL>();
            url.url = "https://solrevio.example/credits";
            ui.gameObject.SetActive(true);
            s.Open();
            int quits = 0;
            // Counts quitting events so the asserts can check that only the click made while the
            // screen was open quit.
            Application.quitting += () => quits++;
            // Console output is captured so the URL writes can be counted. The finally restores
            // the old writer, so a failing click does not leave Console redirected.
            StringWriter console = new StringWriter();
            TextWriter old = Console.Out;
            Console.SetOut(console);
            try
            {
                Click(quit);
                Click(url);
                // With the screen closed, the second pair of clicks must do nothing.
                s.Close();
                Click(quit);
                Click(url);
            }
            finally { Console.SetOut(old); }
            Assert.Equal(1, quits);
            // Splitting on the URL gives one more part than there are occurrences, so 2 parts
            // means exactly one write.
            Assert.Equal(2, console.ToString().Split(url.url).Length); // written once
        }
    }
}
