/*
 * Writes a round's circles and its coins with a leading "+" (12 and "+5"), then shows the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOverPopup : MonoBehaviour {
	public Text circles;
	public Text coins;

	public void ShowPopup (int circles, int coins) {
		this.circles.text = circles.ToString();
		this.coins.text = "+" + coins;
		gameObject.SetActive(true);
	}
}
