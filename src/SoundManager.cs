using UnityEngine;

/// <summary>
/// Plays the app's background music and sound effects
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;
    public AudioSource bgMusicSource;
    public AudioSource sfxSource;
    public AudioClip clickSound;
    public AudioClip chipSound;
    public AudioClip diceRollSound;
    public AudioClip startBettingSound;
    public AudioClip stopBettingSound;
    public AudioClip[] soundClips;

    void Awake()
    {
        instance = this;
    }

    public void ToggleBgMusic(bool isPlay)
    {
        if (isPlay)
        {
            // Play is skipped while already playing, since it would restart the track.
            if (!bgMusicSource.isPlaying)
                bgMusicSource.Play();
        }
        else
        {
            bgMusicSource.Stop();
        }
    }

    public void PlayClickSound()
    {
        // PlayOneShot layers clips on the same source, so effects overlap instead of cutting each
        // other off.
        sfxSource.PlayOneShot(clickSound);
    }

    public void PlaySound(Sounds sound)
    {
        // A sound with no clip at its index stays silent instead of throwing.
        if ((int)sound < soundClips.Length)
            sfxSource.PlayOneShot(soundClips[(int)sound]);
    }

    public void PlaychipSound()
    {
        sfxSource.PlayOneShot(chipSound);
    }

    public void playdice_rollsound()
    {
        sfxSource.PlayOneShot(diceRollSound);
    }

    public void Play_startbetting_TXT_Sound()
    {
        sfxSource.PlayOneShot(startBettingSound);
    }

    public void Play_stopbetting_TXT_Sound()
    {
        sfxSource.PlayOneShot(stopBettingSound);
    }
}
