/*
 * A ScriptableObject asset holding card types, the card pool and two point sprites. When the asset
 * is enabled, each pool card gets its CardType from types by its type index. Cards with a negative
 * id are given new ids above the largest existing one, and CardById and Unlockables then look
 * cards up by those ids.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[CreateAssetMenu(fileName = "CardData", menuName = "Data/Card data")]
public class CardData : ScriptableObject
{
    [System.Serializable]
    public class Card
    {
        public string name;
        public int value;
        public Sprite image;
        public int type;

        [System.NonSerialized]
        public CardType cardType;
        public bool newCard;
        public int id = -1;

        public bool activityUnlockable = true;
    }

    [System.Serializable]
    public class Deck
    {
        public Card[] cards;
    }

    [System.Serializable]
    public class CardType
    {
        public string name;
        public Sprite disabled;
        public Sprite player1;
        public Sprite player2;
    }

    public CardType[] types;
    public Card[] pool;
    public Sprite pointImage1;
    public Sprite pointImage2;

    /// <summary>
    /// Cards of the pool, past the first five, that no boss gives as a gift.
    /// </summary>
    public List<Card> Unlockables(BossData BossData)
    {
        List<Card> list = new List<Card>();
        for (int i = 0; i < pool.Length; i++)
        {
            // The first five pool entries are never listed, whatever their gift status.
            if (i < 5) continue;
            if (BossData.bosses.FirstOrDefault(b => pool[i].id == b.cardGift) == null)
                list.Add(pool[i]);
        }
        return list;
    }

    public Card CardById(int id)
    {
        // Throws if no pool card has this id, because First is used rather than FirstOrDefault.
        return pool.First(c => id == c.id);
    }

    private void OnEnable()
    {
        int max = 0;
        foreach (var card in pool)
        {
            // A type index outside the types array throws here.
            card.cardType = types[card.type];
            if (card.id > max)
            {
                max = card.id;
            }
        }
        // Example: ids 3, -1, 7, -1 give max 7, so the two unset cards become 8 and 9.
        max++;
        foreach (var card in pool)
        {
            if (card.id < 0)
            {
                card.id = max;
                max++;
            }
        }
    }
}
