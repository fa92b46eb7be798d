using UnityEngine;

/// <summary>
/// Deactivates the GameObject this script is attached to at Awake.
/// </summary>
public class AndroidDisable : MonoBehaviour
{
    /// <summary>
    /// Runs before the object's other scripts start, so they never run while it is active.
    /// </summary>
    void Awake()
    {
        gameObject.SetActive(false);
    }
}
