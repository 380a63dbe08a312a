/*
 * Checks the radio station switching and its display. Scene builds a RadioController with three
 * stations, FM0 to FM2, whose icons are the three sprites. It also builds a UIRadio with three
 * child Images and a name Text, then runs one frame so both start. Press holds a key for one frame
 * and releases it for the next. The static fields keep the sprites and display parts for the
 * assertions, and Scene rebuilds them for every test.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class RadioTests
    {
        static Sprite[] icons;
        static Image[] images;
        static Text label;

        static void Scene()
        {
            // Reset comes first so that objects left by an earlier test are not part of this
            // scene.
            Engine.Reset();
            icons = new[] { new Sprite(), new Sprite(), new Sprite() };
            new GameObject("Radio").AddComponent<RadioController>().stations =
                icons.Select((s, i) => new RadioController.Station { name = "FM" + i, icon = s }).ToArray();
            var ui = new GameObject("UIRadio");
            images = new Image[3];
            // The icons are parented in order Icon0 to Icon2, so images[i] is the i-th slot:
            // previous, current, next.
            for (int i = 0; i < 3; i++)
            {
                images[i] = new GameObject("Icon" + i).AddComponent<Image>();
                images[i].transform.SetParent(ui.transform);
            }
            label = new GameObject("Name").AddComponent<Text>();
            label.transform.SetParent(ui.transform);
            ui.AddComponent<UIRadio>();
            Engine.Frame();
        }

        /// <summary>
        /// The release frame lets the next Press count as a new step, so three Presses of E are
        /// three tunes.
        /// </summary>
        static void Press(KeyCode key)
        {
            Input.SetKey(key, true);
            Engine.Frame();
            Input.SetKey(key, false);
            Engine.Frame();
        }

        // Job 12: E tunes to the next station; the display shows previous, current and next icons and the name.
        [Fact]
        public void NextStationShowsItsNeighboursAndName()
        {
            Scene();
            Press(KeyCode.E);
            // After one E, station 1 is current, so its neighbours 0 and 2 fill the outer slots.
            Assert.Equal(new[] { icons[0], icons[1], icons[2] }, images.Select(i => i.sprite));
            Assert.Equal("FM1", label.text);
            Object.Destroy(label.transform.parent.gameObject); // a destroyed display takes no more changes
            Engine.Frame();
            Press(KeyCode.E);
            Assert.Equal("FM1", label.text);
        }

        // Stepping past either end wraps, and the neighbours shown wrap with it.
        [Theory]
        [InlineData(KeyCode.Q, 1, 1, 2, 0)]
        [InlineData(KeyCode.E, 3, 2, 0, 1)]
        public void StationsAndNeighboursWrap(KeyCode key, int presses, int prev, int current, int next)
        {
            Scene();
            // Worked: one Q from station 0 wraps to 2, with 1 and 0 beside it. Three E presses go
            // 1, 2, then wrap to 0, with 2 and 1 beside it.
            for (int i = 0; i < presses; i++) Press(key);
            Assert.Equal(new[] { icons[prev], icons[current], icons[next] }, images.Select(i => i.sprite));
            Assert.Equal("FM" + current, label.text);
        }
    }
}
