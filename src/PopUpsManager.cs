using TMPro;
using UnityEngine;

public class PopUpsManager : MonoBehaviour
{
    [SerializeField] private GameObject paymentAlert;
    [SerializeField] private TextMeshProUGUI alertText;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OpenAlert()
    {
        paymentAlert.SetActive(true);
    }

    public void CloseAlert()
    {
        paymentAlert.SetActive(false);
    }

    public void SetAlertText(string newText)
    {
        alertText.text = newText;
    }

}
