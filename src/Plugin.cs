/*
 * Adds a key that latches the character's run input on, by patching the Player class with Harmony.
 * Awake binds the settings and applies every nested patch. A Start prefix registers the key as an
 * input button, and an Update prefix flips the latch on each press and runs an optional timer. A
 * SetControls prefix then clears or pauses the latch by movement, stamina and the game's own run
 * input before merging it into run. The two static flags carry this state between the patches.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using System;
using UnityEngine;

namespace ToggleSprint
{
    [BepInPlugin(PluginInfo.PLUGIN_ID, PluginInfo.PLUGIN_NAME, PluginInfo.PLUGIN_VERSION)]
    [BepInProcess("valheim.exe")]
    [BepInProcess("valheim_server.exe")]
    public class Plugin : BaseUnityPlugin
    {
        public static ConfigEntry<int> nexusID;

        public static ConfigEntry<string> ToggleSprintKey;

        public static ConfigEntry<bool> NotMovingToggle;
        public static ConfigEntry<bool> StaminaToggle;
        public static ConfigEntry<float> ToggleOnStamina;
        public static ConfigEntry<float> ToggleOffStamina;
        public static ConfigEntry<bool> TimedToggle;
        public static ConfigEntry<float> ToggleTime;

        /// <summary>
        /// ToggleRun is the player's latched choice, and IsRun says whether stamina currently lets
        /// that choice apply; sprint is added only when both are true.
        /// </summary>
        public static bool ToggleRun = false;
        public static bool IsRun = false;

        private void Awake()
        {
            nexusID = Config.Bind("General", "NexusID", 283, "Nexus mod ID for updates");
            ToggleSprintKey = Config.Bind("General", "ToggleSprintKey", "CapsLock", "The keybind to toggle sprint.");
            NotMovingToggle = Config.Bind("General", "NotMovingToggle", false, "If true automaticly turn of sprint when not moving.");
            StaminaToggle = Config.Bind("General", "StaminaToggle", true, "If true automaticly turn of sprint when out of stamina.");
            // Stamina thresholds are given in percent and divided by 100 before comparison with
            // GetStaminaPercentage, so 50 becomes 0.5.
            ToggleOffStamina = Config.Bind("General", "ToggleOffStamina", 0f, "Stamina in percent to automaticly turn off sprint when lower.");
            ToggleOnStamina = Config.Bind("General", "ToggleOnStamina", 50f, "Stamina in percent to automaticly turn on sprint again when it was previously turned off due to lack of stamina. Set to 0 to deactivate.");
            TimedToggle = Config.Bind("General", "TimedToggle", false, "If true use a timer to automaticly turn of sprint.");
            ToggleTime = Config.Bind("General", "ToggleTime", 5f, "Time in seconds to automaticly turn of sprint.");
            
            new Harmony(PluginInfo.PLUGIN_ID).PatchAll();
        }

        [HarmonyPatch(typeof(Player), "SetControls")]
        private class Player_SetControls
        {
            private static void Prefix(Player __instance, ref bool run, Vector3 movedir)
            {
                // Precedence makes this (NotMovingToggle and no movement) or run, so using the
                // game's own run input also drops the latch.
                if (NotMovingToggle.Value && movedir == Vector3.zero || run)
                {
                    ToggleRun = false;
                }

                if (!StaminaToggle.Value)
                {
                    IsRun = ToggleRun;
                }
                else if(ToggleOnStamina.Value == 0)
                {
                    // With ToggleOnStamina at 0 nothing turns sprint back on, so low stamina
                    // clears the latch itself and the key must be pressed again.
                    if(__instance.GetStaminaPercentage() < ToggleOffStamina.Value / 100)
                    {
                        ToggleRun = false;
                        IsRun = false;
                    }
                }
                else
                {
                    // Here the latch is kept and only paused: with ToggleOffStamina 10 and
                    // ToggleOnStamina 50, sprint stops below 0.1 and resumes at 0.5 or above, and
                    // the gap keeps it from flickering.
                    if(IsRun && __instance.GetStaminaPercentage() < ToggleOffStamina.Value / 100)
                    {
                        IsRun = false;
                    }
                    else if(!IsRun && __instance.GetStaminaPercentage() >= ToggleOnStamina.Value / 100)
                    {
                        IsRun = ToggleRun;
                    }
                }

                // This can only force run on; a true run from the game is never turned off.
                run = run || IsRun && ToggleRun;
            }
        }

        [HarmonyPatch(typeof(Player), "Update")]
        private class Player_UpdateInput
        {
            /// <summary>
            /// Seconds the latch has stayed on since the last press that turned it on; it is reset
            /// only there.
            /// </summary>
            private static float toggleTimer = 0f;
            private static void Prefix(Player __instance)
            {
                // Every nearby player runs Update; only the local one reads the key and runs the timer.
                if (__instance != Player.m_localPlayer)
                    return;
                if (ZInput.GetButtonDown("ToggleSprint"))
                {
                    ToggleRun = !ToggleRun;
                    // A press also resyncs IsRun, which ends any stamina pause.
                    IsRun = ToggleRun;
                    if(ToggleRun)
                        toggleTimer = 0f;
                }

                if (TimedToggle.Value && ToggleRun)
                {
                    // Once the elapsed time reaches ToggleTime the latch is cleared, and the timer
                    // keeps its value until the next switch-on.
                    if (toggleTimer < ToggleTime.Value)
                    {
                        toggleTimer += Time.deltaTime;
                    }
                    else
                    {
                        ToggleRun = false;
                    }
                }
            }
        }

        [HarmonyPatch(typeof(Player), "Start")]
        private class Player_AddButtons
        {
            private static void Prefix()
            {
                // An empty key setting leaves the button unregistered.
                if (ToggleSprintKey.Value != "")
                {
                    try
                    {
                        // Enum.Parse is case-sensitive here, so the setting must match a KeyCode
                        // name such as CapsLock; a bad name throws, the exception is swallowed,
                        // and no button is added.
                        KeyCode keyCode = Enum.Parse<KeyCode>(ToggleSprintKey.Value);

                        ZInput.instance.AddButton("ToggleSprint", keyCode, 0f, 0f);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
