/*
 * Plays a sound for each focus change of the attached GazeListener, with separate clips for taking
 * focus, losing it, and losing it for the listener and all its children. Every signal starts a
 * coroutine that fades out whatever is playing before starting the new clip at the volume the
 * AudioSource had at Start.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(GazeListener), typeof(AudioSource))]
public class GazeAudioListener : MonoBehaviour
{
    [SerializeField]
    private float fadeOutDuration = 0.2f;


    [SerializeField]
    private AudioClip onTakeFocusClip;
    [SerializeField]
    private AudioClip onGazeOutClip;
    [SerializeField]
    private AudioClip onGazeOutRecursiveClip;


    private GazeListener listener;
    private AudioSource audioSource;
    private float audioIdentityVolume;
    private Tween audioTween;
    public bool Enabled = true;


    private void Start()
    {
        listener = GetComponent<GazeListener>();
        listener.TakeFocusSignal.AddListener(OnTakeFocus);
        listener.GazeOutSignal.AddListener(OnGazeOut);
        listener.GazeOutRecursiveSignal.AddListener(OnGazeOutRecursive);

        audioSource = GetComponentInChildren<AudioSource>();
        audioIdentityVolume = audioSource.volume;

        // If no focus clip is assigned, the clip already set on the AudioSource is used instead.
        if (onTakeFocusClip == null && audioSource.clip != null)
        {
            onTakeFocusClip = audioSource.clip;
        }
    }


    private void OnTakeFocus()
    {
        StartCoroutine(PlayAudioClip(onTakeFocusClip));
    }


    private void OnGazeOut()
    {
        StartCoroutine(PlayAudioClip(onGazeOutClip));
    }


    private void OnGazeOutRecursive()
    {
        StartCoroutine(PlayAudioClip(onGazeOutRecursiveClip));
    }


    private IEnumerator PlayAudioClip(AudioClip clip)
    {
        if (audioTween != null)
        {
            audioTween.Kill();
            audioTween = null;
        }

        // Fades to silence over fadeOutDuration and waits one more frame before stopping. The
        // volume is restored only when a new clip starts, so with Enabled false the source stays
        // at the faded volume.
        if (audioSource.isPlaying)
        {
            audioTween = audioSource.DOFade(0f, fadeOutDuration);
            yield return new WaitForSeconds(fadeOutDuration);
            yield return null;
        }
        if (audioSource.isPlaying)
        {
            audioSource.Stop();
        }

        if (Enabled)
        {
            audioSource.clip = clip;
            audioSource.volume = audioIdentityVolume;
            audioSource.Play();
        }

    }
}
