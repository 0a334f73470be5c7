using UnityEngine;
using UnityEngine.UI;

//this is the script where we control our details about the unit
//and change the state of the content added carousel, this is called
//by the ui
public class ShowAllContentButton : MonoBehaviour
{
    //our button
    public Button button;
    //our flag to know if the content is on screen or off
    public BoolVariable addedCoursesActive;
    //our text on the ui
    [SerializeField]
    private GameObject mostrarText;
    [SerializeField] 
    private GameObject ocultarText;

    //hide diferent objects that appear in our screen meanwhile
    //the user is in the added carousel (because we need to supply the full screen to 
    //his view)
    private void Start()
    {
        addedCoursesActive.Value = false;
        ocultarText.SetActive(false);
        mostrarText.SetActive(true);
    }

    //method that sets our state to 'show added content'
    //or 'hide added content'
    public void ToggleText()
    {
        if (mostrarText.activeSelf)
        {
            mostrarText.SetActive(false);
            ocultarText.SetActive(true);
            addedCoursesActive.Value = true;

        }
        else
        {
            ocultarText.SetActive(false);
            mostrarText.SetActive(true);
            addedCoursesActive.Value = false;
        }
    }
}
