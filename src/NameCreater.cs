using System;
using System.Linq;
using UnityEngine;

/// <summary>Player names, from the lists in Resources/Names.txt and Resources/SensitiveWords.txt.</summary>
public static class NameCreater
{
    static string[] Lines(string file)
    {
        return Resources.Load<TextAsset>(file).text.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
    }

    /// <summary>The saved name, else a random one, which is saved.</summary>
    public static string GetPlayerName()
    {
        string name = PlayerPrefs.GetString("PlayerName");
        if (string.IsNullOrEmpty(name))
        {
            name = GetName(1)[0];
            SetPlayerName(name);
        }
        return name;
    }

    public static void SetPlayerName(string name)
    {
        PlayerPrefs.SetString("PlayerName", name);
    }

    /// <summary>n different random names.</summary>
    public static string[] GetName(int n)
    {
        return Lines("Names").OrderBy(x => UnityEngine.Random.Range(0f, 1f)).Take(n).ToArray();
    }

    public static bool CheckInSensitiveList(string text)
    {
        return Lines("SensitiveWords").Any(text.Contains);
    }
}
