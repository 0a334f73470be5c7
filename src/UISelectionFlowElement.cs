/*
 * Gives a selectable field keyboard flow: when it is the EventSystem's selected object, Tab
 * selects nextElement and Return raises onPressedEnter.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class UISelectionFlowElement : MonoBehaviour
{

    public Selectable backElement;
    public Selectable nextElement;
    public UnityEvent onPressedEnter;

    private Selectable thisElement;
    private EventSystem eventSystem;

    public bool Selected
    {
        get
        {
            return eventSystem != null && eventSystem.currentSelectedGameObject == this.gameObject;
        }
    }

    protected void Awake()
    {
        thisElement = GetComponent<Selectable>();
        // The EventSystem is taken only once, here, so Selected reads false if none existed at
        // Awake.
        eventSystem = EventSystem.current;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            // Every element polls the keys, but only the selected one acts, and the selection
            // stays put when nextElement is empty.
            if (Selected && nextElement != null)
            {
                nextElement.Select();
            }
        }

        if (Input.GetKeyDown(KeyCode.Return))
        {
            if (Selected)
            {
                onPressedEnter.Invoke();
            }
        }
    }
}
