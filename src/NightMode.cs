/*
 * Tints one UI element for night mode. Awake stores the element's starting color, registers with
 * GlobalValues for night mode changes and applies the saved setting at once. Each change writes
 * nightModeColor when night mode is on and the stored color when it is off, to the TextMeshPro,
 * Image or Text component chosen by the component field. The callback is removed on destroy.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NightMode : MonoBehaviour
{
    public ThingToAffect component;
    [SerializeField] private Color nightModeColor;
    private Color originalColor;

    public enum ThingToAffect
    {
        textMeshPro, image, text
    }

    private void Awake()
    {
        // Must run before the first OnNightMode call; otherwise turning night mode off would
        // restore an unset color.
        AssignInitialColors();

        GlobalValues.AddNightModeCallback(OnNightMode);
        OnNightMode(SaveData.Inst.nightMode);
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    private void SelectFieldToModify(Color newColor)
    {
        switch (component)
        {
            case ThingToAffect.textMeshPro:
                // The component is looked up on every change, so the chosen component type must
                // exist on this object.
                GetComponent<TextMeshProUGUI>().color = newColor;
                break;
            case ThingToAffect.image:
                GetComponent<Image>().color = newColor;
                break;
            case ThingToAffect.text:
                GetComponent<Text>().color = newColor;
                break;
        }
    }

    private void AssignInitialColors()
    {
        switch (component)
        {
            case ThingToAffect.textMeshPro:
                originalColor = GetComponent<TextMeshProUGUI>().color;
                break;
            case ThingToAffect.image:
                originalColor = GetComponent<Image>().color;
                break;
            case ThingToAffect.text:
                originalColor = GetComponent<Text>().color;
                break;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnNightMode(bool aVal)
    {
        var newColor = aVal ? nightModeColor : originalColor;
        SelectFieldToModify(newColor);
    }

    void OnDestroy()
    {
        GlobalValues.RemoveNightModeCallback(OnNightMode);
    }
}
