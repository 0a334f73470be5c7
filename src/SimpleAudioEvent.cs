/*
 * Plays one clip picked at random, with volume and pitch each rolled inside their configured
 * ranges. An empty clip list plays nothing.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Audio Events/Simple")]
public class SimpleAudioEvent : AudioEvent
{
    public AudioClip[]  clips;
    public RangedFloat  volume;
    [MinMaxRange(0, 2)]
    public RangedFloat  pitch;

    public override void Play(AudioSource source)
    {
        if (clips.Length == 0)
        {
            return;
        }

        // The integer Range excludes its upper bound, so every index it returns is valid.
        source.clip = clips[Random.Range(0, clips.Length)];
        source.volume = Random.Range(volume.minValue, volume.maxValue);
        source.pitch = Random.Range(pitch.minValue, pitch.maxValue);
        source.Play();
    }
}
