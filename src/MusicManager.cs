using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the music profile of the scenes through one AudioSource; musicProfile is the one playing
/// (null once faded out).
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class MusicManager : MonoBehaviour
{
    public MusicProfile musicProfile;
    AudioSource audioSource;
    Coroutine fade;

    AudioSource Source => audioSource ? audioSource : audioSource = GetComponent<AudioSource>();

    /// <summary>
    /// Starts the profile's clip from its beginning, unless that profile is already playing.
    /// </summary>
    public void Play(MusicProfile profile)
    {
        if (profile == musicProfile && Source.isPlaying)
            return;
        StopFade();
        musicProfile = profile;
        Source.clip = profile.clip;
        Source.volume = profile.volume;
        Source.loop = profile.loop;
        Source.Play();
    }

    /// <summary>
    /// Lowers the volume to 0 over the given seconds, then stops the music.
    /// </summary>
    public void FadeOut(float duration)
    {
        StopFade();
        musicProfile = null;
        fade = StartCoroutine(FadeOutRoutine(duration));
    }

    IEnumerator FadeOutRoutine(float duration)
    {
        float startVolume = Source.volume;
        for (float time = 0; time < duration; time += Time.deltaTime)
        {
            Source.volume = Mathf.Lerp(startVolume, 0, time / duration);
            yield return null;
        }
        Source.volume = 0;
        Source.Stop();
        fade = null;
    }

    void StopFade()
    {
        if (fade != null)
            StopCoroutine(fade);
        fade = null;
    }
}
