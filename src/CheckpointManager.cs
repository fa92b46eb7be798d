using System.Collections.Generic;
using UnityEngine;

// handles checkpoint creation, positioning, and sky texture reskining with the texture scroller
// also routs player when dead
public class CheckpointManager : MonoBehaviour
{
    // singlton
    public static CheckpointManager Instance;

    [Header("Checkpoint Prefab")]
    [SerializeField] private GameObject checkpointPrefab;

    private List<GameObject> activeCheckpoints = new List<GameObject>();


    [HideInInspector] public int bossesFoughtThisCheckpoint;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    // dissables the visibility of the checkpoint on start

    private void Start()
    {
        // This deactivates the prefab asset itself, so every instance made later starts inactive
        // until AddCheckpoint activates it.
        checkpointPrefab.SetActive(false);
    }


    /// <summary>
    /// general checkpoint cration func
    /// </summary>
    /// <param name="_position">distance in meter ran before calling the boss</param>
    public void AddCheckpoint(int _position)
    {
        GameObject newCheckpoint = Instantiate(checkpointPrefab);
        newCheckpoint.SetActive(true);

        newCheckpoint.GetComponent<Checkpoint>().Init(_position);


        activeCheckpoints.Add(newCheckpoint);
    }


    /// <summary>
    /// called on death, resets the checkpoints ia both the datamanager list and the level its self
    /// </summary>
    public void ClearCheckpoints()
    {
        if (activeCheckpoints.Count <= 0)
        {
            return;
        }

        for (int i = activeCheckpoints.Count - 1; i > -1 ; i--)
        {
            // Goes through the list backwards. Destroy takes effect at the end of the frame, and
            // the list is cleared afterwards anyway.
            Destroy(activeCheckpoints[i].gameObject);
        }

     

        activeCheckpoints.Clear();

    }


    //unlocks char from current checkpoint milestsone and increases difficulty

    public void CheckForDifficultyIncrease()
    {
        // if we have somehow let EVERY single level to unlock in a reasonable amount of time, this is a cheat to allow us to increase the
        // complexity of the game without more man hours
        int currentDifficultyIndex = SaveData.GetCurrentDifficultyIndex() * 1000;


        // Floors the threshold at 1000, so indexes 0 and 1 both give 1000.
        if (currentDifficultyIndex <= 1000)
        {
            currentDifficultyIndex = 1000;
        }

        //current difficulty * a variable number over the current meter of the player
        // if this division is less than 1.1, we want to fire the if so that the difficulty is set to the third in the enum list (hard)
        //first 1-2 should be very easy and 3-4 should be hard
        if ((currentDifficultyIndex / Player.Instance.GetNodePositon().z) <= 1.1f)
        {
            SaveData.SetCurrentDifficultyIndex(SaveData.GetCurrentDifficultyIndex() + 1);

            // Bumps the saved difficulty index and jumps the kit difficulty straight to 2,
            // skipping the usual one-step rise.
            DesignManager.Instance.SetKitDifficulty((int)ObsKitDifficulty.Hard);


            //sets the difficulty to hard;
            SaveData.SetCurrentKitDifficulty((int)ObsKitDifficulty.Hard);
        }
        else // set the current kit difficulty normally
        {
            SetCurrentKitDifficulty();
        }

        //gets the current milestone index from save data
        int currentMilestone = SaveData.GetCurrentMilestone();

        //specified milestones 
        if (DataManager.MilestoneAvailable(currentMilestone))
        {
            MilestoneData milestone = DataManager.GetMilestoneData(currentMilestone);
            for (int i = 0; i < milestone.unlockIDs.Length; i++)
            {
                // get the row of the id
                string id = milestone.unlockIDs[i];

                // cretes types of reward incase we want to code in random unlocks
                MilestoneUnlockType unlockType;

                // if the id contains char it will parse it as a character
                if (id.Contains("char"))
                {
                    unlockType = MilestoneUnlockType.Character;
                }
                // if the name of the torch contains the word torch, like torch0_uraniumTorch it will parse it as a torch
                else if (id.Contains("torch"))
                {
                    unlockType = MilestoneUnlockType.Torch;
                }
                else
                {
                    // if the unlock type is something otherthan a torch or char, the csv script is reading was wrong
                    Debug.Log("Didnt get a correct milesteon type");
                    // An id that is neither a character nor a torch ends the whole method. The
                    // milestone does not move on and UpdateCheckpoint is skipped.
                    return;
                }

                bool isUnlocked = false;

                //if character
                if (unlockType == MilestoneUnlockType.Character)
                {
                    // check if the current character is set to rent within the milestone unlocks

                    //If the milestone character is not set to rent, the unlock is deemed unnecessary since the milestone is not 
                    //needed to get the currency required to unlock the charecter in the store

                    string str = PlayerPrefs.GetString("rentCharacter" + id);

                    // if the character is not rented, check its saved lock state
                    if (string.IsNullOrEmpty(str))
                    {
                        // Throws if the id is not in characterData. Rented characters stay flagged
                        // as not unlocked, so they are unlocked for good below.
                        isUnlocked = DataManager.characterData[id].lockState == CharacterLockState.Unlocked;
                    }
                    else
                    {
                        // otherwise it expires the rental 1 second ago to then let the main menu deal with its removal

                        PlayerPrefs.SetString("rentCharacter" + id, System.DateTime.Now.AddSeconds(-1f).ToString());

                        //removes any rented items so its in its proper lock state for rental
                        UIManager.UI_Store.RemoveRentedItems();
                    }


                    if (!isUnlocked)
                    {
                        //saves to json for easy reading
                        SaveData.UnlockCharacter(id);

                        GameManager.AddCharacterThisRun(id);

                        AchievementManager.RegisterAchievement(AchievementType.UnlockCharacter, 0, 1);
                    }
                }
                else // torches
                {
                    bool isTorchUnlocked = false;

                    if (string.IsNullOrEmpty(PlayerPrefs.GetString("rentTorch" + id)))
                    {
                        isTorchUnlocked = DataManager.torchData[id].lockState == CharacterLockState.Unlocked;
                    }
                    else
                    {
                        PlayerPrefs.SetString("rentTorch" + id, System.DateTime.Now.AddSeconds(-1f).ToString());
                        UIManager.UI_Store.RemoveRentedItems();
                    }

                    if (!isTorchUnlocked)
                    {
                        SaveData.UnlockTorch(id);

                        // Torches are recorded through the same per-run list used for characters.
                        GameManager.AddCharacterThisRun(id);

                        AchievementManager.RegisterAchievement(AchievementType.UnlockTorch, 0, 1);
                    }
                }


                                              
                // marks the first character as unlocked from here on
                if (!SaveData.IsFirstCharacterUnlocked())
                {
                    SaveData.SetFirstCharacterUnlocked();
                }
            }
        }

        // change the visual for the milestone postion trackers
        UpdateCheckpoint(currentMilestone);

    }

