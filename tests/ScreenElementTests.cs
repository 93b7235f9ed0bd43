/*
 * Checks screen UI elements: a data-bound demo list with animated removal, row reuse and an empty
 * indicator; list selection modes; a fading drop-down panel; a circular progress bar and its
 * pivots; a ScreenList laying items end to end; a blur tied to a canvas group's alpha with a mode
 * setter; a UI point mapped into the world; and an editor organiser that keeps one screen per
 * layer. DemoList builds the row prefab and the list on an open screen. Rows reads active rows in
 * hierarchy order, which is the order the asserts compare.
 */
using System.Collections.Generic;
using System.Linq;
using SolreVio.ScreenControl;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SolreVio.Tests.ScreenTests;

namespace SolreVio.Tests
{
    public class ScreenElementTests : WorldTest
    {
        /// <summary>
        /// The score is the name's length, so the item "new" shows "3".
        /// </summary>
        static DemoListItem Item(string name) { return new DemoListItem { name = name, score = name.Length }; }

        /// <summary>A demo list on an open screen, its element prefab with an icon and two texts.</summary>
        static DemoListController DemoList(params DemoListItem[] items)
        {
            Transform ui = Ui();
            ScreenBase s = Scr(ui);
            GameObject row = Engine.Prefab("Row");
            row.AddComponent<RectTransform>().sizeDelta = new Vector2(100, 40);
            row.AddComponent<ScreenInteractable>();
            DemoListElement e = row.AddComponent<DemoListElement>();
            e.iconImage = row.AddComponent<Image>();
            e.nameText = row.AddComponent<Text>();
            e.scoreText = row.AddComponent<Text>();
            DemoListController list = Child("List", s.transform).AddComponent<DemoListController>();
            list.elementPrefab = e;
            list.noItemsIndicator = Child("Empty", list.transform);
            list.dataItems = items.ToList();
            ui.gameObject.SetActive(true);
            s.Open();
            return list;
        }

        /// <summary>
        /// GetComponentsInChildren skips inactive objects by default, so rows that have finished
        /// their removal drop out of the result.
        /// </summary>
        static DemoListElement[] Rows(DemoListController list) { return list.GetComponentsInChildren<DemoListElement>(); }

        [Fact]
        public void DataListKeepsMatchesAnimatesRemovalReusesRowsAndShowsEmpty()
        {
            DemoListItem x = Item("x"), y = Item("y"), z = Item("z");
            x.icon = new Sprite();
            DemoListController list = DemoList(x, y, z);
            DemoListElement[] rows = Rows(list);
            Assert.Equal(x.icon, rows[0].iconImage.sprite);
            Assert.Equal(new[] { "x", "y", "z" }, rows.Select(r => r.nameText.text));
            Assert.False(list.noItemsIndicator.activeSelf);
            // After 20 frames the rows have grown to the full 40 set on the prefab.
            Frames(20);
            Assert.Equal(40f, rows[1].uiTransform.sizeDelta.y);

            // Removing index 1 first shrinks the row: after 5 frames it is still active at a
            // height between full and zero. Fifteen frames later it has left the active rows.
            list.doAt = 1;
            list.RemoveAt();
            Frames(5);
            Assert.True(rows[1].isRemoving && rows[1].gameObject.activeSelf);
            Assert.InRange(rows[1].uiTransform.sizeDelta.y, 1f, 39f);
            Frames(15);
            Assert.Equal(new[] { rows[0], rows[2] }, Rows(list));

            // The removed row is reused and placed at index 0, showing the new item's name and its
            // score of 3.
            list.addItem = Item("new");
            list.doAt = 0;
            list.AddGivenItem(); // the removed row is reused for the new item
            Assert.Equal(new[] { rows[1], rows[0], rows[2] }, Rows(list));
            Assert.Equal("new", rows[1].nameText.text);
            Assert.Equal("3", rows[1].scoreText.text);

            // Filling with an empty list shrinks the rows first, and the indicator appears only
            // once they are all gone.
            list.FillList(new List<DemoListItem>());
            Frames(2);
            Assert.False(list.noItemsIndicator.activeSelf); // still shrinking
            Frames(20);
            Assert.True(list.noItemsIndicator.activeSelf);
            Assert.Empty(Rows(list));

            int done = 0;
            rows[0].SetListElement(0, x);
            // The first removal's callback gives the row new data and starts a second removal.
            // done ends at 1 with the row inactive, so the inner callback ran exactly once.
            rows[0].StartRemove(() => { rows[0].SetListElement(0, y); rows[0].StartRemove(() => done++); }); // reused and removed again
            Frames(30);
            Assert.True(done == 1 && !rows[0].gameObject.activeSelf);
        }

