/*
 * Exposes the Canvas and CanvasScaler of its own GameObject through a static instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasManager : MonoBehaviour {
    public static CanvasManager Inst { get; private set; }

    private Canvas _canvas;
    private CanvasScaler _scaler;

    private void Awake() {
        // The first instance to wake becomes Inst; later instances still cache their own
        // components.
        if (Inst == null) {
            Inst = this;
        }
        _scaler = GetComponent<CanvasScaler>();
        _canvas = GetComponent<Canvas>();
    }

    public Canvas GetCanvas() {
        return _canvas;
    }

    public CanvasScaler GetScaler() {
        return _scaler;
    }
}