    private void UpdateCheckpoint(int _currentMilestone)
    {
        //sets the next milestone
        _currentMilestone++;

        //saves
        SaveData.SetCurrentMilestone(_currentMilestone);

        // some managers for kits and ai, this is where its incrimenting thier difficulty
        EnemyManager.Instance.CalculateGlobalDifficultyIncrease();

        //add the next milestone to the datamanager and environmentn, from csv data or basic math
        if (DataManager.MilestoneAvailable(_currentMilestone))
        {
            // Reads the target from the CSV. Once the CSV runs out, each milestone adds 200 to the
            // last saved value.
            AddCheckpoint(DataManager.GetMilestoneData(_currentMilestone).milestoneTarget);
            SaveData.SetCurrentMilestoneValue(DataManager.GetMilestoneData(_currentMilestone).milestoneTarget);
        }
        else
        {
            int milestoneNum = SaveData.GetCurrentMilestoneValue() + 200;
            SaveData.SetCurrentMilestoneValue(milestoneNum);
            AddCheckpoint(milestoneNum);
        }


        bossesFoughtThisCheckpoint = 0;

        // sets the ui for the mile stone indicators

        UIManager.UI_Distance.UpdateMilestones();

        //updates the player distance limiter in gm

        GameManager.Instance.UpdateMilestone();
    }



    /// <summary>
    /// sets the kit difficulty normally, increasing until it cant more
    /// </summary>
    public void SetCurrentKitDifficulty()
    {
        //gets the next difficulty
        int kitDifficulty = SaveData.GetCurrentKitDifficulty();
        kitDifficulty++;

        //if we are at the end of the enum, make it the last difficulty
        if (kitDifficulty >= (int)ObsKitDifficulty.Extreme)
        {
            kitDifficulty = (int)ObsKitDifficulty.Extreme;
        }

        DesignManager.Instance.SetKitDifficulty(kitDifficulty);

        SaveData.SetCurrentKitDifficulty(kitDifficulty);
    }
}
