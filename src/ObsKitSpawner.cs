using System.Collections.Generic;
using UnityEngine;

// how it works
// SpawnKit is called before bosses based on amount of meter ran
// kikt spawns to player and remains until its parent (the checkpoint kit) is poped
// selects kit to spawn based on the current difficulty
public class ObsKitSpawner : BaseKitSpawner // inherits from basekitspawner rather than monobehaviour
{
    public static ObsKitSpawner Instance;   

    [Header("Chance of Lower Difficulty Spawning")]
    [Range(0f, 99f)]
    [SerializeField] private float chanceOfLowerDifficulty;

    [Header("Anchor Point System")]
    public float currentDist;
    public float anchorPointDistThreshold;
    public GameObject kitAnchorPointPrefab;

    [HideInInspector] public GameObject latestKitAnchorPoint;
    [HideInInspector] public GameObject playerAttachedSpawnChecker;

    [Header("Debug Kit")] // much like with enviroment kits, forces only one kit to spawn for debugging
    public GameObject debugKit;
    public ObsKitDifficulty debugDifficulty; // sets debug kits current difficulty so it can be read in the debug ui


    private int kitSpawnedSinceCheckpoint; // tracks how many kits have been spawned since boss,
    [SerializeField] private int kitsToCheckForLowerDifficulty = 5; //kicks before resetting count and testing

    [Header("Obstacle Kits")]
    public List<ObsKitData> allKitData = new List<ObsKitData>(); // list of all obstacle data assigned in custom editor

    // dic to easily search incase of hmm 32-64 kits
    private Dictionary<ObsKitDifficulty, ObsKitData> kitData = new Dictionary<ObsKitDifficulty, ObsKitData>(); 

    [Header("Boss Kits")]
    public List<ObsKitData> allBossKitData = new List<ObsKitData>(); // list of all boss data assigned in custom editor

    // dic to easily search incase of hmm 32-64 kits
    private Dictionary<ObsKitDifficulty, ObsKitData> bossKits = new Dictionary<ObsKitDifficulty, ObsKitData>();

    private void Awake()
    {
        // singlton init
        if (Instance == null)
        {
            Instance = this;
        }

        AssignKitDictionary();
    }

    private void Start()
    {
        playerAttachedSpawnChecker = Player.Instance.kitChecker;
    }





    /// <summary>
    /// when the game starts, 3 kits are spawned into the level
    /// </summary>
    public override void SpawnInitialKits()
    {
        // The first kit goes at the player-attached checker (or 15m ahead when nothing is active),
        // and the next two chain onto the end node of the kit before them.
        SpawnKit(SelectKitToSpawn(DesignManager.Instance.globalKitDifficulty), false);
        SpawnKit(SelectKitToSpawn(DesignManager.Instance.globalKitDifficulty), true);
        SpawnKit(SelectKitToSpawn(DesignManager.Instance.globalKitDifficulty), true);

    }


    /// <summary>
    /// 3 kits are spawned into the level
    /// Used when a boss is crashed through and we need to completly restart the 
    /// obstcle system to continue the player experience
    /// </summary>
    public void SpawnMultipleKits()
    {
        // clean up kits and anchor points
        ClearAllKits();
        latestKitAnchorPoint = null;

        ObsKitDifficulty kitDifficulty = DesignManager.Instance.globalKitDifficulty;


        //cheaty AF
        //if the player is less than 50m away from reaching a milestone, increase the kit difficulty immediately so they dont clear the obstacle kits
        // as the boss spawns
        if (SaveData.GetCurrentMilestoneValue() - Player.Instance.GetNodePositon().z <= 50)
        {
            // Walks one step up the difficulty enum and stays at the top (4, Extreme) once there.
            int normalDifficulty = (int)DesignManager.Instance.globalKitDifficulty;
            normalDifficulty++;

            if (normalDifficulty >= 5)
            {
                normalDifficulty = 4;
            }

            kitDifficulty = (ObsKitDifficulty)normalDifficulty;

            // Resetting the count makes the first of these three kits drop one difficulty in
            // SelectKitToSpawn, which partly undoes the bump above.
            ResetKitsSpawned();
        }


        SpawnKit(SelectKitToSpawn(kitDifficulty), false);
        SpawnKit(SelectKitToSpawn(kitDifficulty), true);
        SpawnKit(SelectKitToSpawn(kitDifficulty), true);

    }

