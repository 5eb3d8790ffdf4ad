/*
 * Plays sound effects and music on two AudioSources through one shared instance. Effects are
 * looked up by clip name in clipFx and played as one-shots, while music plays one clip at a time.
 * PauseFxAndMusic records which sources were playing and PlayFxAndMusic resumes only those, so the
 * pause call has to come first.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using NAudio.Wave;
using UnityEngine.UI;

public class SoundManager : MonoBehaviour {

    public static SoundManager instance;
    public AudioSource musicSource, fxSource;

    public List<AudioClip> clipFx;

    private bool boolPlayingFxSource;
    private bool boolPlayingMusicSource;

    private float clipLengthFX;
    private float clipLengthMusic;

    /// <summary>
    /// Unlike DemoSendNotify, the instance is not kept across scene loads; a duplicate removes only
    /// this component.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    public void PlayFxSound(string nameClip)
    {
        // Linear search: the first clip whose name matches is played, and an unknown name plays
        // nothing.
        for (int i = 0; i < clipFx.Count; i++)
        {
            if (clipFx[i].name.Equals(nameClip))
            {
                fxSource.PlayOneShot(clipFx[i]);
                Debug.Log("AaA");
                return;
            }
        }
    }

    /// <summary>
    /// Stops any current music, forces the volume to 1 and starts the new clip.
    /// </summary>
    public void PlayClip(AudioClip clip)
    {
        if (musicSource.isPlaying)
        {
            musicSource.Stop();
        }
        Debug.Log(clip.samples);
        Debug.Log("Clip.Leght" + clip.length);
        Debug.Log(musicSource.volume);
        musicSource.volume = 1;
        musicSource.clip = clip;
        musicSource.Play();
    }

    public void StopAudio()
    {
    }

    public void StopMusic()
    {
        musicSource.Stop();
    }
    public void StopfxMusic()
    {
        fxSource.Stop();
    }
    /// <summary>
    /// Both flags are overwritten on each call, so a second pause while already paused records
    /// false, and PlayFxAndMusic would then resume nothing.
    /// </summary>
    public void PauseFxAndMusic()
    {
        if (fxSource.isPlaying)
        {
            boolPlayingFxSource = true;
            fxSource.Pause();
        }
        else
        {
            boolPlayingFxSource = false;
        }

        if (musicSource.isPlaying)
        {
            boolPlayingMusicSource = true;
            musicSource.Pause();
        }
        else
        {
            boolPlayingMusicSource = false;
        }
    }

    /// <summary>
    /// The flags are not cleared here; without an earlier PauseFxAndMusic both are false and
    /// nothing resumes.
    /// </summary>
    public void PlayFxAndMusic()
    {
        if (boolPlayingFxSource)
        {
            // UnPause also resumes the paused one-shot effects, which Play would not.
            fxSource.UnPause();
        }
        if (boolPlayingMusicSource)
        {
            musicSource.Play();
        }
    }
}
