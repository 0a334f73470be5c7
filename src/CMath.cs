/*
 * Static helpers for numeric work in the game. They cover angle wrapping and rounding to decimal
 * places or angle steps, distances and closest points, and inclusive random integers with weighted
 * picks and shuffling. They also provide unclamped interpolation, optionally shaped by an
 * AnimationCurve, quartic easing, and 2D segment tests against segments and rectangles. The
 * methods keep no state and build on one another, such as the place-rounding helpers on Power and
 * Round and the random pickers on RandInt.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class CMath{

    public static float INFINITY = float.PositiveInfinity;

    public enum Dir { UP, RIGHT, DOWN, LEFT }

    /// <summary>
    /// PadLeft only adds zeros and never cuts, so ZeroFill(7, 3) gives "007" while ZeroFill(1234,
    /// 3) stays "1234".
    /// </summary>
    public static string ZeroFill(int aValue, int aPlaces){
        return aValue.ToString().PadLeft(aPlaces, '0');
    }

    public static float ClampDeg( float aDeg ){
        // C# % keeps the sign of the left operand, so -30 stays -30 here and the next step lifts
        // it to 330; results fall in [0, 360).
        aDeg %= 360.0f;
        if (aDeg < 0.0f){
            aDeg += 360.0f;
        }
        return aDeg;
    }

    public static float ClampRad( float aRad ){
        aRad %= (2.0f*Mathf.PI);
        if (aRad < 0.0f){
            aRad += (2.0f*Mathf.PI);
        }
        return aRad;
    }

    /// <summary>
    /// Unlike Mathf.Sign, which gives 1 for zero, this returns 0 for zero.
    /// </summary>
    public static int Sign( float aValue ){
        if ( aValue > 0 ){
            return 1;
        } else if ( aValue < 0 ){
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// The cross product's magnitude is |direction|·|offset|·sinθ, which is the perpendicular
    /// distance to the ray's whole line because Ray keeps its direction normalized; points behind
    /// the origin are measured too.
    /// </summary>
    public static float DistFromPointToRay( Vector3 aPoint, Ray aRay ){
        return Vector3.Cross(aRay.direction, aPoint - aRay.origin).magnitude;
    }

    /// <summary>
    /// Parameters pair up as (aX, aY) with (aX2, aY2), then aZ with aZ2.
    /// </summary>
    public static float Dist( float aX, float aY, float aX2, float aY2, float aZ, float aZ2) {
        return Mathf.Sqrt((aX2 - aX) * (aX2 - aX) + (aY2 - aY) * (aY2 - aY) + (aZ2 - aZ) * (aZ2 - aZ));
    }

    public static float Dist(Vector3 aPos1, Vector3 aPos2) {
        return Mathf.Sqrt((aPos2.x - aPos1.x) * (aPos2.x - aPos1.x) + (aPos2.y - aPos1.y) * (aPos2.y - aPos1.y) + (aPos2.z - aPos1.z) * (aPos2.z - aPos1.z));
    }

    public static float SquareDist( Vector3 aPos1, Vector3 aPos2) {
        return ((aPos2.x - aPos1.x) * (aPos2.x - aPos1.x) + (aPos2.y - aPos1.y) * (aPos2.y - aPos1.y) + (aPos2.z - aPos1.z) * (aPos2.z - aPos1.z));
    }

    /// <summary>
    /// t is the projection left unscaled by |dir|², so the end test compares it with squaredMag
    /// instead of dividing first. Example: from (0,0,0) to (4,0,0) with point (1,2,0), t = 4,
    /// squaredMag = 16, and the result is (1,0,0).
    /// </summary>
    public static Vector3 ClosestFromPointToSegment( Vector3 aPoint, Vector3 aBeginning, Vector3 aEnd ){
        Vector3 dir = aEnd - aBeginning;
        float t = Vector3.Dot(aPoint - aBeginning, dir);
        if (t <= 0){
            return aBeginning;
        }
        float squaredMag = Vector3.Dot(dir, dir);
        if (squaredMag <= t){
            return aEnd;
        }
        return aBeginning + (t / squaredMag) * dir;
    }

    /// <summary>
    /// For a negative aPower the loop never runs and aVal itself is returned.
    /// </summary>
    public static float Power(float aVal, int aPower) {
        if(aPower == 0) {
            return 1;
        }
        float val = aVal;
        for (int i = 0; i < aPower - 1; i++) {
            val *= aVal;
        }
        return val;
    }

    /// <summary>
    /// Halves always go up toward positive infinity: 2.5 gives 3 and -2.5 gives -2, unlike
    /// Mathf.Round, which sends halves to the even neighbour.
    /// </summary>
    public static float Round( float aVal ){
        float tFloor = Mathf.Floor(aVal);
        if (aVal - tFloor < 0.5f){
            return tFloor;
        }
        return Mathf.Ceil(aVal);
    }

    /// <summary>
    /// Shifts the decimal point aPlaces to the right, floors, and shifts back: FloorPlaces(3.14159,
    /// 2) is floor(314.159) / 100 = 3.14, within float precision.
    /// </summary>
    public static float FloorPlaces( float aVal, int aPlaces ){
        return Mathf.Floor(aVal * Power(10f, aPlaces)) / Power(10f, aPlaces);
    }

    public static float CeilPlaces( float aVal, int aPlaces ){
        return Mathf.Ceil(aVal * Power(10f, aPlaces)) / Power(10f, aPlaces);
    }

    public static float RoundPlaces( float aVal, int aPlaces ){
        return Round(aVal * Power(10f, aPlaces)) / Power(10f, aPlaces);
    }

    /// <summary>
    /// Uses Mathf.Round, so exact halves go to the even step: 225 with steps of 90 is 2.5 steps and
    /// gives 180, while RoundAngles, which uses Round, gives 270.
    /// </summary>
    public static float RoundAngle( float aVal, int aDegrees = 90 ){
        return Mathf.Round(aVal / aDegrees) * aDegrees;
    }

    public static Vector3 RoundAngles( Vector3 aVec, float aDegrees = 90.0f ){
        Vector3 ret = Vector3.zero;
        ret.x = Round(aVec.x / aDegrees) * aDegrees;
        ret.y = Round(aVec.y / aDegrees) * aDegrees;
        ret.z = Round(aVec.z / aDegrees) * aDegrees;
        return ret;
    }

    /// <summary>
    /// Bounds are strict, so a point lying exactly on a face counts as outside.
    /// </summary>
    public static bool PointInCube(Vector3 aPoint, Vector3 aCenter, Vector3 aSize) {
        return (aPoint.x > aCenter.x - aSize.x * 0.5f && aPoint.x < aCenter.x + aSize.x * 0.5f
            && aPoint.y > aCenter.y - aSize.y * 0.5f && aPoint.y < aCenter.y + aSize.y * 0.5f 
            && aPoint.z > aCenter.z - aSize.z * 0.5f && aPoint.z < aCenter.z + aSize.z *0.5f);
    }

    /// <summary>
    /// Random.Range with ints excludes its max, so the +1 makes aMax inclusive: RandInt(1, 6) can
    /// return 6.
    /// </summary>
    public static int RandInt(int aMin, int aMax) {
        return UnityEngine.Random.Range(aMin, aMax + 1);
    }

    /// <summary>
    /// An empty array gives RandInt(0, -1), which yields 0, and indexing it throws.
    /// </summary>
    public static T RandInList<T>( T[] aList ){
        return aList[RandInt(0, aList.Length - 1)];
    }

    /// <summary>
    /// Picks index i with probability aList[i] over the sum of weights. Example: weights 1 and 3
    /// give total 4; a draw of 2.5 passes the running total 1 and stops at 4, returning 1.
    /// </summary>
    public static int WeightedRandom(List<float> aList) {
        //calc total
        float totalWeight = 0;

        for (int i = 0; i < aList.Count; i++) {
            totalWeight += aList[i];
        }

        //get a random within total.
        float rVal = UnityEngine.Random.value * totalWeight;

        //countup item by weight to find the item matched to random chose.
        float curVal = 0.0f;
        for (int i = 0; i < aList.Count; i++) {
            curVal += aList[i];
            if (rVal < curVal) {
                return i;
            }
        }

        // Reached when no running total exceeds the draw, for example when every weight is zero so
        // total and draw are both 0; index 0 is then returned.
        Debug.Log("This shouldn't happen.");
        Debug.Log("Value: " + rVal + " Cur: " + curVal);
        return 0;
    }

    public static int WeightedRandom(float[] aList) {
        //calc total
        float totalWeight = 0;

        for (int i = 0; i < aList.Length; i++) {
            totalWeight += aList[i];
        }

        //get a random within total.
        float rVal = UnityEngine.Random.value * totalWeight;

        //countup item by weight to find the item matched to random chose.
        float curVal = 0.0f;
        for (int i = 0; i < aList.Length; i++) {
            curVal += aList[i];
            if (rVal < curVal) {
                return i;
            }
        }

        Debug.Log("This shouldn't happen.");
        Debug.Log("Value: " + rVal + " Cur: " + curVal);
        return 0;
    }

    public static float Mean(params float[] aNumbers ){
        float sum = 0;
        for ( int i = 0; i < aNumbers.Length; i++ ){
            sum += aNumbers[i];
        }
        // With no arguments this is 0 / 0, giving NaN.
        return sum / aNumbers.Length;
    }

    public static bool LayerInMask(int aLayer, LayerMask aMask){
        // Layer 3 tests bit 1 << 3 = 8 of the mask.
        return ((aMask.value & (1 << aLayer)) != 0);
    }

    public static void Shuffle<T>(ref T[] aList) {
        int randomIndex;
        T temp;
        // Swaps each position with a random position at or after it, possibly itself,
        // permuting it in place with every order equally likely.
        for (int i = 0; i < aList.Length; i++) {
            randomIndex = RandInt(i, aList.Length - 1);
            temp = aList[randomIndex];
            aList[randomIndex] = aList[i];
            aList[i] = temp;
        }
    }

    /// <summary>
    /// Not clamped: Lerp(10, 20, 0.25) is 12.5 and Lerp(10, 20, 1.5) extrapolates to 25.
    /// </summary>
    public static float Lerp(float aFrom, float aTo, float aTime) {
        return (1 - aTime) * aFrom + aTime * aTo;
    }

    public static float Lerp(float aFrom, float aTo, float aTime, AnimationCurve aCurve) {
        return Lerp(aFrom, aTo, aCurve.Evaluate(aTime));
    }

    public static Vector2 Vector2Lerp( Vector2 aFrom, Vector2 aTo, float aTime) {
        return (1 - aTime) * aFrom + aTime * aTo;
    }

    public static Vector2 Vector2Lerp( Vector2 aFrom, Vector2 aTo, float aTime, AnimationCurve aCurve) {
        float val = aCurve.Evaluate(aTime);
        return Vector2Lerp(aFrom, aTo, val);
    }

    public static Vector3 Vector3Lerp( Vector3 aFrom, Vector3 aTo, float aTime) {
        return aTime * aTo + (1 - aTime) * aFrom;
    }

    public static Vector3 Vector3Lerp( Vector3 aFrom, Vector3 aTo, float aTime, AnimationCurve aCurve) {
        return Vector3Lerp(aFrom, aTo, aCurve.Evaluate(aTime));
    }

    /// <summary>
    /// Up to aPeak the input aTime / aPeak runs from 0 to 1; after it the expression reduces to
    /// (aTime − aPeak) / (1 − aPeak), which runs from 0 to 1 again by aTime 1, so aPeak 0.5 with
    /// aTime 0.75 gives 0.5. aPeak must lie strictly between 0 and 1 for both divisions to be
    /// nonzero.
    /// </summary>
    public static float EasingQuartBell(float aStr, float aPeak, float aTime){
        if (aTime <= aPeak){
            return EaseInQuart(aStr, aTime / aPeak);
        } else {
            return EaseInQuart(aStr, (aTime / aPeak - 1f) * (aPeak / (1 - aPeak)));
        }
    }

    public static float EaseInQuart( float aStr, float aTime){
        // At aTime 1 the result is aStr − 1; aStr 3 with aTime 0.5 gives 2 · 0.0625 = 0.125.
        return (aStr - 1) * aTime * aTime * aTime * aTime;
    }

    /// <summary>
    /// The last clause catches a segment lying wholly inside the rectangle, which crosses none of
    /// the four edges.
    /// </summary>
    public static bool LineIntersectsRect(Vector2 p1, Vector2 p2, Rect r){
        return LineIntersectsLine(p1,p2,new Vector2(r.x,r.y), new Vector2(r.x+r.width,r.y)) ||
            LineIntersectsLine(p1,p2,new Vector2(r.x+r.width,r.y), new Vector2(r.x+r.width,r.y+r.height)) ||
            LineIntersectsLine(p1,p2,new Vector2(r.x+r.width,r.y+r.height), new Vector2(r.x,r.y+r.height)) ||
            LineIntersectsLine(p1,p2,new Vector2(r.x,r.y+r.height), new Vector2(r.x,r.y)) ||
            (r.Contains(p1) && r.Contains(p2));
    }

    public static bool LineIntersectsLine(Vector2 l1p1, Vector2 l1p2, Vector2 l2p1, Vector2 l2p2){
        // Parametric test: r is where the crossing lies along the first segment and s along the
        // second, as fractions of each; d is the cross product of the two directions.
        float q = (l1p1.y - l2p1.y) * (l2p2.x - l2p1.x) - (l1p1.x - l2p1.x) * (l2p2.y - l2p1.y);
        float d = (l1p2.x - l1p1.x) * (l2p2.y - l2p1.y) - (l1p2.y - l1p1.y) * (l2p2.x - l2p1.x);

        // Zero d means parallel or collinear segments, reported as not intersecting even when they
        // overlap.
        if (d == 0){
            return false;
        } 

        float r = q / d;

        q = (l1p1.y - l2p1.y) * (l1p2.x - l1p1.x) - (l1p1.x - l2p1.x) * (l1p2.y - l1p1.y);
        float s = q / d;
        
        // Example: (0,0)–(2,2) against (0,2)–(2,0) gives q = −4, d = −8 and r = s = 0.5, the
        // midpoint.
        if (r < 0 || r > 1 || s < 0 || s > 1){
            return false;
        } 

        return true;
    }
    
}
