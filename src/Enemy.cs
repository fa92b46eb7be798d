/*
 * Drives one enemy through a per-frame state machine of spawning, roaming, chasing, torch-stunned,
 * recovering and dying, and drives the tint, effects, audio, rewards and HUD indicator that go
 * with it. After Init, UpdateEnemy is meant to be called once per frame: it refreshes speed,
 * indicator and tint, runs the handler for the current state, then writes the position and
 * rotation fields to the transform. Trigger callbacks and the torch-off event switch states
 * through ChangeState, which pairs OnStateLeft and OnStateEntered. Being stunned drains deathTimer
 * until Die, while an expired recoveryTimer returns the enemy to the chase.
 */
using System.Collections;
using System.Collections.Generic;
using MoreMountains.NiceVibrations;
using UnityEngine;

public class Enemy : MonoBehaviour
{
    
    /// <summary>
    /// Seconds of base burn needed to kill this enemy; deathTimer is refilled from it in Init and
    /// whenever a recovery runs out.
    /// </summary>
    public float TimeToDeath
    {
        get { 
        // Below the instant-kill score and outside a minigame the budget is 0.01, so the first
        // frame of torchlight kills. Otherwise enemyStats.timeToDeath is scaled by the minigame
        // difficulty or the global multiplier, e.g. 2 × 1.5 gives 3.
        if (GameManager.Instance.CurrentScore < EnemyManager.Instance.enemyInstantKillDistance && !MinigameManager.minigameActive)
        {
            return 0.01f;
        }
            if(MinigameManager.minigameActive)
            return enemyStats.timeToDeath * EnemyManager.Instance.CalculateMinigameEnemyDifficulty(MinigameManager.currentMinigameData.distanceOfDifficulty);
               else
            return enemyStats.timeToDeath * EnemyManager.Instance.globalEnemyDifficultyMultiplier;
        }
    }

    /// <summary>
    /// Tuning values read here: timeToDeath, burningTime, rotationSpeed, sightDistance and
    /// movementSpeed.
    /// </summary>
    [Header("Enemy Stats")] [SerializeField]
    public EnemyStats enemyStats;

    [Header("Art Parent")] [SerializeField]
    protected Transform artContainer;
    
    [Header("PFX Related")]
    public Transform pfxPivot;
    [SerializeField]protected GameObject highlightedPFX;
    [SerializeField]protected GameObject deathPFX;
    [SerializeField]protected GameObject spawnPFX;
    public GameObject minibossSpawnedPFX;

    [Header("Art Related")] [SerializeField]
    protected Transform scorePopupPos;

    /// <summary>
    /// tintableMeshes must hold at least one renderer, because CheckForIndicator reads the
    /// visibility of entry 0.
    /// </summary>
    [SerializeField] private MeshRenderer[] tintableMeshes;
    [SerializeField] private GameObject[] turnOffWhenSpotted;
    [SerializeField] private GameObject[] turnOnWhenSpotted;
    [SerializeField] private Color defaultColor;
    /// <summary>
    /// One material per mesh, filled in Init and driven through its _LerpValue float by
    /// ToggleStunnedState and LerpTintableMeshes.
    /// </summary>
    private Material[] tintableMats;
    /// <summary>
    /// Per-mesh property blocks that carry the _Color tint SetEnemyColour eases each frame.
    /// </summary>
    private MaterialPropertyBlock[] propertyBlocks;

    [Header("Audio")] [SerializeField] protected string deathAudioString = "Death_Generic";
    [SerializeField]
    protected string deathVOAudioString = "Enemy_VO_Death";
    [SerializeField]protected string groundSpawnAudio;
    [SerializeField]protected string chargeAudio;
    [SerializeField]protected string hitAudio;


    //references
    private Transform transform;

    //spawning change
    [HideInInspector] public Vector3 position;
    [HideInInspector] public Quaternion rotation;

    //control state
    protected EnemyState currentEnemyState;

