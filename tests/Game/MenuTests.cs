/*
 * Drives the menu screens through simulated input and frames. It builds each piece by hand: the
 * title, the sliding menu, the dialog, the pause overlay, the splash screen and the sign-in gate.
 * Private fields are wired by reflection. Scene loads go through Engine.SceneBuilder, which
 * records the requested index, so "loaded" stays -1 until a load is asked for. Each test runs the
 * engine until tweens and fades have settled and then checks positions, scales, alpha values and
 * which object the EventSystem has selected.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Sets a public or private instance field by name; the GetField lookup does not reach
        /// base-class private fields.
        /// </summary>
        static void Set(object o, string f, object v) { o.GetType().GetField(f, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, v); }

        static GameObject Ui(string name, Transform parent)
        {
            // UI objects need a RectTransform, and parenting with worldPositionStays false keeps
            // their local layout.
            var g = new GameObject(name, typeof(RectTransform));
            g.transform.SetParent(parent, false);
            return g;
        }

        // Inactive menu: three main buttons (button i opens slide i), three slides with one child each.
        static UIMenuController Menu(out Transform main, out RectTransform slides)
        {
            var root = Ui("Menu", null);
            // The menu starts inactive so the title's proceed step is what turns it on.
            root.SetActive(false);
            var menu = root.AddComponent<UIMenuController>();
            main = Ui("Main", root.transform).transform;
            slides = (RectTransform)Ui("Slides", root.transform).transform;
            for (int i = 0; i < 3; i++)
            {
                // A persistent listener calls Select with the button's own index, so button i
                // opens slide i.
                Ui("Button" + i, main).AddComponent<Button>().onClick.AddPersistentListener(menu, "Select", i);
                Ui("Item", Ui("Slide" + i, slides).transform);
            }
            var scaler = root.AddComponent<CanvasScaler>();
            scaler.referenceResolution = new Vector2(1920, 1080);
            Set(menu, "canvas", scaler);
            Set(menu, "mainHolder", main);
            Set(menu, "slidesHolder", slides);
            // The menu is given whatever EventSystem is current at build time, so each test
            // creates its EventSystem before calling Menu.
            Set(menu, "eventSystem", EventSystem.current);
            return menu;
        }

        // Job 11: Return on the title shows the menu; the stick steps to button 1; its click slides panel 1 in and panel 0 out.
        [Fact]
        public void TitleLeadsToMenuWhoseButtonSlidesItsPanelIn()
        {
            Engine.Reset();
            var es = new GameObject("EventSystem").AddComponent<EventSystem>();
            var menu = Menu(out var main, out var slides);
            var title = new GameObject("Title").AddComponent<UIMenuTitle>();
            // Proceeding from the title activates the objects in this array.
            Set(title, "enableOnProceed", new[] { menu.gameObject });
            Engine.Run(2);
            Input.SetKey(KeyCode.Return, true);
            Engine.Run(2);
            Assert.False(title.gameObject.activeSelf);
            Assert.True(menu.gameObject.activeSelf);
            // Before any selection, slide 1 sits at x 960, off its shown position of 0.
            Assert.Equal(960f, ((RectTransform)slides.GetChild(1)).anchoredPosition.x);
            // A downward push moves the selection from button 0 to button 1.
            Input.SetAxis("Vertical", -1f);
            Engine.Frame();
            Assert.Same(main.GetChild(1).gameObject, es.currentSelectedGameObject);
            main.GetChild(1).GetComponent<Button>().onClick.Invoke();
            // Twenty frames give the slide tweens time to finish before positions are compared.
            Engine.Run(20);
            Assert.Equal(960f, ((RectTransform)slides.GetChild(0)).anchoredPosition.x, 3);
            Assert.Equal(0f, ((RectTransform)slides.GetChild(1)).anchoredPosition.x, 3);
            Assert.Same(slides.GetChild(1).GetChild(0).gameObject, es.currentSelectedGameObject);
            // Finished tweens remove their TweenBase components from the slides.
            Assert.Empty(slides.GetComponentsInChildren<TweenBase>());
        }

        // One step per stick push (it must come back below 0.25 first), clamped at both ends; Escape focuses the open slide's button.
        [Fact]
        public void MenuStepsOncePerPushClampsAndEscapeGoesBack()
        {
            Engine.Reset();
            var es = new GameObject("EventSystem").AddComponent<EventSystem>();
            var menu = Menu(out var main, out var slides);
            menu.gameObject.SetActive(true);
            Engine.Frame();
            // Holds the push for three frames, then eases it to 0.1 so the next push counts as
            // new, and returns the index of the selected button.
            int Step(float v) { Input.SetAxis("Vertical", v); Engine.Run(3); Input.SetAxis("Vertical", 0.1f); Engine.Frame(); return es.currentSelectedGameObject.transform.GetSiblingIndex(); }
            Assert.Equal(1, Step(-1f));
            Assert.Equal(2, Step(-1f));
            // A third push down stays on the last button, index 2.
            Assert.Equal(2, Step(-1f));
            Assert.Equal(1, Step(1f));
            Assert.Equal(0, Step(1f));
            Assert.Equal(0, Step(1f));
            // Opens slide 2 directly, so Escape must return focus to button 2.
            menu.Select(2);
            Input.SetKey(KeyCode.Escape, true);
            Engine.Frame();
            Assert.Same(main.GetChild(2).gameObject, es.currentSelectedGameObject);
        }

        static UIDialog Dialog(out Transform window, out Transform holder)
        {
            var root = Ui("Dialog", null);
            window = Ui("Window", root.transform).transform;
            // The window starts inactive; the Ok group is button-holder child 0 and the YesNo
            // group is child 1, with No at index 1 inside it.
            window.gameObject.SetActive(false);
            holder = Ui("Buttons", window).transform;
            var ok = Ui("Ok", holder);
            var yesNo = Ui("YesNo", holder);
            ok.SetActive(false);
            yesNo.SetActive(false);
            Ui("OkButton", ok.transform);
            Ui("Yes", yesNo.transform);
            Ui("No", yesNo.transform);
            var dialog = root.AddComponent<UIDialog>();
            // Title and description are private Text fields and are set by reflection.
            Set(dialog, "title", Ui("Title", window).AddComponent<Text>());
            Set(dialog, "description", Ui("Text", window).AddComponent<Text>());
            Set(dialog, "buttonHolder", holder);
            return dialog;
        }

        // Continue asks yes/no: yes loads the next scene, no hides the dialog and gives focus back to the Continue button.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ContinueOfflineAsksThenLoadsOrReturnsFocus(bool yes)
        {
            Engine.Reset();
            int loaded = -1;
            Engine.SceneBuilder = i => loaded = i;
            var es = new GameObject("EventSystem").AddComponent<EventSystem>();
            var dialog = Dialog(out var window, out var holder);
            var screen = new GameObject("Screen").AddComponent<UIGameJoltScreen>();
            var cont = new GameObject("Continue");
            // The Continue object holds focus before the dialog opens, so the No branch can check
            // that focus comes back.
            es.SetSelectedGameObject(cont);
            Engine.Frame();
            // No user is signed in here, so Continue asks for confirmation rather than loading.
            screen.Continue();
            Engine.Run(40);
            Assert.True(window.gameObject.activeSelf && holder.GetChild(1).gameObject.activeSelf);
            Assert.Equal(Vector3.one, window.localScale);
            Assert.Equal("Continue?", window.Find("Title").GetComponent<Text>().text);
            // Focus lands on No, the second child of the YesNo group.
            Assert.Same(holder.GetChild(1).GetChild(1).gameObject, es.currentSelectedGameObject);
            if (yes) dialog.OnAccept(); else dialog.OnReject();
            Engine.Run(40);
            // Only Yes asks for scene 1; No leaves "loaded" at -1.
            Assert.Equal(yes ? 1 : -1, loaded);
            if (!yes)
            {
                Assert.Same(cont, es.currentSelectedGameObject);
                Assert.False(window.gameObject.activeSelf || holder.GetChild(1).gameObject.activeSelf);
                // A closed dialog is scaled back to zero, ready to pop in again.
                Assert.Equal(Vector3.zero, window.localScale);
            }
        }

        // The okay dialog pops in from zero; its callback runs once even if okay is pressed again while it shrinks.
        [Fact]
        public void OkayDialogCallsBackOnce()
        {
            Engine.Reset();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var dialog = Dialog(out var window, out var holder);
            int calls = 0;
            UIDialog.Show("Hi", "Text", () => calls++);
            // Show starts the window at zero scale and it grows over the next frames.
            Assert.Equal(Vector3.zero, window.localScale);
            Engine.Run(40);
            Assert.Equal(Vector3.one, window.localScale);
            Assert.True(holder.GetChild(0).gameObject.activeSelf);
            dialog.OnOkay();
            Engine.Frame();
            // The second press lands while the window is shrinking and must not run the callback
            // again.
            dialog.OnOkay();
            Engine.Run(40);
            Assert.Equal(1, calls);
            Assert.False(window.gameObject.activeSelf);
            UIDialog.Show("Again", "Text", null);
            dialog.OnOkay();
            Engine.Frame();
            UIDialog.Show("Next", "Text", null); // shown while the last hide is pending
            Engine.Run(40);
            Assert.True(window.gameObject.activeSelf && holder.GetChild(0).gameObject.activeSelf);
        }

        // Pause toggles the overlay; the hidden state carries into a reloaded scene.
        [Fact]
        public void PauseTogglesOverlayAndKeepsItAcrossReload()
        {
            Engine.Reset();
            // The flag is static and carries between scenes, so it is set to a known state first.
            UIPauseMenu.showing = true;
            CanvasGroup group = null;
            // The builder creates the overlay; LoadScene calls it again and it replaces "group"
            // with the new overlay.
            Engine.SceneBuilder = i => { var g = new GameObject("Pause"); group = g.AddComponent<CanvasGroup>(); g.AddComponent<UIPauseMenu>(); };
            Engine.SceneBuilder(0);
            Engine.Frame();
            Input.SetButton("Pause", true);
            Engine.Frame();
            // One press while showing hides the overlay: alpha 0, not interactable, no raycasts.
            Assert.Equal(0f, group.alpha);
            Assert.False(group.interactable || group.blocksRaycasts);
            // The new overlay must start hidden because the static flag still says hidden.
            SceneManager.LoadScene(0);
            Assert.Equal(0f, group.alpha);
            // Release before pressing again, so the second press counts as a new press.
            Input.SetButton("Pause", false);
            Engine.Frame();
            Input.SetButton("Pause", true);
            Engine.Frame();
            Assert.Equal(1f, group.alpha);
            Assert.True(group.interactable && group.blocksRaycasts && UIPauseMenu.showing);
        }

        // Each sprite fades in, holds and fades out; the next scene loads only after the last one.
        [Fact]
        public void SplashShowsEachSpriteThenLoadsNextScene()
        {
            Engine.Reset();
            int loaded = -1;
            Engine.SceneBuilder = i => loaded = i;
            var splash = new GameObject("Splash").AddComponent<UISplashScreen>();
            Image fader = new GameObject("Fader").AddComponent<Image>(), image = new GameObject("Image").AddComponent<Image>();
            Sprite a = new Sprite(), b = new Sprite();
            Set(splash, "fader", fader);
            Set(splash, "image", image);
            Set(splash, "elements", new[] { a, b });
            // Frames are 0.05 s, so 8 frames cover 0.4 s; the first sprite is up and the fader is
            // clear.
            Engine.Run(8, 0.05f);
            Assert.Same(a, image.sprite);
            Assert.Equal(0f, fader.color.a);
            // At 31 frames (1.55 s) the fader is fully opaque, yet no scene has been requested.
            Engine.Run(23, 0.05f);
            Assert.Equal(1f, fader.color.a);
            Assert.Equal(-1, loaded);
            // At 40 frames (2.0 s) the second sprite shows and the fader is clear again.
            Engine.Run(9, 0.05f);
            Assert.Same(b, image.sprite);
            Assert.Equal(0f, fader.color.a);
            Engine.Run(40, 0.05f);
            Assert.Equal(1, loaded);
            // After the last sprite the splash object has been destroyed.
            Assert.False(splash);
        }

        // Sign-in succeeds for the set user and loads the next scene; with no user set it fails and the gate stays.
        [Theory]
        [InlineData("ann")]
        [InlineData(null)]
        public void SignInGateLoadsNextSceneOnlyOnSuccess(string user)
        {
            Engine.Reset();
            int loaded = -1;
            Engine.SceneBuilder = i => loaded = i;
            // This variable decides whether sign-in succeeds; null means no user.
            Environment.SetEnvironmentVariable("GAMEJOLT_USER", user);
            try
            {
                new GameObject("EventSystem").AddComponent<EventSystem>();
                var screen = new GameObject("Screen").AddComponent<UIGameJoltScreen>();
                var button = new GameObject("LogIn").AddComponent<Button>();
                // The button calls LogIn through a persistent listener, the same way a
                // scene-authored button would.
                button.onClick.AddPersistentListener(screen, "LogIn");
                Engine.Frame();
                button.onClick.Invoke();
                Engine.Frame();
                Assert.Equal(user != null ? 1 : -1, loaded);
                // The current user's name matches the variable, or is null when sign-in failed.
                Assert.Equal(user, GameJolt.API.Core.MonoSingleton<GameJolt.API.Manager>.Instance.CurrentUser?.Name);
            }
            finally { Environment.SetEnvironmentVariable("GAMEJOLT_USER", null); }
        }
    }
}
