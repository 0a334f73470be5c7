/*
 * Holds a section number, set through SetData, and opens the book at that section through MainMenu
 * when Go is called.
 */
using UnityEngine;

public class CSectionButton : MonoBehaviour
{
    [SerializeField] private int _section;
    
    public void SetData(int aSection)
    {
        _section = aSection;
    }

    public void Go()
    {
        MainMenu.Inst.LoadBookAtPart(_section);
    }

}
