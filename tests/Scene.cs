using System;
using System.IO;
using System.Linq;
using UnityEngine;

// The game keeps static state: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Boots the scene on fresh PlayerPrefs and runs frames, as the host does.</summary>
public static class Scene
{
    /// <summary>before runs on the new PlayerPrefs, before Boot: what earlier sessions saved.</summary>
    public static void Boot(string channel = "", Action before = null)
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.GetTempFileName());
        Environment.SetEnvironmentVariable("TJ_CHANNEL", channel);
        TJCfg.adOpen = true;
        before?.Invoke();
        global::Boot.Start();
        Wait(0.2f);
    }

    public static void Wait(float seconds)
    {
        for (float t = 0; t < seconds; t += 1 / 30f)
            Engine.Step(1 / 30f);
    }

    public static TitleScene Title { get { return Find<TitleScene>(); } }
    public static Player Human { get { return GameCtrl.ListPlayers[0]; } }

    /// <summary>Free NPCs that Boot's map holds, moved onto a player as if it had run into them.</summary>
    public static void Feed(Player player, int count)
    {
        foreach (var npc in UnityEngine.Object.FindObjectsOfType<NPC>().Where(n => n.Master == null).Take(count))
            npc.transform.position = player.transform.position;
        Wait(0.1f);
    }

    public static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    /// <summary>What Debug printed while the action ran.</summary>
    public static string Output(Action action)
    {
        var old = Console.Out;
        var text = new StringWriter();
        Console.SetOut(text);
        try { action(); } finally { Console.SetOut(old); }
        return text.ToString();
    }
}