    //speed control
    protected float movementSpeed;
    /// <summary>
    /// Forward speed before speedMultipler; negative while the torch pushes the enemy back.
    /// </summary>
    protected float currentSpeed;
    /// <summary>
    /// Eased toward EnemyManager.currentMulitpler by CalculateMovementSpeed and also scales
    /// push-back and rotation easing.
    /// </summary>
    public float speedMultipler = 1f;
    protected float rotationSpeed;
    public float speedLerpScale;
    public float rotationLerpSpeed;
    /// <summary>
    /// While true, CalculateMovementSpeed stops overwriting currentSpeed; set and cleared only by
    /// ToggleMovement.
    /// </summary>
    protected bool overrideSpeed;

    //health related
    private ScorePopup healthTicker;
    /// <summary>
    /// Remaining burn budget; stun and recovery drain it, and Die runs once it reaches zero.
    /// </summary>
    protected float deathTimer;
    /// <summary>
    /// Countdown for the Recovery state, refilled only when it runs out, so a new stun does not
    /// reset it and damage builds up across repeated stuns.
    /// </summary>
    protected float recoveryTimer;

    //animation
    protected Animator animator;
    /// <summary>
    /// Burn effect started on entering Stunned; it keeps playing through Recovery and is stopped
    /// only when Recovery is left.
    /// </summary>
    protected ParticleSystem activeBurnSystem;

    //spawning
    protected bool isSpawning;

    //indicator
    protected GameObject currentIndicator;
    public OBSKit kitSpawnedIn;

    //spawning in a speed multiplier
    protected float velocity;
    protected float stunnedVelocity;

    //death related
    protected bool hapticPlayed;
    protected bool textShown;
    protected bool addedToBossFight;

    //disabling logic
    private bool enemyIsDead;

    //exploding ghoul
    [HideInInspector] public bool checkingRadius;
    /// <summary>
    /// Read by ExplodingGhoul to recognise other exploding enemies in its radius.
    /// </summary>
    public EnemyType type;

    /// <summary>
    /// Must run before the first UpdateEnemy, because it caches the transform, fills both timers
    /// from the stats, creates the HUD indicator and builds the tint arrays.
    /// </summary>
    public virtual void Init()
    {
        transform = GetComponent<Transform>();

        recoveryTimer = enemyStats.burningTime;
        rotationSpeed = enemyStats.rotationSpeed;
        deathTimer = TimeToDeath;

        if (!animator)
        {
            animator = GetComponent<Animator>();
        }

       SpawnIndicator();

        addedToBossFight = false;
        enemyIsDead = false;

        // Both arrays are sized to the mesh count. The inner loop writes into the same slot, so
        // each mesh's last material is the one stored.
        propertyBlocks = new MaterialPropertyBlock[tintableMeshes.Length];
        tintableMats = new Material[tintableMeshes.Length];
        for (int i = 0; i < tintableMeshes.Length; i++)
        {
            for (int j = 0, max = tintableMeshes[i].materials.Length; j < max; j++)
            {
                tintableMats[i] = tintableMeshes[i].materials[j];
            }

            propertyBlocks[i] = new MaterialPropertyBlock();
            tintableMeshes[i].GetPropertyBlock(propertyBlocks[i]);
        }

        // Shows the unspotted objects, hides the spotted ones and sets _LerpValue straight to 1
        // without starting the fade coroutine.
        ToggleStunnedState(false, true);

        // Unsubscribed in Die, DeathByDeathBox and DeathForBoss.
        Player.TorchTurnedOff += ExitTrigger;
    }

