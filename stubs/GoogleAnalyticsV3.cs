// Stand-in for the Google Analytics V3 plug-in: prints each hit it would send.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	public void StartSession() { Debug.Log("[GoogleAnalyticsV3] session start"); }
	public void StopSession() { Debug.Log("[GoogleAnalyticsV3] session stop"); }
	public void LogScreen(string title) { Debug.Log("[GoogleAnalyticsV3] screen " + title); }
	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		Debug.Log("[GoogleAnalyticsV3] event " + eventCategory + "/" + eventAction + "/" + eventLabel + " " + value);
	}
	public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
	{
		Debug.Log("[GoogleAnalyticsV3] timing " + timingCategory + "/" + timingName + "/" + timingLabel + " " + timingInterval);
	}
}
