/*
 * A pickup that charges while a FlashLight-tagged trigger overlaps it and fires once its burn time
 * is used up. It then activates its powerup type through PowerupManager, shows a popup and
 * effects, removes itself from the manager's list and destroys itself. It also listens to
 * Player.TorchTurnedOff, so switching the beam off pauses the charge just as leaving it does.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.NiceVibrations;

public class Powerup : MonoBehaviour
{
    [Header("Powerup Type")]
    public PowerUpType powerupType;

    [Header("Animator")]
    public Animator animator;

    [Header("PFX")]
    public GameObject deathPFX;

    private bool isBurning;
    /// <summary>
    /// Seconds of charge still needed; Start overwrites it with the designed burn time. Leaving the
    /// beam pauses the count without resetting it, so charge builds up over repeated passes.
    /// </summary>
    private float timer = 1000;

    void Start()
    {
        timer = DesignManager.Instance.powerupBurnTime;

        // OnDestroy removes this handler, so a destroyed pickup is no longer called.
        Player.TorchTurnedOff += ExitTrigger;
    }


    private void OnDestroy()
    {
        Player.TorchTurnedOff -= ExitTrigger;
    }

    // Update is called once per frame
    void Update()
    {
        if (isBurning)
        {
            timer -= Time.deltaTime;
            if (timer <= 0)
            {
                TriggerPowerup(); 
            }
        }
    }

    /// <summary>
    /// Runs every frame once the timer reaches zero, until Destroy takes effect at the end of the
    /// frame. Unsubscribing and leaving activeSpecialItems here keeps the manager from clearing an
    /// object that is already going away.
    /// </summary>
    private void TriggerPowerup()
    {
        PowerupManager.Instance.SetActivePowerUp(powerupType);
        UIManager.UI_HUD.TurnOnPowerUp(powerupType);

        /* Hard Coding Proofing */
        switch (powerupType)
        {
            case PowerUpType.None:
                break;
            case PowerUpType.SuperScore:
                // The popup appears at the pickup's screen position from the follow camera, in the
                // colour SetActivePowerUp has just chosen.
                UIManager.UI_HUD.SpawnTextPopup(
                    CameraRig.Instance.followCam.WorldToScreenPoint(transform.position), 
                    "TRIPLE SCORE!", 
                    DesignManager.currentPopupTextColour);
                break;
            case PowerUpType.SuperCharge:
                UIManager.UI_HUD.SpawnTextPopup(
                    CameraRig.Instance.followCam.WorldToScreenPoint(transform.position),
                    $"{LocManager.instance.Get(LocIDs.Powerup_Damage)}",
                    DesignManager.currentPopupTextColour);
                break;
            case PowerUpType.CoinFrenzy:
                UIManager.UI_HUD.SpawnTextPopup(
                    CameraRig.Instance.followCam.WorldToScreenPoint(transform.position),
                    $"{LocManager.instance.Get(LocIDs.Powerup_Coins)}",
                    DesignManager.currentPopupTextColour);
                break;
            default:
                break;
        }

        GameObject deathObj = Instantiate(deathPFX);
        deathObj.transform.position = transform.position;
        deathObj.GetComponent<ParticleSystem>().Play();

        AudioController.Play("Powerup_Explo");
        AudioController.Stop("Powerup_Charge");
        if(!GameManager.hapticsOff) MMVibrationManager.Haptic(HapticTypes.LightImpact);

        AchievementManager.RegisterAchievement(AchievementType.CollectBoost, 0, 1);
        GameManager.Instance.AddPowerupsThisRound(1);

        Player.TorchTurnedOff -= ExitTrigger;
        PowerupManager.Instance.activeSpecialItems.Remove(gameObject);
        Destroy(gameObject);
    }

    /// <summary>
    /// Called by PowerupManager before a boss fight, so no powerup is granted; it stops all three
    /// pickup loops.
    /// </summary>
    public void DestoryForBoss()
    {
        PFXManager.PlayPFX(deathPFX, transform.position, PFXManager.Instance.transform);
        AudioController.Play("Boss_Explo");
        Destroy(gameObject);

        AudioController.Stop("Pickup_Points_Lp");
        AudioController.Stop("Pickup_Coins_Lp");
        AudioController.Stop("Pickup_Damage_Lp");
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("FlashLight"))
        {
            isBurning = true;
            animator.SetBool("Stunned", true);
            AudioController.Play("Powerup_Start");
            AudioController.Play("Powerup_Charge");
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("FlashLight"))
        {
            isBurning = false;
            animator.SetBool("Stunned", false);
            AudioController.Stop("Powerup_Charge");
        }
    }

    /// <summary>
    /// Handles the torch being switched off while this pickup is inside the beam; it matches
    /// OnTriggerExit.
    /// </summary>
    private void ExitTrigger()
    {
        if (isBurning)
        {
            isBurning = false;
            animator.SetBool("Stunned", false);
            AudioController.Stop("Powerup_Charge");
        }
    }
}
