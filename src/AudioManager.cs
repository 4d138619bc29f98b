/*
 * Plays and stops sounds by index into the sounds array through a static instance that Awake sets,
 * so the static calls work only after Awake has run; playing is skipped while the saved switch is
 * off.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;
    /// <summary>One source per sound id: 0 the background music.</summary>
    public AudioSource[] sounds;

    /// <summary>Kept in PlayerPrefs, on by default.</summary>
    public static bool SoundSwitch
    {
        get { return PlayerPrefs.GetInt("SoundSwitch", 1) == 1; }
        set { PlayerPrefs.SetInt("SoundSwitch", value ? 1 : 0); }
    }

    void Awake()
    {
        instance = this;
    }

    public static void PlaySound(int id, bool loop = false)
    {
        // Only starting is gated: Stop still works, so a looping sound started earlier keeps
        // playing until stopped.
        if (!SoundSwitch) return;
        instance.sounds[id].loop = loop;
        instance.sounds[id].Play();
    }

    public static void Stop(int id)
    {
        instance.sounds[id].Stop();
    }
}