        [Fact]
        public void DataListSelectsByItsSelectionMode()
        {
            DemoListController list = DemoList(Item("x"), Item("y"));
            DemoListElement x = Rows(list)[0], y = Rows(list)[1];
            int heard = 0;
            list.onListElementInteracted += e => heard++;

            Click(x); // disabled by default
            Assert.False(x.isSelected);
            // In single mode a click selects one row and deselects the other, and clicking the
            // selected row again clears it.
            list.selectionType = SelectionType.single;
            Click(x);
            Click(y);
            Assert.True(y.isSelected && !x.isSelected);
            Click(y);
            Assert.False(y.isSelected);
            // In lockedSingle mode a repeated click keeps the row selected.
            list.selectionType = SelectionType.lockedSingle;
            Click(x);
            Click(y);
            Click(y);
            Assert.True(y.isSelected && !x.isSelected);
            list.selectionType = SelectionType.multi;
            Click(x);
            Assert.Equal(new[] { y, x }, list.selectedElements);
            // The selection keeps click order, y then x. heard counts all eight clicks, including
            // the one made while selection was off.
            Assert.True(x.isSelected && y.isSelected && heard == 8);
        }

        [Fact]
        public void DropDownPanelFadesInToItsContentReportsPicksAndFadesOut()
        {
            Transform ui = Ui();
            ScreenBase s = Scr(ui);
            GameObject option = Engine.Prefab("Option");
            Child("Label", option.transform).AddComponent<Text>();
            DropDownPanelButton prefab = option.AddComponent<DropDownPanelButton>();
            GameObject go = Child("Panel", s.transform);
            RectTransform rect = go.AddComponent<RectTransform>();
            CanvasGroup group = go.AddComponent<CanvasGroup>();
            DropDownPanel panel = go.AddComponent<DropDownPanel>();
            panel.content = Child("Content", go.transform).AddComponent<RectTransform>();
            panel.content.sizeDelta = new Vector2(200, 90);
            panel.contentPadding = 10;
            panel.buttonPrefab = prefab;
            ui.gameObject.SetActive(true);
            s.Open();
            int picked = -1;
            panel.onSelectedOption += i => picked = i;

            // While fading in, the alpha and height are part way. They end at alpha 1 and height
            // 100, the content's 90 plus the padding of 10.
            panel.ActivatePanel(new List<string> { "a", "b", "c" });
            Frames(3);
            Assert.InRange(group.alpha, 0.01f, 0.99f);
            Assert.InRange(rect.sizeDelta.y, 1f, 99f);
            Frames(120);
            Assert.True(group.alpha == 1f && rect.sizeDelta.y == 100f);
            Transform first = panel.content.GetChild(0);

            // Opening again with fewer options reuses the first button, drops the extra one and
            // relabels the rest.
            panel.ActivatePanel(new List<string> { "d", "e" });
            Frames(1);
            Assert.Equal(2, panel.content.childCount);
            Assert.Equal(first, panel.content.GetChild(0));
            Assert.Equal(new[] { "d", "e" }, panel.content.GetComponentsInChildren<Text>().Select(t => t.text));
            // Clicking the second option reports index 1.
            Click(panel.content.GetChild(1));
            Assert.Equal(1, picked);

            panel.DeactivatePanel();
            Frames(60);
            Assert.True(group.alpha == 0f && rect.sizeDelta.y == 0f);
        }

        [Fact]
        public void CircularBarSnapsEasesAndPlacesItsPivotsBothWays()
        {
            GameObject go = Off("Bar");
            ProgressBar_Circle bar = go.AddComponent<ProgressBar_Circle>();
            Image fill = Child("Fill", go.transform).AddComponent<Image>();
            fill.fillOrigin = (int)Image.Origin360.Top;
            Transform start = bar.startPointPivot = Child("Start", go.transform).transform;
            Transform end = bar.endPointPivot = Child("End", go.transform).transform;
            bar.maxValue = 100;
            go.SetActive(true);

            // SetValue snaps: 25 of 100 fills 0.25 at once. From the top, clockwise, the end pivot
            // turns a quarter, which reads as z 270 (-90).
            bar.SetValue(25);
            Assert.Equal(0.25f, fill.fillAmount);
            Assert.Equal(0f, start.localEulerAngles.z, 3);
            Assert.Equal(270f, end.localEulerAngles.z, 3);
            // Assigning value eases instead: one frame in, the fill is part way, and after 120
            // frames it reaches 0.5 with the end pivot at 180.
            bar.value = 50;
            Frames(1);
            Assert.InRange(fill.fillAmount, 0.26f, 0.49f);
            Frames(120);
            Assert.Equal(0.5f, fill.fillAmount);
            Assert.Equal(180f, end.localEulerAngles.z, 3);

            // Counter-clockwise from the right, 25 puts the end pivot at 270 and the start at 0
            // modulo 360.
            fill.fillClockwise = false;
            fill.fillOrigin = (int)Image.Origin360.Right;
            bar.SetValue(25);
            Assert.Equal(270f, end.localEulerAngles.z, 3);
            Assert.Equal(0f, start.localEulerAngles.z % 360f, 3);
        }

