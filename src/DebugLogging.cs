/*
 * Routes log messages by a mode fixed at construction. OnScreen sends them to DebugConsole and
 * Console sends them to Unity's Debug log. ConsoleErrorsOnly sends only warnings and errors to
 * Debug, and None drops everything.
 */
using UnityEngine;

public class DebugLogging
{
    public enum DebugTypes { None, Console, ConsoleErrorsOnly, OnScreen }
    private DebugTypes DebugType;

    public DebugLogging(DebugTypes debugType)
    {
        DebugType = debugType;
    }

    public void Log(string message)
    {
        // ConsoleErrorsOnly and None have no case here, so regular messages are discarded in those
        // modes.
        switch (DebugType)
        {
            case DebugTypes.OnScreen:
                DebugConsole.Log(message);
                break;

            case DebugTypes.Console:
                Debug.Log(message);
                break;
        }
    }

    public void LogWarning(string message)
    {
        switch (DebugType)
        {
            case DebugTypes.OnScreen:
                DebugConsole.LogWarning(message);
                break;

            case DebugTypes.Console:
                Debug.LogWarning(message);
                break;

            // In this mode warnings are treated like errors and still reach the Unity console.
            case DebugTypes.ConsoleErrorsOnly:
                Debug.LogWarning(message);
                break;
        }
    }

    public void LogError(string message)
    {
        switch (DebugType)
        {
            case DebugTypes.OnScreen:
                DebugConsole.LogError(message);
                break;

            case DebugTypes.Console:
                Debug.LogError(message);
                break;

            case DebugTypes.ConsoleErrorsOnly:
                Debug.LogError(message);
                break;
        }
    }

}
