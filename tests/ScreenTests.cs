/*
 * Drives the screen system through the calls a running game makes, with no scene file. Ui builds a
 * camera root and a switched-off canvas, Scr and Nav hang screens and navigation buttons under it,
 * and switching the canvas on lets every component wake with its setup already in place. Click
 * sends a press and then a release, as a pointer would. Stack reads the live navigation stack of
 * the ScreenSwitchControl instance, bottom first, so tests can check both which screens are open
 * and in what order they were reached.
 */
using System.Collections.Generic;
using SolreVio.ScreenControl;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace SolreVio.Tests
{
    public class ScreenTests : WorldTest
    {
        /// <summary>A canvas, switched off until the screens are in, whose parent holds the UI camera.</summary>
        internal static Transform Ui()
        {
            GameObject root = new GameObject("UI");
            root.AddComponent<Camera>();
            // Kept off so that screens and buttons added after this call are fully configured
            // before they wake; each test switches it on itself.
            GameObject canvas = Off("Canvas", root.transform);
            canvas.AddComponent<CanvasController>();
            return canvas.transform;
        }

        internal static ScreenBase Scr(Transform ui, int layer = 0, bool fade = false)
        {
            // Made under the canvas, switched off, so its layer is set before it wakes; screens on
            // one layer replace each other, while other layers stay open alongside.
            ScreenBase s = Off("Screen", ui).AddComponent<ScreenBase>();
            s.layer = layer;
            // The fade test later reads a CanvasGroup from these screens and watches its alpha.
            if (fade) { s.gameObject.AddComponent<ScreenA_Fade>(); }
            return s;
        }

        internal static ScreenInteraction_Navigation Nav(Component parent, NavigationType type, ScreenBase target = null)
        {
            // Made with Child rather than Off, so the button is active and goes live as soon as
            // its screen is.
            ScreenInteraction_Navigation n = Child("Button", parent.transform).AddComponent<ScreenInteraction_Navigation>();
            n.navigation = type;
            n.target = target;
            return n;
        }

        /// <summary>Press and release, as the EventSystem sends them.</summary>
        internal static void Click(Component button)
        {
            // Found through the ScreenInteractable base type, so the press and release go through
            // its pointer handlers whatever the navigation type is.
            ScreenInteractable i = button.GetComponent<ScreenInteractable>();
            i.OnPointerDown(new PointerEventData(EventSystem.current));
            i.OnPointerUp(new PointerEventData(EventSystem.current));
        }

        internal static List<ScreenBase> Stack => ScreenSwitchControl.instance.navigationStack.stack;

        [Fact]
        public void ButtonsOnOpenScreensDriveEveryNavigationType()
        {
            Transform ui = Ui();
            // a, b and c share layer 0, so only one of them is open at a time; p sits on layer 1
            // as a popup next to them.
            ScreenBase a = Scr(ui), b = Scr(ui), c = Scr(ui), p = Scr(ui, 1);
            var next = Nav(a, NavigationType.next);
            var open = Nav(b, NavigationType.openTarget, c);
            var toggle = Nav(b, NavigationType.toggleTarget, p);
            var back = Nav(c, NavigationType.previous);
            var globalBack = Nav(c, NavigationType.previous);
            globalBack.previousNavigation = PreviousNavigationType.global;
            var layerBack = Nav(p, NavigationType.previous);
            layerBack.previousNavigation = PreviousNavigationType.targetLayer;
            var close = Nav(p, NavigationType.close);
            var last = Nav(c, NavigationType.next);
            // ScreenOpenOnStart gets a into its list before it wakes, and opens a in the frame run
            // just below.
            ui.gameObject.AddComponent<ScreenOpenOnStart>().openScreens.Add(a);
            ui.gameObject.SetActive(true);
            Frames(1);
            Assert.True(a.state == ScreenState.open && a.gameObject.activeSelf);

            // next opens the following screen on a's layer, which is b; open then switches b out
            // for c, and the stack keeps all three in the order they were reached.
            Click(next);
            Click(open);
            Assert.True(c.isOpen && !a.gameObject.activeSelf && !b.isOpen);
            Assert.Equal(new[] { a, b, c }, Stack);
            Click(globalBack); // the one below the top of the stack, on any layer
            Assert.True(b.isOpen && !c.isOpen);
            // c is open again, with the stack back at a, b, c; then back closes c and returns to
            // b, and the stack drops c.
            Click(open);
            Click(last); // no later screen on its layer: nothing opens
            Click(back);
            Assert.True(b.isOpen && !c.isOpen);
            Assert.Equal(new[] { a, b }, Stack);
            // p is on another layer, so toggling it on leaves b open; toggling again closes p and
            // takes it off the stack.
            Click(toggle);
            Assert.True(b.isOpen && p.isOpen);
            Click(toggle);
            Assert.Equal(new[] { a, b }, Stack);
            Click(toggle);
            Click(layerBack); // back on layer 0 from the popup: a opens, b closes, the popup stays
            Assert.True(a.isOpen && !b.isOpen && p.isOpen);
            // b is taken off the stack, while the popup keeps its entry above a.
            Assert.Equal(new[] { a, p }, Stack);
            Click(toggle); // b is closed: its button does nothing
            // Closing a screen also switches its GameObject off.
            Click(close);
            Assert.False(p.isOpen || p.gameObject.activeSelf);
            Assert.Equal(new[] { a }, Stack);
        }

        [Fact]
        public void FadedScreensFadeOutThenInAndDeactivateOnceTransparent()
        {
            Transform ui = Ui();
            ScreenBase a = Scr(ui, 0, true), b = Scr(ui, 0, true), p = Scr(ui, 1, true), r = Scr(ui, 2);
            // At alpha 0.5 a counts as closed while it is still fading out, so b may start opening
            // before a has finished.
            a.GetComponent<ScreenA_Fade>().completeCloseAtAlpha = 0.5f;
            var next = Nav(a, NavigationType.next);
            ui.gameObject.AddComponent<ScreenOpenOnStart>().openScreens.Add(a);
            ui.gameObject.SetActive(true);
            Frames(1);
            CanvasGroup ga = a.GetComponent<CanvasGroup>(), gb = b.GetComponent<CanvasGroup>();
            Assert.Equal(1f, ga.alpha); // opened instantly on start

            Click(next);
            // 3 frames into the switch, a is partly faded and b has not been switched on yet.
            Frames(3);
            Assert.True(a.state == ScreenState.closing && ga.alpha > 0.5f && ga.alpha < 1f && !b.gameObject.activeSelf);
            Frames(12); // past half: a counts as closed and b starts, while a still fades
            Assert.True(a.state == ScreenState.closed && a.gameObject.activeSelf && ga.alpha > 0f);
            Assert.True(b.state == ScreenState.opening && gb.alpha > 0f && gb.alpha < 1f);
            // After 55 frames in total, a is fully transparent and switched off, and b is fully
            // opaque and open.
            Frames(40);
            Assert.True(!a.gameObject.activeSelf && ga.alpha == 0f && b.state == ScreenState.open && gb.alpha == 1f);

            p.Open();
            // A close that comes before any fade frame ends the screen closed and inactive at
            // once, with no fade-out.
            p.Close(); // before its fade-in took a step
            Assert.False(p.isOpen || p.gameObject.activeSelf);
            p.Open();
            Frames(60);
            p.Close();
            // Opens r on layer 2 and starts closing b, while p is still fading out.
            ScreenSwitchControl.SwitchScreens(new List<ScreenBase> { r }, new List<ScreenBase> { b });
            ScreenSwitchControl.OpenScreens(new List<ScreenBase> { p, b }); // ends p's close at once; b is dropped from the other
            Frames(60);
            // All three end up open: p's pending close and b's pending close are both overridden
            // by the later OpenScreens.
            Assert.True(p.isOpen && b.isOpen && r.isOpen);
        }

        [Fact]
        public void LinkedScreensFollowTheScreensOfTheirLayer()
        {
            Transform ui = Ui();
            // Each linked screen has its own layer, so it follows the layer 0 screens without
            // taking their place.
            ScreenBase a = Scr(ui), b = Scr(ui), any = Scr(ui, 1), all = Scr(ui, 2), auto = Scr(ui, 3);
            any.gameObject.AddComponent<ScreenLinker>().linkType = ScreenLinkType.linkedToAny;
            all.gameObject.AddComponent<ScreenLinker>().linkType = ScreenLinkType.linkedToAll;
            auto.gameObject.AddComponent<ScreenLinker>().linkType = ScreenLinkType.linkedToAllAutoOpen;
            ui.gameObject.SetActive(true);

            a.Open();
            // Only linkedToAllAutoOpen opens by itself when a layer 0 screen opens; linkedToAll
            // still waits to be opened.
            Assert.True(auto.isOpen && !all.isOpen);
            any.Open();
            all.Open();
            // Traced: any closes as soon as a, the screen it was open with, goes; all only closes
            // once no layer 0 screen is left open.
            b.Open(); // a closes, b opens: any closes, all stays
            Assert.True(b.isOpen && !a.isOpen && !any.isOpen && all.isOpen && auto.isOpen);
            b.Close(); // nothing left open on layer 0
            Assert.False(all.isOpen || auto.isOpen);
        }

        [Fact]
        public void LocksBlockAndRequestsAlreadyMetAreDropped()
        {
            Transform ui = Ui();
            ScreenBase a = Scr(ui), b = Scr(ui), p = Scr(ui, 1);
            ui.gameObject.SetActive(true);
            a.Open();

            // A locked opening refuses the screen itself.
            b.lockedOpening = true;
            Assert.Equal(ScreenSwitchResult.blocked, b.Open());
            b.lockedOpening = false;
            a.lockedClosing = true; // opening b would close a
            // The lock on a also blocks any switch that would close a, and a direct close or close
            // check of a, and it leaves both screens as they were.
            Assert.Equal(ScreenSwitchResult.blocked, b.Open());
            Assert.Equal(ScreenSwitchResult.blocked, a.Close());
            Assert.Equal(ScreenSwitchResult.blocked, ScreenSwitchControl.CheckCloseScreen(a));
            Assert.True(a.isOpen && !b.isOpen);
            a.lockedClosing = false;

            // Asking for a state a screen already has returns noChange rather than passed.
            Assert.Equal(ScreenSwitchResult.noChange, a.Open());
            // a is already open and b and p are already closed, so nothing is left to do.
            Assert.Equal(ScreenSwitchResult.noChange, ScreenSwitchControl.SwitchScreens(new List<ScreenBase> { a }, new List<ScreenBase> { b, p }));
            // The duplicate, the null and the already open a are all removed from this list in
            // place, leaving only p, as the assertion after the call checks.
            List<ScreenBase> open = new List<ScreenBase> { a, a, p, null };
            Assert.Equal(ScreenSwitchResult.passed, ScreenSwitchControl.OpenScreens(open));
            Assert.Equal(new[] { p }, open);
            Assert.True(a.isOpen && p.isOpen);
        }

        [Fact]
        public void ReopeningTrimsTheStackAndClosedScreensStayOnlyWhileCovered()
        {
            Transform ui = Ui();
            ScreenBase a = Scr(ui), b = Scr(ui), c = Scr(ui), p = Scr(ui, 1), q = Scr(ui, 1);
            ui.gameObject.SetActive(true);
            // The stack records opening order across layers, so layer 1's p sits between layer 0
            // screens.
            a.Open(); p.Open(); b.Open(); c.Open();
            Assert.Equal(new[] { a, p, b, c }, Stack);
            a.Open(); // one screen: it keeps its place, later ones on its layer go
            Assert.Equal(new[] { a, p }, Stack);
            Assert.True(a.isOpen && !c.isOpen && p.isOpen);
            a.Close(); // nothing later on its layer covers it
            Assert.Equal(new[] { p }, Stack);

            // p stays first because it has stayed open; a and then layer 1's q and layer 0's b
            // come after it.
            a.Open(); q.Open(); b.Open();
            Assert.Equal(new[] { p, a, q, b }, Stack);
            ScreenSwitchControl.OpenScreens(new List<ScreenBase> { a, p }); // several: trimmed from the lowest of each layer
            Assert.Equal(new[] { a, p }, Stack);
            Assert.True(a.isOpen && p.isOpen && !b.isOpen && !q.isOpen);
            b.Open(); q.Open();
            // Traced: the stack is a, p, b, q; removing b from layer 0 moves layer 1's range down,
            // and q must still go.
            ScreenSwitchControl.OpenScreens(new List<ScreenBase> { a, p }); // layer 0's removals shift layer 1's start
            Assert.Equal(new[] { a, p }, Stack);
            // With nothing to open or close, UpdateStack returns -1.
            Assert.Equal(-1, ScreenSwitchControl.instance.navigationStack.UpdateStack(null, null));
        }

        [Fact]
        public void LayerChecksSeeLayersAddedByHandlersAndAnyRefusalBlocks()
        {
            Transform ui = Ui();
            ScreenBase a = Scr(ui), p = Scr(ui, 1);
            ui.gameObject.SetActive(true);
            List<int> seen = new List<int>();
            bool refuse = true;
            // Records each layer that is checked. On layer 0 it adds p to the open list, which
            // makes layer 1 come up for checking too, and it refuses layer 1 while refuse is set.
            ScreenSwitchControl.instance.switchChecker.onScreenLayerSwitchCheck += (layer, open, close, stack) =>
            {
                seen.Add(layer);
                if (layer == 0 && !open.Contains(p)) { open.Add(p); }
                return !(refuse && layer == 1);
            };
            ScreenSwitchControl.instance.switchChecker.onScreenLayerSwitchCheck += (layer, open, close, stack) => true; // a later yes

            // The refusal on the added layer blocks the whole switch, so a stays closed as well as
            // p.
            Assert.Equal(ScreenSwitchResult.blocked, a.Open());
            Assert.False(a.isOpen || p.isOpen);
            refuse = false;
            Assert.Equal(ScreenSwitchResult.passed, a.Open());
            Assert.True(a.isOpen && p.isOpen);
            // Each of the two attempts checks layer 0 and then layer 1, the layer added by the
            // handler.
            Assert.Equal(new[] { 0, 1, 0, 1 }, seen);
            // The same rule holds for the screen-level check: one false blocks the switch, even
            // with a true added after it.
            ScreenSwitchControl.instance.switchChecker.onScreenSwitchCheck += (open, close, stack) => false;
            ScreenSwitchControl.instance.switchChecker.onScreenSwitchCheck += (open, close, stack) => true; // a later yes
            Assert.Equal(ScreenSwitchResult.blocked, a.Close());
        }
    }
}
