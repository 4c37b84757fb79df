/*
 * Plays interface sounds as one-shots, so several may overlap, through one AudioSource that the
 * singleton's own object gains on the first call.
 */
using UnityEngine;
using XHFrameWork;

/// <summary>
/// Plays the screens' sounds, clip "Audio/UI/&lt;UIAudioType name&gt;".
/// </summary>
public class UIAudioManager : DDOLSingleton<UIAudioManager>
{
    public enum UIAudioType
    {
        ThrowBall,
        ThrowCandy,
        CatchSucc,
        FightSucc,
        FightFail,
        Punch,
    }

    private AudioSource _source;

    public void PlayUISound(UIAudioType type, float volume)
    {
        if (_source == null)
            _source = gameObject.AddComponent<AudioSource>();
        _source.PlayOneShot(Resources.Load<AudioClip>("Audio/UI/" + type.ToString()), volume);
    }
}
