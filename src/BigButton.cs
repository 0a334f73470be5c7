/*
 * Shows PressedSprite on the attached Image while a pointer is down and restores the sprite
 * captured at Start on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BigButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    Sprite OriginalSprite;
    public Sprite PressedSprite;
    Image image;

    void Start()
    {
        // Start must run before any press, since both handlers use the cached image.
        image = GetComponent<Image>();
        OriginalSprite = image.sprite;
    }
	
    void Update()
    {
		
    }

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
        image.sprite = PressedSprite;
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
        image.sprite = OriginalSprite;
    }
}