    /// <summary>
    /// Returns false once the enemy is dead or Dying and true otherwise, including after a death
    /// that happens during this frame's state step.
    /// </summary>
    public virtual bool UpdateEnemy(float _deltaTime)
    {
        //check instant death
        if (currentEnemyState == EnemyState.Dying || enemyIsDead) return false;

        // Speed and tint update before the state step, so movement in Roaming, Chasing and
        // Recovery uses this frame's currentSpeed and multiplier.
        CalculateMovementSpeed(_deltaTime);
        CheckForIndicator();
        SetEnemyColour(_deltaTime);

        // Idle and Dying do nothing, and only Roaming looks for the player; Spawning leaves for
        // Chasing once FinishedSpawning has been called.
        switch (currentEnemyState)
        {
            case EnemyState.Spawning:
                CheckForSpawningFinished();
                break;
            case EnemyState.Idle:
                break;
            case EnemyState.Roaming:
                Roaming(_deltaTime);
                CheckForPlayer();
                break;
            case EnemyState.Chasing:
                ChasePlayer(_deltaTime);
                break;
            case EnemyState.Stunned:
                StunnedMovement(_deltaTime);
                TakeDamage(_deltaTime);
                break;
            case EnemyState.Recovery:
                Recovery(_deltaTime);
                break;
            case EnemyState.Dying:
                break;
        }


        //applies changes from ^ above
        transform.SetPositionAndRotation(position, rotation);

        // Every state step writes only to the position and rotation fields, and the line above
        // applies them to the transform once.
        return currentEnemyState != EnemyState.Dying;
    }

    /// <summary>
    /// Leave runs with the old state still current, enter runs before currentEnemyState changes, so
    /// enter handlers still see the previous state. Once dead, only Dying is taken, so an enter
    /// handler that killed the enemy keeps its Dying.
    /// </summary>
    public void ChangeState(EnemyState _state)
    {
        //End current job
        OnStateLeft(currentEnemyState);

        //Start new state
        OnStateEntered(_state);

        //Reset time stamp
        if (!enemyIsDead || _state == EnemyState.Dying)
            currentEnemyState = _state;
    }

    /// <summary>
    /// Without an animator nothing is undone, including the stunned visuals, because this early
    /// return comes before every case.
    /// </summary>
    private void OnStateLeft(EnemyState _state)
    {
        if (animator == null)
        {
            return;
        }

        switch (_state)
        {
            case EnemyState.Idle:
                break;

            case EnemyState.Chasing:


                break;

            // Restores the unspotted look and starts the fade of _LerpValue back to 1.
            case EnemyState.Stunned:

                ToggleStunnedState(false);
                animator.SetBool("Stunned", false);


                break;

            case EnemyState.Dying:
                break;

            case EnemyState.Roaming:


                break;

            // The burn effect started on entering Stunned is stopped here, not on leaving Stunned.
            case EnemyState.Recovery:


                if (activeBurnSystem)
                {
                    activeBurnSystem.Stop();
                }


                break;
            // Leaving Spawning fires the Spawn trigger so the animator can move on from the spawn
            // clip.
            case EnemyState.Spawning:
                animator.SetTrigger("Spawn");
                break;


            default:
                break;
        }
    }

