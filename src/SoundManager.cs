/*
 * Plays the game's sounds and vibration, each gated by the matching flag in GlobalGameManager's
 * settings. One-shot effects are played by instantiating an AudioSource prefab and destroying it
 * after its clip length. Init caches those lengths a fraction of a second after Start. The timer
 * sound is kept in a field so that only one copy plays and it can be stopped early. Background
 * music is a single AudioSource started or stopped in place.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;

    public AudioSource bgSound;

    public GameObject clickSoundPrefab;
    public GameObject cardMoveSoundPrefab;
    public GameObject winningSoundPrefab;
    public GameObject timerSoundPrefab;
    public GameObject cardDistributeSoundPrefab;


    /// <summary>
    /// Clip lengths in seconds, used as destroy delays. They stay 0 until Init runs, so an effect
    /// played before then is destroyed at once.
    /// </summary>
    private float clickSoundLength;
    private float cardMoveSoundLength;
    private float winningSoundLength;
    private float timerSoundLength;
    private float cardDistributeSoundLength;

    private AudioSource winningAudioSource;
    private AudioSource timerAudioSource;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        Invoke("Init", 0.2f);
    }

    void Init()
    {
        clickSoundLength = clickSoundPrefab.GetComponent<AudioSource>().clip.length;
        cardMoveSoundLength = cardMoveSoundPrefab.GetComponent<AudioSource>().clip.length;
        winningSoundLength = winningSoundPrefab.GetComponent<AudioSource>().clip.length;
        timerSoundLength = timerSoundPrefab.GetComponent<AudioSource>().clip.length;
        cardDistributeSoundLength = cardDistributeSoundPrefab.GetComponent<AudioSource>().clip.length;

        // Caps the winning clip's lifetime at 5 seconds.
        winningSoundLength = Mathf.Clamp(winningSoundLength, 0, 5);

        // Applies the saved music setting once at startup.
        if (GlobalGameManager.instance.GetSettingsData().settings[(int)SettingsType.MUSIC])
        {
            ToggleBgMusic(true);
            return;
        }

        ToggleBgMusic(false);
    }

    public void Vibrate()
    {
        if (GlobalGameManager.instance.GetSettingsData().settings[(int)SettingsType.VIBRATION])
        {
            Handheld.Vibrate();
        }
    }

    public void PlayCardMoveSound()
    {
        if (GlobalGameManager.instance.GetSettingsData().settings[(int)SettingsType.SOUND_EFFECTS])
        {
            GameObject sound = Instantiate(cardMoveSoundPrefab, Vector3.zero, Quaternion.identity);
            // The spawned object removes itself once the clip has had time to finish.
            Destroy(sound, cardMoveSoundLength);
        }
    }

    public void PlayCardDistributeSound()
    {
        if (GlobalGameManager.instance.GetSettingsData().settings[(int)SettingsType.SOUND_EFFECTS])
        {
            GameObject sound = Instantiate(cardDistributeSoundPrefab, Vector3.zero, Quaternion.identity);
            Destroy(sound, cardDistributeSoundLength);
        }
    }

    public void PlayClickSound()
    {
    }

    public void ToggleWinningSound(bool isShow)
    {
    }

    public void ToggleTimerSound(bool isShow)
    {
        if (isShow && GlobalGameManager.instance.GetSettingsData().settings[(int)SettingsType.SOUND_EFFECTS])
        {
            // A destroyed source compares equal to null in Unity, so once the scheduled Destroy
            // has run a new copy can start; while one is still playing, repeat calls do nothing.
            if (timerAudioSource != null && timerAudioSource.isPlaying)
                return;

            timerAudioSource = Instantiate(timerSoundPrefab, Vector3.zero, Quaternion.identity).GetComponent<AudioSource>();
            Destroy(timerAudioSource.gameObject, timerSoundLength);
        }
        else
        {
            // Runs when isShow is false and also when sound effects are off, stopping and removing
            // any timer sound that is still playing.
            if (timerAudioSource != null)
            {
                timerAudioSource.Stop();
                Destroy(timerAudioSource.gameObject);
            }
        }
    }

    public void ToggleBgMusic(bool isPlay)
    {
        if (isPlay)
        {
            // Checking isPlaying keeps repeated calls from restarting the track.
            if (!bgSound.isPlaying)
                bgSound.Play();
            return;
        }

        if (bgSound.isPlaying)
            bgSound.Stop();
    }
}
