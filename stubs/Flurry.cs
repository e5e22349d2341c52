// Stands in for the Flurry analytics plugin: keeps the session and a record of the events, printing each.
using UnityEngine;
using System.Collections.Generic;

public static class Flurry
{
	public static string SessionId { get; private set; }

	/// <summary>Every event sent, as "NAME" or "NAME {k=v,...}", oldest first.</summary>
	public static List<string> Events = new List<string>();

	public static void SetAppVersion(string version) { }
	public static void SetCrashReporting(bool enabled) { }
	public static void SetSessionTimeout(int seconds) { }
	public static void StartSession(string apiKey) { SessionId = apiKey; }

	public static void LogEvent(string eventName)
	{
		Record(eventName);
	}

	public static void LogEventWithParams(string eventName, Dictionary<string, string> parameters)
	{
		List<string> pairs = new List<string>();
		foreach (KeyValuePair<string, string> p in parameters)
			pairs.Add(p.Key + "=" + p.Value);
		Record(eventName + " {" + string.Join(",", pairs.ToArray()) + "}");
	}

	static void Record(string entry)
	{
		Events.Add(entry);
		Debug.Log("Flurry: " + entry);
	}

	/// <summary>Host: no session, no events.</summary>
	public static void Reset()
	{
		SessionId = null;
		Events = new List<string>();
	}
}
