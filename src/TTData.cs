using UnityEngine;

[System.Serializable]
public class TTData
{
	public const int CARDS_PER_UNIT = 5;

	/// <summary>
	/// The boss selected in the map.
	/// </summary>
	public int SelectedBoss;
	/// <summary>
	/// The furthest boss unlocked.
	/// </summary>
	public int UnlockedBoss;

    public int[] Deck = new int[5];
    public int UnlockedCards = 5;
    public bool[] UnlockedCardIndexStore = new bool[100];


	public bool[] UnlockedCardIndex 
	{
		get
		{
			if (this.UnlockedCardIndexStore == null)
			{
                this.UnlockedCardIndexStore = new bool[100];
            }
			return this.UnlockedCardIndexStore;
		}
	}


}
