/*
 * Holds one memory tile's data and face image, and reports hits on it through its 2D collider.
 * Flip shows or hides the card through its CardObject component, and the match overlay marks a
 * pair that is done.
 */
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;

public class MemoryCard : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer _image;
    [SerializeField]
    private GameObject _matchFront;

    MemoryManager.CardData _data;
    CardObject _cardObj;
    Collider2D _collider;

    private void Awake()
    {
        _cardObj = GetComponent<CardObject>();
        _collider = GetComponent<Collider2D>();
    }

    public void SetData(MemoryManager.CardData aData)
    {
        _data = aData;
        _image.sprite = aData.image;
        // A card given new data always starts without the match overlay.
        _matchFront.SetActive(false);
    }

    public void Init(Transform aParent)
    {
        transform.SetParent(aParent);
        transform.localScale = Vector3.one;
        transform.localPosition = Vector3.zero;
        // Parented at the origin with unit scale and hidden through Hide(false), while Flip uses
        // the true argument.
        _cardObj.Hide(false);
    }

    public MemoryManager.CardData GetData()
    {
        return _data;
    }

    /// <summary>
    /// Expects a world-space point, as MemoryManager passes after ScreenToWorldPoint.
    /// </summary>
    public bool CursonInCard(Vector2 aPosition)
    {
        return _collider.OverlapPoint(aPosition);
    }

    public void Flip(bool aState)
    {
        if (aState)
        {
            _cardObj.Show(true);
        }
        else
        {
            _cardObj.Hide(true);
        }
    }

    public bool IsHidden()
    {
        return _cardObj.IsHidden();
    }

    public void SetMatch(bool aValue)
    {
        _matchFront.SetActive(aValue);
    }
}
