using UnityEngine;

/// <summary>
/// Process-wide sound player; a second copy destroys itself in Start.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager instance = null;

    public float minPitch = 0.9f;
    public float maxPitch = 1.1f;

    private void Start()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void PlaySound(AudioClip audioClip, bool variedPitch)
    {
        PlaySound(audioClip, variedPitch, 1);
    }

    public void PlaySound(AudioClip audioClip, bool variedPitch, float volume)
    {
        // With variedPitch, pitch is uniform in [minPitch, maxPitch], for example between 0.9 and
        // 1.1.
        PlaySound(audioClip, variedPitch == false ? 1 : Random.Range(minPitch, maxPitch), volume);
    }

    public void PlaySound(AudioClip audioClip, float pitch, float volume)
    {
        // Each call adds a temporary AudioSource so sounds can overlap; it is removed once the
        // clip has played at that pitch, length / pitch seconds.
        AudioSource audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.clip = audioClip;
        audioSource.volume = volume;
        audioSource.pitch = pitch;
        audioSource.Play();
        Destroy(audioSource, audioClip.length / pitch);
    }
}
