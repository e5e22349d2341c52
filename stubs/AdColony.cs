// Stands in for the AdColony video-ad plugin: configured zones have a video, which "plays" at once.
using UnityEngine;
using System.Collections.Generic;

public static class AdColony
{
	public delegate void AdAvailabilityChangeDelegate(bool available, string zoneId);
	public delegate void VideoStartedDelegate();
	public delegate void VideoFinishedDelegate(bool adShown);
	public delegate void V4VCResultDelegate(bool success, string name, int amount);

	// Configured zones stay available, so availability never changes here.
	public static event AdAvailabilityChangeDelegate OnAdAvailabilityChange { add { } remove { } }
	public static event VideoStartedDelegate OnVideoStarted;
	public static event VideoFinishedDelegate OnVideoFinished;
	public static event V4VCResultDelegate OnV4VCResult;

	static List<string> zones = new List<string>();

	/// <summary>Host: the reward amount each completed V4VC video reports.</summary>
	public static int RewardAmount = 1;
	/// <summary>Host: how many videos were played.</summary>
	public static int VideosShown { get; private set; }

	public static void Configure(string version, string appId, params string[] zoneIds)
	{
		zones = new List<string>(zoneIds);
	}

	public static bool IsVideoAvailable(string zoneId)
	{
		return zones.Contains(zoneId);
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

	/// <summary>Host: forgets the configuration, the handlers and the count.</summary>
	public static void Reset()
	{
		OnVideoStarted = null;
		OnVideoFinished = null;
		OnV4VCResult = null;
		zones = new List<string>();
		RewardAmount = 1;
		VideosShown = 0;
	}
}
