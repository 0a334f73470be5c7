using UnityEngine;


//class to interpole the scroll position of our scrollview
//meanwhile in our scene
public class ScrollViewIndex : MonoBehaviour
{
    public FloatVariable scrollViewDistanceTraveled;
    public FloatVariable newScrollViewPosition;
    public BoolVariable onFocusNow;

    //represets our velocity to interpole the position
    [Range(0, 1)] public float speedToFocus;
    //used to know if we are close enough to the initial position
    //called when some objects is diferent so we can do the animation
    //so we don't waste performance loggin our scroll diferent states
    public float distanceThreshold;


    private void Update()
    {
        if (scrollViewDistanceTraveled != null)
        {
            scrollViewDistanceTraveled.Value = gameObject.GetComponent<RectTransform>().anchoredPosition.y;
        }

        if (Mathf.Abs(newScrollViewPosition.Value - scrollViewDistanceTraveled.Value) > distanceThreshold)
        {
            if (onFocusNow.Value)
            {
                FocusNewPosition();
            }
        }
        else
        {
            onFocusNow.Value = false;
        }


    }
    //calculates the vector to interpoles in the variable velocity distance
    private void FocusNewPosition()
    {
        Vector2 currentScrollPosition = new Vector2(0, scrollViewDistanceTraveled.Value);
        Vector2 toScrollPosition = new Vector2(0, newScrollViewPosition.Value);


        gameObject.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(currentScrollPosition, toScrollPosition, speedToFocus);
    }





}
