using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Cover de Unidad.
/// </summary>
public class CUnitCover : MonoBehaviour {
    /// <summary>
    /// Images of page.
    /// </summary>
    [SerializeField]
    private Image[] _image;
    /// <summary>
    /// Loading image.
    /// </summary>
    [SerializeField]
    private GameObject[] _loading;

    public bool loaded;

    private BasicContent _content;

    /// <summary>
    /// Set an Image as a cover for Unit.
    /// </summary>
    /// <param name="aSprite"></param>
    public virtual void SetImage(Sprite aSprite, BasicContent aContent) {
        
        for (int a = 0; a < _image.Length; a++) {
            _image[a].sprite = aSprite;
            _image[a].gameObject.SetActive(true);
            _loading[a].SetActive(false);
        }

        _content = aContent;
        _content.DoneLoadingCover();
    }

    public void SetImage(List<Sprite> aSprites, BasicContent aContent) {
        for (int a = 0; a < _image.Length; a++) {
            if (a < 2) {
                _image[a].sprite = aSprites[0];
                _loading[a].SetActive(false);
            } else {
                _image[a].sprite = aSprites[1];
            }
            _image[a].gameObject.SetActive(true);
        }
        _content = aContent;
        _content.DoneLoadingCover();
    }

    /// <summary>
    /// Pantalla completa
    /// </summary>
    public void FullScreen()
    {
        _content.FullscreenImage(_image[0].sprite, "", null);
    }
}
