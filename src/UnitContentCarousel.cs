using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.IO;

public class UnitContentCarousel : MonoBehaviour
{
    [Header("data")]
    public AllCourses allcourses;
    public IntVariable unitChildNumber;

    public TextMeshProUGUI unitTitle;
    public GameObject highLight;
    public Image thumbnail;

    public IDsSelected IDsToSave;

    //Lo que va a servir para saber que hijo va a mover el focus
    public int carouselChildIndex;
    
    public IntVariable newDetailsChildNumber;
    public IntVariable DetailsChildNumber; //le paso el mismo int de DetailsCarousel para hacer las comparaciones

    CCourse.Unit actualUnit;
    UnitsID bothIDs;

    private UnityEngine.Events.UnityEvent eventResponse;


    private void Awake()
    {
        bothIDs = new UnitsID();
        eventResponse = GetComponent<GameEventListener>().Response;
    }

    private void Start()
    {
        CalculateChildIndex();
    }

    public void SetUnitContent(CCourse.Unit unit, int courseID)
    {
        bothIDs = new UnitsID();
        actualUnit = unit;
        bothIDs.course = courseID;
        unitTitle.text = unit.title;
        bothIDs.unit = unit.id;
        LoadThumbnail(unit);
    } 

    public void LoadThumbnail(CCourse.Unit unit)
    {
        string str_Img = CCourseRetriever.GetFirstUnitImage(unit);
        Sprite thumbnail_Sprite = GlobalValues.GetSpriteFromResources(Path.ChangeExtension("covers/" + str_Img, null)+" _thumbnail", true); //Busco en resources la imagen con extension menos, + " _thumbnail" + tipo

        if (thumbnail_Sprite == null) 
            return;

        thumbnail.gameObject.SetActive(true);
        thumbnail.sprite = thumbnail_Sprite;
    }

    public void LoadDataWhenCliked()
    {
        IDsToSave.Value = bothIDs;
    }

    public void UnitSelected() 
    {
        LoadDataWhenCliked();
        HideTitle();
        eventResponse.AddListener(ShowTitle);

        CalculateChildIndex();

        newDetailsChildNumber.Value = carouselChildIndex + 1;
        unitChildNumber.Value = transform.GetSiblingIndex();
    }

    public void HideTitle() 
    {
        unitTitle.gameObject.SetActive(false);
    }

    public void ShowTitle() 
    {
        unitTitle.gameObject.SetActive(true);
        eventResponse.RemoveListener(ShowTitle);
    }

    public void CalculateChildIndex() //el child index de cada caraousel de unidades
    {
        carouselChildIndex = transform.parent.parent.GetComponent<Carousel>().childIndex; //el child index del canvas de courses caruseles
    }

    public int UnitID() //Para que el data english de la unidad pueda usar el id de estas unidades como argumento
    {
        return bothIDs.unit;
    }

    public int CourseID() 
    {
        return bothIDs.course;
    }

    public CCourse GetCourse() 
    {
        return allcourses.FindCourse(bothIDs.course);
    }

    public UnitsID GetBothIDS() 
    {
        return bothIDs;
    }
}
