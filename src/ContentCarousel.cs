using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ContentCarousel : Carousel
{
    // this is the use for the text that appears in the up right corner of 
    //our carousel 
    public TextMeshProUGUI sectionText;

    //the gameObject to instance in the back
    [Header("Added carousel")]
    public GameObject addedCarousel;
    //to catch if string number of our carousel
    public IntVariable carouselStartingIndex;
    //flag to check if the added carousel is instantiated
    private bool addedCourseActive;
    //refrence of the course to pass to taht carousel object
    private CCourse courseToAdded;
    //to de lete the carousel
    private GameObject addedToDelete;
    //number of which child of our canvas
    private int carouselNumber;


    public override void Start()
    {
        base.Start();
    }
    /*  where we create our content depending our course (section parameter), where can be "Literature, "Math", etc*/
    public void LoadContent(CCourse courseToLoad)
    {
        course = courseToLoad;
        courseToAdded = course;
        sectionText.text = course.title;
        var length = courseToLoad.units.Length;

        unitsTransform = new Transform[length];

        for (int i = 0; i < length; i++) {
            var instantiated = Instantiate(unit, carousel.transform, false);
            instantiated.GetComponent<UnitContentCarousel>().SetUnitContent(course.units[i], course.id);
            unitsTransform[i] = instantiated.transform;
        }

        firstUnitID = SetFirstUnitID();
    }
    //shows our addedCarousel content
    public void ShowAddedCarousel() {
        addedToDelete = Instantiate(addedCarousel, transform.parent, false);
        addedToDelete.transform.SetSiblingIndex(transform.GetSiblingIndex() + 1);
        addedToDelete.GetComponent<AddedCarousel>().LoadContent(courseToAdded);
        childIndex = carouselStartingIndex.Value + 1 + carouselNumber * 2;
        addedToDelete.GetComponent<AddedCarousel>().childIndex = childIndex + 1;
    }
    //allows us to activate or deactivate our added carousel
    public void ToggleAddedCarousel() {
        if (addedCourseActive) {
            DeleteAllAdded();
            Invoke("UpdateChildIndex", 0.2f);
            addedCourseActive = false;
        }
        else {
            ShowAddedCarousel();
            addedCourseActive = true;
        }
    }
    //deletes the added carousel (wasn't able to make it destroy the scrolling
    //it seems that they are shared another feature so if we try to turn it off in code
    //we have to rebuild the carousel and all the content)
    public void DeleteAllAdded() {
        Destroy(addedToDelete);
    }
    //this method is called timeless and set the current number
    //depending on our unit pressed to see those content added
    public void SetCarouselNumber(int number) {
        carouselNumber = number;
    }
}
