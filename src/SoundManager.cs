using System.IO;
using Com.Data;
using UnityEngine;

/// <summary>
/// Music and sound effects, played through AudioSources on World.driver's GameObject. An id is a
/// TSound row whose path names a clip of the sound bundle (asset name = file name without
/// extension). Music loops; the music and sound switches of SettingModel are obeyed.
/// </summary>
public static class SoundManager
{
    public static AssetBundle assetBundle;

    /// <summary>
    /// The track last asked for (0: none), restarted when the music switch is turned on.
    /// </summary>
    public static int musicId;

    private static AudioSource musicSource;
    private static AudioSource soundSource;

    public static void Init()
    {
        GameObject go = World.driver.gameObject;
        musicSource = go.AddComponent<AudioSource>();
        musicSource.loop = true;
        soundSource = go.AddComponent<AudioSource>();
    }

    /// <summary>
    /// Id 0 stops the music; with the music switch off nothing plays.
    /// </summary>
    public static void PlayMusic(int id)
    {
        musicId = id;
        if (musicSource == null)
        {
            return;
        }
        musicSource.Stop();
        if (id == 0 || !SettingModel.Instance.IsMusicCheck())
        {
            return;
        }
        AudioClip clip = LoadClip(id);
        if (clip != null)
        {
            musicSource.clip = clip;
            musicSource.Play();
        }
    }

    public static void PlaySound(int id)
    {
        if (soundSource == null || !SettingModel.Instance.IsSoundCheck())
        {
            return;
        }
        AudioClip clip = LoadClip(id);
        if (clip != null)
        {
            soundSource.PlayOneShot(clip);
        }
    }

    /// <summary>
    /// Releases the audio of an entity that leaves (EntityLeave) or of all entities when the map
    /// changes (RemoveEnityAudio). No code binds audio to an entity, so there is none to release.
    /// </summary>
    public static void EntityLeave(uint id)
    {
    }

    public static void RemoveEnityAudio()
    {
    }

    /// <summary>
    /// From the sound bundle, or from Resources (AssetBundle/Sound/) before the bundle is there.
    /// </summary>
    private static AudioClip LoadClip(int id)
    {
        TSound sound = TSound.GetData(id);
        if (sound == null || string.IsNullOrEmpty(sound.path))
        {
            OutLog.Error("SoundManager", "no sound id=" + id);
            return null;
        }
        AudioClip clip = assetBundle != null
            ? assetBundle.LoadAsset<AudioClip>(Path.GetFileNameWithoutExtension(sound.path))
            : ResManager.Instance.LoadSound(sound.path) as AudioClip;
        if (clip == null)
        {
            OutLog.Error("SoundManager", "no clip " + sound.path + " for sound id=" + id);
        }
        return clip;
    }
}
