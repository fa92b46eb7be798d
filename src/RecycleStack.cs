using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of instances of one prefab. Recycled objects are only deactivated (never reparented), and
/// objects destroyed while pooled are skipped when retrieving.
/// </summary>
public class RecycleStack
{
    #region Variables
    private readonly Stack<GameObject> stack = new Stack<GameObject>();
    #endregion

    #region Methods
    /// <summary>
    /// Hands back a pooled object, or a new instance of _prefab when the pool is empty, set active
    /// or inactive as asked.
    /// </summary>
    public GameObject RetrieveOrCreate(GameObject _prefab, bool _activate)
    {
        GameObject pooled = null;

        // Destroyed objects compare equal to null, so they are dropped here.
        while (stack.Count > 0 && pooled == null)
        {
            pooled = stack.Pop();
        }

        if (pooled == null)
        {
            pooled = Object.Instantiate(_prefab);
        }

        pooled.SetActive(_activate);
        return pooled;
    }

    /// <summary>
    /// Deactivates the object and keeps it for the next RetrieveOrCreate. Recycling an object that
    /// is already pooled does nothing, so it is never handed out twice.
    /// </summary>
    public void Recycle(GameObject _object)
    {
        if (_object == null)
        {
            return;
        }

        _object.SetActive(false);

        if (!stack.Contains(_object))
        {
            stack.Push(_object);
        }
    }
    #endregion
}
