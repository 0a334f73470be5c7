/*
 * Spins the category wheel on request and sends the chosen category to CTriviaManager. A random
 * segment is picked and mapped to a category index through the three serialized segment lists. The
 * wheel is then told to turn to that segment, and CTriviaManager gets the category at once. When
 * the wheel stops, the callback shows the question panel and clears _spinning, which blocks repeat
 * spins until then.
 */
using UnityEngine;

public class CCatSelect : MonoBehaviour
{
    [SerializeField]
    private CCategoryWheel _wheel;
    [SerializeField] //ENF==0
    private int[] _category0Gajos;
    [SerializeField] //ARG==1
    private int[] _category1Gajos;
    [SerializeField] //CIENCIAS==2
    private int[] _category2Gajos;


    private bool _spinning = false;

    public void SelectCategory()
    {
        if (_spinning || !CTriviaManager.Inst.GetCanSpin())
            return;

        // The int overload of Random.Range leaves out the upper bound, so with 8 segments tGajo
        // falls in 0..7.
        int tGajo = Random.Range(0, _wheel.GetNumeroDeGajos());
        int tCat = GetCategoryFromGajo(tGajo);
        _spinning = true;
        _wheel.SetCategory(tGajo, () =>
        {
            CTriviaManager.Inst.ShowQuestionPanel();
            _spinning = false;
        });
        
        // This runs right after the spin starts, not in the callback, so the question is set
        // before the wheel stops.
        CTriviaManager.Inst.SetQuestion(tCat);
    }

    /// <summary>
    /// The lists are searched in the order 0, 1, 2, so a segment listed twice maps to the lower
    /// category. A segment in no list logs a message and falls back to category 0.
    /// </summary>
    private int GetCategoryFromGajo(int gajo)
    {
        for (int i = 0; i < _category0Gajos.Length; i++)
        {
            if (_category0Gajos[i] == gajo)
            {
                return 0;
            }
        }
        for (int i = 0; i < _category1Gajos.Length; i++)
        {
            if (_category1Gajos[i] == gajo)
            {
                return 1;
            }
        }
        for (int i = 0; i < _category2Gajos.Length; i++)
        {
            if (_category2Gajos[i] == gajo)
            {
                return 2;
            }
        }
        Debug.Log("ERROR wheel defaultea a 0");
        return 0;
    }
}
