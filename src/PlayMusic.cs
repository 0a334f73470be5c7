/*
 * Starts its clip through AudioManager, on Start if asked to. It can also blend the active mixer
 * toward a weighted set of snapshots over the same transition time. Stop hands off to
 * AudioManager.
 */
using UnityEngine.Audio;
using UnityEngine;
using RhoTools.Audio;

public class PlayMusic : MonoBehaviour
{
    [SerializeField]
    private AudioClip _music;
    
    [SerializeField]
    private float _transitionTime = 1;

    [SerializeField]
    private bool                    _useSnapshots;
    [SerializeField]
    private AudioMixerSnapshot[]    _snapshots;
    [SerializeField]
    private float[]                 _weights;

    [SerializeField]
    private bool _playOnWake;

    private void Start()
    {
        if(!_playOnWake)
        {
            return;
        }
        Play();
    }

    public void Play()
    {
        AudioManager.PlayMusic(_music, _transitionTime);
        if (_useSnapshots)
        {
            // Snapshots and weights are paired by index, so both arrays must have matching
            // lengths.
            AudioManager.Inst.ActiveAudioMixer.TransitionToSnapshots(_snapshots, _weights, _transitionTime);
        }
    }

    public void Stop()
    {
        AudioManager.StopMusic();
    }

}
