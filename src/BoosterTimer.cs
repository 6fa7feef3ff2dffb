using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows how much of a caught booster's time is left.
/// </summary>
public class BoosterTimer : MonoBehaviour {
	public static BoosterTimer instance;

	public GameObject view;
	public Image icon;
	public Image fill;
	// One icon a booster type, in the order of Booster.Type.
	public Sprite[] icons;

	void Awake () {
		instance = this;
	}

	public void ShowView (Booster.Type type) {
		icon.sprite = icons[(int)type];
		fill.fillAmount = 1f;
		view.SetActive(true);
	}

	public void SetProgress (float progress) {
		fill.fillAmount = progress;
	}

	public void HideView () {
		view.SetActive(false);
	}
}