    /// <summary>
    /// The animator is fetched again if missing, because this can run before Init when a state is
    /// set right after the enemy is created.
    /// </summary>
    private void OnStateEntered(EnemyState _state)
    {
        if (!animator)
        {
            animator = GetComponent<Animator>();
        }

        switch (_state)
        {
            // isSpawning stays true until FinishedSpawning clears it, and CheckForSpawningFinished
            // waits on that.
            case EnemyState.Spawning:
                isSpawning = true;
                //set animation state
                PlayAnimation("Spawn");
         
                    // Animation speed follows the current global multiplier at the moment of
                    // spawning only.
                    animator.SetFloat("Multiplier", EnemyManager.currentMulitpler);
                    PFXManager.PlayPFX(spawnPFX, position, PFXManager.Instance.transform);

                    // Ground-spawn audio is played only while a miniboss fight has started.
                    if(MinibossManager.Instance.fightStarted)
                        AudioController.Play(groundSpawnAudio);

                break;

            // Idle, Dying, Roaming and Recovery all stop the charge loop that entering Stunned
            // starts.
            case EnemyState.Idle:
                
                AudioController.Stop(chargeAudio);
                
                break;

            case EnemyState.Chasing:
        

                break;

            // Entering Stunned starts the focus, hit and charge sounds before the critical roll,
            // so a critical kill still plays them before Die stops the charge.
            case EnemyState.Stunned:
                //set the animation state
                AudioController.Play("Torch_Focus");
                AudioController.Play(hitAudio);
                AudioController.Play(chargeAudio);

                // A critical hit kills the enemy inside this handler; returning skips the stunned
                // visuals and burn effect, and ChangeState keeps the Dying that Die set.
                if (CheckForCritical()) return;
                

                ToggleStunnedState(true);

                // The Stunned bool is only set while the animator's own object is active.
                if (animator.gameObject.activeSelf)
                {
                    animator.SetBool("Stunned", true);
                }

                // The burn effect is parented to pfxPivot so it follows the enemy while it burns.
                activeBurnSystem = PFXManager.PlayPFX(highlightedPFX, pfxPivot.position,pfxPivot);

                break;

            case EnemyState.Dying:
                AudioController.Stop(chargeAudio);
                
                break;

            case EnemyState.Roaming:
                AudioController.Stop(chargeAudio);
                

                break;

            case EnemyState.Recovery:

                AudioController.Stop(chargeAudio);

                break;


            default:
                break;
        }
    }

    /// <summary>
    /// The indicator is added to the HUD list hidden and linked back to this enemy; Die,
    /// DeathByDeathBox and DeathForBoss remove and destroy it.
    /// </summary>
    private void SpawnIndicator()
    {
        UI_HUD _ui = UIManager.UI_HUD;
        currentIndicator = Instantiate(_ui.enemyIndicatorPrefab);
        // worldPositionStays is false, so the prefab keeps its local layout under the indicators
        // parent.
        currentIndicator.transform.SetParent(_ui.indicatorsParent, false);
        _ui.activeIndicators.Add(currentIndicator);
        currentIndicator.SetActive(false);
        currentIndicator.GetComponent<EnemyIndicator>().currentEnemy = this;
    }

    /// <summary>
    /// Each frame closes a deltaTime share of the gap between each mesh's _Color and the global
    /// tint target, e.g. a 0.02 s frame closes 2 %.
    /// </summary>
    protected void SetEnemyColour(float _deltaTime)
    {
        for (int i = 0; i < tintableMeshes.Length; i++)
        {
            propertyBlocks[i].SetColor("_Color",
                Color.Lerp(propertyBlocks[i].GetColor("_Color"), EnemyManager.currentEnemyTintTarget,
                    _deltaTime));
            tintableMeshes[i].SetPropertyBlock(propertyBlocks[i]);
        }
    }

    /// <summary>
    /// Swaps the spotted and unspotted object sets and drives _LerpValue: 0 while stunned, and back
    /// to 1 either through LerpTintableMeshes or at once when _initialSet is true.
    /// </summary>
    public void ToggleStunnedState(bool _stunned, bool _initialSet = false)
    {
        if (_stunned)
        {
            // A null entry returns from the whole method, skipping the remaining arrays and the
            // _LerpValue update.
            for (int i = 0; i < turnOffWhenSpotted.Length; i++)
            {
                if (turnOffWhenSpotted[i] == null) return;
                turnOffWhenSpotted[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < turnOnWhenSpotted.Length; i++)
            {
                if (turnOnWhenSpotted[i] == null) return;
                turnOnWhenSpotted[i].gameObject.SetActive(true);
            }

            for (int i = 0; i < tintableMats.Length; i++)
            {
                tintableMats[i].SetFloat("_LerpValue", 0);
            }
        }
        else
        {
            for (int i = 0; i < turnOffWhenSpotted.Length; i++)
            {
                if (turnOffWhenSpotted[i] == null) return;
                turnOffWhenSpotted[i].gameObject.SetActive(true);
            }

            for (int i = 0; i < turnOnWhenSpotted.Length; i++)
            {
                if (turnOnWhenSpotted[i] == null) return;
                turnOnWhenSpotted[i].gameObject.SetActive(false);
            }

            // Only Init passes _initialSet; every later un-stun fades over time.
            if (!_initialSet)
            {
                StartCoroutine(LerpTintableMeshes());
            }
            else
            {
                for (int i = 0; i < tintableMats.Length; i++)
                {
                    tintableMats[i].SetFloat("_LerpValue", 1);
                }
            }
        }
    }

    /// <summary>
    /// A DeathBox removes the enemy without rewards, touching the player kills the player, and
    /// entering the torch beam stuns.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("DeathBox"))
        {
            DeathByDeathBox();
        }
        else if (other.CompareTag("Player"))
        {
            Player.Instance.Die(this);
        }
        else if (other.CompareTag("FlashLight"))
        {
            ChangeState(EnemyState.Stunned);
        }
    }

