/*
 * Checks the game-over flow from end to end. A fire scene, a game controller and a hand-built
 * game-over screen are wired together. Zero city health then ends the round, and the test reads
 * back the panel, the banked-coin total, the local table stored in PlayerPrefs, and, when signed
 * in, the online table and the tab that switches between the two. Helpers read the table as "name
 * score" rows joined with "|", so one string comparison checks order, truncation and placeholders.
 */
using System;
using System.Linq;
using GameJolt.API;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.FireTruckTests;

namespace Tests
{
    public class GameOverTests
    {
        /// <summary>
        /// Set by Scene and read by the assertions, so each test must call Scene before touching
        /// them.
        /// </summary>
        Text banked, fires, tab;
        Transform table;

        // Fire and game controllers, the game-over screen (hidden panel, table of rows: rank, name, score) and the tab label.
        void Scene(int rows = 3)
        {
            // The fire controller has to exist because EndGame ends the round through
            // FireController.cityHealth.
            FiresTests.Scene(1000f, 0);
            new GameObject("Game").AddComponent<GameController>();
            var ui = new GameObject("GameOver");
            var panel = Child(ui, "Panel", Vector3.zero);
            // The panel starts hidden, so activeSelf later shows that the game-over screen opened
            // it.
            panel.SetActive(false);
            banked = Child(panel, "Banked", Vector3.zero).AddComponent<Text>();
            fires = Child(panel, "Fires", Vector3.zero).AddComponent<Text>();
            table = Child(panel, "Table", Vector3.zero).transform;
            // Each row gets three Text cells in rank, name, score order; Shown reads cells 1 and 2
            // and RowColor reads cell 1, so the rank cell is never checked.
            for (int i = 0; i < rows; i++)
            {
                var row = Child(table.gameObject, "Row", Vector3.zero);
                for (int j = 0; j < 3; j++)
                    Child(row, "Cell", Vector3.zero).AddComponent<Text>();
            }
            var over = ui.AddComponent<UIGameOver>();
            // The screen's private fields are filled by reflection through the Set helper imported
            // from FireTruckTests.
            Set(over, "bankedCoins", banked);
            Set(over, "firesExtinguished", fires);
            Set(over, "tableHolder", table);
            tab = new GameObject("Tab").AddComponent<Text>();
            tab.gameObject.AddComponent<UIScoreBoardTabText>();
            // Lets the new components run their first frames before any test changes game state.
            Engine.Run(2);
        }

        void EndGame(int coins)
        {
            GameController.bankedCoins = coins;
            // City health at zero is what ends the game; the coins must be set first because the
            // end reads them.
            FireController.cityHealth = 0f;
            Engine.Run(2);
        }

        string Shown() { return string.Join("|", table.Cast<Transform>().Select(r => r.GetChild(1).GetComponent<Text>().text + " " + r.GetChild(2).GetComponent<Text>().text)); }
        /// <summary>
        /// Pairs the stored name and score arrays by index, the same "name score|..." format as
        /// Shown, so screen and storage can be compared directly.
        /// </summary>
        static string Saved() { return string.Join("|", PlayerPrefsX.GetStringArray("Names").Zip(PlayerPrefsX.GetIntArray("Scores"), (n, s) => n + " " + s)); }
        Color RowColor(int i) { return table.GetChild(i).GetChild(1).GetComponent<Text>().color; }

        /// <summary>
        /// Key down and key up fall in separate frames, so the screen sees exactly one press.
        /// </summary>
        static void PressTab()
        {
            Input.SetKey(KeyCode.Tab, true);
            Engine.Frame();
            Input.SetKey(KeyCode.Tab, false);
            Engine.Frame();
        }

        [Fact]
        public void City_At_Zero_Ends_The_Game_Once_And_Shows_And_Saves_The_Score()
        {
            Engine.Reset();
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetInt("Coins", 7);
            Scene();
            FireController.extinguishCount = 4;
            EndGame(12);
            Assert.True(table.parent.gameObject.activeSelf);
            Assert.Equal("12", banked.text);
            Assert.Equal("4", fires.text);
            // The stored coin total was 7 and the round banked 12, so the end adds them: 7 + 12 =
            // 19.
            Assert.Equal(19, PlayerPrefs.GetInt("Coins"));
            Assert.Equal("Player 12|Empty 0|Empty 0", Shown());
            Assert.Equal(Color.red, RowColor(0));
            // Not signed in, so the table-switch label stays hidden.
            Assert.False(tab.gameObject.activeSelf);
            // Thirty more frames with the city still at zero must not bank the coins or save the
            // score a second time.
            Engine.Run(30);
            Assert.Equal(19, PlayerPrefs.GetInt("Coins"));
            Assert.Equal("Player 12|Empty 0|Empty 0", Saved());
        }

