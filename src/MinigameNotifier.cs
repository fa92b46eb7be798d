/*
 * Holds a MinigameData asset and passes it to MinigameManager.Instance when StartMinigame is
 * called.
 */
using UnityEngine;

public class MinigameNotifier : MonoBehaviour
{
	#region Variables

	[Header("Minigame Data")]
	public MinigameData minigameData = null;

	[HideInInspector]
	public string jsonResult = string.Empty;

	#endregion
	
	#region Methods

	public void StartMinigame()
	{
		MinigameManager.Instance.StartMinigame(this.minigameData);
	}

	#endregion
}
