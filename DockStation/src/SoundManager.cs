/*
 * Plays game sounds and music through two audio sources and keeps their on/off state. Effects go
 * through this object's AudioSource with PlayOneShot, so they can overlap, while asMusic plays one
 * clip at a time. Enabling is done by setting volume to 1 or 0. SaveData and LoadData store and
 * restore those volumes in PlayerPrefs and sync the toggles on load. Other classes reach it
 * through the static inst set in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Both keys store a volume value, not a boolean.
    /// </summary>
    private const string PPKEY_SOUND = "SoundManager_sound_enable"; // Хранит состояние проигрывания звуков
    private const string PPKEY_MUSIC = "SoundManager_music_enable"; // Хранит состояние музыки

    public static SoundManager inst;

    AudioSource asGeeneral;
    public AudioSource asMusic;

    #region AudioClip
    public AudioClip ac_Simple_Click;
    public AudioClip ac_Lobby_Click;
    public AudioClip ac_Bet_Click;
    public AudioClip ac_Bonus_Click;
    public AudioClip ac_Spin_Click;
    public AudioClip ac_Shop_Click;
    public AudioClip ac_Main_Music;
    public AudioClip ac_Roulette_Music;
    public AudioClip ac_Wheel;
    public AudioClip ac_GetMoney;

    public AudioClip ac_Buy_Click;

    public AudioClip ac_BigWin_Popup;
    public AudioClip ac_Bonus_Popup;
    public AudioClip ac_Scatter_Popup;
    public AudioClip ac_5OfKind_Popup;

    public Toggle tglMusicEnable, tglSoundEnable;

    #endregion

    void Awake()
    {
        inst = this;
        asGeeneral = GetComponent<AudioSource>();
    }

    public void Simple_Click()
    {
        asGeeneral.PlayOneShot(ac_Simple_Click);
    }

    public void Lobby_Click()
    {
        asGeeneral.PlayOneShot(ac_Lobby_Click);
    }

    public void Bet_Click()
    {
        asGeeneral.PlayOneShot(ac_Bet_Click);
    }

    public void Bonus_Click()
    {
        asGeeneral.PlayOneShot(ac_Bonus_Click);
    }

    public void Spin_Click()
    {
        asGeeneral.PlayOneShot(ac_Spin_Click);
    }

    public void Shop_Click()
    {
        asGeeneral.PlayOneShot(ac_Shop_Click);
    }

    public void BigWin_Popup()
    {
        asGeeneral.PlayOneShot(ac_BigWin_Popup);
    }

    public void Bonus_Popup()
    {
        asGeeneral.PlayOneShot(ac_Bonus_Popup);
    }

    public void Scatter_Popup()
    {
        asGeeneral.PlayOneShot(ac_Scatter_Popup);
    }

    public void FiveOfKind_Popup()
    {
        asGeeneral.PlayOneShot(ac_5OfKind_Popup);
    }

    public void Wheel_Rotate()
    {
        asGeeneral.PlayOneShot(ac_Wheel);
    }

    public void GetMoney()
    {
        asGeeneral.PlayOneShot(ac_GetMoney);
    }

    public void Music_Main_Play()
    {
        asMusic.clip = ac_Main_Music;
        // Restarts the main music even when it is already playing.
        asMusic.Play();
    }

    public void Music_Roulette_Play()
    {
        asMusic.clip = ac_Roulette_Music;
        // Play is skipped while the source is already playing.
        if (!asMusic.isPlaying) asMusic.Play();
    }

    public void Music_Stop()
    {
        asMusic.Stop();
    }

    public void SetEnable_Music(bool value)
    {
        // Muting by volume leaves the music running silently, so it carries on from where it is
        // when enabled again.
        asMusic.volume = value ? 1f : 0f;
    }

    public void SetEnable_Sound(bool value)
    {
        asGeeneral.volume = value ? 1f : 0f;
    }


    public void SaveData()
    {
        PlayerPrefs.SetFloat(PPKEY_MUSIC, asMusic.volume);
        PlayerPrefs.SetFloat(PPKEY_SOUND, asGeeneral.volume);

        PlayerPrefs.Save();
    }

    public void LoadData()
    {
        // Defaults to 1, so sound starts enabled before anything has been saved.
        float vol = PlayerPrefs.GetFloat(PPKEY_MUSIC, 1f);
        asMusic.volume = vol;
        // Any nonzero stored volume shows the toggle as on.
        tglMusicEnable.isOn = vol == 0 ? false : true;

        vol = PlayerPrefs.GetFloat(PPKEY_SOUND, 1f);
        asGeeneral.volume = vol;
        tglSoundEnable.isOn = vol == 0 ? false : true;
    }
}
