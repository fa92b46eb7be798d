/*
 * Holds the single active powerup type and its countdown, and tracks spawned chests and powerups
 * in activeSpecialItems. SetActivePowerUp runs the exit step for the old type, then the entry step
 * for the new one, recolours the torch and HUD, and restarts the timer. When the timer runs out,
 * Update returns the state to None. The clear methods destroy or explode tracked items and stop
 * the pickup sound loops.
 */
using System.Collections.Generic;
using UnityEngine;

/*
 * This is a SINGLETON class.
 * 
 * It handles all of the powerups activation and lifespan
 * 
 * PowerupManager includes a list of active special items so we can track how many exist in the scene.
 */
public class PowerupManager : MonoBehaviour
{
    public static PowerupManager Instance;

    public PowerUpType currentActivePowerup;

    /// <summary>
    /// Seconds left on the current powerup; SetActivePowerUp resets it to powerupActiveTime.
    /// </summary>
    private float powerupTimer = 10000;

    public List<GameObject> activeSpecialItems = new List<GameObject>();

    private void Awake()
    {
        if (Instance == null)
            Instance = this;
    }

    /// <summary>
    /// Counts down only while a powerup is active. The HUD fill is the remaining fraction: with 10
    /// seconds of active time and 2.5 left, it shows 0.25.
    /// </summary>
    private void Update()
    {
        if (currentActivePowerup == PowerUpType.None) return;

        powerupTimer -= Time.deltaTime;
        float fillVal = powerupTimer / DesignManager.Instance.powerupActiveTime;
        UIManager.UI_HUD.UpdatePowerUpTimer(fillVal);
        if(powerupTimer <= 0)
        {
            SetActivePowerUp(PowerUpType.None);
            UIManager.UI_HUD.TurnOffPowerup();
        }
    }

    /// <summary>
    /// The order matters: OnStateLeft sees the previous type and OnStateEntered sees the new one.
    /// The timer also resets when switching to None.
    /// </summary>
    public void SetActivePowerUp(PowerUpType _type)
    {
        OnStateLeft(currentActivePowerup);
        currentActivePowerup = _type;
        OnStateEntered(currentActivePowerup);

        /* Hard Coding Proofing */
        switch(currentActivePowerup)
        {
            case PowerUpType.CoinFrenzy:
                DesignManager.SetPopupTextColour(DesignManager.Instance.coinColour);
                if (Player.Instance.artParent)
                {
                    Player.Instance.artParent.SetTorchColours(DesignManager.Instance.coinColour);
                }
                AudioController.Play("Pickup_Coins_Lp");
                break;
            case PowerUpType.SuperCharge:
                DesignManager.SetPopupTextColour(DesignManager.Instance.powerColour);
                if (Player.Instance.artParent)
                {
                    Player.Instance.artParent.SetTorchColours(DesignManager.Instance.powerColour);
                }
                AudioController.Play("Pickup_Damage_Lp");
                break;
        }

        if (Player.Instance.artParent)
        {
            Player.Instance.artParent.PlayPowerupPFX(currentActivePowerup);
        }

        UIManager.UI_HUD.UpdateBatteryFillColour();

        //Set the timer, pretty straight forward
        powerupTimer = DesignManager.Instance.powerupActiveTime;
    }

    /// <summary>
    /// Entering None restores the saved torch colours, stops effects, and resets the popup colour
    /// and score multiplier. The highlight is hidden only when the mouse button or touch is not
    /// held.
    /// </summary>
    private void OnStateEntered(PowerUpType _type)
    {
        switch (_type)
        {
            case PowerUpType.None:
                if (Player.Instance.artParent)
                {
                    Player.Instance.artParent.SetTorchColours(DataManager.torchData[SaveData.GetCurrentTorchString()].torchColour);
                    Player.Instance.artParent.StopPFX();
                }
                DesignManager.SetPopupTextColour(Color.white);
                DesignManager.Instance.currentScoreMultiplier = 1;

                if (!Input.GetMouseButton(0))
                {
                    /* Hard Coding Proofing */
                    if (Player.Instance.artParent)
                    {
                        Player.Instance.artParent.characterHighlight.SetActive(false);
                    }
                }
                break;
            case PowerUpType.CoinFrenzy:
                break;
            case PowerUpType.SuperCharge:
                break;
        }
    }

    /// <summary>
    /// Leaving None empties the cooldown and refills the battery, so picking up a powerup always
    /// starts with a full torch. All three loops stop whatever the old type was.
    /// </summary>
    private void OnStateLeft(PowerUpType _type)
    {
        switch (_type)
        {
            case PowerUpType.None:
                Player.Instance.torchCooldown = 0;
                Player.Instance.torchTimer = DesignManager.Instance.torchOnTime* Player.Instance.upgradeSystem.BatteryLifeMultiplier;

                break;
            case PowerUpType.CoinFrenzy:
                AudioController.Stop("Pickup_Coins_Lp");
                break;
            case PowerUpType.SuperCharge:
                AudioController.Stop("Pickup_Damage_Lp");
                break;
        }
        AudioController.Stop("Pickup_Points_Lp");
        AudioController.Stop("Pickup_Coins_Lp");
        AudioController.Stop("Pickup_Damage_Lp");
    }

    /// <summary>
    /// Walks the list backwards and destroys each item, then empties the list.
    /// </summary>
    public void ClearActiveItems()
    {
        for (int i = activeSpecialItems.Count - 1; i > -1; --i)
        {
            Destroy(activeSpecialItems[i]);
        }
        activeSpecialItems.Clear();
        AudioController.Stop("Pickup_Points_Lp");
        AudioController.Stop("Pickup_Coins_Lp");
        AudioController.Stop("Pickup_Damage_Lp");
    }

    /// <summary>
    /// An item may carry ChestLogic, Powerup or both, and each one found gets its boss-clear
    /// handler. The list is emptied afterwards instead of relying on the items to remove
    /// themselves.
    /// </summary>
    public void ClearActiveItemsForBoss()
    {
        int itemsCount = activeSpecialItems.Count;

        for (int i = itemsCount - 1; i > -1; --i)
        {
            var chestExplode = activeSpecialItems[i].GetComponent<ChestLogic>();
            var powerupDestroy = activeSpecialItems[i].GetComponent<Powerup>();

            if (chestExplode)
            {
                chestExplode.ExplodeForBoss();
            }

            if (powerupDestroy)
            {
                powerupDestroy.DestoryForBoss();

                AudioController.Stop("Pickup_Points_Lp");
                AudioController.Stop("Pickup_Coins_Lp");
                AudioController.Stop("Pickup_Damage_Lp");
            }
        }

        activeSpecialItems.Clear();
    }

    /// <summary>
    /// Clears the HUD, returns the state to None (which refills the battery), then destroys every
    /// tracked item.
    /// </summary>
    public void EORReset()
    {
        UIManager.UI_HUD.TurnOffPowerup();
        SetActivePowerUp(PowerUpType.None);
        ClearActiveItems();
    }
}
