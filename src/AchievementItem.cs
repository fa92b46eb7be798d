/*
 * Shows one achievement row in a list. Init fills the description and reward texts, then SetState
 * turns on at most one of the completed, ready-to-claim and in-progress containers from the
 * achievement's state and either starts the matching animation or fills the progress bar.
 * ClaimReward pays the reward once per row, marks the data Achieved and plays feedback.
 * MoveAchievementToComplete and CallForInit hand control back to the achievements screen. Init
 * must run before ClaimReward or MoveAchievementToComplete, since both read the stored
 * achievement.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementItem : MonoBehaviour 
{
	[Header("Text Hookup")]
	[SerializeField] private Text descriptionText;
	[SerializeField] private Text rewardText;

	[Header("GameObject Hookup")]
	[SerializeField] private GameObject progress;
	[SerializeField] private GameObject readyToClaim;
	[SerializeField] private GameObject completeContainer;

	[Header("Image Hookup")]
	[SerializeField] private Image progressBar;

	[Header("Animator")]
	[SerializeField] private Animator animator;

	Achievement achievementData;
	/// <summary>
	/// Guards ClaimReward so repeated taps pay only once; nothing here sets it back to false, so a
	/// row that has claimed cannot claim again.
	/// </summary>
	bool achievementClaimed = false;

	public void Init(Achievement _achievement)
	{
		SetDescriptionText(_achievement.DisplayString);
		SetRewardText(_achievement.rewardValue.ToString());
		SetState(_achievement);

		achievementData = _achievement;
	}

	private void SetState(Achievement _achievement)
	{
		AchievementState achievementState = _achievement.AchievementState;
		completeContainer.SetActive(achievementState == AchievementState.Achieved);
		readyToClaim.SetActive(achievementState == AchievementState.AchievedButNotSeen);
		progress.SetActive(achievementState == AchievementState.NotAchieved);

		if (achievementState == AchievementState.Achieved)
		{
			// Plays from normalised time 0 on layer 0, so a reused row restarts the state instead
			// of resuming it partway through.
			animator.Play("Idle", 0, 0);
		}

		if (achievementState == AchievementState.AchievedButNotSeen)
		{
			animator.Play("ReadyToClaim", 0, 0);
		}

		if (achievementState == AchievementState.NotAchieved)
		{
			SetProgressBar(_achievement.FillProgress);
		}
	}

	private void SetDescriptionText( string _text )
	{
		descriptionText.text = _text;
	}

	private void SetRewardText( string _text )
	{
		rewardText.text = _text;
	}

	private void SetProgressBar( float _amount)
	{
		// Mathf.Lerp clamps its third argument, so a progress of 1.3 fills to 1 and -0.2 fills to
		// 0.
		progressBar.fillAmount = Mathf.Lerp( 0, 1, _amount);
	}

	public void ClaimReward()
	{
		if(achievementClaimed)
			return;

		achievementClaimed = true;
		animator.SetTrigger("ClaimReward");
		AudioController.Play("UI_Claim");
		CurrencyManager.AddCurrency(achievementData.rewardValue);
		// Once the data is Achieved, a later SetState on this row shows the completed container.
		achievementData.SetAchievementState(AchievementState.Achieved);

		PFXManager.PlayPFX(UIManager.UI_Achievements.claimPFX, transform.position, PFXManager.Instance.transform);
	}

	public void CallForInit()
	{
		UIManager.UI_Achievements.Init();
	}

	public void MoveAchievementToComplete()
	{
		// The screen is told first, then SetState redraws the row from the data that ClaimReward
		// set to Achieved.
		UIManager.UI_Achievements.SetAchievementToComplete( this );
		SetState(achievementData);
	}
}
