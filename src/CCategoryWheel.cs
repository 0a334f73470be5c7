/*
 * Turns a wheel Transform about Z so it stops inside a chosen segment. SetCategory finds the
 * target angle from the segment index, the segment width, a fixed offset and a random jitter.
 * WheelTurn then adds a random number of full turns and eases the rotation along _curve. At the
 * end it snaps to the target, waits _waitTime and invokes the callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CCategoryWheel : MonoBehaviour
{
    [SerializeField]
    private float _deviation;
    [SerializeField]
    private float _border = 5;
    [SerializeField] [MinMaxRange(0, 10)]
    private RangedFloat _minMaxTurns = new RangedFloat(2, 5);
    [SerializeField][Tooltip("Degrees per second")] [MinMaxRange(120, 720)]
    private RangedFloat _angularSpeed = new RangedFloat(120, 360);
    [SerializeField]
    private AnimationCurve _curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    [SerializeField]
    private float _waitTime = 2f;
    [SerializeField]
    private Transform _wheelTransform;
    [SerializeField]
    private int _nroDeGajos;

    public void SetCategory(int aCat, System.Action aCallback)
    {
        float tUnit = 360f / _nroDeGajos;
        // Jitter stays _border degrees inside each edge. Example: 8 segments gives tUnit = 45, so
        // with aCat = 2, _deviation = 0 and _border = 5 the angle falls in 90 ± 17.5, that is
        // 72.5..107.5.
        float tTargetAngle = tUnit * aCat + _deviation + Random.Range(-tUnit * 0.5f + _border, tUnit * 0.5f - _border);
        StartCoroutine(WheelTurn(tTargetAngle, aCallback));
    }
    IEnumerator WheelTurn(float aTarget, System.Action aCallback)
    {

        // The random turn count is fractional, for example 3.4 turns = 1224 degrees.
        float tTargetAngle = Random.Range(_minMaxTurns.minValue, _minMaxTurns.maxValue) * 360;
        // Shifting the whole-turn total by aTarget minus its CMath.ClampDeg value keeps the random
        // spin length while steering where it ends.
        float tDif = aTarget - CMath.ClampDeg(tTargetAngle);
        tTargetAngle += tDif;

        float tAngularSpeed = Random.Range(_angularSpeed.minValue, _angularSpeed.maxValue);

        // Spin time is total angle over a random speed, for example about 1300 / 260 gives about 5
        // s. The curve shapes progress within that time but not its length.
        float tDuration = tTargetAngle / tAngularSpeed;

        float tTime = 0;
        // The lerp starts from the wheel's current Z angle, so a spin continues from where the
        // last one stopped.
        float tStart = _wheelTransform.rotation.eulerAngles.z;

        while (tTime < tDuration)
        {
            _wheelTransform.rotation = Quaternion.Euler(Vector3.forward * Mathf.Lerp(tStart, tTargetAngle, _curve.Evaluate(tTime/tDuration)));
            tTime += Time.deltaTime;
            yield return null;
        }
        // The loop exits while tTime / tDuration can still be below 1, so the final pose is set
        // exactly to aTarget.
        _wheelTransform.rotation = Quaternion.Euler(Vector3.forward * aTarget);
        yield return new WaitForSeconds(_waitTime);
        aCallback.Invoke();
    }
    public int GetNumeroDeGajos()
    {
        return _nroDeGajos;
    }
}
