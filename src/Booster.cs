using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Booster : MonoBehaviour {
	public enum Type {
		slow,
		rush,
		shield
	}

	/// <summary>By level: slow in seconds, rush in full turns.</summary>
	public static Dictionary<Type, int[]> boosterUpgrades = new Dictionary<Type, int[]> {
		{ Type.slow, new int[] { 5, 7, 9, 12 } },
		{ Type.rush, new int[] { 2, 3, 4, 5 } }
	};

	public Image image;
	// One sprite a type, in the order of Type.
	public Sprite[] sprites;
	[HideInInspector]
	public Type type;

	public void SetType (Type t) {
		type = t;
		image.sprite = sprites[(int)t];
	}
}
