/*
 * Holds the count and price Text fields and the item id for one shop entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopItemView : MonoBehaviour {

	public Text count;
	public Text price;
	[HideInInspector]
	public string item_id;
}
