using UnityEngine;
using UnityEngine.UI;

//this class sits perfectly in our carousel, it's used to
//to make the carousel loop infinitely, consulting the carousel
//content and all the time sending loaded units to the Carousel.cs script
//that manage all the unit instantiation and destruction
[RequireComponent(typeof(Carousel))]
public class CarouselLoop : MonoBehaviour
{
    //the carousel main game object
    public GameObject carousel;
    //the button who iterates the carousel moving to forward
    public GameObject nextButton;
    //the button who iterates the carousel moving backwards
    public GameObject backButton;

    //a cooldown so our user don't to press the button like crazy 
    //since we have a lot of unit instantiating
    public float cooldown = 0.4f;

    //this is like the more important variable, it's the carousel content(final or the visible one are not)
    //units in the carousel children
    private Transform[] units;
    //this rect transform is our 'next' button rect, we need to know the distance from a point to the other so we know if it's in our screen
    private RectTransform buttonRectTransform;
    //this is the carousel component who call methods to control the ammount of units in the carousel(they don't
    //iterate to make the andless loop)
    private Carousel contentCarousel;
    //this is a simple float to determine if we need to call the previous and next unit command
    //using a cooldown, this is slow down the calling of that command
    private float nextButtonPush;
    //this variable is holder for the fist inital content loaded, this is a flag for the back button to 
    //appear again (since we don't want to show that icos when user is in the des sired place)
    private UnitsID firstChildEverIDS;

    //this method help us to know wich distance we need to know to destroy and carousel that are no longer visible by our user
    //so we don't spent resources in unnecessary content
    public float DistanceFromButtonToMargin { get { return buttonRectTransform.rect.x; } }
    //since we can use this class in diferent carousels (whith diferent sizes and even positions on the canvas) we need to know our button rect 
    //transform position in the canvas converting it to view port using the camera, so we are using all projected objects on the screen properly
    public float ButtonTransformPosition { get { return nextButton.transform.position.x; } }
    private void Awake()
    {
        buttonRectTransform = nextButton.GetComponent<RectTransform>();
        contentCarousel = GetComponent<Carousel>();
        backButton.SetActive(false);
    }
    void Start()
    {
        units = contentCarousel.GetUnits();
        InvokeRepeating(nameof(UpdateButSlower), 0.1f, 0.15f);
    }

    //here is the specific command that is called by the button
    //it only calls de carousel to do the iteration, deleting the 
    //starting carousel object(child) instantiating a new one at the final
    //of carousel child collection
    public void Next()
    {
        if (Time.time > nextButtonPush) {
            int firstUnitID = carousel.transform.GetChild(0).gameObject.GetComponent<UnitContentCarousel>().UnitID();
            contentCarousel.FirstToLast(firstUnitID);
            contentCarousel.DeleteFirstUnit();
            //we set our offensive next
            nextButtonPush = Time.time + cooldown;

        }
    }
    //makees the transversal action for back in the carousel
    public void Back()
    {
        if (Time.time > nextButtonPush)
        {

            int lastUnitID = carousel.transform.GetChild(carousel.transform.childCount-1).gameObject.GetComponent<UnitContentCarousel>().UnitID();
            //we do inverse instantiation
            contentCarousel.LastToFirst(lastUnitID);
            contentCarousel.DeleteLastUnit();
            //we set our offensive next
            nextButtonPush = Time.time + cooldown;

        }
    }
    //this two auxiliar method handles the activation of our next button and the back button
    //we want to know if some unit is off view to activate or deactivate the next buton
    private bool SomeUnitIsOffView()
    {
        units = contentCarousel.GetUnits();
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
                colition = true;
            }
        }

        return colition;
    }

    //used to the next and back buttons without exceeding the check
    //performance (cooldown may broke in newer versions of the game)
    private void UpdateButSlower()
    {
        if (carousel.transform.childCount > 1)
        {
            var shouldActiveNextBut = SomeUnitIsOffView();
            if (!shouldActiveNextBut)
            {

                nextButton.SetActive(false);
            }
            else
            {
                nextButton.SetActive(true);
            }

            var firstShownIDs = carousel.transform.GetChild(0).gameObject.GetComponent<UnitContentCarousel>().GetBothIDS();
            //we get the first unit ever
            firstChildEverIDS = contentCarousel.GetFirstUnitID();

            //but also in the back we need to check our first unit on screen IS NOT EQUAL to the first unit ever, 
            //if we donst's do it we can't have a endless loop
            if ((firstShownIDs.course != firstChildEverIDS.course || (firstShownIDs.unit != firstChildEverIDS.unit)) & shouldActiveNextBut)
            {
                backButton.SetActive(true);

            }
            else
            {
                backButton.SetActive(false);
            }
        }
    }

}
