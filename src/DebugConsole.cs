/*
 * Keeps an on-screen list of log lines drawn with IMGUI. Multi-line messages are split into one
 * entry per line. The list is trimmed to as many rows as fit the screen height, and OnGUI draws
 * the entries top-down in white, yellow or red by log type.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugConsole : MonoBehaviour
{
	public enum LogTypes
	{
		Regular,
		Warning,
		Error
	}

	private const float PaddingX = 10f;
	private const float PaddingY = 10f;
	private const float SpacingY = 0f;

	private List<DebugLogEntry> m_entries = new List<DebugLogEntry>();

	public static void EnsureInstance() 
	{
	}

	private int m_maxCount;
	/// <summary>
	/// Drops the oldest entries from the front until at most m_maxCount remain; e.g. 45 entries
	/// with a maximum of 40 removes indices 0 to 4.
	/// </summary>
	private void Prune()
	{
		if (m_entries.Count > m_maxCount)
		{
			m_entries.RemoveRange(0, m_entries.Count - m_maxCount);
		}
	}

	private void ClearEntries()
	{
		m_entries.Clear();
	}

	private void AddEntry(DebugLogEntry entry)
	{
		// Each line of a multi-line message becomes its own entry with the same log type, so every
		// entry takes one row.
		if (entry.message.Contains("\n"))
		{
			string[] split = entry.message.Split('\n');

			foreach (string s in split)
			{
				m_entries.Add(new DebugLogEntry(s, entry.logType));
			}

			return;
		}

		m_entries.Add(entry);
	}

	private static void Log(DebugLogEntry entry)
	{
	}

	public static void Log(string message, LogTypes logType = LogTypes.Regular)
	{
	}

	public static void LogWarning(string message)
	{
		Log(message, LogTypes.Warning);
	}

	public static void LogError(string message)
	{
		Log(message, LogTypes.Error);
	}

	public static void Clear()
	{
	}

	public static void DontDestroyOnLoad()
	{
	}

	private Rect m_rect = new Rect(PaddingX, PaddingY, Screen.width - 20f, Screen.height - 20f);
	private float m_lineHeight;

	private void Awake()
	{
		Destroy(this);
	}

	private void OnGUI()
	{
		if (m_entries.Count == 0)
		{
			return;
		}

		// Measured once from the first entry and then reused as the row height for every entry.
		if (m_lineHeight == 0f)
		{
			m_lineHeight = GUI.skin.label.CalcHeight(new GUIContent(m_entries[0].message), m_rect.width);
		}

		if (m_maxCount == 0)
		{
			// Rows that fit between top and bottom padding; e.g. a 1080-pixel screen with 20-pixel
			// rows gives (1080 - 20) / 20 = 53.
			m_maxCount = (int)((Screen.height - 2f * PaddingY) / m_lineHeight);
		}

		Prune();

		// Reset each frame so drawing starts again at the top padding.
		m_rect.y = PaddingY;
		for (int i = 0; i < m_entries.Count; i++)
		{
			DebugLogEntry entry = m_entries[i];
			switch (entry.logType)
			{
				case LogTypes.Regular:
					GUI.color = Color.white;
					break;
				case LogTypes.Warning:
					GUI.color = Color.yellow;
					break;
				case LogTypes.Error:
					GUI.color = Color.red;
					break;
			}

			GUI.Label(m_rect, entry.message);
			m_rect.y += m_lineHeight;
		}
	}

	public class DebugLogEntry
	{
		public string message;
		public LogTypes logType;

		public DebugLogEntry(string _message, LogTypes _logType)
		{
			message = _message;
			logType = _logType;
		}
	}
}