        [Fact]
        public void ScreenListLaysItemsEndToEnd()
        {
            GameObject go = Off("List");
            ScreenList list = go.AddComponent<ScreenList>();
            RectTransform content = list.scrollViewContents = Child("Content", go.transform).AddComponent<RectTransform>();
            go.SetActive(true);
            RectTransform[] items = new[] { 40f, 60f, 20f }.Select(h =>
            {
                RectTransform t = new GameObject("Item").AddComponent<RectTransform>();
                t.sizeDelta = new Vector2(100, h);
                return t;
            }).ToArray();
            float[] Ys() { return items.Select(t => t.anchoredPosition.y).ToArray(); }

            list.AddListItem(items[0]);
            list.AddListItem(items[1]);
            // Index 1 inserts items[2] between the other two, so the order is 40, 20, 60: items[2]
            // sits at -40 and items[1] at -60. The content height is 40+20+60 = 120.
            list.AddListItem(items[2], 1);
            Assert.Equal(new[] { 0f, -60f, -40f }, Ys());
            Assert.Equal(120f, content.sizeDelta.y);
            // Removing the first item moves the others up: items[2] to 0 and items[1] to -20, with
            // a total height of 80.
            list.RemoveListItem(items[0]);
            Frames(1);
            Assert.Equal(new[] { 0f, -20f, 0f }, Ys());
            Assert.Equal(80f, content.sizeDelta.y);

            list.ClearList();
            Frames(1);
            // ClearList destroys the items, which then compare equal to null through Unity's ==,
            // and resets the content height to zero.
            Assert.True(items[1] == null && items[2] == null && content.sizeDelta.y == 0f);
        }

        [Fact]
        public void BlurFollowsTheGroupAlphaAndModeSetterSetsOnEnable()
        {
            GameObject go = Off("Group");
            CanvasGroup group = go.AddComponent<CanvasGroup>();
            group.alpha = 0.5f;
            GameObject blur = Child("Blur", go.transform);
            Image image = blur.AddComponent<Image>();
            blur.AddComponent<BlurMatchCanvasGroup>();
            IntVariable mode = Asset<IntVariable>("Mode");
            ModeSetter setter = blur.AddComponent<ModeSetter>();
            setter.modeAsset = mode;
            setter.modeValue = 3;
            go.SetActive(true);
            // The blur size is 1 at alpha 0.5 and 0.5 at alpha 0.25. Both values fit a size of
            // twice the alpha.
            Assert.Equal(1f, image.material.GetFloat("_Size"));
            Assert.Equal(3, mode.value);

            // The mode is reset to 0, and re-enabling the object sets it back to 3.
            group.alpha = 0.25f;
            mode.value = 0;
            go.SetActive(false);
            go.SetActive(true);
            Frames(1);
            Assert.Equal(0.5f, image.material.GetFloat("_Size"));
            Assert.Equal(3, mode.value);
        }

        [Fact]
        public void ScreenWorldPointMapsItsUiPlaceThroughTheMainCamera()
        {
            ScreenWorldPointAsset asset = Asset<ScreenWorldPointAsset>("Point");
            Transform ui = Ui();
            ui.parent.GetComponent<Camera>().orthographic = true; // size 5
            ui.parent.position = new Vector3(100, 0, 0);
            GameObject point = Child("Point", ui);
            point.AddComponent<ScreenWorldPoint>().asset = asset;
            point.transform.position = new Vector3(100 + 5 * 16 / 9f / 2, 2.5f, 0); // 3/4 across, 3/4 up
            GameObject main = new GameObject("Main") { tag = "MainCamera" };
            main.AddComponent<Camera>().fieldOfView = 90;
            ui.gameObject.SetActive(true);

            // The point sits 3/4 across and 3/4 up the UI camera's view. Through the 90° main
            // camera at distance 10, half the view height is 10, so y = 5. Half the width is 160/9
            // at 16:9, so x = 80/9.
            Vector3 world = asset.GetWorldPosition(10);
            Assert.Equal(80 / 9f, world.x, 3);
            Assert.Equal(5f, world.y, 3);
            Assert.Equal(10f, world.z, 3);
            // With the point destroyed, the asset gives a zero vector.
            Object.Destroy(point);
            Frames(1);
            Assert.Equal(Vector3.zero, asset.GetWorldPosition(10));
        }

        [Fact]
        public void EditorOrganiserKeepsOneShownScreenPerLayer()
        {
            // The organiser is run as it would run in the editor, not in play.
            Engine.playing = false;
            GameObject canvas = new GameObject("Canvas");
            canvas.AddComponent<ScreenEditorOrganisor>().organise = true;
            ScreenBase[] s = new[] { 0, 0, 1 }.Select(l =>
            {
                ScreenBase screen = Child("Screen", canvas.transform).AddComponent<ScreenBase>();
                screen.layer = l;
                return screen;
            }).ToArray();

            s[0].gameObject.SetActive(true);
            s[2].gameObject.SetActive(true);
            Frames(1);
            // Showing s[1] by hand hides s[0] on the same layer, while layer 1's screen stays
            // shown.
            s[1].gameObject.SetActive(true); // shown by hand in the editor
            Frames(1);
            Assert.Equal(new[] { false, true, true }, s.Select(x => x.gameObject.activeSelf));
            // Showing s[0] again hides s[1] in turn.
            s[0].gameObject.SetActive(true);
            Frames(1);
            Assert.Equal(new[] { true, false, true }, s.Select(x => x.gameObject.activeSelf));
        }
    }
}
