/*
 * Keeps the booster clones that are made from one prefab. Pull returns the first inactive clone,
 * switched on, and makes a new clone when every one is out. Push switches a clone off and
 * re-parents it under the pool, which takes it off the ring. Initialize can pre-fill the list, and
 * Get returns the last pool that ran Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoosterPool : MonoBehaviour {
	private static BoosterPool pool;

	public GameObject prefab;

	private List<GameObject> boosters = new List<GameObject>();

	void Awake () {
		pool = this;
	}

	public static BoosterPool Get () {
		return pool;
	}

	public void Initialize (int count) {
		for (int i = 0; i < count; i++) {
			create();
		}
	}

	private GameObject create () {
		GameObject booster = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
		booster.transform.SetParent(transform);
		booster.SetActive(false);
		boosters.Add(booster);
		return booster;
	}

	/// <summary>Hands out a booster that is off, or a new one when all are out.</summary>
	public GameObject Pull () {
		// The list only grows: a clone is never removed, only switched off again.
		GameObject booster = boosters.Find(o => !o.activeSelf) ?? create();
		booster.SetActive(true);
		return booster;
	}

	public void Push (GameObject booster) {
		booster.SetActive(false);
		booster.transform.SetParent(transform);
	}
}
