// Stand-in for Unity's engine (host side), written for this project: prefabs made by the scene code. An asset
// GameObject is never awakened, updated or found by searches; children parented under it are assets too;
// Object.Instantiate clones it into the scene.
using UnityEngine;

namespace StandIn
{
    public static class Assets
    {
        public static GameObject NewPrefab(string _name)
        {
            var go = new GameObject(_name);
            Runtime.MarkAsset(go);
            return go;
        }
    }
}
