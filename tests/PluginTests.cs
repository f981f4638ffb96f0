using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace ToggleSprint.Tests
{
    // The plug-in's state is static: its tests stay in one class, run one at a time.
    public class PluginTests
    {
        private const string ConfigFile = "BepInEx/config/Melrorix.ToggleSprint.cfg";
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with a fresh local
        /// player at full stamina.
        /// </summary>
        private readonly Player player = Player.m_localPlayer = new Player();

        // Loads the plug-in once, as the loader does, in a temp folder whose config file holds NexusID = 7.
        static PluginTests()
        {
            // The config path is relative, so a new temp folder keeps saved values from earlier
            // runs out.
            Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
            Directory.CreateDirectory("BepInEx/config");
            File.WriteAllText(ConfigFile, "[General]\nNexusID = 7\n");
            typeof(Plugin).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new Plugin(), null);
        }

        public PluginTests()
        {
            Plugin.ToggleSprintKey.Value = "CapsLock";
            Plugin.NotMovingToggle.Value = false;
            Plugin.StaminaToggle.Value = true;
            Plugin.ToggleOffStamina.Value = 0f;
            Plugin.ToggleOnStamina.Value = 50f;
            Plugin.TimedToggle.Value = false;
            Plugin.ToggleRun = false;
            Plugin.IsRun = false;
            ZInput.instance = new ZInput();
            // At 0.1 s a frame, a running frame costs 2 stamina and any other frame regains 1.
            Time.deltaTime = 0.1f;
            player.Start();
        }

        /// <summary>
        /// KeyDown stays set for every frame of the call, so a key given here is pressed count
        /// times.
        /// </summary>
        private void Frames(int count, KeyCode key = KeyCode.None, bool move = true, bool run = false)
        {
            for (int i = 0; i < count; i++)
            {
                ZInput.instance.KeyDown = key;
                player.Update();
                player.SetControls(move ? new Vector3(1f, 0f, 0f) : Vector3.zero, run);
            }
        }

        [Fact]
        public void LoadWritesDefaultsAndUsesSavedValues()
        {
            string[] lines = File.ReadAllLines(ConfigFile);
            // That is eight key lines: the saved NexusID plus the defaults the load appended.
            Assert.Equal(8, lines.Count(line => line.Contains(" = ")));
            Assert.Contains("ToggleSprintKey = CapsLock", lines);
            Assert.Contains("ToggleOnStamina = 50", lines);
            Assert.Equal(7, Plugin.nexusID.Value);
        }

        [Fact]
        public void OnlyTheConfiguredKeyToggles()
        {
            ZInput.instance = new ZInput();
            Plugin.ToggleSprintKey.Value = "Tab";
            player.Start();
            // A second Start on the same input is expected not to fail, though AddButton throws
            // for a name that is already bound.
            player.Start();
            Frames(1, KeyCode.CapsLock);
            Assert.False(Plugin.ToggleRun);
            Frames(1, KeyCode.Tab);
            // Another player's Update is expected to leave the toggle as it is.
            new Player().Update();
            Assert.True(Plugin.ToggleRun);

            ZInput.instance = new ZInput();
            Plugin.ToggleSprintKey.Value = "capslock";
            player.Start();
            Plugin.ToggleSprintKey.Value = "";
            player.Start();
            Frames(1, KeyCode.CapsLock);
            Assert.True(Plugin.ToggleRun);
        }

        [Fact]
        public void ToggleRunsUntilRunIsHeldOrMovingStops()
        {
            Frames(1, KeyCode.CapsLock);
            Assert.True(player.Running);
            // With NotMovingToggle off, one frame without moving keeps the toggle on.
            Frames(1, move: false);
            Assert.True(Plugin.ToggleRun);
            Frames(1, run: true);
            Frames(1);
            Assert.False(Plugin.ToggleRun);
            Assert.False(player.Running);

            Plugin.NotMovingToggle.Value = true;
            Frames(1, KeyCode.CapsLock);
            Frames(1, move: false);
            Assert.False(Plugin.ToggleRun);
        }

        [Fact]
        public void StaminaPausesResumesOrEndsSprint()
        {
            Plugin.ToggleOffStamina.Value = 20f;
            Frames(1, KeyCode.CapsLock);
            player.Stamina = 19f;
            // Stamina 19 is below the off level of 20, so the run pauses; 49 stays paused until
            // the on level of 50 is reached.
            Frames(1);
            Assert.False(player.Running);
            player.Stamina = 49f;
            Frames(1);
            Assert.False(player.Running);
            player.Stamina = 50f;
            Frames(1);
            Assert.True(player.Running);

            Plugin.ToggleOnStamina.Value = 0f;
            player.Stamina = 19f;
            // When the on level is 0, dropping below the off level ends the toggle instead of
            // pausing it.
            Frames(1);
            Assert.False(Plugin.ToggleRun);

            Plugin.StaminaToggle.Value = false;
            Frames(1, KeyCode.CapsLock);
            player.Stamina = 0f;
            Frames(1);
            Assert.True(player.Running);
        }

        [Fact]
        public void TimedToggleEndsSprintAndRestartsWhenSwitchedOn()
        {
            Plugin.TimedToggle.Value = true;
            Plugin.ToggleTime.Value = 2f;
            // Twenty presses end with the toggle off; the next press starts the timer from zero.
            Frames(20, KeyCode.CapsLock);
            Frames(1, KeyCode.CapsLock);
            // The press frame plus 19 makes 2.0 s at 0.1 s a frame; two more frames pass the 2 s
            // limit.
            Frames(19);
            Assert.True(Plugin.ToggleRun);
            Frames(2);
            Assert.False(Plugin.ToggleRun);
        }
    }
}
