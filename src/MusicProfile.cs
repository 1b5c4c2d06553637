using UnityEngine;

/// <summary>
/// The music of a scene: the clip, its volume and whether it loops.
/// </summary>
[CreateAssetMenu(menuName = "Music Profile")]
public class MusicProfile : ScriptableObject
{
    public AudioClip clip;
    [Range(0, 1)] public float volume = 1;
    public bool loop = true;
}