    /// <summary>
    /// Assigns unity editor lists to a dictionary. not really needed but incase 32-64 kits
    /// </summary>
    private void AssignKitDictionary()
    {
        // normal kits
        for (int i= 0; i < allKitData.Count; i++)
        {
            // Dictionary.Add throws on a repeated difficulty, so each difficulty may appear in
            // only one entry of the list.
            kitData.Add(allKitData[i].kitDifficulty, allKitData[i]);
        }

        // The lists are cleared once they are copied, so they are read only once in Awake and
        // later edits to them have no effect.
        allKitData.Clear();

        // boss kits
        for (int i= 0; i < allBossKitData.Count; i++)
        {
            bossKits.Add(allBossKitData[i].kitDifficulty, allBossKitData[i]);
        }

        allBossKitData.Clear();
    }




    /// <summary>
    /// Spawns a normal obstacle kit and assigns active assets through the obskit script
    /// </summary>
    /// <param name="_kitToSpawn"> kit to spawn</param>
    /// <param name="_overridePosition"> if false, spawns the kit at the spawn of the player attached checker</param>
    /// <returns></returns>
    protected override GameObject SpawnKit(GameObject _kitToSpawn, bool _overridePosition = false)
    {
        // cannot use general kit  spawn due to using obskit script
        //inits a recyclestack for the kit seeing as its the first time spawning them
        if (!recycleStacks.ContainsKey(_kitToSpawn.name))
        {
            // Stacks are keyed by prefab name, so two prefabs with the same name share one stack.
            recycleStacks.Add(_kitToSpawn.name, new RecycleStack());
        }

        GameObject kit;

        // debug kit
        if (debugKit != null)
        {
            if (!recycleStacks.ContainsKey(debugKit.name))
            {
                recycleStacks.Add(debugKit.name, new RecycleStack());
            }

            // When a debug kit is set, it replaces every kit, but the instance is still renamed to
            // the requested kit's name further down. PopKit then recycles it into that kit's
            // stack.
            kit = recycleStacks[debugKit.name].RetrieveOrCreate(debugKit, true);

        }
        else
        {
            //new or old kit all accounted for
            kit = recycleStacks[_kitToSpawn.name].RetrieveOrCreate(_kitToSpawn, true);
        }




        // parent the kit to game object for organization and environment wrapping
        kit.transform.SetParent(kitParent, false);


        //spawn position is based on the last active kit in the spawn list
        if (activeKits.Count > 0)
        {
            //if forced, override position is always the end of the last avtive kit
            if (_overridePosition)
            {
                // Chains onto the newest kit's end node, so the last entry in activeKits must be
                // the newest kit and must carry an OBSKit.
                kit.transform.position = activeKits[activeKits.Count - 1].GetComponent<OBSKit>().endNode.position;
            }
            else //alternatively, spawns the kit at the player attached spawn check
            {
                kit.transform.position = playerAttachedSpawnChecker.transform.position;
            }
        }
        else //this only happnes when we restart the spawning process after boss, all kits are poped and re spawned at a safe distance
        {

            if (!_overridePosition)
            {
                Vector3 pos = Player.Instance.GetNodePositon();
                pos.z += 15;
                kit.transform.position = pos;
            }
            else
            { //if the environemt kit spawner has active kits as it should, we can spawn one direclty in front
                if (EnvKitSpawner.Instance.ActiveKits.Count > 4)
                {
                    // Copies a world position into localPosition, so the result depends on the
                    // transform of kitParent.
                    kit.transform.localPosition = EnvKitSpawner.Instance.ActiveKits[4].transform.position;
                }
                //if not, we just spawn it based on player position+20m which should be enough seeing as its only a one frame thing
                else
                {
                    Vector3 pos = Player.Instance.GetNodePositon();
                    pos.z += 20;
                    kit.transform.position = pos;
                }

            }


        }


        //name change since its recycled and renamed
        kit.name = _kitToSpawn.name;

        // add kit to active list for spawn checking and organization
        activeKits.Add(kit);

        kitSpawnedSinceCheckpoint++;

        // set its spawns for items and chests and remote spawners
        OBSKit spawnScript = kit.GetComponent<OBSKit>();
        // Clearing this here lets CheckForNewKit wait until the new kit sets a fresh anchor point.
        latestKitAnchorPoint = null;
        spawnScript.SetSpawns();
        spawnScript.CreateAnchorTransform();

        DesignManager design = DesignManager.Instance;

        //sets the flag for the command spawners to activate the spawn on this kit if the timer is less than 0
        if (design.chestTimer <= 0 && !spawnScript.specialItemHasSpawned && spawnScript.specialSpawners.Length > 0)
        {
            // The chest check runs first, so when both timers are due the chest wins and the
            // powerup has to wait for a later kit, because specialItemHasSpawned is now true.
            design.SetChestTimer();
            spawnScript.SetForSpecial(SpecialType.Chest);
            spawnScript.specialItemHasSpawned = true;
        }


        //sets the flag for the command spawners to activate the spawn on this kit if the timer is less than 0
        if (design.powerupTimer <= 0 && !spawnScript.specialItemHasSpawned && spawnScript.specialSpawners.Length > 0)
        {
            design.SetPowerupTimer();
            spawnScript.SetForSpecial(design.SelectPowerupToSpawn());
            spawnScript.specialItemHasSpawned = true;
        }


        //overrides diffuculty identifier for ui debugging
        if (debugKit != null)
        {
            kit.GetComponent<OBSKit>().currentDifficulty = debugDifficulty;
        }

        return kit;


    }

