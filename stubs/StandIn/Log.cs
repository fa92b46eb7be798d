// Stand-in for Unity's engine (host side), written for this project: the sink every Debug.Log line goes
// through. Lines are kept for tests and echoed to standard output as they happen.
using System;
using System.Collections.Generic;
using System.Text;

namespace StandIn
{
    public static class Log
    {
        private static readonly object gate = new object();
        private static StringBuilder capture;

        /// <summary>Every line written so far (Debug.Log, warnings, errors, exceptions, OpenURL).</summary>
        public static List<string> Lines { get; } = new List<string>();

        /// <summary>Exceptions caught from game code (messages, coroutines, invokes) and LogException.</summary>
        public static List<Exception> Exceptions { get; } = new List<Exception>();

        /// <summary>When true (default) each line is also printed to standard output.</summary>
        public static bool Echo { get; set; } = true;

        public static void Write(string _line)
        {
            lock (gate)
            {
                Lines.Add(_line);
                Print(_line);
            }
        }

        public static void WriteException(Exception _e)
        {
            lock (gate)
            {
                Exceptions.Add(_e);
                string line = "EXCEPTION " + _e.GetType().Name + ": " + _e.Message;
                Lines.Add(line);
                Print(line);
                if (Echo)
                {
                    Console.Error.WriteLine(_e.ToString());
                }
            }
        }

        public static void Clear()
        {
            lock (gate)
            {
                Lines.Clear();
                Exceptions.Clear();
            }
        }

        /// <summary>Host output that is not a log line (command replies): printed and captured only.</summary>
        internal static void Print(string _line)
        {
            lock (gate)
            {
                if (Echo)
                {
                    Console.WriteLine(_line);
                }
                capture?.AppendLine(_line);
            }
        }

        internal static void BeginCapture()
        {
            lock (gate) { capture = new StringBuilder(); }
        }

        internal static string EndCapture()
        {
            lock (gate)
            {
                string text = capture?.ToString() ?? "";
                capture = null;
                return text.TrimEnd('\r', '\n');
            }
        }
    }
}
