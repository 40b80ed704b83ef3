/*
 * Plays one-shot clips two ways: PlaySound at the source object's position through
 * AudioSource.PlayClipAtPoint, and PlaySound2D through this object's own AudioSource, taken in
 * Awake.
 */
using UnityEngine;

public class SoundController : MonoBehaviour
{
    private AudioSource m_AudioSource;

    protected static SoundController s_Instance;
    public static SoundController Instance
    {
        get
        {
            if (s_Instance != null)
            {
                return s_Instance;
            }
            s_Instance = FindObjectOfType<SoundController>();
            return s_Instance;
        }
    }

    private void Awake()
    {
        m_AudioSource = GetComponent<AudioSource>();
    }

    public void PlaySound(AudioClip clip, GameObject source, float volume)
    {
        AudioSource.PlayClipAtPoint(clip, source.transform.position, volume);
    }

    public void PlaySound2D(AudioClip clip, GameObject source, float volume)
    {
        // Needs Awake to have filled m_AudioSource first.
        m_AudioSource.PlayOneShot(clip, volume);
    }
}
