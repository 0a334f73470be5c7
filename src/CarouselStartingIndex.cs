using UnityEngine;

//this class is responsable for set in our gobal variables the starting child
//from our canvas that is a carousel necesary to know where is the indicated start
//to show our content
public class CarouselStartingIndex : MonoBehaviour
{
    public IntVariable siblingIndexCarousels;

    public void CalculateSiblingIndex() {
        siblingIndexCarousels.Value = transform.GetSiblingIndex() + 1 ;
    }
    private void Start() {
        CalculateSiblingIndex();
    }

}
