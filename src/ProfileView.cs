using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The challenged friend's card.
/// </summary>
public class ProfileView : MonoBehaviour {
	public new Text name;
	public Text score;
	public Image img;
}
