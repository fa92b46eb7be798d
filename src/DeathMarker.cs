/*
 * Clears its 3D text each time the marker is enabled; the minigame, boss-battle and wave checks
 * only choose among branches that all set the text to null.
 */
using UnityEngine;
using TMPro;

public class DeathMarker : MonoBehaviour
{
    [Header("Text Mesh")]
    [SerializeField] TextMeshPro textMesh;

    void OnEnable()
    {
        if(MinigameManager.minigameActive)
        {
            if(MinigameManager.currentMinigame == MinigameType.BossBattle)
            {
                if(MinibossManager.wavesPassed == 1)
                {
                    textMesh.text = null;
                    return;
                }
                textMesh.text = null;
                return;
            }
			textMesh.text = null;
            return;
        }
		textMesh.text = null;
    }   
}
