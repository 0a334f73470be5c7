/*
 * Swaps every listed ball image and the background between red and blue sprites; Initialize resets
 * to red, and each ToggleCardColor call flips the color and reapplies all sprites.
 */
using UnityEngine;
using UnityEngine.UI;
using DoozyUI;

public class CardToggleColors : MonoBehaviour
{

	public Image[] allBallsToToggle;
	public Sprite redBall;
	public Sprite blueBall;
	
	[Header("Background")]
	public Image background;
	public Sprite redBackground;
	public Sprite blueBackground;

	private bool isRed;


	public void Start ()
	{
	}

	public void Initialize ()
	{
		isRed = true;
		AsignImage ();
	}

	void Update ()
	{
	
	}

	public void ToggleCardColor ()
	{
		isRed = !isRed;

		AsignImage ();
	}

	private void AsignImage ()
	{		
		foreach (Image ball in allBallsToToggle) {
			ball.sprite = isRed ? redBall : blueBall;	
		}
		background.sprite = isRed ? redBackground : blueBackground;
	}
}
