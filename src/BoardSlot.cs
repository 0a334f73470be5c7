/*
 * Exposes the card currently dropped on this slot, read through its Drop component, plus four
 * adjacent slots.
 */
using UnityEngine;

public class BoardSlot : MonoBehaviour
{
    public TTCard Card
    {
        get
        {
            Drag drag = GetComponent<Drop>().CurrentDrag;
            if (!drag)
                return null;
            return drag.GetComponent<TTCard>();
        }
    }

    public BoardSlot[] Adyacent = new BoardSlot[4];
}
