/*
 * Get returns one shared instance. It is read from the JSON file the first time, or built with
 * three of each booster at level 0 when no file exists. Later calls change that instance in
 * memory, and only save writes it back to the file.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The player's saved data, loaded once from data.json in the persistent data path.
/// </summary>
public class GameData {
	/// <summary>
	/// Holds the instance once it is loaded; it is never cleared, so the file is read at most once.
	/// </summary>
	private static GameData data;

	public bool tutorial = true;
	public int bestResult;
	public int circles;
	public int coins;
	public bool doubleCoins;
	public List<int> streak = new List<int>();
	public List<Achivements.Type> unlockedAchivements = new List<Achivements.Type>();
	public Dictionary<string, int> boosters = new Dictionary<string, int>();
	public Dictionary<string, int> boostersLvls = new Dictionary<string, int>();

	private static string path () {
		return Path.Combine(Application.persistentDataPath, "data.json");
	}

	public static GameData Get () {
		if (data == null) {
			if (File.Exists(path())) {
				// Json.NET builds a new GameData first, so any field missing from the file keeps
				// its initial value.
				data = JsonConvert.DeserializeObject<GameData>(File.ReadAllText(path()));
			} else {
				data = new GameData();
				// Every Booster.Type name gets a count of 3 and a level of 0.
				// ItemsManager.ShowBoosters expects a key for each name.
				foreach (string type in System.Enum.GetNames(typeof(Booster.Type))) {
					data.boosters[type] = 3;
					data.boostersLvls[type] = 0;
				}
			}
		}
		return data;
	}

	public void save () {
		// Writes all public fields, overwriting the whole file.
		File.WriteAllText(path(), JsonConvert.SerializeObject(this));
	}

	public void AddResultForStreak (int result) {
		streak.Add(result);
	}
}
