using UnityEngine;

/// <summary>
/// The 3D scenery behind the menus (the owl lives in it). Shown in the menus, hidden during a run.
/// </summary>
public class UI3DBackground : MonoBehaviour
{
    public static UI3DBackground Instance;

    [Header("Background Objects")]
    [SerializeField] private GameObject[] backgroundObjects;

    [Header("Camera")]
    [SerializeField] private Camera camera3D;

    /// <summary>
    /// The camera that draws the background; taps on the owl are cast from it.
    /// </summary>
    public Camera Camera3D
    {
        get { return camera3D; }
    }

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public void ToggleVisibility(bool _visible)
    {
        for (int i = 0; i < backgroundObjects.Length; i++)
        {
            if (backgroundObjects[i] != null)
            {
                backgroundObjects[i].SetActive(_visible);
            }
        }
    }
}
