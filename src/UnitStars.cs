/*
 * Shows a unit's saved score as "score/max" and as the fill of a star image. It rereads CGameSave
 * whenever the component is enabled, Unit or Max is set, or SaveData raises onReset.
 */
using UnityEngine;
using TMPro;
using DoozyUI;
using DG.Tweening;
using UnityEngine.UI;

public class UnitStars : MonoBehaviour
{
    [SerializeField]
    private int _unit;
    public int Unit { get { return _unit; } set { _unit = value; SetText(); } }

    [SerializeField]
    private int _max = 18;
    public int Max { get { return _max; } set { _max = value; SetText(); } }

    [SerializeField]
    private TextMeshProUGUI _text;
    
    [SerializeField]
    private Text _altText;

    [SerializeField]
    private Image _starImage;

    void OnEnable()
    {
        SetText();
    }

    void SetText()
    {
        int n = CGameSave.Inst.UnitScore( _unit );
        // The TextMeshPro label wins; the legacy Text is written only when no TextMeshPro label is
        // assigned.
        if ( _text != null )
        {
            _text.text = n.ToString() + "/" + _max.ToString();
        }
        else if ( _altText != null )
        {
            _altText.text = n.ToString() + "/" + _max.ToString();
        }
        // The float cast avoids integer division, so a score of 9 out of 18 gives a fill of 0.5
        // rather than 0.
        _starImage.fillAmount = (float)n / _max;
    }

    void Awake()
    {
        // Removing before adding keeps the handler from being registered twice.
        SaveData.onReset -= OnReset;
        SaveData.onReset += OnReset;
    }

    void OnDestroy()
    {
        SaveData.onReset -= OnReset;
    }

    void OnReset()
    {
        SetText();
    }
}
