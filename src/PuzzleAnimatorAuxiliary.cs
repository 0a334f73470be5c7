/*
 * Exposes two methods that forward to PuzzleGameManager.Game to clear or create the puzzle.
 */
using UnityEngine;

public class PuzzleAnimatorAuxiliary : MonoBehaviour
{
    public void PuzzleClear()
    {
        PuzzleGameManager.Game.ClearPuzzle();
    }

    public void CreatePuzzle()
    {
        PuzzleGameManager.Game.CreatePuzzle();
    }
}
