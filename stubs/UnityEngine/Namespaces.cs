// Stand-in for Unity's engine (small sub-namespaces the game imports: SceneManagement, Assertions, SocialPlatforms),
// written for this project. The game imports these namespaces but calls nearly nothing in them.
using System;

namespace UnityEngine.SceneManagement
{
    [Serializable]
    public struct Scene
    {
        internal string m_Name;
        internal int m_BuildIndex;

        public string name => m_Name ?? "";
        public int buildIndex => m_BuildIndex;
        public bool isLoaded => m_Name != null;
        public bool IsValid() { return m_Name != null; }
    }

    public static class SceneManager
    {
        /// <summary>The stand-in runs one scene: the one StandIn.Engine.LoadScene built (name from the setting "sceneName", default "Game").</summary>
        public static Scene GetActiveScene()
        {
            return new Scene { m_Name = StandIn.Settings.Get("sceneName", "Game"), m_BuildIndex = 0 };
        }
        public static int sceneCount => 1;
    }
}

namespace UnityEngine.Assertions
{
    public class AssertionException : UnityException
    {
        public AssertionException(string _message, string _userMessage) : base(_userMessage == null ? _message : _message + "\n" + _userMessage) { }
    }

    /// <summary>A failed assertion logs an error (Debug.LogError), or throws AssertionException when raiseExceptions is set.</summary>
    public static class Assert
    {
        public static bool raiseExceptions = false;

        private static void Fail(string _message, string _userMessage)
        {
            if (raiseExceptions) throw new AssertionException(_message, _userMessage);
            Debug.LogError("Assertion failed: " + _message + (_userMessage == null ? "" : "\n" + _userMessage));
        }

        public static void IsTrue(bool _condition, string _message = null) { if (!_condition) Fail("Value was False", _message); }
        public static void IsFalse(bool _condition, string _message = null) { if (_condition) Fail("Value was True", _message); }
        public static void IsNull(object _value, string _message = null)
        {
            bool isNull = _value == null || (_value is Object o && o == null);
            if (!isNull) Fail("Value was not Null", _message);
        }
        public static void IsNotNull(object _value, string _message = null)
        {
            bool isNull = _value == null || (_value is Object o && o == null);
            if (isNull) Fail("Value was Null", _message);
        }
        public static void AreEqual<T>(T _expected, T _actual, string _message = null)
        {
            if (!System.Collections.Generic.EqualityComparer<T>.Default.Equals(_expected, _actual)) Fail("Values are not equal.\nExpected: " + _expected + " == " + _actual, _message);
        }
        public static void AreNotEqual<T>(T _expected, T _actual, string _message = null)
        {
            if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(_expected, _actual)) Fail("Values are equal.\nExpected: " + _expected + " != " + _actual, _message);
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public enum UserScope { Global, FriendsOnly }
    public enum TimeScope { Today, Week, AllTime }
}