    /// <summary>
    /// Spawns and assigns a boss kit and spawns all necessary items
    /// </summary>
    /// <returns></returns>
    public OBSKit SpawnBossKit()
    {
        //gets the difficulty for boss spawning
        ObsKitDifficulty kitDifficulty = DesignManager.Instance.globalKitDifficulty;

        // selects boss to spawn and randomises which is spawned from the specific kit
        GameObject kitToSpawn = bossKits[kitDifficulty].kits[Random.Range(0, bossKits[kitDifficulty].kits.Length)];

        //same as before, recyclestack functions
        if (!recycleStacks.ContainsKey(kitToSpawn.name))
        {
            recycleStacks.Add(kitToSpawn.name, new RecycleStack());
        }

        GameObject kit;
        if (debugKit != null)
        {
            if (!recycleStacks.ContainsKey(debugKit.name))
            {
                recycleStacks.Add(debugKit.name, new RecycleStack());
            }

            kit = recycleStacks[debugKit.name].RetrieveOrCreate(debugKit, true);
        }
        else
        {
            kit = recycleStacks[kitToSpawn.name].RetrieveOrCreate(kitToSpawn, true);
        }



        //parent the kit to game object
        kit.transform.SetParent(transform, false);

        //sets the position based on a empty game object on the enviroment
        kit.transform.position = EnvKitSpawner.Instance.currentKit.transform.position;


        kit.name = kitToSpawn.name;

        activeKits.Add(kit);

        OBSKit spawnScript = kit.GetComponent<OBSKit>();
        spawnScript.SetSpawns();

        return spawnScript;
    }