    /// <summary>
    /// Leaving the torch beam moves to Recovery, even if the enemy was not stunned.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("FlashLight"))
        {
            ChangeState(EnemyState.Recovery);
        }
    }

    /// <summary>
    /// Runs on the torch-off event and ends a stun the same way leaving the beam does; enemies in
    /// any other state are left alone.
    /// </summary>
    private void ExitTrigger()
    {
        if (currentEnemyState == EnemyState.Stunned)
        {
            ChangeState(EnemyState.Recovery);
        }
    }

    /// <summary>
    /// Fades _LerpValue from 0 to 1 over burningTime after a delay of a third of it, and stops
    /// early, back at 0, if the enemy is stunned again.
    /// </summary>
    IEnumerator LerpTintableMeshes()
    {
        // With burningTime 3 the fade waits 1 s, is at (3 - 1.5) / 3 = 0.5 after 1.5 s more, and
        // ends clamped at 1.
        yield return new WaitForSeconds(enemyStats.burningTime / 3);

        float _currentIgnitionTime = enemyStats.burningTime;

        while (_currentIgnitionTime >= 0)
        {
            // A new stun while the fade runs resets _LerpValue to 0 and ends this coroutine, and
            // the next un-stun starts a fresh one.
            if (currentEnemyState == EnemyState.Stunned)
            {
                for (int i = 0; i < tintableMats.Length; i++)
                {
                    tintableMats[i].SetFloat("_LerpValue", 0);
                }

                break;
            }

            _currentIgnitionTime -= Time.deltaTime;

            for (int i = 0; i < tintableMats.Length; i++)
            {
                float _lerpValue = (enemyStats.burningTime - _currentIgnitionTime) / enemyStats.burningTime;
                _lerpValue = Mathf.Clamp(_lerpValue, 0, 1);
                tintableMats[i].SetFloat("_LerpValue", _lerpValue);
            }


            yield return null;
        }
    }


    /// <summary>
    /// Restarts the named state on layer 0 from its beginning, even if it is already playing.
    /// </summary>
    public void PlayAnimation(string _anim)
    {
        animator.Play(_anim, 0, 0f);
    }

    /// <summary>
    /// An argument of 0 pins currentSpeed at 0.5 and blocks the per-frame speed refresh; any other
    /// value only lifts the pin and is not otherwise used.
    /// </summary>
    public virtual void ToggleMovement(float _speedOff)
    {
        if (_speedOff == 0)
        {
            currentSpeed = 0.5f;
            overrideSpeed = true;
        }
        else
        { 
            overrideSpeed = false;
        }
    }

    #region Movement

    /// <summary>
    /// Moves straight along the current facing with no steering; CheckForPlayer, called right
    /// after, switches to Chasing.
    /// </summary>
    protected virtual void Roaming(float _deltaTime)
    {
        position += transform.forward * (_deltaTime * (currentSpeed*speedMultipler));

     
    }

    /// <summary>
    /// Skipped while stunned so StunnedMovement keeps control of currentSpeed. speedMultipler eases
    /// toward the global multiplier with a smoothing time of 2 s.
    /// </summary>
    protected virtual void CalculateMovementSpeed(float _deltaTime)
    {
        if (currentEnemyState == EnemyState.Stunned) return;
        
        if (!overrideSpeed)
        {
            currentSpeed = EnemyManager.Instance.distanceSpeed;
        }

        speedMultipler = Mathf.SmoothDamp(speedMultipler, EnemyManager.currentMulitpler, ref velocity, 2f);
    }

    /// <summary>
    /// Same forward step as Roaming, but steers toward the player each frame.
    /// </summary>
    protected virtual void ChasePlayer(float _deltaTime)
    {
        position += transform.forward * (_deltaTime * (currentSpeed*speedMultipler));
        ChasePlayerRotation(_deltaTime);
    }

    /// <summary>
    /// Distance is measured from the position field, not the transform, to the player's node
    /// position.
    /// </summary>
    protected virtual void CheckForPlayer()
    {
        float _distanceToPlayer = Vector3.Distance(position, Player.Instance.GetNodePositon());
        if (_distanceToPlayer <= enemyStats.sightDistance)
        {
            ChangeState(EnemyState.Chasing);
        }
    }

    /// <summary>
    /// The speed heads toward minus the player's speed, so a long stun drives the enemy backward at
    /// the player's pace.
    /// </summary>
    protected virtual void StunnedMovement(float _deltaTime)
    {
        // Rate is pushBackStrength × speedMultipler per second: with speed 4, player speed 6,
        // strength 10, multiplier 1 and a 0.1 s frame, speed drops to 3.
        currentSpeed = Mathf.MoveTowards(currentSpeed, -Player.Instance.GetSpeed(),
            _deltaTime * (EnemyManager.Instance.pushBackStrength*speedMultipler));
        // The step uses currentSpeed alone; speedMultipler only sets how fast the push-back
        // builds.
        position += transform.forward * (_deltaTime * currentSpeed);
        ChasePlayerRotation(_deltaTime);
    }

    #endregion

    #region Death

    /// <summary>
    /// Health ticker hooks with no body here; subclasses may override them.
    /// </summary>
    protected virtual void UpdateHealthTicker()
    {
    }

    protected virtual void SetHealthTickerOverride(int _value)
    {
    }

    protected virtual void SetHealthTickerOverride(string _value)
    {
    }

    protected virtual void TakeDamage(float _deltaTime)
    {
        CalculateDamage(_deltaTime);
    }

    /// <summary>
    /// Drains deathTimer by deltaTime times the torch multiplier, doubled up by the design
    /// multiplier while SuperCharge is active; e.g. 2 s of budget with multipliers 1 and 2 lasts 1
    /// s.
    /// </summary>
    protected virtual void CalculateDamage(float _deltaTime)
    {
        float _torchMutliplier = Player.Instance.TorchBurnMultiplier *
                                 (PowerupManager.Instance.currentActivePowerup == PowerUpType.SuperCharge
                                     ? DesignManager.Instance.torchBurnMultiplier
                                     : 1f);

        deathTimer -= _deltaTime * _torchMutliplier;

        // The Dying check stops a second Die if this runs again after death in the same frame.
        if (deathTimer <= 0 && currentEnemyState != EnemyState.Dying)
        {
            Die();
        }
    }

    /// <summary>
    /// The death budget keeps draining while recovering: once directly and once more through
    /// CalculateDamage, at (1 + torch multiplier) per second.
    /// </summary>
    protected virtual void Recovery(float _deltaTime)
    {
        recoveryTimer -= _deltaTime;
        deathTimer -= _deltaTime;
        CalculateDamage(_deltaTime);

        // When recovery outlasts the budget, both timers are refilled, speed resets to the
        // distance speed and the enemy resumes chasing.
        if (recoveryTimer <= 0)
        {
            currentSpeed = EnemyManager.Instance.distanceSpeed;
            recoveryTimer = enemyStats.burningTime;
            deathTimer = TimeToDeath;
            ChangeState(EnemyState.Chasing);
            return;
        }

        ChasePlayerRotation(_deltaTime);
        // Speed climbs back toward the distance speed by at most 1 unit per second.
        currentSpeed = Mathf.MoveTowards(currentSpeed, EnemyManager.Instance.distanceSpeed, _deltaTime);
        position += transform.forward * (_deltaTime * currentSpeed);
    }

    /// <summary>
    /// enemyIsDead is set first so that ChangeState can only move to Dying from now on, including
    /// the outer ChangeState when a critical hit happens during a stun.
    /// </summary>
    protected virtual void Die(bool _criticalHit = false)
    {
        enemyIsDead = true;
		
		
        // Coins are paid on a critical hit or while CoinFrenzy is active; the non-short-circuit |
        // gives the same result as || here.
        if (PowerupManager.Instance.currentActivePowerup == PowerUpType.CoinFrenzy |  _criticalHit)
        {
            // The critical or frenzy amount is scaled by the currency multiplier, with the
            // multiplier doubled when a subscription is active.
            CurrencyManager.AddCurrency(GameManager.MultiplierBigIntByFloat(_criticalHit?DesignManager.Instance.criticalHitAmount:DesignManager.Instance.coinFrenzyAmount,
                GameManager.Instance.currentCurrencyMultiplier * (GameManager.IsSubscriptionActive ? 2 : 1)));

            AudioController.Play("Coin");
            PFXManager.PlayPFX(DesignManager.Instance.coinPuffPFX, position, PFXManager.Instance.transform);
            PFXManager.PlayPFX(DesignManager.Instance.coinPFX, scorePopupPos.position, PFXManager.Instance.transform);
        }

        if (MinibossManager.Instance.fightStarted && !addedToBossFight)
        {
            addedToBossFight = true;
        }

        PFXManager.PlayPFX(deathPFX, pfxPivot.position, PFXManager.Instance.transform);
        Player.TorchTurnedOff -= ExitTrigger;
        AudioController.Play(deathAudioString);
        AudioController.Play(deathVOAudioString);
        AudioController.Stop(chargeAudio);
        if (PowerupManager.Instance.currentActivePowerup == PowerUpType.SuperCharge)
        {
            AudioController.Play("Pickup_Damage_Zap");
        }

        if (PowerupManager.Instance.currentActivePowerup == PowerUpType.SuperScore)
        {
            AudioController.Play("Pickup_Points_Ping");
        }

        // hapticPlayed lets a subclass that played its own haptic skip this light impact.
        if (!hapticPlayed && !GameManager.hapticsOff)
        {
            
            
            MMVibrationManager.Haptic(HapticTypes.LightImpact);
        }

        // Entering Dying stops the charge loop, and UpdateEnemy returns false from then on.
        ChangeState(EnemyState.Dying);

        AchievementManager.RegisterAchievement(AchievementType.DefeatEnemy, 0, 1);

        EndHealthTicker();

        UIManager.UI_HUD.activeIndicators.Remove(currentIndicator);
        Destroy(currentIndicator);
    }

    private void EndHealthTicker()
    {
    }

    /// <summary>
    /// Rolls only while the player has critical charges left. The roll is uniform in [1, 2] and
    /// crits when it is at most CriticalMultiplier, so 1.25 gives about 25 % and 2 or more always
    /// crits.
    /// </summary>
    private bool CheckForCritical()
    {
        if (Player.Instance.upgradeSystem.CriticalCounter <= 0) return false;

        float _criticalRand = Random.Range(1, 2f);
        if (_criticalRand <= Player.Instance.upgradeSystem.CriticalMultiplier)
        {
            Die(true);
            return true;
        }

        return false;
    }

    #endregion

    /// <summary>
    /// Removes the enemy without coins, effects, audio, haptics or achievement; enemyIsDead is left
    /// false.
    /// </summary>
    protected void DeathByDeathBox()
    {
        if (MinibossManager.Instance.fightStarted && !addedToBossFight)
        {
            addedToBossFight = true;
        }

        Player.TorchTurnedOff -= ExitTrigger;
        EndHealthTicker();
        
        UIManager.UI_HUD.activeIndicators.Remove(currentIndicator);
        Destroy(currentIndicator);
        ChangeState(EnemyState.Dying);
    }

    /// <summary>
    /// Plays the death effect and destroys the enemy at once, removing it from the active list
    /// without entering Dying or paying any reward.
    /// </summary>
    public void DeathForBoss()
    {
        PFXManager.PlayPFX(deathPFX, pfxPivot.position, PFXManager.Instance.transform);
        Player.TorchTurnedOff -= ExitTrigger;
        UIManager.UI_HUD.activeIndicators.Remove(currentIndicator);
        Destroy(currentIndicator);
        EnemyManager.Instance.activeEnemies.Remove(this);
        Destroy(gameObject);
    }

    /// <summary>
    /// Public route to a full, non-critical death, used by ExplodingGhoul for enemies caught in its
    /// blast.
    /// </summary>
    public void TriggerDeath()
    {
        EndHealthTicker();
        Die();
    }

    /// <summary>
    /// Steers the facing toward the player's node by at most deltaTime × rotationSpeed radians,
    /// then eases rotationSpeed toward 5.
    /// </summary>
    protected virtual void ChasePlayerRotation(float _deltaTime)
    {
        var _posTarget = Player.Instance.GetNodePositon();
        Vector3 _lookingAtTarget = _posTarget - position;
        // A max magnitude delta of 0 keeps the vector at unit length, so only its direction
        // changes.
        Vector3 _lookingPos =
            Vector3.RotateTowards(transform.forward, _lookingAtTarget, _deltaTime * rotationSpeed, 0.0f);
        rotation = Quaternion.LookRotation(_lookingPos);
        // The easing rate grows with speedMultipler, so turning settles faster at higher global
        // multipliers.
        rotationSpeed =
            Mathf.Lerp(rotationSpeed, 5f,
                _deltaTime * (rotationLerpSpeed*speedMultipler));
    }

    /// <summary>
    /// Polled while Spawning; the switch to Chasing happens on the first update after
    /// FinishedSpawning.
    /// </summary>
    protected virtual void CheckForSpawningFinished()
    {
        if (isSpawning == false)
        {
            ChangeState(EnemyState.Chasing);
        }
    }

    public void FinishedSpawning()
    {
        isSpawning = false;
    }

    /// <summary>
    /// Shows the HUD indicator while the enemy is near enough and its first mesh is not being
    /// rendered by any camera, and hides it once that mesh is rendered.
    /// </summary>
    public virtual void CheckForIndicator()
    {
        if (!currentIndicator) return;

        float zDiff = transform.position.z - Player.Instance.GetNodePositon().z;

        // Enemies more than enemyIndicatorDistance ahead of the player along z keep whatever
        // indicator state they already had.
        if (zDiff > DesignManager.Instance.enemyIndicatorDistance) return;

        // SetPosition is called only when the indicator is first shown, not on every frame it
        // stays visible.
        if (!tintableMeshes[0].isVisible)
        {
                if (!currentIndicator.activeInHierarchy)
                {
                    currentIndicator.SetActive(true);
                    currentIndicator.GetComponent<EnemyIndicator>().SetPosition();
                }
        }
        //if in view, then remove notification
        else
        {
                if (currentIndicator.activeInHierarchy)
                {
                    currentIndicator.SetActive(false);
                }
        }
    }
}