        [Theory]
        [InlineData(20, 1, "A 30|Player 20|B 20")]  // a tie goes above the older row, the last drops off
        [InlineData(5, -1, "A 30|B 20|C 10")]       // below every row: nothing saved or marked
        public void Local_Table_Inserts_The_Score_In_Place(int score, int marked, string expected)
        {
            Engine.Reset();
            PlayerPrefs.DeleteAll();
            PlayerPrefsX.SetStringArray("Names", new[] { "A", "B", "C" });
            PlayerPrefsX.SetIntArray("Scores", new[] { 30, 20, 10 });
            Scene();
            EndGame(score);
            Assert.Equal(expected, Shown());
            // The table on screen and the stored table must match, including the dropped last row.
            Assert.Equal(expected, Saved());
            for (int i = 0; i < 3; i++)
                Assert.Equal(i == marked ? Color.red : Color.white, RowColor(i));
        }

        [Theory]
        [InlineData(0, "Ann 50|Bob 30|Empty 0")]   // inserted below the higher score
        [InlineData(40, "Ann 50|Bob 40|Empty 0")]  // own row already there keeps the best
        public void Signed_In_The_Score_Goes_Online_And_Tab_Switches_Tables(int earlier, string online)
        {
            Engine.Reset();
            PlayerPrefs.DeleteAll();
            // Environment variables are process-wide, so the previous user is kept and restored in
            // finally.
            string user = Environment.GetEnvironmentVariable("GAMEJOLT_USER");
            try
            {
                Environment.SetEnvironmentVariable("GAMEJOLT_USER", "Ann");
                // Ann signs in and posts 50, so Bob's table always has a higher score above his
                // own.
                GameJolt.UI.Manager.Instance.ShowSignIn(ok => { });
                Scores.Add(50, "50");
                Environment.SetEnvironmentVariable("GAMEJOLT_USER", "Bob");
                GameJolt.UI.Manager.Instance.ShowSignIn(ok => { });
                if (earlier > 0)
                    Scores.Add(earlier, earlier.ToString());
                Scene();
                EndGame(30);
                Assert.Equal(online, Shown());
                Assert.Equal(Color.red, RowColor(1));
                int posted = 0;
                // Exactly one score of 30 by Bob is posted, even in the case where the table keeps
                // his earlier 40.
                Scores.Get(s => posted = s.Count(x => x.PlayerName == "Bob" && x.Value == 30));
                Assert.Equal(1, posted);
                Assert.True(tab.gameObject.activeSelf);

                PressTab();
                Assert.Equal("Player 30|Empty 0|Empty 0", Shown());
                Assert.Equal("Local", tab.text);
                PressTab();
                Assert.Equal(online, Shown());
                Assert.Equal("GameJolt", tab.text);

                UnityEngine.Object.Destroy(tab.gameObject); // destroyed screen and label stay off the static events
                UnityEngine.Object.Destroy(table.parent.parent.gameObject);
                Engine.Frame();
                // Destroying the label and the screen root must unsubscribe both from these static
                // events.
                Assert.Null(UIGameOver.onScoreboardSwitch);
                Assert.Null(GameController.onGameEnd);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAMEJOLT_USER", user);
            }
        }

        [Fact]
        public void Signed_In_After_The_Screen_Started_The_Score_Still_Goes_To_An_Online_Table()
        {
            Engine.Reset();
            PlayerPrefs.DeleteAll();
            string user = Environment.GetEnvironmentVariable("GAMEJOLT_USER");
            try
            {
                Scene();
                Environment.SetEnvironmentVariable("GAMEJOLT_USER", "Bob");
                GameJolt.UI.Manager.Instance.ShowSignIn(ok => { });
                // Signing in only after Scene has run must still send the score to the online
                // table.
                EndGame(30);
                Assert.True(table.parent.gameObject.activeSelf);
                // An online table shows the signed-in name, not the local "Player" label.
                Assert.Equal("Bob 30|Empty 0|Empty 0", Shown());
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAMEJOLT_USER", user);
            }
        }

        [Fact]
        public void Restart_Reloads_The_Scene_And_F1_Flips_Inversion()
        {
            Engine.Reset();
            int built = -1;
            // Records which scene index a reload asks for, without loading a real scene.
            Engine.SceneBuilder = i => built = i;
            FiresTests.Scene(1000f, 0);
            var game = new GameObject("Game").AddComponent<GameController>();
            Engine.Run(2);
            int inversion = Globals.inversion;
            Input.SetKey(KeyCode.F1, true);
            Engine.Run(2);
            Assert.Equal(-inversion, Globals.inversion);
            Input.SetButton("Restart", true);
            Engine.Frame();
            Assert.Equal(0, built);
            // Unity's bool conversion is false for a destroyed object, so the old controller is
            // gone after Restart.
            Assert.False(game);
            // The inversion and the scene builder are static, so both are reset for later tests.
            Globals.inversion = inversion;
            Engine.SceneBuilder = null;
        }
    }
}
