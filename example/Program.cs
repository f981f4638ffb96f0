// Plays the host's part: loads the plug-in as BepInEx does, then runs a frame a line, as README.md says.
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using ToggleSprint;
using UnityEngine;

// Awake is non-public, so it is called by reflection on a fresh Plugin, as the loader would do.
typeof(Plugin).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new Plugin(), null);
Player player = Player.m_localPlayer = new Player();
player.Start();
// Each frame lasts 0.1 s, so stamina falls 2 points a running frame and regains 1 otherwise.
Time.deltaTime = 0.1f;
int frame = 0;
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // A word such as x5 repeats the line's frame five times; without one it runs once.
    Match repeat = Regex.Match(line, @"\bx(\d+)\b");
    int times = repeat.Success ? int.Parse(repeat.Groups[1].Value) : 1;
    // The first word that names a KeyCode is pressed; with none, FirstOrDefault gives
    // KeyCode.None.
    KeyCode key = words.Where(word => Enum.IsDefined(typeof(KeyCode), word)).Select(Enum.Parse<KeyCode>).FirstOrDefault();
    for (int i = 0; i < times; i++)
    {
        // Each frame sets the key, then calls Update, then SetControls, in that order.
        ZInput.instance.KeyDown = key;
        player.Update();
        player.SetControls(words.Contains("move") ? new Vector3(0f, 0f, 1f) : Vector3.zero, words.Contains("run"));
        Console.WriteLine($"{++frame} toggle {(Plugin.ToggleRun ? "on" : "off")} runs {(player.Running ? "yes" : "no")} stamina {player.GetStaminaPercentage() * 100:0}%");
    }
}
