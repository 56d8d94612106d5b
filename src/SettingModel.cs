using UnityEngine;

/// <summary>
/// Player settings kept in PlayerPrefs, keyed by Application.dataPath like LoginView's keys.
/// Defaults: music, sound and held-spore repeat on; button sizes 0.5 (scale 1) and alpha 1, the
/// values SettingView's reset restores.
/// </summary>
public class SettingModel : BaseModel<SettingModel>
{
    public float BtnAlpha
    {
        get { return PlayerPrefs.GetFloat(GetKey("BtnAlpha"), 1f); }
        set { PlayerPrefs.SetFloat(GetKey("BtnAlpha"), value); }
    }

    public float SplitSize
    {
        get { return PlayerPrefs.GetFloat(GetKey("SplitSize"), 0.5f); }
        set { PlayerPrefs.SetFloat(GetKey("SplitSize"), value); }
    }

    public float SporeSize
    {
        get { return PlayerPrefs.GetFloat(GetKey("SporeSize"), 0.5f); }
        set { PlayerPrefs.SetFloat(GetKey("SporeSize"), value); }
    }

    public bool IsMusicCheck()
    {
        return PlayerPrefs.GetInt(GetKey("MusicCheck"), 1) == 1;
    }

    public bool IsSoundCheck()
    {
        return PlayerPrefs.GetInt(GetKey("SoundCheck"), 1) == 1;
    }

    public bool IsSporeCheck()
    {
        return PlayerPrefs.GetInt(GetKey("SporeCheck"), 1) == 1;
    }

    /// <summary>
    /// A change stops the music or starts the current track again.
    /// </summary>
    public void SetMusicCheck(bool isCheck)
    {
        if (isCheck == IsMusicCheck())
        {
            return;
        }
        PlayerPrefs.SetInt(GetKey("MusicCheck"), isCheck ? 1 : 0);
        SoundManager.PlayMusic(SoundManager.musicId);
    }

    public void SetSoundCheck(bool isCheck)
    {
        PlayerPrefs.SetInt(GetKey("SoundCheck"), isCheck ? 1 : 0);
    }

    public void SetSporeCheck(bool isCheck)
    {
        PlayerPrefs.SetInt(GetKey("SporeCheck"), isCheck ? 1 : 0);
    }

    private static string GetKey(string name)
    {
        return Application.dataPath + ":" + name;
    }
}
