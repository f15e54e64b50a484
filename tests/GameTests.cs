/*
 * Drives the whole game as a user would, through the host's text commands: each command goes
 * through Program.Run, and the tests then read scene state back through Unity object lookups,
 * PlayerPrefs and Time. Program.Run returns an empty string on success and an error message
 * otherwise, which the Type helper turns into a failed assertion. Parallel test runs are turned
 * off because every test shares the same global state: the active scene, PlayerPrefs,
 * AudioListener.volume, Time.timeScale and the host booted by Program.Boot.
 */
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test starts a fresh game through the host's boot, with no saved PlayerPrefs, and types
    /// the commands a user would.
    /// </summary>
    public class GameTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so this runs before every test.
        /// </summary>
        public GameTests()
        {
            // Deleting and then saving leaves the boot with no "Settings" key, so it starts at
            // full volume with Level 1 as the saved scene.
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
            Program.Boot();
        }

        static void Type(params string[] lines)
        {
            foreach (var line in lines)
            {
                // Comparing with "" means a failed command fails the test with the host's message
                // shown as the actual value. Later lines in the same call are never sent.
                Assert.Equal("", Program.Run(line));
            }
        }

        /// <summary>
        /// Fires at the point and lets the harpoon fly until it hooks.
        /// </summary>
        static void Hook(float x, float y)
        {
            // Waiting 0.3 s gives the shot time to reach any target these tests use before the
            // next assertion.
            Type($"mouse {x} {y}", "press Shot", "release Shot", "wait 0.3");
        }

        static T Find<T>(string name) where T : Component
        {
            // Single throws if no object, or more than one, has the name, so each name a test
            // looks up must be unique in the loaded scenes.
            return Object.FindObjectsByType<T>().Single(component => component.name == name);
        }

        /// <summary>
        /// The Vector3 position is cut to its x and y.
        /// </summary>
        static Vector2 At(string name) => Find<Transform>(name).position;
        static Vector2 Velocity(string name) => Find<Rigidbody2D>(name).linearVelocity;
        static bool Shown(string name) => Object.FindObjectsByType<GameObject>().Any(go => go.name == name);
        static string Scene => SceneManager.GetActiveScene().name;

        /// <summary>
        /// Passes only when the distance is strictly below the tolerance. For example, expected (4,
        /// 0) and actual (4.05, 0.05) are about 0.071 apart, which is under the default 0.1.
        /// </summary>
        static void Near(Vector2 expected, Vector2 actual, float tolerance = 0.1f)
        {
            Assert.True((expected - actual).magnitude < tolerance, $"expected {expected}, got {actual}");
        }

        [Fact]
        public void Start_OpensMainMenuAtFullVolume()
        {
            Assert.Equal("MainMenu", Scene);
            Assert.Equal(1, AudioListener.volume);
            Assert.True(Shown("MainMenuUI"));
        }

        [Fact]
        public void StartGame_ClosesDoorsThenLoadsSavedLevelAndOpensThem()
        {
            Type("click MainMenuUI.StartGame");
            var doors = Find<Animator>("SCENE_DOORS");
            // Right after the click the doors animator is in state 2. The scene is still MainMenu
            // at 0.4 s and is Level 1 by 0.6 s, with the doors back in state 1.
            Assert.Equal(2, doors.GetInteger("State"));
            Type("wait 0.4");
            Assert.Equal("MainMenu", Scene);
            Type("wait 0.2");
            Assert.Equal("Level 1", Scene);
            Assert.Equal(1, doors.GetInteger("State"));
        }

        [Fact]
        public void Settings_SliderSetsVolumeLiveApplySavesAndNextStartAppliesIt()
        {
            Type("click MainMenuUI.Settings", "slide 0.3");
            // The slider changes the volume live, but nothing is saved until ApplySettings is
            // clicked.
            Assert.Equal(0.3f, AudioListener.volume);
            Assert.False(PlayerPrefs.HasKey("Settings"));
            Type("click SettingsUI.ApplySettings");
            // The whole string is compared, so field order and the float's text form must match
            // exactly.
            Assert.Equal("{\"MusicValue\":0.3,\"SavedScene\":\"Level 1\"}", PlayerPrefs.GetString("Settings"));
            Assert.False(Shown("Settings"));
            // Booting again without clearing PlayerPrefs checks that the saved volume is read
            // back.
            Program.Boot();
            Assert.Equal(0.3f, AudioListener.volume);
        }

        [Fact]
        public void Exit_EndsTheProgram()
        {
            Type("click MainMenuUI.Exit");
            Assert.False(Program.Running);
        }

        [Fact]
        public void Harpoon_ComesBackHiddenFromAWallAndPastItsRangeAndSticksInAnInteractiveObject()
        {
            Type("load Level 1");
            foreach (var (x, y) in new[] { (-6, 0), (-5, 5) })
            {
                // Both targets leave the harpoon back at the origin with its renderer off. Only
                // (6, 0) leaves it stuck and visible.
                Hook(x, y);
                Near(Vector2.zero, At("Harpoon"));
                Assert.False(Find<SpriteRenderer>("Harpoon").enabled);
            }
            Hook(6, 0);
            Near(new Vector2(6, 0), At("Harpoon"));
            Assert.True(Find<SpriteRenderer>("Harpoon").enabled);
        }

        [Fact]
        public void PullSelf_FliesThePlayerToTheObjectWhereItStops()
        {
            Type("load Level 1");
            Hook(6, 0);
            Type("press Shot", "wait 4");
            // Holding Shot for 4 s brings the player to a stop near (4, 0), short of the hooked
            // object at 6.
            Near(new Vector2(4, 0), At("Player"));
            Near(Vector2.zero, Velocity("Player"), 0.01f);
            Type("release Shot");
            Assert.False(Find<SpriteRenderer>("Harpoon").enabled);
        }

        [Fact]
        public void PullObject_BringsTheObjectWithTheHarpoonToThePlayer()
        {
            Type("load Level 1");
            Hook(6, 0);
            Type("press Attract", "wait 1");
            Near(new Vector2(4.5f, 0), At("Reflect"));
            // Exact equality, not Near: the harpoon must sit on the object itself while it is
            // pulled.
            Assert.Equal(At("Reflect"), At("Harpoon"));
            Type("release Attract", "wait 0.1");
            // Once released, the harpoon is back at the origin and unparented.
            Near(Vector2.zero, At("Harpoon"));
            Assert.Null(Find<Transform>("Harpoon").parent);
        }

        [Fact]
        public void InteractiveObject_BouncesOffThePlayerAndAWallAtHalfItsSpeed()
        {
            Type("load Level 1");
            Hook(6, 0);
            // The expected velocity works out to 0.1 * 0.81 / 2 = 0.0405, checked within 0.0001.
            Type("press Attract", "wait 2.8");
            // Two slowdowns (x 0.9) of its speed 0.1 while pulled, then halved by the hit.
            Near(new Vector2(0.1f * 0.81f / 2, 0), Velocity("Reflect"), 0.0001f);
            // Pulled on through the player into the wall: halved again, then the running slowdown.
            Type("wait 0.5", "release Attract", "wait 4");
            // That is 0.1 * 0.81 / 4 * 0.9 = 0.018225.
            Near(new Vector2(0.1f * 0.81f / 4 * 0.9f, 0), Velocity("Reflect"), 0.0001f);
        }

        [Fact]
        public void Health_FiveHardHitsKillThePlayerAndTheLevelReloads()
        {
            Type("load Level 1");
            for (int hit = 1; hit <= 5; hit++)
            {
                // Odd hits aim at (6, 0) and even hits at (0, 6), so hits 1, 3 and 5 go right and
                // hits 2 and 4 go up.
                Hook(hit % 2 == 1 ? 6 : 0, hit % 2 == 1 ? 0 : 6);
                Type("press Shot", "wait 5", "release Shot");
                // After hits 1 to 4 the player is somewhere away from the origin. After hit 5 it
                // is back exactly at the origin, where the reloaded level places it.
                Assert.Equal(hit < 5, At("Player") != Vector2.zero);
            }
            // Doors in state 1 show that the reload has finished.
            Assert.Equal(1, Find<Animator>("SCENE_DOORS").GetInteger("State"));
        }

        [Fact]
        public void LevelEdge_LeavingItKillsThePlayerAndTheLevelReloads()
        {
            Type("load Level 1");
            Hook(10, 10);
            Type("press Shot", "wait 7.5");
            // After 7.5 s of pulling toward (10, 10), the player is more than 10.5 from the
            // origin.
            Assert.True(At("Player").magnitude > 10.5f);
            Type("wait 1.6");
            // The player is back at the origin 1.6 s later, because the level has reloaded.
            Near(Vector2.zero, At("Player"));
            Assert.Equal(1, Find<Animator>("SCENE_DOORS").GetInteger("State"));
        }

        [Fact]
        public void FinishDoor_ShowsWinFreezesTimeAndNextLoadsAndSavesTheNextLevel()
        {
            Type("load Level 1");
            Hook(0, -9);
            Type("press Shot", "wait 4");
            Assert.True(Shown("WinUI"));
            // The win screen sets Time.timeScale to 0.
            Assert.Equal(0, Time.timeScale);
            var player = At("Player");
            Type("wait 1");
            // With time frozen, the player's position is exactly the same after waiting a second.
            Assert.Equal(player, At("Player"));
            Type("click WinUI.NextScene");
            Assert.True(Find<Animator>("FinishDoor").GetBool("Open"));
            // The next level is saved on the click, before the scene has loaded.
            Assert.Contains("\"SavedScene\":\"Level 2\"", PlayerPrefs.GetString("Settings"));
            Type("wait 1");
            Assert.Equal("Level 2", Scene);
        }

        [Fact]
        public void Pause_StopTogglesItAndItsButtonsWork()
        {
            Type("load Level 1", "press Stop");
            Assert.True(Shown("PauseUI"));
            Type("press Stop");
            Assert.False(Shown("PauseUI"));
            Type("press Stop", "click PauseUI.Settings");
            Assert.True(Shown("Settings"));
            Type("click PauseUI.Continue");
            Assert.False(Shown("PauseUI") || Shown("Settings"));
            Hook(6, 0);
            Type("press Stop", "click PauseUI.Restart", "wait 1");
            // Restart brings the harpoon back to the origin even though it was hooked at (6, 0).
            Near(Vector2.zero, At("Harpoon"));
            Type("press Stop", "click PauseUI.Exit", "wait 1");
            Assert.Equal("MainMenu", Scene);
        }

        [Fact]
        public void GameSound_LivesOnAcrossSceneLoads()
        {
            Type("click MainMenuUI.StartGame", "wait 1");
            Assert.Equal("Level 1", Scene);
            // The object is found by name after the load from MainMenu.
            Assert.True(Shown("GameSound"));
        }

        [Fact]
        public void Rope_KeepsItsLineOnThePlayerAndTheHarpoon()
        {
            Type("load Level 1");
            Hook(6, 0);
            Type("press Shot", "wait 1");
            var rope = Find<LineRenderer>("Rope");
            // Rope point 0 follows the player within 0.05 and point 1 follows the harpoon within
            // 0.001.
            Near(At("Player"), rope.GetPosition(0), 0.05f);
            Near(At("Harpoon"), rope.GetPosition(1), 0.001f);
        }

        [Fact]
        public void TestingHarpoon_HooksAndShotAgainMovesTheTestingPlayerToIt()
        {
            Type("load Testing");
            Hook(6, 0);
            // In the Testing scene the harpoon stops near x 4.2, not at the aimed x of 6.
            Near(new Vector2(4.2f, 0), At("TestingHarpoon"));
            Type("press Shot", "wait 0.5");
            // A second Shot then moves the testing player to at least x 4 within 0.5 s.
            Assert.True(At("TestingPlayer").x >= 4);
        }

        [Fact]
        public void FinishDoor_LastLevelGoesToTheMenuAndSavesLevel1_MainMenuButtonToo()
        {
            Type("load Level 10");
            Hook(0, -9);
            Type("press Shot", "wait 4", "click WinUI.NextScene", "wait 1");
            Assert.Equal("MainMenu", Scene);
            // Finishing Level 10 wraps the saved scene back to Level 1.
            Assert.Contains("\"SavedScene\":\"Level 1\"", PlayerPrefs.GetString("Settings"));
            Type("load Level 3");
            Hook(0, -9);
            Type("press Shot", "wait 4", "click WinUI.MainMenu", "wait 1");
            Assert.Equal("MainMenu", Scene);
            // Leaving through WinUI.MainMenu must set Time.timeScale back to 1 after the win
            // screen froze it.
            Assert.Equal(1, Time.timeScale);
        }

        [Fact]
        public void SavedProgress_IsReadBackOnTheNextStart()
        {
            Type("load Level 1");
            Hook(0, -9);
            Type("press Shot", "wait 4", "click WinUI.NextScene", "wait 1");
            // A second Boot without the constructor's wipe reads back the Level 2 saved by
            // NextScene.
            Program.Boot();
            Type("click MainMenuUI.StartGame", "wait 1");
            Assert.Equal("Level 2", Scene);
        }

        [Fact]
        public void Damage_AHardHitOnABodylessWallCostsHealthAtOwnSpeed()
        {
            Type("load Level 1");
            var player = Object.FindAnyObjectByType<Player.Player>();
            // The private field is read by reflection because the test drives no command that
            // shows the player's health.
            var health = typeof(Player.Player).GetField("_health", BindingFlags.Instance | BindingFlags.NonPublic);
            Find<Rigidbody2D>("Player").linearVelocity = new Vector2(-3, 0);
            Type("wait 1.5");
            // A push to the left at speed 3 leaves the player at health 4 after 1.5 s.
            Assert.Equal(4, health.GetValue(player));
        }

        [Fact]
        public void InteractiveObject_SlowsDownAndStops()
        {
            Type("load Level 1");
            Hook(10, 10);
            Type("press Attract", "wait 0.5", "release Attract", "wait 8");
            // An exact zero, so the slowdown must end in a full stop rather than creeping along.
            Assert.Equal(Vector2.zero, Velocity("BeyondEdge"));
            // InRange includes both ends: a final distance of 5 or 8 from the origin still passes.
            Assert.InRange(At("BeyondEdge").magnitude, 5, 8);
        }

        [Fact]
        public void SumDirection_AddsTheOtherObjectsDirectionInsteadOfReflecting()
        {
            Type("load Level 1");
            // Placed at (6, 3.2) and sent down at speed 1.
            Find<Transform>("SumDirection").position = new Vector3(6, 3.2f, 0);
            Find<Rigidbody2D>("SumDirection").linearVelocity = new Vector2(0, -1);
            Type("wait 0.5");
            // After 0.5 s the velocity must be near (0, -0.05), within 0.001.
            Near(new Vector2(0, -0.05f), Velocity("SumDirection"), 0.001f);
        }

        [Fact]
        public void WrongCommands_SayWhyAndTheLoopGoesOn()
        {
            // Program.Run returns messages that begin with the shown prefixes. The checks cover an
            // unknown verb, a click target with no such type and method, a press of an action that
            // does not exist, a scene that cannot be loaded and a wait that is not a number.
            Assert.StartsWith("unknown command 'jump'", Program.Run("jump"));
            Assert.StartsWith("click takes Type.Method", Program.Run("click Nothing.Here"));
            Assert.StartsWith("no enabled action 'Jump'", Program.Run("press Jump"));
            Assert.StartsWith("load: Scene 'Nowhere'", Program.Run("load Nowhere"));
            Assert.StartsWith("wait: ", Program.Run("wait soon"));
            // None of the errors stop the program.
            Assert.True(Program.Running);
        }
    }
}
