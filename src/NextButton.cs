using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NextButton : MonoBehaviour
{
  //unused script to destroy old carousels that are not visible
  //anymore to performe better
  public GameObject carousel;
  public GameObject carouselRoot;
  private Transform[] units;
  private RectTransform buttonRectTransform;


  public float DistanceFromButtonToMargin { get { return buttonRectTransform.rect.x; } }
  public float ButtonTransformPosition { get { return transform.position.x; } }

  private void Start()
  {
    units = carouselRoot.GetComponent<ContentCarousel>().GetUnits();
    buttonRectTransform = GetComponent<RectTransform>();
  }
  public void Next()
  {
    SomeUnitIsOffView();
  }
  private bool SomeUnitIsOffView()
  {
    bool colition = false;
    //this is the point where a content can seem visible or not
    var checkPoint = ButtonTransformPosition + Mathf.Abs(DistanceFromButtonToMargin);
    for (int i = 0; i < units.Length; i++)
    {
      //now we need to check the middle+ of the unit, if it's higher than the check point
      //the unit is off view so we need to activate the button since user wants to see more content
      float leftOffsetFromMiddle = Mathf.Abs(units[i].GetComponent<RectTransform>().rect.x) / 2;
      if (units[i].position.x >= checkPoint - leftOffsetFromMiddle)
      {
        Debug.Log("unit position : " + units[i].position.x + "|| exceed point" + checkPoint);
        Debug.Log("esta unidad se pasa >>" + units[i].GetChild(1).GetComponent<TextMeshProUGUI>().text);
      }
    }
    return colition;
  }
}
