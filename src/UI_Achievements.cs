using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_Achievements : MonoBehaviour
{
    [Header("Parents Transofrms")]
    [SerializeField] private Transform readyToClaimParent = default;
    [SerializeField] private Transform completedParent = default;
    [SerializeField] private Transform progressParent = default;
    [SerializeField] private ContentSizeFitter sizeFitter = default;

    [Header("Achievement Prefab")]
    [SerializeField] private GameObject achievementPrefab = default;
    [Header("Achievement Claim PFX")]
    public GameObject claimPFX;

    private List<GameObject> activeAchievements = new List<GameObject>();

    #region Monobehaviour Functions
    private void OnEnable()
    {
        // Opening the list switches the owl state off, and closing it restores the 3D background.
        OwlLogic.Instance.ToggleOwlState(false);
        Init();
    }

    #region Lifecycle Functions
    private void OnDisable()
    {
        // The background may already be gone when the panel is disabled, for example during
        // teardown, hence the check.
        if (UI3DBackground.Instance)
            UI3DBackground.Instance.ToggleVisibility(true);
    }

    #endregion

    #endregion

    /// <summary>
    /// Called when the panel opens
    /// </summary>
    public void Init()
    {
        // Old rows are destroyed first so reopening the panel never shows duplicates.
        ClearActiveUI();
        // Load the running achievements from the AchievementManager and populate the list of achievemnents with the ones running
        SpawnAchievementObjects();
    }

    /// <summary>
    /// Spawns Achievement Objects in the scene and adds them to the active achievements
    /// </summary>
    private void SpawnAchievementObjects()
    {
        List<Achievement> tempCompletedAchievements = new List<Achievement>();
        List<Achievement> tempProgressAchievements = new List<Achievement>();
        List<Achievement> tempReadyAchievements = new List<Achievement>();

        // Each achievement lands in one bucket by state; any other state is not listed.
        for(int i = 0; i < AchievementManager.AchievementsIterator.Length; i++)
        {
            if(AchievementManager.AchievementsIterator[i].AchievementState == AchievementState.AchievedButNotSeen)
                tempReadyAchievements.Add(AchievementManager.AchievementsIterator[i]);
            else if(AchievementManager.AchievementsIterator[i].AchievementState == AchievementState.Achieved)
                tempCompletedAchievements.Add(AchievementManager.AchievementsIterator[i]);
            else if(AchievementManager.AchievementsIterator[i].AchievementState == AchievementState.NotAchieved)
                tempProgressAchievements.Add(AchievementManager.AchievementsIterator[i]);
        }

        // Completed, in-progress and ready rows go under separate parents, so each section keeps
        // its own order.
        for(int i = 0; i < tempCompletedAchievements.Count; i++) 
        {
            //Instantiate a game object as a child of the achievements complete parent object
            GameObject achievementPrefabObject = Instantiate(achievementPrefab, completedParent, false);
            
            // Call achievement.Init defined in AchievementItem
            achievementPrefabObject.GetComponent<AchievementItem>().Init(tempCompletedAchievements[i]);
            
            // Add it to the list of active achievements
            activeAchievements.Add(achievementPrefabObject);
        }

        for(int i = 0; i < tempProgressAchievements.Count; i++) 
        {
            //Instantiate a game object as a child of the achievements progress parent object
            GameObject achievementPrefabObject = Instantiate(achievementPrefab, progressParent, false);
            
            // Call achievement.Init defined in AchievementItem
            achievementPrefabObject.GetComponent<AchievementItem>().Init(tempProgressAchievements[i]);
            
            // Add it to the list of active achievements
            activeAchievements.Add(achievementPrefabObject);
        }

        for(int i = 0; i < tempReadyAchievements.Count; i++)
        {
            //Instantiate a game object as a child of the achievements ready to claim parent object
            GameObject achievementPrefabObject = Instantiate(achievementPrefab, readyToClaimParent, false);

            // Call achievement.Init defined in AchievementItem
            achievementPrefabObject.GetComponent<AchievementItem>().Init(tempReadyAchievements[i]);

            // Add it to the list of active achievements
            activeAchievements.Add(achievementPrefabObject);
        }

    }
    
    /// <summary>
    /// Clears any remaining objects in the active achievements
    /// </summary>
    private void ClearActiveUI()
    {
        if(activeAchievements.Count > 0)
        {
            // Destroy only takes effect at frame end, so the list is cleared separately to drop
            // the stale references now.
            for(int i = activeAchievements.Count - 1; i > -1; i--)
                Destroy(activeAchievements[i]);
            
            // Re-clear the list to make sure it's empty
            activeAchievements.Clear();
        }
    }

    /// <summary>
    /// The row is moved rather than rebuilt, keeping its state and dropping it into the completed
    /// section.
    /// </summary>
    public void SetAchievementToComplete(AchievementItem _item)
    {
        _item.transform.SetParent(completedParent, false);
    }
}
