using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Named groups of sound clips; playing a group plays one of its clips, picked at random.
/// </summary>
[CreateAssetMenu(fileName = "NewSoundList", menuName = "Sound/Sound List")]
public class SoundList : ScriptableObject
{
    [Serializable]
    public class SoundGroup : INamed
    {
        public string name;
        public List<AudioClip> clips = new List<AudioClip>();
        public string Name => name;
    }

    public List<SoundGroup> soundGroups = new List<SoundGroup>();

    /// <summary>
    /// Plays a clip of the group through output on a source of its own, and ends when the clip
    /// has played. An unknown or empty group plays nothing.
    /// </summary>
    public async Task Play(string soundGroupName, AudioMixerGroup output)
    {
        if (!soundGroups.ContainsName(soundGroupName, out var group) || group.clips.Count == 0)
        {
            Debug.LogWarning("No sound in group " + soundGroupName + " of " + name);
            return;
        }
        var clip = group.clips[UnityEngine.Random.Range(0, group.clips.Count)];
        if (clip == null)
            return;

        var source = new GameObject("Sound " + soundGroupName).AddComponent<AudioSource>();
        source.clip = clip;
        source.outputAudioMixerGroup = output;
        source.Play();
        await UniTask.WaitForSeconds(clip.length);
        if (source)
            Destroy(source.gameObject);
    }
}

/// <summary>
/// A sound group of a SoundList, played through output.
/// </summary>
[Serializable]
public class SoundGroupReference
{
    public SoundList soundList;
    public string soundGroup;
    public AudioMixerGroup output;

    public void Play()
    {
        if (soundList != null)
            _ = soundList.Play(soundGroup, output);
    }
}
