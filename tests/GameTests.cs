/*
 * Plays the game scene frame by frame at 60 frames a second and checks what the player would see,
 * what gets saved and what gets posted. Every test starts from load, which clears the engine,
 * reseeds Unity's random generator, moves persistence to a fresh temporary folder, replaces the
 * social and ad singletons and writes a save with the tutorial off plus any tweak the test passes
 * in. Helpers then step frames (until, turn), read state (circles, inner, crashed) and make tombs
 * or boosters pass-through (harmless), so a run can last many laps. Test parallelization is turned
 * off because all of this is shared static state.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GooglePlayGames;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test loads the example's scene on a save of its own and plays it as the example does.
/// </summary>
public class GameTests {
	/// <summary>
	/// One frame at 60 fps; speed checks divide a per-second config speed by 60 to compare it with
	/// one frame's turn.
	/// </summary>
	const float frame = 1 / 60f;

	static Scene load (Action<GameData> set = null, int seed = 1) {
		Engine.Clear();
		// A fixed seed makes tomb draws and booster types repeat from run to run; the booster test
		// varies it from 1 to 6.
		UnityEngine.Random.InitState(seed);
		// A new temporary folder per load gives each test its own data.json, which saved() reads
		// back from the same path.
		Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
		// LinuxPlayer is the default; tests that need Android reporting set it inside the set
		// callback, which runs after this line and so wins.
		Application.platform = RuntimePlatform.LinuxPlayer;
		// Nulling the private static GameData.data field makes GameData.Get read the save again
		// instead of keeping the object from the previous test.
		FieldInfo cache = typeof(GameData).GetField("data", BindingFlags.NonPublic | BindingFlags.Static);
		cache.SetValue(null, null);
		MyFacebook.instance = new MyFacebook();
		MyApp42.instance = new MyApp42();
		MyGPG.instance = new MyGPG();
		MyTwitter.instance = new MyTwitter();
		PlayGamesPlatform.Instance = new PlayGamesPlatform();
		FB.IsLoggedIn = false;
		ChartboostAd.hasAd = true;
		GameData data = GameData.Get();
		// The tutorial is turned off before set runs, so a test can turn it back on.
		data.tutorial = false;
		set?.Invoke(data);
		data.save();
		// The field is nulled again after saving, so the scene reads the file just written.
		cache.SetValue(null, null);
		Scene scene = new Scene();
		// One frame lets the scene's start-up run before the test inspects it.
		Engine.Frame(frame);
		return scene;
	}

	static GameData saved () {
		// Reads the file on disk rather than GameData.Get, so the test checks what was written,
		// not the object in memory.
		return JsonConvert.DeserializeObject<GameData>(File.ReadAllText(Path.Combine(Application.persistentDataPath, "data.json")));
	}

	// Tombs that the mummy passes through, and boosters that it can't catch.
	static void harmless (Scene s, bool tombs = true, bool boosters = true) {
		foreach (Tomb t in s.tombs) {
			// The chained assignment gives top and bottom the same value: tombs=true turns both
			// colliders off, and harmless(s, false, false) turns all of them back on.
			t.top.GetComponent<CircleCollider2D>().enabled = t.bottom.GetComponent<CircleCollider2D>().enabled = !tombs;
		}
		Transform pool = BoosterPool.Get().transform;
		// Covers every child of the booster pool, so with boosters=true the mummy can't catch any
		// of them.
		for (int i = 0; i < pool.childCount; i++) {
			pool.GetChild(i).GetComponent<CircleCollider2D>().enabled = !boosters;
		}
	}

	/// <summary>
	/// The condition is checked before each frame, so no frame runs if it already holds; the
	/// default of 120 seconds allows up to 7200 frames before the assertion fails.
	/// </summary>
	static void until (Func<bool> done, float seconds = 120) {
		for (int i = 0; !done(); i++) {
			Assert.True(i < seconds * 60, "timed out");
			Engine.Frame(frame);
		}
	}

	static int circles (Scene s) {
		// Parses the on-screen score label, so the count is what the player sees.
		return int.Parse(s.game.currentScores.text);
	}

	// Degrees that t turns clockwise in one frame.
	static float turn (Transform t) {
		float z = t.eulerAngles.z;
		Engine.Frame(frame);
		// DeltaAngle(after, before) is positive when z decreased, which is clockwise; z going from
		// 100 to 98.45 gives 1.55.
		return Mathf.DeltaAngle(t.eulerAngles.z, z);
	}

	static float angleOf (Vector3 p) {
		// Atan2 in degrees plus 360, then mod 360, maps into 0 to 360; the point (0, -1) gives -90
		// + 360 = 270.
		return (float)(Math.Atan2(p.y, p.x) * Mathf.Rad2Deg + 360) % 360;
	}

	static bool inner (Scene s) {
		// Parented to the internal object means the inner orbit, at radius 280 against 400 for the
		// outer one.
		return s.game.mummy.parent == s.game.internalObj;
	}

	static bool crashed (Scene s) {
		// The tests treat a local x beyond 9000 as the crashed state.
		return s.game.mummy.localPosition.x > 9000;
	}

	// A run started on harmless tombs.
	static Scene started (Action<GameData> set = null, int seed = 1) {
		Scene s = load(set, seed);
		// Tombs are made harmless before StartGame, so nothing can end the first laps.
		harmless(s);
		s.Press("StartGame");
		return s;
	}

	// Harmless laps of a started run, then the tombs hit; gives the round's circles.
	static int crash (Scene s, int laps) {
		until(() => circles(s) == laps);
		harmless(s, false, false);
		until(() => crashed(s));
		// The result can exceed laps if further laps finish before the mummy reaches a tomb.
		return circles(s);
	}

	[Fact]
	public void SceneStartShowsBestResultTombsAndMusic () {
		// Six tombs sit at radius 345; tomb i is at 90 + 60i degrees and turned 60i, so tomb 2 is
		// at 210 degrees with z 120.
		Scene s = load(d => d.bestResult = 7);
		Assert.Equal("Best: 7", s.game.bestResult.text);
		Assert.Equal("0", s.game.currentScores.text);
		for (int i = 0; i < 6; i++) {
			Vector3 p = s.tombs[i].tomb.position;
			Assert.Equal(345, Vector3.Distance(p, Vector3.zero), 2);
			Assert.Equal((90 + 60 * i) % 360, angleOf(p), 2);
			Assert.Equal(60 * i, s.tombs[i].tomb.eulerAngles.z, 2);
		}
		Assert.Equal("game", s.sound.music.clip.name);
	}

	[Fact]
	public void TutorialStopsAtEachHintUntilATap () {
		// The tutorial halts rotatedObj within 2 degrees below each of four angles; five idle
		// seconds without movement show it waits for a tap, and each tap flips the orbit and
		// resumes.
		Scene s = load(d => d.tutorial = true);
		s.Press("StartGame");
		s.Run(0.2f);
		s.Press("ChangeOrbit");
		Assert.False(inner(s));
		foreach (float stop in new float[] { 265, 210, 143, 90 }) {
			until(() => s.game.educationInfo.activeSelf, 5);
			float z = s.game.rotatedObj.eulerAngles.z;
			Assert.InRange(z, stop - 2, stop);
			s.Run(5);
			Assert.Equal(z, s.game.rotatedObj.eulerAngles.z);
			bool wasInner = inner(s);
			s.Press("ChangeOrbit");
			Assert.False(s.game.educationInfo.activeSelf);
			Assert.NotEqual(wasInner, inner(s));
			Assert.True(turn(s.game.rotatedObj) > 1);
		}
		Assert.False(saved().tutorial);
		harmless(s);
		// After the tutorial, no booster is on the ring at 14.8 seconds, but one is there 0.4
		// seconds later.
		s.Run(14.8f);
		Assert.Null(s.BoosterOnRing());
		s.Run(0.4f);
		Assert.NotNull(s.BoosterOnRing());
	}

	[Fact]
	public void ChangeOrbitSwitchesOnlyWhileRunning () {
		// ChangeOrbit does nothing before StartGame; after it, a press emits 10 particles and
		// moves the mummy from radius 400 to 280, and the next press moves it back.
		Scene s = load();
		s.Press("ChangeOrbit");
		Assert.False(inner(s));
		s.Press("StartGame");
		s.Press("ChangeOrbit");
		Assert.True(inner(s));
		Assert.Equal(10, s.game.particles.emitted);
		Assert.Equal(280, Vector3.Distance(s.game.mummy.position, Vector3.zero), 2);
		s.Press("ChangeOrbit");
		Assert.Equal(400, Vector3.Distance(s.game.mummy.position, Vector3.zero), 2);
	}

	[Fact]
	public void LapsCountCirclesCoinsAndSpeed () {
		// The score stays 0 until StartGame; lap 1 pays 5 coins at 93 degrees per second, lap 25
		// pays 15 coins, and by lap 40 the speed is Config.maxSpeed.
		Scene s = load();
		harmless(s);
		s.Run(0.5f);
		Assert.Equal("0", s.game.currentScores.text);
		s.Press("StartGame");
		until(() => circles(s) == 1);
		Assert.Equal(5, GameData.Get().coins);
		Assert.Equal(93 / 60f, turn(s.game.rotatedObj), 3);
		until(() => circles(s) == 24);
		int coins = GameData.Get().coins;
		until(() => circles(s) == 25);
		Assert.Equal(coins + 15, GameData.Get().coins);
		Assert.Equal(coins + 15, int.Parse(s.coins.text));
		until(() => circles(s) == 40);
		Assert.Equal(Config.maxSpeed / 60, turn(s.game.rotatedObj), 3);
	}

	[Fact]
	public void DoubleCoinsDoublesCoinsNotCircles () {
		// With doubleCoins, the first lap pays 10 coins while circles still reads 1.
		Scene s = started(d => d.doubleCoins = true);
		until(() => GameData.Get().coins > 0);
		Assert.Equal(1, circles(s));
		Assert.Equal(10, GameData.Get().coins);
	}

	[Fact]
	public void TombsRiseWithin50DegreesAndGoDownPast130 () {
		// Over 600 frames, each change of isShow is measured against the reference point: tombs
		// rise between 45 and 50 degrees and go down between 130 and 135, and each must happen
		// more than three times.
		Scene s = started();
		until(() => circles(s) == 1);
		int rose = 0, fell = 0;
		for (int f = 0; f < 600; f++) {
			bool[] shown = s.tombs.Select(t => t.isShow).ToArray();
			Engine.Frame(frame);
			for (int i = 0; i < 6; i++) {
				float angle = Vector3.Angle(s.game.referencePoint.position, s.tombs[i].tomb.position);
				if (s.tombs[i].isShow != shown[i]) {
					Assert.InRange(angle, shown[i] ? 130 : 45, shown[i] ? 135 : 50);
					rose += shown[i] ? 0 : 1;
					fell += shown[i] ? 1 : 0;
				}
			}
		}
		Assert.True(rose > 3 && fell > 3);
	}

	[Fact]
	public void TombRulesFirstQuarterAndNoFourAlike () {
		// Until rotatedObj reaches 271 degrees only tomb 3 shows, as a top; after that each newly
		// shown tomb adds t, b or - to drawn.
		Scene s = started();
		Engine.Frame(frame);
		while (s.game.rotatedObj.eulerAngles.z > 271) {
			Assert.Equal(new[] { s.tombs[3] }, s.tombs.Where(t => t.isShow));
			Assert.True(s.tombs[3].top.activeSelf);
			Engine.Frame(frame);
		}
		string drawn = "";
		while (circles(s) < 10) {
			bool[] shown = s.tombs.Select(t => t.isShow).ToArray();
			Engine.Frame(frame);
			for (int i = 0; i < 6; i++) {
				if (s.tombs[i].isShow && !shown[i]) {
					drawn += s.tombs[i].top.activeSelf ? "t" : s.tombs[i].bottom.activeSelf ? "b" : "-";
				}
			}
		}
		// Over 10 laps that is more than 40 draws, never four alike in a row, and never one with
		// neither part active.
		Assert.True(drawn.Length > 40);
		Assert.DoesNotContain("tttt", drawn);
		Assert.DoesNotContain("bbbb", drawn);
		Assert.DoesNotContain("-", drawn);
	}

	[Fact]
	public void TombRingTurnsFromStartCircleRotLvl () {
		// The ring stays still until lap startCircleRotLvl, then turns at startCircleSpeed and
		// gains stepCircleSpeed on the next lap; dir, the sign of its first turn, flips after
		// reverseCircleDirLvl laps.
		Scene s = started();
		until(() => circles(s) == Config.startCircleRotLvl - 1);
		Assert.Equal(0, turn(s.game.circle));
		until(() => circles(s) == Config.startCircleRotLvl);
		float dir = Math.Sign(turn(s.game.circle));
		Assert.Equal(Config.startCircleSpeed / 60, dir * turn(s.game.circle), 3);
		until(() => circles(s) == Config.startCircleRotLvl + 1);
		Assert.Equal((Config.startCircleSpeed + Config.stepCircleSpeed) / 60, dir * turn(s.game.circle), 3);
		until(() => circles(s) == Config.startCircleRotLvl + Config.reverseCircleDirLvl - 1);
		Assert.Equal(dir, Math.Sign(turn(s.game.circle)));
		until(() => circles(s) == Config.startCircleRotLvl + Config.reverseCircleDirLvl);
		Assert.Equal(-dir, Math.Sign(turn(s.game.circle)));
	}

	[Fact]
	public void CrashSavesPostsAndShowsThePopup () {
		// With 4 circles saved, a crash after n laps stores best n, total 4 + n and streak [n],
		// and posts n to all three services; the popup is still hidden 0.4 seconds after the crash
		// and shown by 0.6.
		Scene s = started(d => {
			Application.platform = RuntimePlatform.Android;
			d.circles = 4;
		});
		int n = crash(s, 2);
		Assert.Equal(2, s.game.mummyParticles.mummyParticles[0].emitted);
		GameData data = saved();
		Assert.Equal(n, data.bestResult);
		Assert.Equal(4 + n, data.circles);
		Assert.Equal(new[] { n }, data.streak);
		s.Run(0.4f);
		Assert.False(s.popup.gameObject.activeSelf);
		s.Run(0.2f);
		Assert.True(s.popup.gameObject.activeSelf);
		Assert.Equal(n.ToString(), s.popup.circles.text);
		Assert.Equal("+" + GameData.Get().coins, s.popup.coins.text);
		Assert.Equal(n, MyFacebook.instance.scores.Last());
		Assert.Equal(new[] { n }, MyApp42.instance.scores);
		Assert.Equal(n, MyGPG.instance.scores.Last());
	}

	[Fact]
	public void ContinueUndoesTheSaveAndGivesGrace () {
		// Continue restores circles to 4 and empties the streak; for 40 frames only tomb 3 shows
		// and the ring turns 60 to 70 degrees with live tombs and no crash.
		Scene s = started(d => d.circles = 4);
		crash(s, 1);
		s.Run(1);
		s.Press("ContinueClick");
		Assert.False(s.popup.gameObject.activeSelf);
		Assert.All(s.tombs, t => Assert.False(t.isShow));
		s.Press("Continue");
		Assert.Equal(4, GameData.Get().circles);
		Assert.Empty(GameData.Get().streak);
		float z = s.game.rotatedObj.eulerAngles.z;
		for (int f = 0; f < 40; f++) {
			Engine.Frame(frame);
			Assert.Equal(new[] { s.tombs[3] }, s.tombs.Where(t => t.isShow));
		}
		Assert.InRange(Mathf.DeltaAngle(s.game.rotatedObj.eulerAngles.z, z), 60, 70);
		Assert.False(crashed(s));
	}

	[Fact]
	public void RestartResetsTheRound () {
		// Restart after a continued round resets the score and ring angle to 0, the speed to
		// startSpeed and the tombs to tomb 3 alone, and counts lap 1 within 5 seconds.
		Scene s = started();
		crash(s, 2);
		s.Run(1);
		s.Press("ContinueClick");
		s.Press("Continue");
		until(() => crashed(s));
		s.Run(1);
		s.Press("Restart");
		harmless(s);
		Assert.Equal("0", s.game.currentScores.text);
		Assert.Equal(0, s.game.circle.eulerAngles.z);
		Assert.Equal(Config.startSpeed / 60, turn(s.game.rotatedObj), 3);
		Assert.Equal(new[] { s.tombs[3] }, s.tombs.Where(t => t.isShow));
		s.Run(1);
		Assert.Equal("0", s.game.currentScores.text);
		until(() => circles(s) == 1, 5);
	}

	[Fact]
	public void BoosterDropsAcrossTheRingBetweenTombs () {
		// For each seed, the first booster appears between 14.9 and 15.1 seconds, is never slow
		// and sits at radius 400 on a multiple of 60 degrees (angle times 6 is a whole turn), such
		// as 120, between the tombs at 90 and 150, at least 119 degrees from the mummy.
		for (int seed = 1; seed <= 6; seed++) {
			Scene s = started(null, seed);
			s.Run(14.9f);
			Assert.Null(s.BoosterOnRing());
			until(() => s.BoosterOnRing() != null, 0.2f);
			Booster b = s.BoosterOnRing();
			Assert.NotEqual(Booster.Type.slow, b.type);
			Vector3 p = b.transform.position;
			Assert.Equal(400, Vector3.Distance(p, Vector3.zero), 1);
			Assert.Equal(0, Mathf.DeltaAngle(0, angleOf(p) * 6), 1);
			Assert.InRange(Math.Abs(Mathf.DeltaAngle(angleOf(p), angleOf(s.game.mummy.position))), 119, 180);
			Assert.Equal(2, GameData.Get().boosters[b.type.ToString()]);
		}

		// Slow waits for circle 6, and no rush or shield is in stock.
		Scene none = started(d => d.boosters["rush"] = d.boosters["shield"] = 0);
		none.Run(15.2f);
		Assert.Null(none.BoosterOnRing());
		Assert.Equal(0, GameData.Get().boosters["rush"] + GameData.Get().boosters["shield"]);
	}

	// Sets the next booster's type and plays until the mummy catches it.
	static void catchBooster (Scene s, Booster.Type type) {
		// Waits up to 20 seconds for a booster, forces its type, then waits up to 10 seconds for
		// the catch to deactivate it; this needs booster colliders enabled.
		until(() => s.BoosterOnRing() != null, 20);
		Booster b = s.BoosterOnRing();
		b.SetType(type);
		until(() => !b.gameObject.activeSelf, 10);
	}

	[Fact]
	public void CaughtBoostersSlowRushAndShield () {
		Scene s = load();
		// Tombs pass through but boosters can be caught; the loop waits until the speed exceeds
		// 1.6 degrees a frame, so the slow booster's 1.5 is a real drop.
		harmless(s, true, false);
		s.Press("StartGame");
		float speed = 0;
		until(() => (speed = turn(s.game.rotatedObj)) > 1.6f);
		catchBooster(s, Booster.Type.slow);
		s.Run(1.2f);
		Assert.True(s.timer.view.activeSelf);
		Assert.Equal(1.5f, turn(s.game.rotatedObj), 3);
		float fill = s.timer.fill.fillAmount;
		s.Run(1);
		Assert.True(s.timer.fill.fillAmount < fill);
		s.Run(6);
		Assert.False(s.timer.view.activeSelf);
		Assert.True(turn(s.game.rotatedObj) >= speed);

		catchBooster(s, Booster.Type.rush);
		int laps = circles(s);
		s.Run(1.2f);
		// Rush adds boosterUpgrades[rush][0] laps within 1.2 seconds.
		Assert.Equal(laps + Booster.boosterUpgrades[Booster.Type.rush][0], circles(s));
		Assert.True(turn(s.game.rotatedObj) > 1);

		catchBooster(s, Booster.Type.shield);
		Assert.True(s.mummy.shield.activeSelf);
		// Live tombs use up the shield instead of crashing the mummy.
		harmless(s, false, false);
		until(() => !s.mummy.shield.activeSelf, 20);
		s.Run(0.1f);
		Assert.False(crashed(s));
	}

	[Fact]
	public void FriendChallengeCountsDownAndPlacesTheNewBest () {
		// The friend card counts down the laps left to beat f1's 2 and shows "beaten" after lap 2;
		// after a crash the list is re-sorted with me, on n, third.
		Scene s = load(d => Scene.SignIn("f1=2,me=0"));
		ProfileView card = s.game.friendView.GetChild(0).GetComponent<ProfileView>();
		Assert.Equal("f1", card.name.text);
		Assert.Equal("2", card.score.text);
		harmless(s);
		s.Press("StartGame");
		until(() => circles(s) == 1);
		Assert.Equal("1", card.score.text);
		until(() => circles(s) == 2);
		Assert.Equal("beaten", card.score.text);

		s = started(d => Scene.SignIn("f1=50,f2=30,f3=1,me=0"));
		int n = crash(s, 2);
		Assert.Equal("f1 f2 me f3", string.Join(" ", MyFacebook.instance.friendsInfo.Select(f => f.id)));
		Assert.Equal(n, MyFacebook.instance.friendsInfo[2].score);
	}

	[Fact]
	public void ShareHandsOnTheRoundsCircles () {
		Scene s = started();
		until(() => circles(s) == 1);
		s.Press("PostScoreInFacebook");
		s.Press("PostScoresInTwitter");
		// Both shares receive the round's current circles, 1.
		Assert.Equal(new[] { 1 }, MyFacebook.instance.results);
		Assert.Equal(new[] { 1 }, MyTwitter.instance.results);
	}

	[Fact]
	public void AchievementsAreReportedOnAndroid () {
		// With 50 circles on Android, progress is 100 for the unlocked circles_50, 50/200 = 25 for
		// circles_200 and 50/1000 = 5 for circles_1000.
		load(d => {
			Application.platform = RuntimePlatform.Android;
			d.circles = 50;
			d.unlockedAchivements.Add(Achivements.Type.circles_50);
		}).Run(1);
		var progress = PlayGamesPlatform.Instance.progress;
		Assert.Equal(100, progress[Achivements.achivementsId[Achivements.Type.circles_50]]);
		Assert.Equal(25, progress[Achivements.achivementsId[Achivements.Type.circles_200]], 3);
		Assert.Equal(5, progress[Achivements.achivementsId[Achivements.Type.circles_1000]], 3);
	}

	[Fact]
	public void RewardedVideoGivesCoins () {
		// The video button shows when an ad exists; a press adds rewardVideoCoins to the save and
		// the label and hides the button.
		Scene s = load(d => d.coins = 3);
		s.Run(0.1f);
		Assert.True(s.menu.btnVideo.activeSelf);
		s.Press("PlayVideo");
		Assert.Equal(3 + Config.rewardVideoCoins, saved().coins);
		Assert.Equal((3 + Config.rewardVideoCoins).ToString(), s.coins.text);
		Assert.False(s.menu.btnVideo.activeSelf);

		// Setting hasAd inside set overrides the true that load assigns, so no button shows.
		s = load(d => ChartboostAd.hasAd = false);
		s.Run(0.1f);
		Assert.False(s.menu.btnVideo.activeSelf);
	}

	[Fact]
	public void ScrollSnapsToThePageNearestTheCentre () {
		Scene s = load();
		// Pages snap at 600 apart: dragging -400 lands on -600, the third dot; a 150 drag falls
		// back to it; dragging 1200 reaches 600, the first dot.
		s.Drag(-400);
		s.Run(1);
		Assert.Equal(-600, s.scroll.scrollWrapper.anchoredPosition.x, 2);
		Assert.Equal(new[] { false, false, true }, s.scroll.dots.Select(d => d.activeSelf));
		s.Drag(150);
		s.Run(1);
		Assert.Equal(-600, s.scroll.scrollWrapper.anchoredPosition.x, 2);
		Assert.True(s.scroll.dots[2].activeSelf);
		s.Drag(1200);
		s.Run(1);
		Assert.Equal(600, s.scroll.scrollWrapper.anchoredPosition.x, 2);
		Assert.True(s.scroll.dots[0].activeSelf);
	}
}
