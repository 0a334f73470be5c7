/*
 * Makes Tab select the next Selectable in _list and Shift+Tab select the previous one, wrapping at
 * both ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CTextInputNav : MonoBehaviour
{
    [SerializeField] private Selectable[] _list;

    // Update is called once per frame
    void Update()
    {
        bool tmpShift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

        // Check jump
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            int tmpIndex = GetCurrentIndex();

            if (!tmpShift)
            {
                tmpIndex++;
            }
            else
            {
                tmpIndex--;
            }

            if (tmpIndex < 0)
            {
                tmpIndex = _list.Length - 1;
            }
            else if (tmpIndex >= _list.Length)
            {
                tmpIndex = 0;
            }

            _list[tmpIndex].Select();
        }
    }

    /// <summary>
    /// Returns the last index when nothing is selected or when the selection is not in the list. In
    /// that case Tab wraps to the first entry and Shift+Tab goes to the second-to-last.
    /// </summary>
    int GetCurrentIndex()
    {
        if (EventSystem.current.currentSelectedGameObject == null)
        {
            return _list.Length - 1;
        }

        for (int i = 0; i < _list.Length; i++)
        {
            if (EventSystem.current.currentSelectedGameObject == _list[i].gameObject)
            {
                return i;
            }
        }

        return _list.Length - 1;
    }
}
