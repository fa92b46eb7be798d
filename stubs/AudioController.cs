// Stand-in for the ClockStone Audio Toolkit's AudioController (third-party), written for this project: no sound.
// It keeps track of what plays: a clip plays for its length (1 s by default; ids that begin "Music_" or end "_Lp"
// loop until stopped; SetClipLength overrides one id), in unscaled time. Ids beginning "Music_" are in category
// "Music", the rest in "SFX". Volumes are held.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AudioController
{
    public const float DefaultLength = 1f;

    private class Voice
    {
        public float endTime;       // unscaled time it ends; +inf = loops
        public float remaining;     // while paused: time left
        public bool paused;
    }

    private static readonly Dictionary<string, Voice> voices = new Dictionary<string, Voice>();
    private static readonly Dictionary<string, float> clipLengths = new Dictionary<string, float>();
    private static readonly Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();
    private static float globalVolume = 1f;
    private static float lastNow;

    #region Playback
    public static void Play(string _audioID)
    {
        if (string.IsNullOrEmpty(_audioID)) return;
        float now = Now();
        float length = LengthOf(_audioID);
        voices[_audioID] = new Voice { endTime = now + length, remaining = length };
    }

    /// <summary>True while the clip plays (not after it ended or was stopped, nor while paused).</summary>
    public static bool IsPlaying(string _audioID)
    {
        Now();
        Voice voice;
        return _audioID != null && voices.TryGetValue(_audioID, out voice) && !voice.paused;
    }

    public static void Stop(string _audioID)
    {
        Stop(_audioID, 0f);
    }

    public static void Stop(string _audioID, float _fadeOut)
    {
        if (_audioID != null) voices.Remove(_audioID);
    }

    /// <summary>Pauses what plays now; clips played afterwards are not paused.</summary>
    public static void PauseAll(float _fadeOut)
    {
        float now = Now();
        foreach (Voice v in voices.Values.Where(x => !x.paused))
        {
            v.remaining = v.endTime - now;
            v.paused = true;
        }
    }

    public static void UnpauseAll(float _fadeIn)
    {
        float now = Now();
        foreach (Voice v in voices.Values.Where(x => x.paused))
        {
            v.endTime = now + v.remaining;
            v.paused = false;
        }
    }
    #endregion

    #region Volumes
    public static void SetCategoryVolume(string _name, float _volume)
    {
        categoryVolumes[_name] = _volume;
    }

    public static void SetGlobalVolume(float _volume)
    {
        globalVolume = _volume;
    }

    public static float GetGlobalVolume()
    {
        return globalVolume;
    }
    #endregion

    #region Stand-in data

    /// <summary>Stops everything and restores default volumes and lengths.</summary>
    public static void Reset()
    {
        voices.Clear();
        clipLengths.Clear();
        categoryVolumes.Clear();
        globalVolume = 1f;
        lastNow = 0f;
    }

    private static float LengthOf(string _audioID)
    {
        float length;
        if (clipLengths.TryGetValue(_audioID, out length)) return length > 0f ? length : float.PositiveInfinity;
        return _audioID.StartsWith("Music_") || _audioID.EndsWith("_Lp") ? float.PositiveInfinity : DefaultLength;
    }

    /// <summary>Unscaled time; drops clips that ended. A clock gone backwards (the engine was reset) stops everything.</summary>
    private static float Now()
    {
        float now = Time.unscaledTime;
        if (now < lastNow) voices.Clear();
        lastNow = now;
        foreach (string id in voices.Where(p => !p.Value.paused && p.Value.endTime <= now).Select(p => p.Key).ToList()) voices.Remove(id);
        return now;
    }
    #endregion
}
