using UnityEngine;

/// <summary>
/// Small helpers the store and menu models use. Each hands on to the matching EdUtils method.
/// </summary>
public static class IcyUtils
{
    /// <summary>
    /// Puts _object and every child under it on _layer, so a spawned model renders with the
    /// camera that draws that layer.
    /// </summary>
    public static void ChangeLayersRecursively(GameObject _object, int _layer)
    {
        _object.SetLayerRecursive(_layer);
    }

    /// <summary>
    /// Component-wise product: (a.x * b.x, a.y * b.y).
    /// </summary>
    public static Vector2 ScaleVec(Vector2 _vector, Vector2 _scale)
    {
        return EdUtils.Scale(_vector, _scale).XY();
    }
}
