using UnityEngine;

/// <summary>
/// A tomb on the circle; its obstacle stands on the outer orbit's side (top) or the inner's (bottom).
/// </summary>
public class Tomb : MonoBehaviour {
	public enum TombOrientation {
		top,
		bottom
	}

	public RectTransform tomb;
	public GameObject top;
	public GameObject bottom;
	[HideInInspector]
	public bool isShow = false;

	public void ShowTomb (TombOrientation orientation) {
		top.SetActive(orientation == TombOrientation.top);
		bottom.SetActive(orientation == TombOrientation.bottom);
		isShow = true;
	}

	public void HideTomb () {
		top.SetActive(false);
		bottom.SetActive(false);
		isShow = false;
	}

	public void HideAll () {
		HideTomb();
	}
}