    /// <summary>
    /// Selects the initial kit to spawn based on the type the level reuqires. Second to spawn kit with different difficultying
    /// </summary>
    /// <param name="_type"> specified diffuculty</param>
    /// <returns> random kit of said difficulty</returns>
    public GameObject SelectKitToSpawn(ObsKitDifficulty _type)
    {
        // randomly selects the index of the list to spawn

        int index = 0;

        // if no kits exist for the requested difficulty, we just select the Very easy kits to solve this
        if (!kitData.ContainsKey(_type))
        {
            // The VeryEasy fallback needs an entry for VeryEasy, or this lookup throws.
            index = Random.Range(0, kitData[ObsKitDifficulty.VeryEasy].kits.Length);
            return kitData[ObsKitDifficulty.VeryEasy].kits[index];
        }


        ObsKitDifficulty kitDifficulty = _type;



        // random number
        int randNum = Random.Range(0, 101);

        // get the difficulty before the current one
        int previousDifficultyIndex = (int)kitDifficulty - 1;

        // Clamps at the lowest difficulty. For example, VeryEasy (0) stays at 0 and does not
        // become -1.
        if (previousDifficultyIndex <= 0)
        {
            previousDifficultyIndex = 0;
        }


        //if this is the first kit in the checkpoint, sets it to be of the previous difficulty
        if (kitSpawnedSinceCheckpoint == 0)
        {
            // The first kit after a reset is always one step easier. That lower difficulty also
            // needs an entry in kitData, or the lookup below throws.
            kitDifficulty = (ObsKitDifficulty)previousDifficultyIndex;
        }
        else if ((kitSpawnedSinceCheckpoint < kitsToCheckForLowerDifficulty)) // first 5 kits since check point are not yet guareented
        {
            //if this is the raondom chance that the designer has specified
            //set the difficulty back one
            if (randNum < chanceOfLowerDifficulty)
            {
                kitDifficulty = (ObsKitDifficulty)previousDifficultyIndex;
            }
        }

        // select the index of the chosen difficulty and return the random kit at that index
        index = Random.Range(0, kitData[kitDifficulty].kits.Length);

        return kitData[kitDifficulty].kits[index];


    }


    /// <summary>
    /// Recyles kits when the player is at a distance deemed affe, normally due to anchor points
    /// </summary>
    protected override void CheckForNewKit()
    {
        //if any kit is active
        if (activeKits.Count > 0)
        {
            if (!latestKitAnchorPoint)
            {
                // With no anchor point set, nothing is recycled, so kits only move on once the
                // newest kit has created its anchor.
                return;
            }

            Vector3 latestPointPos = latestKitAnchorPoint.transform.position;

            //the player must pass the anchor point before we pop the kit
            if (latestPointPos.z <= playerAttachedSpawnChecker.transform.position.z)
            {
                //distance between the players spawn points and the kit anchor point position
                currentDist = Mathf.Abs(latestKitAnchorPoint.transform.position.z - playerAttachedSpawnChecker.transform.position.z);

                // after its past a threshold, we pop that thang
                if (currentDist >= anchorPointDistThreshold)
                {
                    // Always pops index 0, the oldest active kit, before the replacement is added
                    // at the end.
                    PopKit();
                    latestKitAnchorPoint = null;
                    // Called with no position override, so the replacement spawns at the
                    // player-attached checker and not at the end of the chain.
                    SpawnKit(SelectKitToSpawn(DesignManager.Instance.globalKitDifficulty));
                }
            }



        }
    }


    /// <summary>
    /// Resets all obstacle data for the normal cleanup
    /// </summary>
    public void EORReset()
    {
        //pops all the kits into the recycle stack
        ClearAllKits();

        latestKitAnchorPoint = null;


        ResetKitsSpawned();


    }

    protected override void PopKit(int _index = 0)
    {
        GameObject kit = activeKits[_index];
        kit.GetComponent<OBSKit>().ResetKit();

        // The stack for kit.name must already exist. SpawnKit guarantees this for any name it has
        // given a kit.
        recycleStacks[kit.name].Recycle(kit);

        // Remove scans for the first match. Popping index 0 of a list also shifts the rest down.
        activeKits.Remove(kit);


    }



    public void ResetKitsSpawned()
    {
        kitSpawnedSinceCheckpoint = 0;
    }
}
