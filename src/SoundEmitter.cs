/*
 * Alternates between emitting and silent windows of soundWaveLength seconds once soundStartDelay
 * has passed, and Modulators poll GetIsEmitting. At the start of each emitting window, the clip
 * that is already playing jumps to a random point. A coroutine then fades the volume up toward
 * targetVolume, which the Player sets when near, and afterwards fades it down for one second.
 */
using System.Collections;
using UnityEngine;

public class SoundEmitter : MonoBehaviour
{
    public SoundType soundType;
    public float soundStartDelay;
    [Tooltip("Both duration and \"cooldown\" of a sound emitter")]
    public float soundWaveLength;
    
    private bool isEmitting = false;
    private bool isPlaying = false;
    private float lastEmissionTime;

    [HideInInspector]
    public float targetVolume = 0f;

    private bool fadeIn = false;
    private bool fadeOut = false;

    private float timerStart = 0;
    private bool startTimer = false;

    private AudioSource audioSource;

    public enum SoundType
    {
        GREEN,
        BLUE,
        PINK
    }

    private void Start()
    {
        audioSource = GetComponent<AudioSource>();
        audioSource.Play();

        isEmitting = false;
        isPlaying = false;
        lastEmissionTime = -soundWaveLength;
    }

    private void Update()
    {
        if (!startTimer && timerStart >= soundStartDelay)
        {
            startTimer = true;
        }
        else
        {
            timerStart += Time.deltaTime;
        }

        // With soundWaveLength 2 and a first start at time t, emission runs from t to t+2, stops
        // until t+4, then restarts. The check below sees zero elapsed time on the starting frame,
        // so it does not stop at once.
        if (!isEmitting && startTimer && Time.time - lastEmissionTime >= soundWaveLength)
        {
            isEmitting = true;
            lastEmissionTime = Time.time;
        }

        if (isEmitting && Time.time - lastEmissionTime >= soundWaveLength)
        {
            isEmitting = false;
            lastEmissionTime = Time.time;
        }

        if (isEmitting && !isPlaying)
        {
            PlayEmitterSound();
        }

        if (fadeIn && audioSource.volume < targetVolume)
        {
            print("Increasing volume");
            audioSource.volume += Time.deltaTime;
        }
        if (fadeOut && audioSource.volume > 0)
        {
            print("Decreasing volume");
            audioSource.volume -= Time.deltaTime;
        }
    }

    private void PlayEmitterSound()
    {
        isPlaying = true;
        // The range leaves room for a full window: a 10 s clip with 2 s windows starts somewhere
        // between 0 and 8 s.
        audioSource.time = Random.Range(0, audioSource.clip.length - soundWaveLength);
        StartCoroutine(PlaySound());
    }

    IEnumerator PlaySound()
    {
        fadeIn = true;

        yield return new WaitForSeconds(soundWaveLength);

        fadeIn = false;
        fadeOut = true;
        isPlaying = false;

        yield return new WaitForSeconds(1);

        fadeOut = false;
    }

    public bool GetIsEmitting()
    {
        return isEmitting;
    }
}
