/*
 * Gives feedback on an answer by jittering go sideways, tinting its Image green or red, or both,
 * then restores both after shakeTime. StartFeedback arms the effect. Update shakes go each frame
 * while elapsed is within shakeTime, then puts back the saved position and color. A call made
 * while feedback is running only restarts the timer; its shake and color options are ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShakeImageUI : MonoBehaviour
{

    public GameObject go;
    [SerializeField]
    private float shakeTime = 0.1f;
    [SerializeField]
    private float shakeRange = 2f;

    private Image image;
    private Transform tf;
    private Vector3 originalPos;
    private bool isFeedbackActive;
    private float elapsed = 0;
    private bool isShaking;

    Color originalColor = Color.white;

    void Start()
    {
        image = go.GetComponent<Image>();
        tf = go.GetComponent<Transform>();

        elapsed = shakeTime * 2f;
        isFeedbackActive = false;
    }

    void Update()
    {
        if (isFeedbackActive) {
            if (elapsed <= shakeTime)
            {
                elapsed += Time.deltaTime;
                if (isShaking) {
                    Shake();
                }

            }
            else
            {
                if (isShaking)
                {
                    StopShake();
                }
                
                // The color is restored even when no tint was asked for; originalColor holds the
                // color saved when the feedback started.
                image.color = originalColor;
                isFeedbackActive = false;
            }
        }
    }

    public void StartFeedback(bool shake, bool changeColor = false, bool correctColor = false)
    {
        if(!isFeedbackActive){
            elapsed = 0;
            isFeedbackActive = true;
            originalColor = image.color;
            if (shake) {
                StartShake();
            }
            if (changeColor) {
                ChangeColor(correctColor);
            }
        } else {
            elapsed = 0;
        }
    }

    private void StartShake()
    {
        originalPos = tf.position;
        isShaking = true;
    }

    private void StopShake()
    {
        isShaking = false;
        tf.position = originalPos;
    }
    public void Shake(){
        // The offset is uniform within ±shakeRange/2 around the saved position and on x only, so a
        // range of 2 gives -1 to 1.
        tf.position = new Vector3(originalPos.x + (Random.value*shakeRange) - shakeRange / 2f, originalPos.y, originalPos.z);
    }

    private void ChangeColor(bool correctColor) {
        // Saved before tinting so that Update can restore it.
        originalColor = image.color;
        if (correctColor)
        {
            image.color = Color.green;
        }
        else
        {
            image.color = Color.red;
        }
    }
}
