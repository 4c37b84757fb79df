/*
 * Plays sound clips loaded from Resources by path, each as a one-shot through one shared
 * AudioSource.
 */
using UnityEngine;
using XHFrameWork;

/// <summary>
/// Plays the game's sound effects from Resources.
/// </summary>
public class AudioManager : DDOLSingleton<AudioManager>
{
    private AudioSource _source;

    public static AudioManager Main
    {
        get { return Instance; }
    }

    public void PlayNewSound(string path)
    {
        // The source is added on the first call only, and later calls reuse it.
        if (_source == null)
            _source = gameObject.AddComponent<AudioSource>();
        _source.PlayOneShot(Resources.Load<AudioClip>(path));
    }
}
