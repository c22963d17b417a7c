/*
 * Gives one shared access point to a GoogleAnalyticsV3 component on the scene object named
 * Analytics, forwarding screen, event and timing logs to it and tracking locally whether a session
 * is running.
 */
using UnityEngine;

public class AnalyticsController
{
	private GoogleAnalyticsV3 _googleAnalytics;

	private bool _sessionStarted;
	
	private static AnalyticsController instance = null;

	/// <summary>
	/// Runs on the first read of Instance, so an object named Analytics must exist in the scene by
	/// then.
	/// </summary>
	private AnalyticsController()
	{
		if (_googleAnalytics == null)
		{
			_googleAnalytics = GameObject.Find("Analytics").GetComponent<GoogleAnalyticsV3>();
		}

		if (_googleAnalytics == null) { Debug.LogError("Analytics object nog linked!"); }
	}

	public static AnalyticsController Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new AnalyticsController();
			}
			return instance;
		}
	}

	public bool SessionActive()
	{
		return _sessionStarted;
	}
	
	/// <summary>
	/// Each call alternates between starting and stopping, with the local flag updated before the
	/// component call.
	/// </summary>
	public void ToggleSession()
	{
		if (_sessionStarted)
		{
			_sessionStarted = false;
			_googleAnalytics.StopSession();
		}
		else
		{
			_sessionStarted = true;
			_googleAnalytics.StartSession();
		}
	}

	public void LogScreen(string screenName)
	{
		_googleAnalytics.LogScreen(screenName);
	}
	
	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value = 0)
    {
    	_googleAnalytics.LogEvent(eventCategory, eventAction, eventLabel, value);
    }
    
    public void LogTimedEvent(string eventCategory, long eventTime, string eventName, string eventLabel)
    {
    	_googleAnalytics.LogTiming(eventCategory, eventTime, eventName, eventLabel);
    }
}
