/*
 * Shows in-game feedback: the countdown text, a correct or incorrect animation with particles and
 * sound, a score animation and a progress fill. Awake hashes the animator parameter names once, so
 * later calls pass integer ids.
 */
using UnityEngine;
using TMPro;
using RhoTools.Audio;

public class FeedbackSystem : MonoBehaviour
{
	[SerializeField]
	private Color _lowTimeColor = Color.red;
	[SerializeField]
	[Tooltip("Change time color when time mark is under this time in seconds")]
	private float _changeTimeColorAfter = 5;
	[SerializeField]
	private GameObject _timeObject;
	[SerializeField]
	private TextMeshProUGUI _timeText;
	[SerializeField]
	private Animator _feedbackAnimator;
	[SerializeField]
	private ParticleSystem _positiveParticles;
	[SerializeField]
	private ParticleSystem _negativeParticles;
	[SerializeField]
	private AudioEvent _audioPositive;
	[SerializeField]
	private AudioEvent _audioNegative;

	[SerializeField]
	private string _correctAnimName = "Correct";
	[SerializeField]
	private string _incorrectAnimName = "Incorrect";
	[SerializeField]
	private string _scoreVarName = "Score";
	[SerializeField]
	private string _randomVarName = "Random";
	[SerializeField]
	private string _scoreTriggerName = "ShowScore";
	[SerializeField]
	private int _randomLength = 2;
	[SerializeField]
	private UnityEngine.UI.Image _progress;

	Color _normalTimeColor;
	int _correctAnim, _incorrectAnim, _scoreVar, _randomVar, _scoreTrigger;

	void Awake()
	{
		// Keeps the time color set in the inspector so SetTime can switch back from the low-time
		// color.
		_normalTimeColor = _timeText.faceColor;
		_correctAnim = Animator.StringToHash(_correctAnimName);
		_incorrectAnim = Animator.StringToHash(_incorrectAnimName);
		_scoreVar = Animator.StringToHash(_scoreVarName);
		_randomVar = Animator.StringToHash(_randomVarName);
		_scoreTrigger = Animator.StringToHash(_scoreTriggerName);
	}

	public void ShowTime(bool aValue)
	{
		_timeObject.SetActive(aValue);
	}

	public void SetTime(float aTime)
	{
		// Rounds up, so 4.2 seconds shows as 5. With the default threshold of 5, any time above
		// 5.0 rounds to 6 or more and keeps the normal color, while 5.0 and below use the low-time
		// color.
		int lSec = Mathf.CeilToInt(aTime);
		_timeText.text = CMath.ZeroFill(lSec, 2);
		if(lSec > _changeTimeColorAfter)
		{
			_timeText.faceColor = _normalTimeColor;
		}else{
			_timeText.faceColor = _lowTimeColor;
		}
	}

	public void ShowCorrectFeedback(bool aCorrect)
	{
		// Integer Random.Range excludes its upper bound, so the default length of 2 picks variant
		// 0 or 1.
		_feedbackAnimator.SetFloat(_randomVar, Random.Range(0, _randomLength));
		_feedbackAnimator.SetTrigger(aCorrect ? _correctAnim : _incorrectAnim);
		if(aCorrect)
		{
			_positiveParticles.Play();
			AudioManager.PlayFX(_audioPositive);
		}else{
			_negativeParticles.Play();
			AudioManager.PlayFX(_audioNegative);
		}
	}

	public void ShowScoreFeedback(int aScore)
	{
		_feedbackAnimator.SetFloat(_scoreVar, aScore);
		_feedbackAnimator.SetTrigger(_scoreTrigger);
	}

	public void SetProgress(float aProgress)
	{
		// Unity clamps fillAmount to the 0 to 1 range.
		_progress.fillAmount = aProgress;
	}
}
