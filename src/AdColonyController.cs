using UnityEngine;

public class AdColonyController : MonoBehaviour {
	
	private const string APP_VER = "2.1";
	private const string APP_ID = "YOUR_ADCOLONY_APP_ID";
	private const string ZONE_ID = "YOUR_ADCOLONY_ZONE_ID";
	
	private const string V4VC_SECRET = "YOUR_ADCOLONY_V4VC_SECRET";
	
	// ----------------------------------------------------------------------
	
	public delegate void AdAvailabilityChangedHandler ();
	public static event AdAvailabilityChangedHandler OnAdAvailabilityChanged;
	
	public delegate void AdFinishedHandler ();
	public static event AdFinishedHandler OnAdFinished;

	private enum RewardAction
	{
		ESaveMe = 0,
		EFreeCoins,
		EFreeLives,
		ESpecialFreeLives,

		ENoReward,
	};
	
	private static RewardAction reward;

	// ----------------------------------------------------------------------
	
	// Use this for initialization
	void Awake () {
		AdColony.Configure( APP_VER, APP_ID, ZONE_ID);
		
		// Register for AdColony events
		AdColony.OnAdAvailabilityChange += OnAdAvailabilityChange;
		AdColony.OnVideoStarted         += OnVideoStarted;
		AdColony.OnVideoFinished        += OnVideoFinished;
		AdColony.OnV4VCResult           += OnV4VCResult;
	}

	void OnDestroy () {
		AdColony.OnAdAvailabilityChange -= OnAdAvailabilityChange;
		AdColony.OnVideoStarted         -= OnVideoStarted;
		AdColony.OnVideoFinished        -= OnVideoFinished;
		AdColony.OnV4VCResult           -= OnV4VCResult;
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public static void SaveMeForAd()
	{
		reward = RewardAction.ESaveMe;
	}

	public static void FreeCoinsForAd()
	{
		reward = RewardAction.EFreeCoins;
	}

	public static void FreeLivesForAd()
	{
		reward = RewardAction.EFreeLives;
	}

	public static void SpecialFreeLivesForAd()
	{
		reward = RewardAction.ESpecialFreeLives;
	}

	public static bool HasAd()
	{
#if (!UNITY_EDITOR)
		bool haveAd = AdColony.IsVideoAvailable( ZONE_ID);
		if (reward == RewardAction.ESaveMe)
		{
			haveAd &= !AdSettings.SaveMeForAdsDisabled;
		}
		return haveAd;
#endif

		return false;
	}

	public static void PlayAd()
	{
		Debug.Log("AdColony play video ad");
		
		AdColony.ShowV4VC(false, ZONE_ID);
	}

	// ----------------------------------------------------------------------
	// Event handlers


	private void OnAdAvailabilityChange(bool available, string zoneId)
	{
		Debug.Log(string.Format("AdColony Ad availability changed to {0} for zone {1}", available, zoneId));
		
		if( OnAdAvailabilityChanged != null)
		{
			OnAdAvailabilityChanged();
		}
	}
	
	private void OnVideoStarted()
	{
		Debug.Log("Video ad started");
		AudioListener.pause = true;
	}
	
	private void OnVideoFinished(bool ad_shown)
	{
		Debug.Log(string.Format("Video finished, adShown {0}", ad_shown) );
	}
	
	private void OnV4VCResult(bool success, string name, int amount) {
		Debug.Log(string.Format("V4VC finished {0}, {1}, {2}", success, name, amount));
		Debug.Log ("Ad Finished, reward selected " + reward);
		if( success)
		{
			switch (reward)
			{
			case RewardAction.ESaveMe:
				GUIController.Instance().OnSaveMeCostPaid();
				break;
			case RewardAction.EFreeCoins:
				UserProfile.AddCoins( AdSettings.freeCoinsAmount);
				break;
			case RewardAction.EFreeLives:
				Debug.Log("Free lives amount" + AdSettings.freeLivesAmount);
				UserProfile.AddLives( AdSettings.freeLivesAmount);
				break;
			case RewardAction.ESpecialFreeLives:
				UserProfile.AddLives( AdSettings.specialFreeLivesAmount);
				break;
			default:
				break;
			}
		}
		reward = RewardAction.ENoReward;
		AudioListener.pause = false;
		if( OnAdFinished != null)
		{
			OnAdFinished();
		}
	}
}
