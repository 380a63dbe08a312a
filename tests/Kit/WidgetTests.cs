/*
 * Tests the kit's interface widgets one at a time, each on a freshly reset engine: pagination
 * dots, the intro guide's drag and snap, cycling progress text, the upload confirmation title, the
 * grid scaler, canvas ordering, merge-tag replacement and exclusive answer buttons. Most tests
 * build a bare GameObject, add the widget and set its fields by hand, while the guide and
 * confirmation tests start the kit first through Kit.Start. Engine.Run and Engine.Frame advance
 * frames, so startup work and timed text changes happen before the asserts read their results.
 */
using System.Collections.Generic;
using System.Linq;
using TalmeDor.GUIObjects;
using TalmeDor.GUIObjects.Pagination;
using TalmeDor.GUIObjects.Submission;
using TalmeDor.GUIObjects.Survey.Questions;
using TalmeDor.Tools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Unlike the real-test classes, this does not derive from RealTestBase, so nothing restores
    /// player folders, chunk size or the recorder setting after each test.
    /// </summary>
    public class WidgetTests
    {
        // Job 25: one dot per page, remade on a new count; the selection fills up to the index unless told not to.
        [Fact]
        public void PaginationDots()
        {
            Engine.Reset();
            var dot = Engine.Asset("Dot");
            // The dot prefab needs a Toggle because each dot's state is read back through
            // Toggle.isOn.
            dot.AddComponent<Toggle>();
            var go = new GameObject("Dots");
            go.AddComponent<HorizontalLayoutGroup>();
            var dots = go.AddComponent<TestifyPaginationManager>();
            dots.PageIndicatorPrefab = dot;
            dots.StartingObjects = 3;
            // One frame lets the manager build its three starting dots before any selection is
            // made.
            Engine.Run(1);
            dots.updateSelectedIndexTo(1);
            // With filling on, index 1 turns on dots 0 and 1 and leaves dot 2 off.
            Assert.Equal("True True False", string.Join(" ", go.GetComponentsInChildren<Toggle>().Select(t => t.isOn)));
            dots.FillUpToSelectedIndex = false;
            dots.updateSelectedIndexTo(2);
            Assert.Equal("False False True", string.Join(" ", go.GetComponentsInChildren<Toggle>().Select(t => t.isOn)));
            dots.setNumObjectsTo(2);
            // A frame runs before the children are counted, so the remake for the new count of 2
            // has taken place.
            Engine.Run(1);
            Assert.Equal(2, go.transform.childCount);
        }

        // On the intro guide a drag under the swipe threshold is swallowed; a longer one moves and then snaps one page on.
        [Fact]
        public void ScrollRectSwallowsShortDrag()
        {
            Engine.Reset();
            Kit.Start();
            Transform pages = Kit.At(Kit.Intro + "Guide/Pages");
            var snap = pages.GetComponent<TestifyHorizontalScrollSnap>();
            var rect = pages.GetComponent<TestifyScrollRect>();
            var turned = new List<int>();
            snap.ChangedPageEvent += p => turned.Add(p);
            var e = new PointerEventData(null) { position = new Vector2(600, 0) };
            // Both handlers get the same event, because the snap and the scroll rect each track
            // the drag themselves.
            snap.OnBeginDrag(e); rect.OnBeginDrag(e);
            e.position = new Vector2(580, 0);
            snap.OnDrag(e); rect.OnDrag(e);
            // A 20 px move, from 600 to 580, is under the threshold, so the content stays at 0.
            Assert.Equal(0f, rect.content.anchoredPosition.x);
            e.position = new Vector2(400, 0);
            snap.OnDrag(e); rect.OnDrag(e);
            // The longer move from 600 to 400 shifts the content the full 200 px, so the swallowed
            // first 20 px is not subtracted.
            Assert.Equal(-200f, rect.content.anchoredPosition.x);
            snap.OnEndDrag(e); rect.OnEndDrag(e);
            // Ending the drag snaps one screen width left to page 1, and ChangedPageEvent fires
            // once.
            Assert.Equal(-Screen.width, rect.content.anchoredPosition.x);
            Assert.Equal(new[] { 1 }, turned);
        }

        // The setup window's progress text and the processing window's text gain a dot each half second and restart after three.
        [Fact]
        public void ProgressAndCompilingDotsCycle()
        {
            Engine.Reset();
            Text loading = ((GameObject)Object.Instantiate(Resources.Load("GUI/Landing/pTestifySetupGUI"))).transform.Find("Loading").GetComponent<Text>();
            Text compiling = ((GameObject)Object.Instantiate(Resources.Load("GUI/Submission/TestifyProcessingGUI"))).GetComponent<Text>();
            // Each 0.6 s frame is past the half-second step, so three frames leave both texts with
            // three dots and the next frame wraps them back to none.
            Engine.Run(3, 0.6f);
            Assert.Equal("Sending session details to testify...", loading.text);
            Assert.Equal("Finalising Test Data, please wait...", compiling.text);
            Engine.Frame(0.6f);
            Assert.Equal("Sending session details to testify", loading.text);
            Assert.Equal("Finalising Test Data, please wait", compiling.text);
        }

        // The upload confirmation names the stored tests and the size, or "less than 1 MB".
        [Theory]
        [InlineData(3, "Your tests include 0 videos (3MB) \n\nYou can upload it now or later")]
        [InlineData(0, "Your tests include 0 videos (less than 1 MB) \n\nYou can upload it now or later")]
        public void UploadConfirmationText(long mb, string expected)
        {
            Engine.Reset();
            // A freshly started kit holds no offline tests, so both expected titles name 0 videos.
            Kit.Start();
            var go = new GameObject("Confirm");
            var confirm = go.AddComponent<TestifyConfirmationGUI>();
            confirm.TitleObject = go.AddComponent<Text>();
            // The argument is a size in MB: 3 is printed as given, and 0 becomes the "less than 1
            // MB" wording.
            confirm.setTitleForUploadSize(mb);
            Assert.Equal(expected, confirm.TitleObject.text);
        }

        // Grid cells take the percentages of the rect, swapped when it turns to portrait.
        [Fact]
        public void GridScalerFollowsOrientation()
        {
            Engine.Reset();
            var go = new GameObject("Grid", typeof(RectTransform));
            go.AddComponent<TestifyGridScaler>();
            var rt = (RectTransform)go.transform;
            rt.sizeDelta = new Vector2(1000, 400);
            // A 1000 by 400 landscape rect gives 500 by 400 cells, that is half the width and the
            // full height.
            Assert.Equal(new Vector2(500, 400), go.GetComponent<GridLayoutGroup>().cellSize);
            rt.sizeDelta = new Vector2(400, 1000);
            // In portrait, 400 by 1000, the percentages swap to the full width and half the
            // height, giving 400 by 500.
            Assert.Equal(new Vector2(400, 500), go.GetComponent<GridLayoutGroup>().cellSize);
        }

        // A kit window goes one above the highest canvas when enabled, and again when asked.
        [Fact]
        public void WindowCanvasGoesOnTop()
        {
            Engine.Reset();
            new GameObject("Hud", typeof(RectTransform)).AddComponent<Canvas>().sortingOrder = 7;
            var go = new GameObject("Window", typeof(RectTransform));
            var canvas = go.AddComponent<Canvas>();
            var maker = go.AddComponent<TestifyRootGUIMaker>();
            // The Hud canvas at order 7 is the highest, so adding the maker lifts the window to 8.
            Assert.Equal(8, canvas.sortingOrder);
            maker.makeHighestCanvas();
            // The window's own 8 is now the highest, so asking again gives 9.
            Assert.Equal(9, canvas.sortingOrder);
        }

        // Known tags become the platform's words (inactive texts too); unknown tags stay as written.
        [Theory]
        [InlineData(RuntimePlatform.WindowsPlayer, "Press CTRL+T, then |*NOPE*|")]
        [InlineData(RuntimePlatform.Android, "Shake your device, then |*NOPE*|")]
        public void MergeTagsFollowPlatform(RuntimePlatform platform, string expected)
        {
            Engine.Reset();
            Application.platform = platform;
            var root = new GameObject("Root");
            var child = new GameObject("Hint");
            child.transform.SetParent(root.transform);
            // The text is inactive, to show that replacement also reaches inactive objects.
            child.SetActive(false);
            var text = child.AddComponent<Text>();
            text.text = "|*ACTIVATE_LONG*|, then |*NOPE*|";
            TestifyTools.replaceAllMergeTagsUnderGameObject(root);
            Assert.Equal(expected, text.text);
            // An unknown tag looked up directly also comes back unchanged.
            Assert.Equal("|*NOPE*|", TestifyStringStore.getStringForMergeTag("|*NOPE*|"));
        }

        // Answer buttons: one selected at a time, a click on the selected one does nothing, the group can select too.
        [Fact]
        public void ExclusiveAnswerButtons()
        {
            Engine.Reset();
            var template = Engine.Asset("Answer");
            var button = template.AddComponent<TestifyExclusiveButton>();
            var label = Engine.Asset("Label");
            label.transform.SetParent(template.transform);
            // setOptions fills each copy's label from this Text, which is why b[2] reads "Hard".
            button.TextLabel = label.AddComponent<Text>();
            var group = new GameObject("Answers").AddComponent<TestifyExclusiveButtonGroup>();
            group.ButtonTemplate = button;
            var picked = new List<int>();
            group.ButtonSelectedEvent += i => picked.Add(i);
            group.setOptions(new[] { "Easy", "Ok", "Hard" });
            var b = group.GetComponentsInChildren<TestifyExclusiveButton>();
            b[0].OnClick(); b[2].OnClick(); b[2].OnClick();
            // The second click on b[2], already selected, adds nothing, so only 0 and 2 were
            // raised.
            Assert.Equal(new[] { 0, 2 }, picked);
            Assert.Equal("Hard", b[2].TextLabel.text);
            Assert.Equal(b[0].UnSelectedColor, b[0].GetComponent<Image>().color);
            Assert.Equal(b[2].SelectedColor, b[2].GetComponent<Image>().color);
            // Selecting through the group with this call moves the selection to 1 and also raises
            // ButtonSelectedEvent, as picked shows.
            group.selectButton(1, true);
            Assert.Equal("False True False", string.Join(" ", b.Select(x => x.isSelected())));
            Assert.Equal(new[] { 0, 2, 1 }, picked);
        }
    }
}
