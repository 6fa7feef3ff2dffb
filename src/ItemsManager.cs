using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The labels of the player's coins and stored boosters.
/// </summary>
public class ItemsManager : MonoBehaviour {
	public static ItemsManager instance;

	public Text coins;
	// One label a booster type, in the order of Booster.Type.
	public Text[] boosters;

	void Awake () {
		instance = this;
	}

	public void ShowCoins () {
		coins.text = GameData.Get().coins.ToString();
	}

	public void ShowBoosters () {
		for (int i = 0; i < boosters.Length; i++) {
			boosters[i].text = GameData.Get().boosters[((Booster.Type)i).ToString()].ToString();
		}
	}
}
