// Stand-in for Unity's engine (UnityException), written for this project.
using System;

namespace UnityEngine
{
    [Serializable]
    public class UnityException : Exception
    {
        public UnityException() : base("A Unity Runtime error occurred!") { }
        public UnityException(string _message) : base(_message) { }
    }
}
