/*
 * Clears the marker's 3D text each time it is enabled.
 */
using UnityEngine;
using TMPro;

public class HighscoreMarker : MonoBehaviour
{
    [Header("Text Mesh")]
    [SerializeField] TextMeshPro textMesh;

    void OnEnable()
    {
        textMesh.text = null;
    }
}
