using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lazily created singleton that gates time-sensitive actions on a validated clock. TimeBasedAction
/// runs an action at once while validated is true and otherwise queues it. ValidateTime, a
/// coroutine, clears validated, asks each listed server in turn for its Date header, compares it
/// with device UTC, then runs the queue and sets validated again. GetRealTime applies the resulting
/// offset to local time.
/// </summary>
public class TimeValidator
{

	private static TimeValidator _instance;
	public static TimeValidator Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new TimeValidator();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Starts as true, so until a validation begins every TimeBasedAction runs immediately.
	/// </summary>
	private bool validated = true;
	public bool IsValidated => validated;

	private static string[] Servers =
	{
		"https://time.is/UTC",
		"https://www.google.com",
		"https://www.microsoft.com/",
		"https://yahoo.com"
	};

	private const string DateHeader = "Date";
	/// <summary>
	/// Serves both as the allowed drift and as the per-server timeout, in seconds.
	/// </summary>
	private const double cheatingOffset = 5;

	private double offsetSeconds = 0f;
	public double TimeOffset => offsetSeconds;

	private bool popupActivated = false;

	/// <summary>
	/// Multicast delegate: queued actions run in the order they were added when validation ends,
	/// and the queue is then cleared.
	/// </summary>
	System.Action QueuedEvent;


	public void CheckTime(MonoBehaviour monoScript, System.Action _successAction = null, System.Action _failAction = null)
	{
	}

	/// <summary>
	/// Called when is used on an action that requires the validated time, optimal for when the actions need to be queued
	/// </summary>
	public void TimeBasedAction(System.Action _function, bool shouldShowBlocker = true)
	{
		if (IsValidated == true)
		{
			_function();
		}
		else
		{
			QueuedEvent += _function;
		}
	}

	IEnumerator ValidateTime(System.Action _successAction, System.Action _failAction)
	{
		validated = false;
		var failed = false;
		float timeoutTimer = 0;
		int iCounter = 0;
		double offset = 0;
		for (int i = 0; i < Servers.Length; i++)
		{
			timeoutTimer = 0;
			WWW www = new WWW(Servers[i]);
			bool timedOut = false;
			// Time is counted in frame deltaTime, so a request still pending after 5 seconds is
			// disposed and treated as a timeout.
			while (www.isDone == false)
			{
				validated = false; // Need to wait for validation to finish
				timeoutTimer += Time.deltaTime;
				if (timeoutTimer > cheatingOffset)
				{
					www.Dispose();
					timedOut = true;
					break;
				}
				else
				{
					yield return null;
				}
			}
			// A server that timed out or returned an error is skipped without touching the
			// counters.
			if (timedOut == true || (object)www == null || !string.IsNullOrEmpty(www.error))
			{
				//ERROR can't connect to server or client can not connect to the internet
				Debug.Log("Failed to connect to " + Servers[i]);
			}
			else
			{
				if (www.responseHeaders.ContainsKey(DateHeader))
				{
					string dateString = www.responseHeaders[DateHeader];
					// The weekday comes before the first comma of the Date header, so element 1
					// holds the date and time that Convert.ToDateTime parses.
					var dateStringArray = dateString.TrimEnd().Split(',');
					System.DateTime serverTime = System.Convert.ToDateTime(dateStringArray[1]);
					serverTime = serverTime.ToUniversalTime();
					System.DateTime realTime = System.DateTime.UtcNow;
					// Taking the absolute value treats a device clock that is ahead the same as
					// one that is behind.
					double timeDifference = Mathf.Abs((float)(realTime - serverTime).TotalSeconds);
					// The first server within 5 seconds ends validation as a success with a zero
					// offset, and the remaining servers are not asked.
					if (timeDifference <= cheatingOffset)
					{
						Debug.Log(realTime);
						Debug.Log(serverTime);
						_successAction?.Invoke();
						offsetSeconds = 0;
						validated = true;
						QueuedEvent?.Invoke();
						QueuedEvent = null;
						if (popupActivated)
						{
							PopupWindowUI.instance.PopupConfirmed();
							popupActivated = false;
						}
						yield break;
					}
					else
					{
						// Two servers off by 20 and 40 seconds give an offset of 60 and a count of
						// 2, so the final offset is 30 seconds.
						offset += timeDifference;
						iCounter++;
						failed = true;
					}
				}
			}
		}

		// failed is set only together with a count increase, so iCounter is at least 1 and the
		// division is defined.
		if (failed == true)
		{
			_failAction?.Invoke();
			offsetSeconds = offset / iCounter;
			QueuedEvent?.Invoke();
			QueuedEvent = null;
			if (popupActivated)
			{
				PopupWindowUI.instance.PopupConfirmed();
				popupActivated = false;
			}
			Debug.Log("Time Offset = " + offsetSeconds);
		}
		else
		{
			// When every server timed out, failed or sent no Date header, the result counts as
			// success with a zero offset.
			_successAction?.Invoke();
			offsetSeconds = 0;
			QueuedEvent?.Invoke();
			QueuedEvent = null;
			if (popupActivated)
			{
				PopupWindowUI.instance.PopupConfirmed();
				popupActivated = false;
			}
		}
		// Runs after either branch and also runs any actions queued by the callbacks invoked
		// above.
		validated = true;
		QueuedEvent?.Invoke();
		QueuedEvent = null;
		if (popupActivated)
		{
			PopupWindowUI.instance.PopupConfirmed();
			popupActivated = false;
		}
	}

	public System.DateTime GetRealTime()
	{
		// With an offset of 30, this returns local time 30 seconds earlier than DateTime.Now.
		return System.DateTime.Now.AddSeconds(-TimeOffset);
	}
}
