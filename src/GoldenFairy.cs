/*
 * Reward enemy that never starts a chase by sight and never shows a HUD indicator. It eases toward
 * its own stat speed, and when killed it pays a fixed coin reward with a popup before the normal
 * death runs.
 */
using Keiwando.BigInteger;
using UnityEngine;

public class GoldenFairy : Enemy
{
    /// <summary>
    /// Roaming never leads to Chasing here, though finishing the spawn or a recovery still switches
    /// to Chasing.
    /// </summary>
    protected override void CheckForPlayer()
    {
        //do nothing. Dont change state to chasing
    }

    protected override void Die(bool _criticalHit = false)
    {
        PFXManager.PlayPFX(DesignManager.Instance.coinPFX, scorePopupPos.position, PFXManager.Instance.transform);
        // fairyCoinAmount scaled by the currency multiplier, doubled when a subscription is
        // active; base.Die can add a second payout under CoinFrenzy or a critical hit.
        BigInteger _currencyReward =
            GameManager.MultiplierBigIntByFloat(DesignManager.Instance.fairyCoinAmount,
                GameManager.Instance.currentCurrencyMultiplier * (GameManager.IsSubscriptionActive ? 2 : 1));
        CurrencyManager.AddCurrency(_currencyReward);

        UIManager.UI_HUD.SpawnTextPopup(CameraRig.Instance.followCam.WorldToScreenPoint(scorePopupPos.position),
            "+" + GameManager.Instance.GetCurrencyForUI(_currencyReward), DesignManager.Instance.coinColour, false,
            true);
        Debug.Log("怪物死亡=textShown=");

        textShown = true;

        //achievements
        AchievementManager.RegisterAchievement(AchievementType.DefeatFairy, 0, 1);

        AudioController.Play("Fairy_Explo");

        base.Die(_criticalHit);
    }

    /// <summary>
    /// The indicator is still created in Init and destroyed in Die, but it is never shown.
    /// </summary>
    public override void CheckForIndicator()
    {
        return;
    }

    /// <summary>
    /// Unlike the base, this also runs while stunned, so the speed is pulled toward movementSpeed
    /// alongside the push-back.
    /// </summary>
    protected override void CalculateMovementSpeed(float _deltaTime)
    {
        if (!overrideSpeed)
        {
            currentSpeed = Mathf.SmoothDamp(currentSpeed, enemyStats.movementSpeed, ref velocity, 0.5f);
        }


        speedMultipler = Mathf.SmoothDamp(speedMultipler, EnemyManager.currentMulitpler, ref velocity, 2f);
    }

    /// <summary>
    /// Same drain as the base Recovery, but speed recovers toward movementSpeed and is not reset
    /// when recovery ends.
    /// </summary>
    protected override void Recovery(float _deltaTime)
    {
        recoveryTimer -= _deltaTime;
        deathTimer -= _deltaTime;
        CalculateDamage(_deltaTime);

        if (recoveryTimer <= 0)
        {
            recoveryTimer = enemyStats.burningTime;
            deathTimer = TimeToDeath;
            ChangeState(EnemyState.Chasing);
            return;
        }

        ChasePlayerRotation(_deltaTime);
        currentSpeed = Mathf.MoveTowards(currentSpeed, enemyStats.movementSpeed, _deltaTime);
        position += transform.forward * (_deltaTime * currentSpeed);
    }
}
