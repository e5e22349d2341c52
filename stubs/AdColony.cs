// Stands in for the AdColony video-ad plugin: configured zones have a video, which "plays" at once.
using UnityEngine;
using System.Collections.Generic;

public static class AdColony
{
	public delegate void AdAvailabilityChangeDelegate(bool available, string zoneId);
	public delegate void VideoStartedDelegate();
	public delegate void VideoFinishedDelegate(bool adShown);
	public delegate void V4VCResultDelegate(bool success, string name, int amount);

	public static event AdAvailabilityChangeDelegate OnAdAvailabilityChange;
	public static event VideoStartedDelegate OnVideoStarted;
	public static event VideoFinishedDelegate OnVideoFinished;
	public static event V4VCResultDelegate OnV4VCResult;

	public static string AppVersion { get; private set; }
	public static string AppId { get; private set; }
	static List<string> zones = new List<string>();
	static bool available = true;

	/// <summary>Host: the reward amount each completed V4VC video reports.</summary>
	public static int RewardAmount = 1;
	/// <summary>Host: how many videos were played.</summary>
	public static int VideosShown { get; private set; }

	public static void Configure(string version, string appId, params string[] zoneIds)
	{
		AppVersion = version;
		AppId = appId;
		zones = new List<string>(zoneIds);
	}

	public static bool IsVideoAvailable(string zoneId)
	{
		return available && zones.Contains(zoneId);
	}

	/// <summary>Plays the zone's video: started, finished (shown), then the V4VC result (success), all at once.</summary>
	public static bool ShowV4VC(bool popup, string zoneId)
	{
		if (!IsVideoAvailable(zoneId))
			return false;
		VideosShown++;
		Debug.Log("AdColony: video in zone " + zoneId);
		if (OnVideoStarted != null)
			OnVideoStarted();
		if (OnVideoFinished != null)
			OnVideoFinished(true);
		if (OnV4VCResult != null)
			OnV4VCResult(true, zoneId, RewardAmount);
		return true;
	}

	/// <summary>Host: videos become available or not, reported for every configured zone.</summary>
	public static void SetAvailable(bool isAvailable)
	{
		available = isAvailable;
		foreach (string zone in zones)
		{
			if (OnAdAvailabilityChange != null)
				OnAdAvailabilityChange(isAvailable, zone);
		}
	}

	/// <summary>Host: forgets the configuration, the handlers and the count.</summary>
	public static void Reset()
	{
		OnAdAvailabilityChange = null;
		OnVideoStarted = null;
		OnVideoFinished = null;
		OnV4VCResult = null;
		AppVersion = AppId = null;
		zones = new List<string>();
		available = true;
		RewardAmount = 1;
		VideosShown = 0;
	}
}
