using System;
using UnityEngine;

/// <summary>
/// Plays the sound effects and the outro through the AudioSource on its object. Silent while
/// GameManager has muted the game.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public enum SoundType
    {
        UI_Button_Back,
        UI_Select,
        UI_WooshIn,
        PresentAwardMedium
    }

    public static AudioManager instance;

    /// <summary>
    /// Indexed by SoundType.
    /// </summary>
    public AudioClip[] soundEffects = new AudioClip[Enum.GetValues(typeof(SoundType)).Length];
    public AudioClip outro;

    AudioSource source;

    void Awake()
    {
        instance = this;
        source = GetComponent<AudioSource>();
    }

    void Update()
    {
        // Muting also silences what is already playing, such as the outro.
        source.mute = GameManager.muted;
    }

    public void PlaySoundEffect(SoundType type)
    {
        if (GameManager.muted)
            return;
        source.PlayOneShot(soundEffects[(int)type]);
    }

    /// <summary>
    /// Plays the outro music, once or looped.
    /// </summary>
    public void PlayOutro(bool loop)
    {
        source.clip = outro;
        source.loop = loop;
        source.mute = GameManager.muted;
        source.Play();
    }
}
