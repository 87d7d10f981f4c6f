using UnityEngine;

/// <summary>
/// Plays the sound effects through the AudioSource on its object.
/// </summary>
public class SoundController : MonoBehaviour
{

    public static SoundController instance;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public void Play(AudioClip clip, float pitch, float volume)
    {
        AudioSource source = GetComponent<AudioSource>();
        source.pitch = pitch;
        source.PlayOneShot(clip, volume);
    }
}
