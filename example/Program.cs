// The example does the engine's part: it builds the scene, then plays it frame by frame from the
// commands typed on standard input, one a line, and prints one status line after each.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

// The platform is set before the scene is built, so every component sees Android from its first
// call.
if (args.Contains("--android")) {
	Application.platform = RuntimePlatform.Android;
}
// The friend list is the argument right after --friends, as in "--friends f1=12,me=0", and the
// player is signed in before the scene exists.
int friends = Array.IndexOf(args, "--friends");
if (friends >= 0) {
	Scene.SignIn(args[friends + 1]);
}

Scene scene = new Scene();
string line;
while ((line = Console.ReadLine()) != null) {
	string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
	if (words.Length == 0) {
		continue;
	}
	// A number plays that many seconds: "0.5" runs 30 frames. The invariant culture makes "0.5"
	// parse the same on every machine.
	if (float.TryParse(words[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) {
		scene.Run(seconds);
	} else if (words[0] == "drag" && words.Length > 1) {
		// "drag 200" moves the pages 200 units right. A lone "drag" with no number falls through
		// to Press.
		scene.Drag(float.Parse(words[1], CultureInfo.InvariantCulture));
	} else if (!scene.Press(words[0])) {
		Console.WriteLine("unknown command: " + words[0]);
		// An unknown command prints no status line.
		continue;
	}
	Console.WriteLine(status());
}

// Builds one status line from the scene's public parts after each command.
string status () {
	MyGame game = scene.game;
	// A tomb reads "top" when its top obstacle is on, else "bottom" when the bottom one is on,
	// else "off".
	string tombs = string.Join(" ", scene.tombs.Select(t => t.top.activeSelf ? "top" : t.bottom.activeSelf ? "bottom" : "off"));
	string booster = "none";
	Booster onRing = scene.BoosterOnRing();
	if (onRing != null) {
		Vector3 p = onRing.transform.position;
		// The booster's angle about the centre, in degrees: a booster at (0, 340) prints 90.
		booster = onRing.type + " at " + (Math.Atan2(p.y, p.x) * 180 / Math.PI).ToString("0");
	}
	// The dot is the index of the first active page dot, or -1 when none is on.
	return string.Format(CultureInfo.InvariantCulture,
		"ring {0:0.0} | {1} orbit | circles {2} | {3} | coins {4} | tombs {5} | booster {6} | timer {7} | hint {8} | popup {9} | video {10} | dot {11}",
		game.rotatedObj.eulerAngles.z, game.mummy.parent == game.externalObj ? "outer" : "inner",
		game.currentScores.text, game.bestResult.text, GameData.Get().coins, tombs, booster,
		scene.timer.view.activeSelf ? scene.timer.fill.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) : "off",
		game.educationInfo.activeSelf ? "on" : "off",
		scene.popup.gameObject.activeSelf ? scene.popup.circles.text + " circles " + scene.popup.coins.text + " coins" : "off",
		scene.menu.btnVideo.activeSelf ? "on" : "off", scene.scroll.dots.FindIndex(d => d.activeSelf));
}
