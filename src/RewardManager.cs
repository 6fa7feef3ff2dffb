/*
 * Drives rewarded video ads from Chartboost agent events and passes their availability to the
 * Menu. Start registers handlers on the static ChartboostAdAgent events and requests a first load,
 * and OnDisable removes the same handlers. A successful load moves curState to chartBoost, which
 * lets PlayVideo show an ad and stops LoadVideo from requesting another. Completion, dismissal and
 * load failure each tell the Menu that watching is unavailable, and completion also calls
 * GotReward.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardManager : MonoBehaviour {
	/// <summary>
	/// Assigned in Start rather than Awake, so it stays null until the first Start has run.
	/// </summary>
	public static RewardManager instance;
	[HideInInspector]
	public ShowVideo curState=ShowVideo.none;
	public enum ShowVideo{
		none,
		chartBoost
	}
	public bool debug=true;
	[HideInInspector]
	public bool isShow=true;

	void Start () {
		instance = this;
		LoadVideo ();

		ChartboostAdAgent.OnFailedToReceiveAdRewardedVideo += charboostVideoLoadFailed;
		ChartboostAdAgent.OnReceiveAdRewardedVideo += charboostVideoLoadSucces;
		ChartboostAdAgent.OnAdRewardedVideoCompleted += rewardVideoWatched;
		ChartboostAdAgent.OnDismissScreenRewardedVideo+= videoDismiss;

		ChartboostAdAgent.OnReceiveAdInterstitial += receiveIntersential;
		ChartboostAdAgent.OnFailedToReceiveAdInterstitial += filedReceiveIntersential;
	}
	/// <summary>
	/// Start runs once, so a manager enabled again after it has started adds back the handlers
	/// that OnDisable removed.
	/// </summary>
	void OnEnable(){
		if (instance == this) {
			Start ();
		}
	}
	void OnDisable(){
		ChartboostAdAgent.OnFailedToReceiveAdRewardedVideo -= charboostVideoLoadFailed;
		ChartboostAdAgent.OnReceiveAdRewardedVideo -= charboostVideoLoadSucces;
		ChartboostAdAgent.OnAdRewardedVideoCompleted -= rewardVideoWatched;
		ChartboostAdAgent.OnDismissScreenRewardedVideo-= videoDismiss;

		ChartboostAdAgent.OnReceiveAdInterstitial -= receiveIntersential;
		ChartboostAdAgent.OnFailedToReceiveAdInterstitial -= filedReceiveIntersential;
	}

	/// <summary>
	/// Interstitial events, whether received or failed, both lead to a rewarded-video load request.
	/// </summary>
	void filedReceiveIntersential (string location, string reward){
		LoadVideo ();
	}
	void receiveIntersential (string s){
		LoadVideo ();
	}

	public void LoadVideo (bool val=true) {
		if(debug){
			Debug.Log ("start load reward video...");
		}
		switch (curState) {
		case ShowVideo.none:
			ChartboostAd.Instance().LoadRewardedVideoAd(true);
			break;
		// This branch runs once a video has loaded, so no new load is requested, and passing val
		// as false leaves isShow unchanged.
		default:
			if (val) {
				isShow = false;
			}
			if(debug){
				Debug.Log ("limit video off");
			}
			break;
		}
	}

	public void PlayVideo () {
		switch (curState) {
		case ShowVideo.chartBoost:
			ChartboostAd.Instance().ShowRewardedVideoAd();
			break;
		case ShowVideo.none:
			break;
		}
	}

	void videoDismiss (string location){
		if(debug){
			Debug.Log ("video closed");
		}
		setAllowVideoWatching (false);
	}

	void rewardVideoWatched (string location, int reward){
		if(debug){
			Debug.Log ("video reward loaded, got "+reward+" reward points");
		}
		setAllowVideoWatching (false);

		if (Menu.instance != null) {
			Menu.instance.GotReward ();
		}

		LoadVideo ();
	}

	void charboostVideoLoadSucces (string location){
		if(debug){
			Debug.Log ("ChartBoost video load succes");
		}
		// Switching state here is what lets PlayVideo show an ad and makes later LoadVideo calls
		// skip loading.
		curState = ShowVideo.chartBoost;
		setAllowVideoWatching (true);
	}
	void charboostVideoLoadFailed (string location, string err) {
		if(debug){
			Debug.Log ("ChartBoost video load failed");
		}
		setAllowVideoWatching (false);
	}

	/// <summary>
	/// Does nothing while no Menu instance exists, so ad events that arrive before the menu exists
	/// change nothing in it.
	/// </summary>
	void setAllowVideoWatching (bool val){
		if(Menu.instance!=null){
			Menu.instance.CheckRewardedVideo (val);
		}
	}
}
