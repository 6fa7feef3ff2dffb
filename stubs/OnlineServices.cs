// Plain stand-ins for the game's online services (Facebook, Twitter, Google Play Games, App42), whose
// SDKs can't run here: each prints what it was handed and keeps it where a test can read it.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Stand-in for the Facebook SDK: signed out until the host signs a player in.</summary>
public static class FB {
	public static bool IsLoggedIn;
	public static string UserId;
}

/// <summary>Stand-in for the game's Facebook wrapper.</summary>
public class MyFacebook {
	public class FrInfo {
		public string id;
		public string name;
		public int score;
		public Sprite sprite;
	}

	public static MyFacebook instance = new MyFacebook();
	/// <summary>Highest score first, the player among them; filled by the host when it signs in.</summary>
	public List<FrInfo> friendsInfo = new List<FrInfo>();
	public List<int> scores = new List<int>();
	public List<int> results = new List<int>();

	public void PostScores() {
		scores.Add(GameData.Get().bestResult);
		Debug.Log("Facebook: best score " + GameData.Get().bestResult);
	}

	public void PostResult(int circles) {
		results.Add(circles);
		Debug.Log("Facebook: shared " + circles);
	}
}

/// <summary>Stand-in for the game's Twitter wrapper.</summary>
public class MyTwitter {
	public static MyTwitter instance = new MyTwitter();
	public List<int> results = new List<int>();

	public void PostResult(int circles) {
		results.Add(circles);
		Debug.Log("Twitter: shared " + circles);
	}
}

/// <summary>Stand-in for the game's Google Play Games wrapper.</summary>
public class MyGPG {
	public static MyGPG instance = new MyGPG();
	public List<int> scores = new List<int>();

	public void PostScores() {
		scores.Add(GameData.Get().bestResult);
		Debug.Log("Play Games: best score " + GameData.Get().bestResult);
	}
}

/// <summary>Stand-in for the game's App42 wrapper.</summary>
public class MyApp42 {
	public static MyApp42 instance = new MyApp42();
	public List<int> scores = new List<int>();

	public void PostScoresInLeaderBoard(int circles) {
		scores.Add(circles);
		Debug.Log("App42: leaderboard " + circles);
	}
}

namespace GooglePlayGames {
	/// <summary>Stand-in for the Play Games SDK: remembers each achievement's progress.</summary>
	public class PlayGamesPlatform {
		public static PlayGamesPlatform Instance = new PlayGamesPlatform();
		public Dictionary<string, double> progress = new Dictionary<string, double>();

		public void ReportProgress(string id, double progress, Action<bool> callback) {
			this.progress[id] = progress;
			Debug.Log("Play Games: " + id + " at " + progress);
			callback(true);
		}
	}
}
