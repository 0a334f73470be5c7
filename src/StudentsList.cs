/*
 * Lists the current user's students. Load requests them from the address stored under the user's
 * id, and SetStudents fills pooled StudentLine rows. Rows are shown only when Index.Inst exists
 * and a connected teacher is signed in; otherwise the students button is hidden.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

public class StudentsList : MonoBehaviour
{

    public GameObject LinePrefab;
    public RectTransform LineContainer;

    public StudentsMenu StudentsMenu;

    [SerializeField] private float _heightPerStudentLine;

    private List<StudentLine> currentLines = new List<StudentLine>();
    [SerializeField]
    GameObject _loading;
    [SerializeField] private GameObject _btnStudents;

    public void Load()
    {
        _loading.SetActive(true);
        // Earlier rows are hidden first, so rows past the new record count stay hidden and an
        // empty list shows none.
        foreach (StudentLine studentLine in currentLines)
		{
            studentLine.gameObject.SetActive(false);
		}
        CConnection.Inst.Get(CConnection.StudentsDir[CConnection.UserProfile.id], (UnityWebRequest r) =>
        {
            List<CConnection.Profile> data = JsonConvert.DeserializeObject<List<CConnection.Profile>>(r.downloadHandler.text);
            SetStudents(data);
            // Any exception raised while hiding the loading indicator here is swallowed.
            try
			{
                _loading.SetActive(false);  
            }
            catch
			{
                
			}
        });
    }

    public void SetStudents(List<CConnection.Profile> records)
    {
        if (Index.Inst != null)
        {
            if (CConnection.isConnected)
            {
                if (CConnection.UserProfile.is_teacher)
                {
                    _btnStudents.SetActive(true);
                    if (records.Count > 0)
                    {
                        for (int i = 0; i < records.Count; i++)
                        {
                            CConnection.Profile record = records[i];
                            // Existing rows are reused by index; a new row is created only past
                            // the end of the pool.
                            if (i < currentLines.Count)
                            {
                                currentLines[i].SetData(record);
                                currentLines[i].gameObject.SetActive(true);
                            }
                            else
                            {
                                GameObject go = Instantiate(LinePrefab);
                                go.transform.SetParent(LineContainer, false);
                                go.gameObject.SetActive(true);

                                StudentLine line = go.GetComponent<StudentLine>();

                                currentLines.Add(line);
                                line.StudentsMenu = this.StudentsMenu;

                                line.SetData(record);

                                // The container grows by one line height for each row created,
                                // never for a reused row. Its height therefore follows the pool
                                // size, so a later load with fewer records keeps the earlier
                                // height.
                                ExpandContainer();
                            }
                        }
                    }
                }
                else
                {
                    _btnStudents.SetActive(false);
                }
            }
            else
            {
                _btnStudents.SetActive(false);
            }
            // This line runs for teachers and non-teachers alike, but only when Index.Inst is set.
            _loading.SetActive(false);
            
        }
    }
    private void ExpandContainer()
    {
        LineContainer.sizeDelta = new Vector2(LineContainer.sizeDelta.x, LineContainer.sizeDelta.y + _heightPerStudentLine);
    }
}
