/*
 * Spins the object without end around one chosen axis. Start picks a unit vector for that axis,
 * and DOTween tweens a one-degree step that repeats incrementally.
 */
using DG.Tweening;

using UnityEngine;

public class Rotator : MonoBehaviour
{
    public float speed = 10.0f;

    public enum Axis { X, Y, Z };

    public Axis axis = Axis.Y;

    Vector3 direction;

    void Start()
    {
        switch (axis)
        {
            case Axis.X:
                direction = new Vector3(1f, 0f, 0f);
                break;
            case Axis.Y:
                direction = new Vector3(0f, 1f, 0f);
                break;
            case Axis.Z:
                direction = new Vector3(0f, 0f, 1f);
                break;
        }
        // Because the tween is speed-based, speed means degrees per second, so a speed of 10
        // covers each one-degree step in 0.1 seconds.
        transform.DORotate(direction, speed, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental).SetSpeedBased(true).Play();
    }
}
