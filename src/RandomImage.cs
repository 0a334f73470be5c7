/*
 * Shows one sprite, picked at random from the configured list, on the image when the object
 * starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class RandomImage : MonoBehaviour
{
    [SerializeField]
    private Image img;
    [SerializeField]
    private Sprite[] sprites;
    // Start is called before the first frame update
    void Start()
    {
        int rand = Random.Range(0, sprites.Length);
        img.sprite = sprites[rand];
    }

}
