// Stand-in for Unity's UnityEngine.EventSystems (EventSystem, input modules, UIBehaviour) (engine), written for this project.
// The host does no UI raycasting: IsPointerOverGameObject answers from the static switch PointerOverUI
// (default false; a test or the host sets it to say "the finger is over a UI element").
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components: a MonoBehaviour that knows whether it is active and enabled.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return enabled && gameObject.activeInHierarchy;
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();

        /// <summary>Stand-in switch: what IsPointerOverGameObject answers (no UI raycasts here). Default false.</summary>
        public static bool PointerOverUI = false;

        private GameObject selected;

        /// <summary>The first enabled EventSystem, as in Unity; null when none is enabled.</summary>
        public static EventSystem current
        {
            get
            {
                systems.RemoveAll(s => s == null);
                return systems.Count > 0 ? systems[0] : null;
            }
            set
            {
                if (value == null) return;
                systems.Remove(value);
                systems.Insert(0, value);
            }
        }

        public GameObject currentSelectedGameObject => selected != null ? selected : null;

        public void SetSelectedGameObject(GameObject _selected)
        {
            selected = _selected;
        }

        public bool IsPointerOverGameObject()
        {
            return PointerOverUI;
        }

        public bool IsPointerOverGameObject(int _pointerId)
        {
            return PointerOverUI;
        }

        protected virtual void OnEnable()
        {
            if (!systems.Contains(this)) systems.Add(this);
        }

        protected virtual void OnDisable()
        {
            systems.Remove(this);
        }
    }

    public abstract class BaseInputModule : UIBehaviour
    {
    }

    public class StandaloneInputModule : BaseInputModule
    {
    }
}
