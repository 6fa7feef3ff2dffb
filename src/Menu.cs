/*
 * Shows or hides the rewarded-video button. On a reward it adds Config.rewardVideoCoins to the
 * saved coins, saves them, and refreshes the coin label.
 */
using UnityEngine;

public class Menu : MonoBehaviour {
	public static Menu instance;

	public GameObject btnVideo;

	void Awake () {
		instance = this;
	}

	public void CheckRewardedVideo (bool val) {
		btnVideo.SetActive(val);
	}

	public void GotReward () {
		GameData data = GameData.Get();
		data.coins += Config.rewardVideoCoins;
		data.save();
		ItemsManager.instance.ShowCoins();
	}
}
