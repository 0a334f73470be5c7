using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IndexDetails : MonoBehaviour
{
    public IDsSelected IDsSaved;
    [Header("Data")]
    public AllCourses allCourses;
    public IntVariable indexChildNumber;
    public IntVariable newIndex;
    public CompartidosCourses compartidosUnits;


    [SerializeField] private GameObject details;
    [SerializeField] private Button[] buttons;

    [Header("Details Objects")]
    [SerializeField] private Image image;
    [SerializeField] private TextMeshProUGUI unitTitle;
    [SerializeField] private Image difficultyImage;
    [SerializeField] private Sprite[] allDifficultyImages;
    [SerializeField] private TextMeshProUGUI temario;
    [SerializeField] private GameObject addToCourse;
    [SerializeField] private GameObject DeleteFromCourse;


    [Header("Arrow properties in pixels")]
    [SerializeField] private float firstUnitMargin;
    [SerializeField] private float unitLenght;
    public GameObject arrow;
    public IntVariable unitChildIndex;
    //used to calculate the margin of the first unit so the arrow is in the exact
    //start and middle of each unit

    //credits area 
    [Header("Creadits Area")]
    [SerializeField]
    private GameObject creditsArea;
    [SerializeField]
    private TextMeshProUGUI creditsText;

    //theCourse from our data

    private CCourse courseSelected;
    private CCourse.Unit unitSelected;


    void Start()
    {
        //at first we save our details location since this script will be called
        //directly in the carousel it wil iterate 2 times
        SetChildIndex();

    }
    private void SetChildIndex()
    {
        indexChildNumber.Value = details.transform.GetSiblingIndex();
    }

    public void SetDetailsPosition()
    {
        details.transform.SetSiblingIndex(newIndex.Value);
        SetChildIndex();
    }

    private void SetDetailsData()
    {
        AddButtonsListeners();

        //we check our data in our passing object to the courses we need
        courseSelected = allCourses.FindCourse(IDsSaved.Value.course);
        unitSelected = allCourses.FindUnit(IDsSaved.Value);
        //setting texts
        unitTitle.text = unitSelected.title;

        //seting the arrow position
        float unitMargin = firstUnitMargin + unitChildIndex.Value * unitLenght + (unitLenght / 2);
        arrow.GetComponent<RectTransform>().anchoredPosition = new Vector2(unitMargin, arrow.GetComponent<RectTransform>().anchoredPosition.y);



        LoadThumbnail(unitSelected);
        SetDifficultyImage();
        SetTemario();
    }



    private void SetTemario()
    {
        temario.text = "";
        foreach (var item in unitSelected.temario)
        {
            temario.text = temario.text + "- " + item + "\n";
        }

    }

    //sets the color of the different actions in the unit
    private void SetDifficultyImage()
    {
        switch (unitSelected.difficulty)
        {
            case 1:
            case 2:
                difficultyImage.sprite = allDifficultyImages[0];
                break;
            case 3:
            case 4:
                difficultyImage.sprite = allDifficultyImages[1];
                break;
            case 5:
            case 6:
                difficultyImage.sprite = allDifficultyImages[2];
                break;
            default:
                Debug.Log("numero incorrecto");
                break;
        }
    }

    private void AddButtonsListeners()
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            int index = i;
            //this is a substraction since we start at this time with the Level 1 already showed
            //so we need to ignore it
            if (i >= 1)
            {
                index--;
            }
            buttons[i].GetComponent<Button>().onClick.RemoveAllListeners();
            buttons[i].GetComponent<Button>().onClick.RemoveListener(() => LoadBookFromDetails(index));
            buttons[i].GetComponent<Button>().onClick.AddListener(() => LoadBookFromDetails(index));
        }
    }
    //this is the method that starts a book and finds a part of it
    public void LoadBookFromDetails(int i)
    {
        Debug.Log(i + "cargando libro");
        LoadBookAtPart(i);
    }

    //needed from the UI button on the canvas from the unit image
    //to executed the custom behavior like instantiate our details
    //menu with our data
    public void AnyUnitPressed()
    {
        SetDetailsData();
        SetDetailsPosition();
        details.SetActive(true);
        CheckIfIsInFav();
    }

    //we do delayed action with this method in according to the diagram
    //don't whith simple sequences ex call method1() and then the method2()
    //we need to wait without freezing our entire app
    public void LoadBookAtPart(int aProgression)
    {
        //setting our globals 
        GlobalValues.unitProgression = aProgression;
        GlobalValues.startUnitAtPart = true;
        GlobalValues.afterSearchButtons = false;
        //loading in the next frame our logical action
        //this allows our system (IA) to load correctly
        GlobalValues.ExecuteNextFrame(() =>
        {
            //loafing all the data from our programed enviroment
            GlobalValues.LoadBook(unitSelected, courseSelected);
        });

    }
    //we need to check every time that we're open the details, because if added
    //we need to hide our gameobject in detail au scene to prevent the user from adding
    //multiple times the same content 
    public void CheckIfIsInFav()
    {
        //changing the button depending if the unit is added or not
        if (compartidosUnits.IsUnitInCompartidos(IDsSaved.Value))
        {
            addToCourse.SetActive(false);
            DeleteFromCourse.SetActive(true);

            Debug.Log("1 ");
        }
        else
        {
            DeleteFromCourse.SetActive(false);
            addToCourse.SetActive(true);
        }
    }
    public void AddToFav()
    {
        compartidosUnits.Value.Add(IDsSaved.Value);
        CheckIfIsInFav();
    }
    public void DeleteFromFav()
    {
        compartidosUnits.RemoveUnit(IDsSaved.Value);
        CheckIfIsInFav();
    }

    public void LoadThumbnail(CCourse.Unit unit) {
        //gets the correct thumbnail for the unit and assign it to our
        //detail in our user interface to 
       var imageName =  CCourseRetriever.GetFirstUnitImage(unit);
        var sprite = GlobalValues.GetSpriteFromResources(Path.ChangeExtension("covers/" + imageName, null) + " _thumbnail");

        if (sprite == null) {
            return;
        }

        image.sprite = sprite;
    }

    //simply hides it
    public void HideDetails()
    {
        details.transform.SetSiblingIndex(transform.GetSiblingIndex());
        details.SetActive(false);
    }

    //hide the new section where user is allowed to add courses with IA
    public void CloseCredits() {
        creditsArea.SetActive(false);
    }

    //show the ia request area
    public void OpenCredits() {
        creditsArea.SetActive(true);
    }
    //used to set data in the IA request
    //entering the input text
    public void SetCreditsText(string newText) {
        creditsText.text = newText;
    }
}
