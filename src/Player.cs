/*
 * Runs the player character: it moves the player node along +Z each frame, steers the character
 * art toward a joystick heading, and manages the torch battery, which drains while the beam is on,
 * then cools down and recharges while it is off. Update moves the node and runs the torch logic
 * according to the game state, and LateUpdate then turns the art, scales the beam and reports
 * score and checkpoints from the node's Z. Touch events switch the beam, and turning it off raises
 * TorchTurnedOff so pickups stop charging. ResetPlayer must run after upgradeSystem exists,
 * because it reads the battery multiplier.
 */
using System;
using System.Collections.Generic;
using MoreMountains.NiceVibrations;
using UnityEngine;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Set by the first Player to wake; any later instance leaves it unchanged.
    /// </summary>
    public static Player Instance;

    [Header("Player Node")]
    [SerializeField] private Transform playerNode;

    [Header("Art Hookup")]
    [SerializeField] private Transform artContainer;
    /// <summary>
    /// Null until LoadBody creates the character art, and null again after RemoveBody; most
    /// per-frame work is skipped while it is null.
    /// </summary>
    [HideInInspector] public CharacterArt artParent;

    [Header("Kit Checker")]
    public GameObject kitChecker;

    [Header("Player Movement")]
    [SerializeField, Range(0, 5)] private float playerSpeed;

    /// <summary>
    /// Seconds of beam left; it ranges from 0 to torchOnTime times the battery-life upgrade
    /// multiplier.
    /// </summary>
    public float torchTimer;
    /// <summary>
    /// Seconds to wait after the battery empties before it starts recharging; TurnTorchOn refuses
    /// while this is above zero.
    /// </summary>
    public float torchCooldown;

    private Torch torch;

    [Header("Torch Values")]
    [SerializeField] private float torchBurnMultiplier = 1;
    /// <summary>
    /// The serialized base value scaled by the current damage upgrade; upgradeSystem must already
    /// exist when this is read.
    /// </summary>
    public float TorchBurnMultiplier => torchBurnMultiplier * upgradeSystem.DamageMultiplier;

    [Header("Player Upgrade Increments")]
    public UpgradeInfo damageUpgradeIncrement;
    public UpgradeInfo batteryLifeUpgradeIncrement;
    public UpgradeInfo batteryLengthUpgradeIncrement;
    public UpgradeInfo criticalUpgradeIncrement;
    /// <summary>
    /// 1 without a subscription and 0.5 with one, so a subscriber's battery drains at half speed.
    /// </summary>
    private float subscriptionMultipier;
    /// <summary>
    /// The number of upgrades over which the damping curves are stretched; upgrade index i reads
    /// the curve at i divided by this, capped at 1.
    /// </summary>
    public float upgradesUntilMaxedCurve = 100;
    public AnimationCurve incrementDecreaseOverTime;
    public AnimationCurve criticalDecreaseOverTime;     //This will dampen increments exponentially.
    [HideInInspector] public UpgradeSystem upgradeSystem;

    /// <summary>
    /// Powerups subscribe in their Start method; ResetPlayer sets this to null, which drops every
    /// subscriber.
    /// </summary>
    public static Action TorchTurnedOff;

    [Header("Player Death Milestones (Analytics)")]
    [SerializeField] private int[] playerDeathMilstones;

    [Header("God Mode")]
    public bool godMode;

    #region Unity Fns

    [HideInInspector] public bool calledForMiniboss;
    private Quaternion targetRotation;
    private Vector3 startPos;

    /// <summary>
    /// Keeps the first instance as the singleton so other managers can reach the player.
    /// </summary>
    private void Awake()
    {
        if (Instance == null) Instance = this;
    }        

    #endregion

    #region Player Updates

    /// <summary>
    /// Hooks up the input events, then creates the upgrade system before ResetPlayer, which reads
    /// its battery multiplier. Setting godMode afterwards overrides any inspector value.
    /// </summary>
    void Start()
    {
        JoyStick.OnAxisChange += ChangeRotation;
        CustomSlider.OnTouchDown += TurnTorchOn;
        CustomSlider.OnTouchRelease += TurnTorchOff;

        upgradeSystem = new UpgradeSystem();

        ResetPlayer();
        godMode = false;
        CheckForSubscription();
    }

    public void CheckForSubscription()
    {
        if (!GameManager.IsSubscriptionActive) subscriptionMultipier = 1;
        else subscriptionMultipier = 0.5f;
    }

    /// <summary>
    /// Only the InGame and MiniBoss states move the player and run the battery; the G key toggles
    /// god mode in every state.
    /// </summary>
    void Update()
    {
        switch (GameManager.currentGameState)
        {
            case GameState.Menu:
                break;
            case GameState.InGame:
                PlayerMovement();
                TorchLogic();
                break;
            case GameState.MiniBoss:
                BossBattleMovement();
                TorchLogic();
                break;
            case GameState.GameOver:
                break;
            default:
                break;
        }

        if (Input.GetKeyDown(KeyCode.G))
        {
            godMode = !godMode;
        }
    }

    /// <summary>
    /// Turns the art's Y angle toward targetRotation with a 0.03 second smooth time. rotVelo starts
    /// at zero each frame, so no turning speed carries over between frames. Scoring and checkpoint
    /// checks only run once art has loaded.
    /// </summary>
    void LateUpdate()
    {
        float rotVelo = 0;
        if (artParent)
        {
            Vector3 newRot = artParent.rotationNode.transform.localRotation.eulerAngles;
            newRot.y = Mathf.SmoothDampAngle(newRot.y, targetRotation.eulerAngles.y, ref rotVelo, 0.03f);
            artParent.rotationNode.transform.localRotation = Quaternion.Euler(newRot);

            ScaleTorch();
            CalculateScore();
            CheckForCheckpoint();
        }
    }

    /// <summary>
    /// The score is the whole number of units along Z. For example, at z = 412.7 with startPos.z =
    /// 300, the score is 412 and the round distance is 112. Nothing is sent while the floored value
    /// is unchanged.
    /// </summary>
    private void CalculateScore()
    {
        int currZ = Mathf.FloorToInt(GetNodePositon().z);
        if (currZ == GameManager.Instance.CurrentScore) return;
        GameManager.Instance.SetScore(currZ);
        GameManager.Instance.SetDistanceThisRound(currZ - (int)startPos.z);
    }

    /// <summary>
    /// Shortens the beam when the character faces sideways. angle is |dot(right, forward)|: it is 0
    /// when facing +Z (full length) and 1 when facing along X (minimum length). If maxScale is 2,
    /// minScale becomes 1, and at 45 degrees the dot product is about 0.707, giving Lerp(1, 2,
    /// 0.293) ≈ 1.29. If maxScale is 1 or less, minScale equals it and the beam length is fixed.
    /// </summary>
    void ScaleTorch()
    {
        float angle = Vector3.Dot(Vector3.right, artParent.rotationNode.transform.forward);
        angle = (angle < 0) ? -angle : angle;

        float minScale = DesignManager.Instance.minTorchScale;
        float maxScale = DesignManager.Instance.maxTorchScale * upgradeSystem.BatteryLengthMultiplier;
        if (PowerupManager.Instance.currentActivePowerup != PowerUpType.None) maxScale *= DesignManager.Instance.maxTorchScalePowerup;

        if (maxScale <= 1) minScale = (maxScale);
        else minScale = 1;

        float scale = Mathf.Lerp(minScale, maxScale, 1 - angle);

        artParent.SetTorchBeamScale(scale);
    }

    /// <summary>
    /// Returns the node to the origin, or to the last completed milestone, then restores the
    /// rotation, refills the battery and switches the beam off. Because TorchTurnedOff is cleared
    /// first, the TurnTorchOff call here notifies no listener. With _isMinigame set, the node stays
    /// at zero.
    /// </summary>
    public void ResetPlayer(bool _isMinigame = false)
    {
        playerNode.localPosition = Vector3.zero;
        playerNode.localRotation = Quaternion.identity;
        startPos = Vector3.zero;

        CheckForSubscription();

        if(_isMinigame)
        {
        }
        else
        {
            // A current milestone of 0 means none has been completed, so the player starts at z =
            // 0.
            if (SaveData.GetCurrentMilestone() - 1 >= 0) //If i have completed at least one milestone...
            {
                Vector3 newPos = playerNode.localPosition;
                if (DataManager.MilestoneAvailable(SaveData.GetCurrentMilestone() - 1))          
                {
                    // If data for the previous milestone exists, the player starts at its target;
                    // otherwise the player starts 200 units before the current milestone value.
                    newPos.z = DataManager.GetMilestoneData(SaveData.GetCurrentMilestone() - 1).milestoneTarget;
                }
                else
                {
                    newPos.z = SaveData.GetCurrentMilestoneValue() - 200;
                }

                playerNode.localPosition = newPos;
                // startPos is the point the round distance in CalculateScore is measured from.
                startPos = newPos;
            }
        }

        if(artParent)
        {
            artParent.rotationNode.transform.localRotation = Quaternion.identity;
        }

        targetRotation = playerNode.localRotation;

        torchTimer = DesignManager.Instance.torchOnTime * upgradeSystem.BatteryLifeMultiplier;

        TorchTurnedOff = null;

        TurnTorchOff();

        AudioController.Stop("Torch_Beam_Idle");

        kitChecker.transform.localPosition = new Vector3(0, 0, 30);

        if(artParent)
        { 
            artParent.PlayAnim(artParent.animator, "Walking");
        }
    }

    /// <summary>
    /// Constant forward movement at playerSpeed units per second along local Z.
    /// </summary>
    void PlayerMovement()
    {
        Vector3 newPos = playerNode.localPosition;
        newPos.z += Time.deltaTime * playerSpeed;
        playerNode.localPosition = newPos;
    }

    /// <summary>
    /// Walks the player along Z toward the graveyard kit's standing point, without passing it, at
    /// playerSpeed. A missing standing point throws. Once within 0.5 units the walk stops, and if
    /// the fight has not started yet, calledForMiniboss is cleared.
    /// </summary>
    void BossBattleMovement()
    {
        Vector3 newPos = playerNode.localPosition;

        if(!EnvKitSpawner.Instance.playerStandingPos)
        {
            throw new UnityException("Theres no player target in the graveyard kit");
        }
        Vector3 targetPoint = EnvKitSpawner.Instance.playerStandingPos.position;
        float distance = targetPoint.z - GetNodePositon().z;

        if (distance <= 0.5f)
        {
            if (!MinibossManager.Instance.fightStarted) calledForMiniboss = false;

            return;
        }

        newPos.z = Mathf.MoveTowards(newPos.z, EnvKitSpawner.Instance.playerStandingPos.position.z,  Time.deltaTime * playerSpeed);

        playerNode.localPosition = newPos;
    }

    public Vector3 GetNodePositon()
    {
        return playerNode.localPosition;
    }

    public Transform GetNodeTransform()
    {
        return playerNode.transform;
    }

    #endregion

    #region Input Methods

    /// <summary>
    /// A zero stick input keeps the last heading. The yaw is 90 minus the stick angle: up (0,1)
    /// gives 0, right (1,0) gives 90, left gives -90 and down gives 180 degrees.
    /// </summary>
    private void ChangeRotation(Vector2 _rot)
    {
        if (_rot == Vector2.zero) return;

        targetRotation = Quaternion.Euler(0, -(Mathf.Atan2(_rot.y, _rot.x) * Mathf.Rad2Deg) + 90, 0);
    }

    /// <summary>
    /// Adds _value degrees to the current target yaw; LateUpdate then eases the art toward it.
    /// </summary>
    public void RotateConstant(float _value)
    {
        targetRotation = Quaternion.Euler(0, targetRotation.eulerAngles.y + _value, 0);
    }
    #endregion

    #region Custom Functions
    /// <summary>
    /// Only creates art when none exists, so a character swap needs RemoveBody first. The character
    /// key and the saved torch key must both be present in the DataManager dictionaries.
    /// </summary>
    public void LoadBody(string _currentChar)
    {
        if (artParent) return;

        CharacterLoaderScriptable myScriptableObject = DataManager.characterData[_currentChar];

        GameObject newArt = Instantiate(myScriptableObject.artObj.gameObject);
        newArt.transform.SetParent(artContainer, false);

        artParent = newArt.GetComponent<CharacterArt>();
        artParent.PlayAnim(artParent.animator, "Walking");
        torch = artParent.GetComponentInChildren<Torch>();
        artParent.SetTorchColours(DataManager.torchData[SaveData.GetCurrentTorchString()]);
    }

    public void RemoveBody()
    {
        if(artParent == null) return;

        Destroy(artParent.gameObject);
        artParent = null;
    }

    public Torch GetTorch()
    {
        return torch;
    }

    public float GetSpeed()
    {
        return playerSpeed;
    }

    /// <summary>
    /// Does nothing in god mode. Otherwise it plays the death effects and raises the saved death
    /// count by one. At most one death-milestone event is sent per death: with milestones [5, 10]
    /// and saved index 0, the fifth death sends "5" and moves the index to 1. After that it ends
    /// the round.
    /// </summary>
    public void Die(Enemy _killer)
    {
        if (godMode) return;

        calledForMiniboss = false;

        if (artParent) artParent.animator.Play("Death", 0, 0);
        AudioController.Play("Death");
        AudioController.Stop("Torch_Beam_Idle");

        int totalDeathCount = SaveData.GetTotalDeathCount() + 1;

        SaveData.SetPlayerDeathCount(totalDeathCount);
        UAManager.DeathMilstones();

        //Death Milestone analytics. Sends a single payload when the next death milestone is reached
        int currentMilestoneIndex = SaveData.GetPlayerDeathMilestone();

        if (currentMilestoneIndex < playerDeathMilstones.Length)
        {
            if (totalDeathCount >= playerDeathMilstones[currentMilestoneIndex])
            {
                Dictionary<string, object> deathMilestonePayload = new Dictionary<string, object>
                                        {
                                            {"Death Milestone", playerDeathMilstones[currentMilestoneIndex].ToString()},
                                        };
                AnalyticsManager.PayloadCustomEvent("Player Death Milestone", deathMilestonePayload);

                SaveData.SetPlayerDeathMilestoneIndex(currentMilestoneIndex + 1);
            }
        }

        GameManager.Instance.GameOver(_killer);
    }
    #endregion

    #region Resource Manager
    /// <summary>
    /// While the beam is on, any active powerup keeps the battery full and clears the vignette.
    /// Without one, the battery drains by deltaTime times subscriptionMultipier, and reaching zero
    /// turns the beam off and starts the cooldown. While the beam is off, the cooldown counts down
    /// first, then the battery refills at torchRechargeRate and is capped at the maximum. For
    /// example, with torchOnTime 5 and a multiplier of 1.2, the maximum is 6 and 3 seconds left
    /// shows as half full.
    /// </summary>
    private void TorchLogic()
    {
        if (artParent == null) return;

        if (artParent.TorchOn)
        {
            float valOnScale = 0;
            float torchMax = DesignManager.Instance.torchOnTime * upgradeSystem.BatteryLifeMultiplier;

            if (PowerupManager.Instance.currentActivePowerup != PowerUpType.None)
            {
                torchTimer = torchMax;
                valOnScale = (torchTimer / torchMax);
                artParent.SetTorchFloatAmount(valOnScale);
                UIManager.UI_HUD.UpdateBatteryFIll(valOnScale, true);
                UIManager.UI_HUD.SetVignetteClear();
                return;
            }
            else
            {
                torchTimer -= (Time.deltaTime * subscriptionMultipier);

                if (torchTimer <= 0)
                {
                    TurnTorchOff();
                    torchCooldown = DesignManager.Instance.torchCooldownWhenDead;
                    AudioController.Play("Torch_Out");
                    AudioController.Stop("Torch_Dead");
                }

                valOnScale = (torchTimer / torchMax);
                artParent.SetTorchFloatAmount(valOnScale);
                UIManager.UI_HUD.UpdateBatteryFIll(valOnScale, false);
            }
        }
        else
        {
            if (torchCooldown >= 0)
            {
                torchCooldown -= Time.deltaTime;
            }
            else
            {
                float torchMax = DesignManager.Instance.torchOnTime * upgradeSystem.BatteryLifeMultiplier;

                torchTimer += Time.deltaTime * DesignManager.Instance.torchRechargeRate;
                float valOnScale = (torchTimer / torchMax);
                artParent.SetTorchFloatAmount(valOnScale);
                UIManager.UI_HUD.UpdateBatteryFIll(valOnScale, false);

                if (torchTimer >= torchMax) torchTimer = torchMax;
            }
        }

        if (PowerupManager.Instance.currentActivePowerup != PowerUpType.None)
        {
            /* Hard Coding Proofing */
            artParent.characterHighlight.SetActive(true);
        }
    }

    /// <summary>
    /// Works only in the InGame and MiniBoss states. The beam lights only while no cooldown
    /// remains. Haptics are skipped in the editor or when the player has turned them off. An open
    /// upgrade menu closes on any press in these states, even during cooldown.
    /// </summary>
    public void TurnTorchOn()
    {
        if (GameManager.IsCurrentGameState(GameState.InGame, GameState.MiniBoss))
        {
            if (torchCooldown <= 0)
            {
                if(!Application.isEditor)
                {
                    if (!GameManager.hapticsOff) MMVibrationManager.Haptic(HapticTypes.LightImpact);
                }
                artParent.ToggleBeamState(true);
                UIManager.UI_HUD.ClickBattery();
                AudioController.Play("Torch_On");
                AudioController.Play("Torch_Beam_Idle");
            }
            if (UIManager.UI_Upgrades.menuActive)
            {
                UIManager.UI_Upgrades.ToggleUpgradeMenu(false);
            }
        }
    }

    /// <summary>
    /// Raising TorchTurnedOff makes every subscribed powerup stop charging, just as leaving the
    /// beam does.
    /// </summary>
    public void TurnTorchOff()
    {
        if (artParent)
        {
            artParent.ToggleBeamState(false);
            if (TorchTurnedOff != null) TorchTurnedOff();
            AudioController.Play("Torch_Off");
            AudioController.Stop("Torch_Beam_Idle");
        }
    }
    #endregion

    #region Boss Stuff

    void TriggerMinibossSequence()
    {
        GameManager.Instance.SetGameState(GameState.MiniBoss);
    }


    /// <summary>
    /// Once the node reaches or passes the current milestone value, and no minigame is running, the
    /// checkpoint manager is asked to check for a difficulty increase; this repeats every frame
    /// until the milestone changes.
    /// </summary>
    void CheckForCheckpoint()
    {
        float distToNext = (SaveData.GetCurrentMilestoneValue() - GetNodePositon().z);
        if (distToNext <= 0 && !MinigameManager.minigameActive)
        {
            CheckpointManager.Instance.CheckForDifficultyIncrease();
        }
    }

    /// <summary>
    /// A Graveyard trigger stores the kit and its standing point before the game state switches,
    /// since BossBattleMovement reads that point. It then clears kits, enemies and pickups, moves
    /// the camera and starts the miniboss. A TransitionTrigger changes the fog to the new kit's
    /// environment, and entering a graveyard environment sets calledForMiniboss.
    /// </summary>
    public void TriggerEntered(Collider other)
    {
        if (other.CompareTag("Graveyard"))
        {

            Kit graveyardKit = other.GetComponentInParent<Kit>();

            EnvKitSpawner.Instance.currentKit = graveyardKit;
            EnvKitSpawner.Instance.playerStandingPos = graveyardKit.playerStandingPos;

            TriggerMinibossSequence();

            calledForMiniboss = true;

            //Clear all kits
            ObsKitSpawner.Instance.ClearAllKits();

            //Clear all enemies
            EnemyManager.Instance.ClearOutOfRangeEnemies();

            CameraRig.Instance.GoToBossPos();
            EnemyManager.Instance.RemoveEnemiesForBoss();
            PowerupManager.Instance.ClearActiveItemsForBoss();

            MinibossManager.Instance.StartMiniboss();
        }
        else if (other.CompareTag("TransitionTrigger"))
        {
            EnvironmentType newType = other.GetComponentInParent<Kit>().type;
            GameManager.Instance.ChangeFogColour(newType);
            if(newType == EnvironmentType.Graveyard)
            {
                calledForMiniboss = true;
            }
        }
    }

    
    #endregion

    #region Upgrade Methods

    /*
     * Upgrade increments will be calculated using an Animation Curve to dampen increments exponentially. 
     * This is to make upgrades feel powerful at the beginning but eventually become less noticeable than upgrades at the start, 
     * whilst still increasing (dependent on the animation curve) 
     * 
     * The 'upgradesUntilMaxedCurve' variable will scale the curve to the number of upgrades. The Increments will also decrease at varying 
     * rates, addind more variation to upgrading the player.
     */

    public float CalculateIncrementsTotal(int _incrementAmount, float _baseIncrement, bool _isCritical = false)
    {
        // Adds one damped increment for each upgrade bought. Upgrade i reads the chosen curve at i
        // / upgradesUntilMaxedCurve, capped at 1, scales _baseIncrement by it, and rounds to three
        // decimals. For example, with a curve that stays at 1, base 0.1 and three upgrades, the
        // total is 0.3.
        float upgradeIncrementsTotal = 0;
        for (int i = 0; i < _incrementAmount; i++)
        {
            float lerpValue = i / upgradesUntilMaxedCurve;

            if (lerpValue >= 1) lerpValue = 1;

            double increment = Mathf.Lerp(
                                        0,
                                        _baseIncrement,
                                        (!_isCritical) ? incrementDecreaseOverTime.Evaluate(lerpValue) :
                                        criticalDecreaseOverTime.Evaluate(lerpValue));

            increment = Math.Round(increment, 3);
            upgradeIncrementsTotal += (float)increment;
        }
        return upgradeIncrementsTotal;
    }

    #endregion
}
