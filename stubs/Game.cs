// Stand-in for the game's Player and input: stamina and key presses, frame by frame, no engine behind them.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Player
{
    public static Player m_localPlayer;
    public float MaxStamina = 100f;
    public float Stamina = 100f;
    public bool Running;

    // The plug-in patches these three, so they must not be inlined.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetControls(Vector3 movedir, bool run)
    {
        Running = run && movedir != Vector3.zero;
        Stamina = Math.Clamp(Stamina + (Running ? -20f : 10f) * Time.deltaTime, 0f, MaxStamina);
    }

    public float GetStaminaPercentage()
    {
        return Stamina / MaxStamina;
    }
}

public class ZInput
{
    public static ZInput instance = new ZInput();

    // The key that went down in this frame; the host's frame loop sets it.
    public KeyCode KeyDown = KeyCode.None;

    private readonly Dictionary<string, KeyCode> buttons = new Dictionary<string, KeyCode>();

    // Throws for a name that is already bound.
    public void AddButton(string name, KeyCode key, float repeatDelay, float repeatInterval)
    {
        buttons.Add(name, key);
    }

    public static bool GetButtonDown(string name)
    {
        return instance.buttons.TryGetValue(name, out KeyCode key) && key == instance.KeyDown;
    }
}
