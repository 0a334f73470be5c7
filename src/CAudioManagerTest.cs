/*
 * Public methods that start one of two music clips with a shared fade time, or play one configured
 * sound event by index, all through AudioManager.
 */
using RhoTools.Audio;
using UnityEngine;

public class CAudioManagerTest : MonoBehaviour
{
    [SerializeField]
    private AudioClip _music1;
    [SerializeField]
    private AudioClip _music2;
    [SerializeField]
    private AudioEvent[] _fx;

    [SerializeField]
    private float _fadeTime = 2f;

    public void PlayMusic1()
    {
        AudioManager.PlayMusic(_music1, _fadeTime);
    }

    public void PlayMusic2()
    {
        AudioManager.PlayMusic(_music2, _fadeTime);
    }

    public void PlayFX(int aFX)
    {
        // Indices outside the array are ignored instead of throwing.
        if (aFX >= 0 && _fx.Length > aFX)
        {
            AudioManager.PlayFX(_fx[aFX], true);
        }
    }
}
