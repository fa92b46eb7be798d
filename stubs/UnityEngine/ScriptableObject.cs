// Stand-in for Unity's engine (ScriptableObject), written for this project: a data asset made with CreateInstance,
// which (as in Unity) runs the instance's Awake and OnEnable.
using System;
using System.Reflection;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public ScriptableObject() { }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type _type)
        {
            if (_type == null || !typeof(ScriptableObject).IsAssignableFrom(_type) || _type.IsAbstract)
            {
                Debug.LogWarning("Instance of " + _type + " couldn't be created because it is not a ScriptableObject type.");
                return null;
            }
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(_type, true);
            so.name = "";
            CallMessage(so, "Awake");
            CallMessage(so, "OnEnable");
            return so;
        }

        private static void CallMessage(ScriptableObject _so, string _name)
        {
            for (Type t = _so.GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(_name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    m.Invoke(_so, null);
                    return;
                }
            }
        }
    }
}
