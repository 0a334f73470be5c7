/*
 * Picks one child audio event by weighted random choice and plays it on the given source.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Audio Events/Composite")]
public class CompositeAudioEvent : AudioEvent
{
    [System.Serializable]
    public struct CompositeEntry
    {
        public AudioEvent Event;
        public float      Weight;
    }
    
    public CompositeEntry[] Entries;


    public override void Play(AudioSource source)
    {
        float totalWeight = 0;
        for (int i = 0; i < Entries.Length; i++)
        {
            totalWeight += Entries[i].Weight;
        }


        // With no entries, or all weights zero, nothing is played.
        float randomWeight = Random.Range(0, totalWeight);
        for (int i = 0; i < Entries.Length; i++)
        {
            // Subtracting each weight until the roll fits picks entry i with probability
            // weight/total. For example, with weights 1 and 3 and a roll of 2.5, the first is
            // skipped (1.5 left) and the second plays.
            if (randomWeight > Entries[i].Weight)
            {
                randomWeight -= Entries[i].Weight;
            }
            else
            {
                Entries[i].Event.Play(source);
                return;
            }
        }
    }
}
