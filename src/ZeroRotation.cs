using UnityEngine;

//Keeps an object at 0 rotation
public class ZeroRotation : MonoBehaviour
{    
    /// <summary>
    /// Runs every frame so world rotation stays identity even while a parent rotates.
    /// </summary>
    void Update()
    {
        transform.rotation = Quaternion.identity;
    }
}
