/*
 * Handles a chest that charges while a FlashLight trigger overlaps it and bursts into coins once
 * its charge time runs out. OnTriggerEnter and OnTriggerExit toggle the Stunned state, and Update
 * drains burningTimer only while stunned. Explode pays out, plays effects and destroys the chest.
 * ExplodeForBoss removes it with effects but no reward.
 */
using System.Collections.Generic;
using Keiwando.BigInteger;
using UnityEngine;

public class ChestLogic : MonoBehaviour
{
	private ChestState currentState;

	[Header("Chest Animator")]
	public Animator animator;

	[Header("PFX")]
	public GameObject deathPFX;

	[Header("Test Locator")]
	public Transform textLocation;

	[Header("Time until Explode")]
	public float burningTimer = 1.0f;

	private bool hasExploded = false;

	// Update is called once per frame
	void Update () {
		switch(this.currentState){
			case ChestState.Idle:
				break;
			case ChestState.Stunned:
				this.TakeDamage();
				break;
		}
	}

	void TakeDamage(){
		this.burningTimer -= Time.deltaTime;
		if(this.burningTimer <= 0f){
			Explode();
		}
	}

	void Explode(){
		// Explode keeps being reached each frame while the timer is at or below zero until Destroy
		// takes effect, so this flag makes the payout happen once and parks the chest in Idle.
		if(hasExploded){
			this.currentState = ChestState.Idle;
			return;
		}

		this.hasExploded = true;

		AudioController.Play("Coin");
		AudioController.Play("Chest_Explo");
		AudioController.Stop("Chest_Charge");

		AchievementManager.RegisterAchievement(AchievementType.CollectChest,0,1);

		PFXManager.PlayPFX(DesignManager.Instance.coinPuffPFX, textLocation.position, PFXManager.Instance.transform);

		PFXManager.PlayPFX(DesignManager.Instance.chestCoinPFX, textLocation.position, PFXManager.Instance.transform);

		if (!GameManager.hapticsOff){
			MoreMountains.NiceVibrations.MMVibrationManager.Haptic (MoreMountains.NiceVibrations.HapticTypes.Success);
		}

		PowerupManager.Instance.activeSpecialItems.Remove(this.gameObject);

		// Payout is chestCoinAmount scaled by the currency multiplier and doubled with an active
		// subscription: 100 coins at multiplier 1.5 with a subscription gives 300.
		BigInteger shownCoins = GameManager.MultiplierBigIntByFloat(DesignManager.Instance.chestCoinAmount, GameManager.Instance.currentCurrencyMultiplier * (GameManager.IsSubscriptionActive ? 2 : 1));
		CurrencyManager.AddCurrency(shownCoins);

		UIManager.UI_HUD.SpawnTextPopup(CameraRig.Instance.followCam.WorldToScreenPoint(textLocation.position), "+"+GameManager.Instance.GetCurrencyForUI(shownCoins), DesignManager.Instance.coinColour);

		Destroy(this.gameObject);
	}

	public void ExplodeForBoss () {
		if (this.hasExploded){
			this.currentState = ChestState.Idle;
			return;
		}

		this.hasExploded = true;

		AudioController.Play("Boss_Explo");

		PFXManager.PlayPFX(DesignManager.Instance.coinPuffPFX, this.transform.position, PFXManager.Instance.transform);

		Destroy(this.gameObject);
	}

	void OnTriggerEnter(Collider other){
		if(other.CompareTag("FlashLight")){
			this.currentState = ChestState.Stunned;
			animator.SetBool("Stunned", true);

			AudioController.Play("Chest_Hit");
			AudioController.Play("Chest_Charge");
		}
	}

	void OnTriggerExit(Collider other){
		if(other.CompareTag("FlashLight")){
			this.currentState = ChestState.Idle;
			animator.SetBool("Stunned", false);

			AudioController.Stop("Chest_Charge");
		}
	}
}
