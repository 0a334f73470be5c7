/*
 * Fades every Shadow effect on this object between its starting color and a fully transparent copy
 * of that color. Awake records both sets of colors, and HideShadows or ShowShadows picks the
 * target set. StartTransition snapshots the current colors, and Update lerps from that snapshot
 * over _transitionTime.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ShadowControl : MonoBehaviour
{
    [SerializeField]
    float _transitionTime = 0.1f;

    Shadow[] _shadow;
    
    Color[] _colors;
    Color[] _transparents;
    Color[] _from;
    Color[] _to;

    bool _transition;
    float _time;

    void Awake()
    {
         // Colors are read only here, so ShowShadows restores these first colors even if other
         // code changes the shadows later.
         _shadow = GetComponents<Shadow>();
        _colors = new Color[_shadow.Length];
        _transparents = new Color[_shadow.Length];

        for (int i = 0; i < _shadow.Length; i++)
        {
            Color color = _shadow[i].effectColor;
            _colors[i] = color;
            _transparents[i] = new Color(color.r, color.g, color.b, 0);            
        }
    }

    public void HideShadows()
    {
        StartTransition(_transparents);
    }

    public void ShowShadows()
    {
        StartTransition(_colors);
    }

    void StartTransition(Color[] to)
    {
        _to = to;

        // The snapshot lets a new call start from wherever an interrupted fade stopped, without a
        // jump.
        _from = new Color[_shadow.Length];
        for(int i=0; i<_shadow.Length; i++)
        {              
            _from[i] = _shadow[i].effectColor;        
        }
        
        _transition = true;
        _time = 0;
    }

    void Update()
    {

        if (_transition)
        {
            if (_time < _transitionTime)
            {
                float percent = _time / _transitionTime;

                for (int i = 0; i < _shadow.Length; i++)
                {
                    _shadow[i].effectColor = Color.Lerp(_from[i], _to[i], percent);
                }
            }
            else
            {
                // The last frame sets the exact targets, because percent stays below 1 inside the
                // lerp branch.
                for (int i = 0; i < _shadow.Length; i++)
                {
                    _shadow[i].effectColor = _to[i];
                }

                _transition = false;
            }
            _time += Time.deltaTime;
        }
    }

}
