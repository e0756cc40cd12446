// Stand-in for the ClockStone Audio Toolkit (not available for this build): the scene's AudioController holds categories of audio items; playing one makes an AudioObject that is heard by no one and has played completely on the next frame.
using System.Collections.Generic;
using UnityEngine;

public class AudioController : MonoBehaviour
{
    public List<AudioCategory> AudioCategories = new List<AudioCategory>();
    public List<string> MusicPlaylist = new List<string>();

    static AudioController Instance { get { return FindObjectOfType<AudioController>(); } }

    public static AudioCategory GetCategory(string name)
    {
        var controller = Instance;
        return controller == null ? null : controller.AudioCategories.Find(c => c.Name == name);
    }

    public static float GetCategoryVolume(string name)
    {
        var category = GetCategory(name);
        return category == null ? 0f : category.Volume;
    }

    public static void SetCategoryVolume(string name, float volume)
    {
        var category = GetCategory(name);
        if (category != null) category.Volume = volume;
    }

    public static AudioItem AddToCategory(AudioCategory category, AudioClip clip, string audioID)
    {
        var item = new AudioItem { Name = audioID, Clip = clip };
        category.AudioItems.Add(item);
        return item;
    }

    public static AudioObject Play(string audioID)
    {
        var item = FindItem(audioID);
        if (item == null)
        {
            Debug.LogWarning("No audio item " + audioID);
            return null;
        }
        var audioObject = new GameObject("AudioObject " + audioID).AddComponent<AudioObject>();
        audioObject.audioItem = item;
        return audioObject;
    }

    public static AudioObject PlayMusicPlaylist()
    {
        var controller = Instance;
        // Only the first playlist entry is played, and the stub never moves to the next one; the
        // Audio Toolkit goes on through the playlist.
        return controller == null || controller.MusicPlaylist.Count == 0 ? null : Play(controller.MusicPlaylist[0]);
    }

    public static bool RemoveAudioItem(string audioID)
    {
        var controller = Instance;
        if (controller == null) return false;
        foreach (var category in controller.AudioCategories)
            if (category.AudioItems.RemoveAll(i => i.Name == audioID) > 0) return true;
        return false;
    }

    static AudioItem FindItem(string audioID)
    {
        var controller = Instance;
        if (controller == null) return null;
        foreach (var category in controller.AudioCategories)
        {
            var item = category.AudioItems.Find(i => i.Name == audioID);
            if (item != null) return item;
        }
        return null;
    }
}

public class AudioCategory
{
    public string Name;
    public float Volume = 1f;
    public List<AudioItem> AudioItems = new List<AudioItem>();
}

public class AudioItem
{
    public string Name;
    public AudioClip Clip;

    public void UnloadAudioClip()
    {
        if (Clip != null) Resources.UnloadAsset(Clip);
        Clip = null;
    }
}

public class AudioObject : MonoBehaviour
{
    public delegate void AudioEventDelegate(AudioObject audioObject);

    public AudioEventDelegate completelyPlayedDelegate;
    public AudioItem audioItem { get; internal set; }

    bool playedCompletely;

    void Update()
    {
        if (playedCompletely) return;
        playedCompletely = true;
        if (completelyPlayedDelegate != null) completelyPlayedDelegate(this);
    }

    public void DestroyAudioObject() { Destroy(gameObject); }
}
