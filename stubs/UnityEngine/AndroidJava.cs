// Stand-in for Unity's engine (AndroidJavaObject / AndroidJavaClass: calls into Android Java), written for this project.
// There is no Java VM here: every call prints "AndroidJava: <class>.<member>(args)" and returns the type's default,
// except that reading a field as an AndroidJavaObject gives an object standing for that field, so chained calls print too.
using System;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;

        public AndroidJavaObject(string _className, params object[] _args)
        {
            className = _className;
            if (!(this is AndroidJavaClass))
            {
                Print("<init>", _args ?? new object[0]);
            }
        }

        /// <summary>Prints a call (args given, maybe none) or a field read (_args null).</summary>
        protected void Print(string _member, object[] _args)
        {
            string args = _args == null ? "" : "(" + string.Join(", ", _args.Select(a => a == null ? "null" : a is string ? "\"" + a + "\"" : a.ToString())) + ")";
            Debug.Log("AndroidJava: " + className + "." + _member + args);
        }

        private T Answer<T>(string _member)
        {
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)))
            {
                return (T)(object)new AndroidJavaObject(true, className + "." + _member);
            }
            return default(T);
        }

        private AndroidJavaObject(bool _quiet, string _className) { className = _className; }

        public T GetStatic<T>(string _fieldName) { Print(_fieldName, null); return Answer<T>(_fieldName); }
        public void CallStatic(string _methodName, params object[] _args) { Print(_methodName, _args ?? new object[0]); }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string _className) : base(_className) { }
    }
}
