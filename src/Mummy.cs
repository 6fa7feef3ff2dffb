/*
 * Tracks the mummy's shield and turns each trigger it enters into a game call. The finish line
 * ends a lap, a booster is caught, and an obstacle ends the game.
 */
using UnityEngine;

public class Mummy : MonoBehaviour {
	public GameObject shield;
	[HideInInspector]
	public bool isShield = false;

	public void ShowShield () {
		isShield = true;
		shield.SetActive(true);
	}

	/// <summary>A crash broke the shield.</summary>
	public void HideShield () {
		isShield = false;
		shield.SetActive(false);
	}

	/// <summary>Reset on continue and restart.</summary>
	public void HideShieldManually () {
		HideShield();
	}

	/// <summary>
	/// The choice goes by the other collider's tag; any tag not listed here does nothing.
	/// </summary>
	void OnTriggerEnter2D (Collider2D other) {
		if (other.tag == "Finish") {
			MyGame.instance.EndOfCircle();
		} else if (other.tag == "booster") {
			MyGame.instance.CaughtBooster();
		} else if (other.tag == "obstacle") {
			MyGame.instance.GameOver();
		}
	}
}
