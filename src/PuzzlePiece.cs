/*
 * A rotatable puzzle piece: Position counts quarter turns away from solved (0 to 3), and every
 * transform in rotatingTransforms is set to 90 degrees per turn, negated when rotatesClockwise is
 * set. Start applies the position assigned before the first frame, and ClickRotate advances it by
 * one with an animated turn. The end of each turn reports to the puzzle manager's MayCheckResult.
 * One audio source is shared by the rotate, fall and hit sounds, and each new sound stops the
 * previous one.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RhoTools.Audio;

public class PuzzlePiece : MonoBehaviour
{
    [SerializeField] bool rotatesClockwise;
    [SerializeField] float rotationTime = 1;

    Animator anim;
    [SerializeField] Transform[] rotatingTransforms;

    public int Position { get => position; set => position = value; }
    int position = 0;

    public UnityEngine.UI.Image Image { get => image; set => image = value; }
    [SerializeField] UnityEngine.UI.Image image;

    [Header("Audio")]
    [SerializeField] private SimpleAudioEvent fx_rotatePiece;
    [SerializeField] private SimpleAudioEvent fx_fallPiece;
    [SerializeField] private SimpleAudioEvent fx_hitPiece;

    public bool ClickEnabled { get => clickEnabled; set => clickEnabled = value; }
    bool clickEnabled;
    bool isRotating;

    AudioSource audiosource;

    void Awake()
    {
        anim = GetComponent<Animator>();
    }

    /// <summary>
    /// Start runs after the manager sets Position following Instantiate, so the initial angle
    /// matches it; position 2 with clockwise rotation gives -180 degrees.
    /// </summary>
    void Start()
    {
        int sideOfRotation = 1;
        if(rotatesClockwise)
        {
            sideOfRotation = -1;
        }
        float newRotation = 90 * sideOfRotation * position;
        Quaternion newRotationQuaternion = Quaternion.Euler(new Vector3(0, 0, newRotation));
        foreach (Transform item in rotatingTransforms)
        {
            item.localRotation = newRotationQuaternion;
        }
    }

    public void ClickRotate()
    {
        // Clicks are ignored while a turn is running or clicks are disabled.
        if (isRotating)
        {
            return;
        }

        if (!clickEnabled)
        {
            return;
        }
        isRotating = true;

        if (audiosource != null)
        {
            audiosource.Stop();
        }
        audiosource = AudioManager.PlayFX(this.fx_rotatePiece, false);

        StartCoroutine(DoRotation());
    }

    public void PlayFallFX()
    {
        if (audiosource != null)
        {
            audiosource.Stop();
        }
        audiosource = AudioManager.PlayFX(this.fx_fallPiece, false);
    }

    public void PlayHitFX()
    {
        // Needs audiosource already set by an earlier rotate or fall sound.
        audiosource.Stop();
        audiosource = AudioManager.PlayFX(this.fx_hitPiece, false);
    }

    IEnumerator DoRotation()
    {
        int sideOfRotation = 1;
        if (rotatesClockwise)
        {
            sideOfRotation = -1;
        }

        // The start angle comes from the position before the increment. Example, clockwise at
        // position 3: the turn goes from -270 to -360 degrees, position wraps to 0, and the next
        // turn starts from 0, which looks the same.
        float currentZRotation = 0;
        if(position > 0)
        {
            currentZRotation = 90 * sideOfRotation * position;
        }
        position++;
        float futureZRotation = 90 * sideOfRotation * position;
        if (position > 3)
        {
            position = 0;
        }

        // Interpolates linearly over rotationTime; the assignment after the loop lands exactly on
        // the target angle.
        for (float i = 0; i <= rotationTime; i += Time.deltaTime)
        {
            float newRotation = Mathf.Lerp(currentZRotation, futureZRotation, i / rotationTime);
            Quaternion newRotationQuaternion = Quaternion.Euler(new Vector3(0, 0, newRotation));
            foreach (Transform item in rotatingTransforms)
            {
                item.localRotation = newRotationQuaternion;
            }
            yield return null;
        }

        Quaternion finalRotation = Quaternion.Euler(new Vector3(0, 0, futureZRotation));
        foreach (Transform item in rotatingTransforms)
        {
            item.localRotation = finalRotation;
        }
        // isRotating clears only after the check, so further clicks stay blocked while it runs.
        PuzzleGameManager.Game.MayCheckResult();
        isRotating = false;
    }

    public void AnimateEntry()
    {
        anim.SetTrigger("entry");
    }
}
