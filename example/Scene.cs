/*
 * Each part is made as a RectTransform with a size and a position, tagged and given a circle
 * collider where it must touch the mummy, and then handed to the behaviours that use it. MyGame is
 * made last, once every part its fields point to exists. Program creates one Scene after any
 * SignIn. It then drives the scene: Run plays frames through Engine, Drag moves the booster pages,
 * and Press calls a parameterless public method on the game, the reward manager or the scroll. The
 * public fields keep the parts that Program reads for its status line.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code the scene that Unity would load from its scene file, wires its fields, and plays
/// the engine's part for it: frames, taps and button presses. World origin is the screen's centre.
/// </summary>
public class Scene {
	/// <summary>
	/// These are the parts that Program reads to print its status line, or that Press calls into.
	/// </summary>
	public MyGame game;
	public Mummy mummy;
	public List<Tomb> tombs = new List<Tomb>();
	public Text coins;
	public GameOverPopup popup;
	public BoosterTimer timer;
	public AppSoundManager sound;
	public Menu menu;
	public RewardManager reward;
	public MyScroll scroll;

	// Missing art.
	static Sprite blank = new Sprite { name = "blank" };

	/// <summary>
	/// The parent is set before the size and position. This way the position given is local to the
	/// parent; with no parent it is the world position, measured from the screen's centre.
	/// </summary>
	static RectTransform make (string name, Transform parent, float width = 0, float height = 0, float x = 0, float y = 0) {
		RectTransform rect = new GameObject(name).transform;
		rect.SetParent(parent);
		rect.sizeDelta = new Vector2(width, height);
		rect.localPosition = new Vector3(x, y);
		return rect;
	}

	/// <summary>
	/// Adds T to a fresh rect object, so the component's transform is that object's RectTransform.
	/// </summary>
	static T make<T> (string name, Transform parent, float width = 0, float height = 0, float x = 0, float y = 0) where T : Component, new() {
		return make(name, parent, width, height, x, y).gameObject.AddComponent<T>();
	}

	/// <summary>
	/// The tag is set on the owner's GameObject, which all its components share.
	/// Mummy.OnTriggerEnter2D picks its action by this tag.
	/// </summary>
	static CircleCollider2D collider (Component owner, string tag, float radius) {
		owner.tag = tag;
		CircleCollider2D c = owner.gameObject.AddComponent<CircleCollider2D>();
		c.radius = radius;
		return c;
	}

	/// <summary>
	/// Builds one item per enum name. Enum.GetNames returns the names in value order, so item i
	/// matches (int) of the i-th value, which is how AppSoundManager, Booster and BoosterTimer
	/// index these arrays.
	/// </summary>
	static T[] each<T> (Type type, Func<string, T> make) {
		return Array.ConvertAll(Enum.GetNames(type), n => make(n));
	}

	public Scene () {
		// The ring is 1000 wide at the origin. The outer orbit is 800 wide (radius 400) and the
		// inner one 560 wide (radius 280); both are children of the ring, so they turn with it.
		RectTransform rotatedObj = make("rotatedObj", null, 1000, 1000);
		RectTransform externalObj = make("externalObj", rotatedObj, 800, 800);
		RectTransform internalObj = make("internalObj", rotatedObj, 560, 560);
		// The point (0, 340) lies halfway between the orbits: (400 + 280) / 2.
		RectTransform referencePoint = make("referencePoint", rotatedObj, 0, 0, 0, 340);
		RectTransform boosterPointWrapper = make("boosterPointWrapper", rotatedObj);
		RectTransform boosterPoint = make("boosterPoint", boosterPointWrapper);

		mummy = make<Mummy>("mummy", externalObj, 60, 60);
		// With the anchor at the top centre, anchoredPosition (0, 0) means localPosition (0, 400),
		// the top of the outer orbit: (1 − 0.5) × 800. The localPosition that make set is
		// unchanged.
		mummy.transform.anchorMin = mummy.transform.anchorMax = new Vector2(0.5f, 1f);
		// The tag is Untagged, so the mummy's own collider matches none of the tags that
		// OnTriggerEnter2D acts on.
		collider(mummy, "Untagged", 30);
		mummy.shield = make("shield", mummy.transform).gameObject;
		mummy.shield.SetActive(false);

		// The circle is a separate root, not a child of rotatedObj, so the tombs on it do not turn
		// with the ring.
		RectTransform circle = make("circle", null, 1000, 1000);
		for (int i = 0; i < 6; i++) {
			Tomb tomb = make<Tomb>("tomb" + i, circle, 60, 180);
			tomb.tag = "tomb";
			tomb.tomb = tomb.transform;
			// Each obstacle sits 60 above or below its tomb's centre and is tagged "obstacle",
			// which makes Mummy call GameOver. Both obstacles start off, so no tomb shows.
			tomb.top = collider(make("top", tomb.transform, 60, 60, 0, 60), "obstacle", 30).gameObject;
			tomb.bottom = collider(make("bottom", tomb.transform, 60, 60, 0, -60), "obstacle", 30).gameObject;
			tomb.top.SetActive(false);
			tomb.bottom.SetActive(false);
			tombs.Add(tomb);
		}
		RectTransform boosterWrapper = make("boosterWrapper", circle);
		// The finish line stands at world (0, 340), the same spot as referencePoint before the
		// ring turns. Its radius of 80 reaches both orbits, and a touch calls EndOfCircle.
		collider(make("finish", null, 0, 0, 0, 340), "Finish", 80);

		// The booster here is only a template and stays inactive. When the pool clones it, the
		// clone's image points to the clone's own Image, because the field points into the
		// template's hierarchy. The sprites array is shared, because an array is not an Object.
		Booster booster = make<Booster>("booster", null, 60, 60);
		booster.image = booster.gameObject.AddComponent<Image>();
		booster.sprites = each(typeof(Booster.Type), n => new Sprite { name = n });
		collider(booster, "booster", 30);
		booster.gameObject.SetActive(false);
		// AddComponent has already run BoosterPool's Awake here, so BoosterPool.Get works before
		// the prefab is set.
		make<BoosterPool>("boosterPool", null).prefab = booster.gameObject;

		ProfileView profile = make<ProfileView>("profile", null);
		profile.name = make<Text>("name", profile.transform);
		profile.score = make<Text>("score", profile.transform);
		profile.img = make<Image>("img", profile.transform);

		popup = make<GameOverPopup>("gameoverPopup", null);
		popup.circles = make<Text>("circles", popup.transform);
		popup.coins = make<Text>("coins", popup.transform);
		popup.gameObject.SetActive(false);

		timer = make<BoosterTimer>("boosterTimer", null);
		timer.view = make("view", timer.transform).gameObject;
		timer.icon = make<Image>("icon", timer.view.transform);
		timer.fill = make<Image>("fill", timer.view.transform);
		// The timer shares the booster's sprites, so icons[(int)type] shows the same art as the
		// booster of that type.
		timer.icons = booster.sprites;
		timer.view.SetActive(false);

		ItemsManager items = make<ItemsManager>("items", null);
		items.coins = coins = make<Text>("coins", items.transform);
		items.boosters = each(typeof(Booster.Type), n => make<Text>(n, items.transform));

		sound = make<AppSoundManager>("sound", null);
		sound.music = sound.gameObject.AddComponent<AudioSource>();
		sound.sfx = sound.gameObject.AddComponent<AudioSource>();
		sound.musicClips = each(typeof(Music.Type), n => new AudioClip { name = n });
		sound.sfxClips = each(typeof(Sfx.Type), n => new AudioClip { name = n });

		menu = make<Menu>("menu", null);
		menu.btnVideo = make("btnVideo", menu.transform).gameObject;
		reward = make<RewardManager>("rewardManager", null);

		// Three 600-wide pages sit at x −600, 0 and 600 in an 1800-wide wrapper, and only the
		// middle dot is on. Drag clamps the wrapper to [−600, 600], so at either end page 0 or
		// page 2 is centred.
		scroll = make<MyScroll>("scroll", null, 600, 300);
		scroll.scroll = scroll.gameObject.AddComponent<ScrollRect>();
		scroll.scrollWrapper = make("scrollWrapper", scroll.transform, 1800, 300);
		scroll.itms = new List<RectTransform>();
		scroll.dots = new List<GameObject>();
		for (int i = 0; i < 3; i++) {
			scroll.itms.Add(make("page" + i, scroll.scrollWrapper, 600, 300, 600 * (i - 1)));
			scroll.dots.Add(make("dot" + i, scroll.transform).gameObject);
			scroll.dots[i].SetActive(i == 1);
		}

		// AddComponent runs Awake here, before any field below is wired, so anything MyGame reads
		// in Awake is still null. The first Frame calls Start after all the wiring is done.
		game = make<MyGame>("game", null);
		game.rotatedObj = rotatedObj;
		game.externalObj = externalObj;
		game.internalObj = internalObj;
		game.mummy = mummy.transform;
		game.referencePoint = referencePoint;
		game.circle = circle;
		game.boosterWrapper = boosterWrapper;
		game.boosterPoint = boosterPoint;
		game.boosterPointWrapper = boosterPointWrapper;
		game.friendView = make("friendView", null);
		game.profilePrefab = profile.gameObject;
		game.particles = make<ParticleSystem>("particles", null);
		game.particlesRect = game.particles.transform;
		game.mummyParticles = make<MummyParticles>("mummyParticles", null);
		game.mummyParticles.mummyParticles = new ParticleSystem[] { make<ParticleSystem>("crash", null) };
		game.gameOverAnimator = popup.gameObject.AddComponent<Animator>();
		game.gameAnimator = game.gameObject.AddComponent<Animator>();
		game.circleAnimator = circle.gameObject.AddComponent<Animator>();
		game.currentScores = make<Text>("currentScores", null);
		game.bestResult = make<Text>("bestResult", null);
		game.timeView = make<Text>("timeView", null);
		game.gameoverPopup = popup;
		game.btnContinue = make("btnContinue", popup.transform).gameObject;
		game.educationInfo = make("educationInfo", null).gameObject;
		game.educationInfo.SetActive(false);
	}

	/// <summary>
	/// Signs the Facebook stand-in in as the player "me", with friends such as "f1=12,f2=5,me=0",
	/// highest score first, the player among them.
	/// </summary>
	public static void SignIn (string friends) {
		// Each pair splits on '=': "f1=12" gives id and name "f1" with score 12. Pairs are
		// appended to the list, so signing in twice lists every friend twice.
		FB.IsLoggedIn = true;
		FB.UserId = "me";
		foreach (string pair in friends.Split(',')) {
			string[] f = pair.Split('=');
			MyFacebook.instance.friendsInfo.Add(new MyFacebook.FrInfo { id = f[0], name = f[0], score = int.Parse(f[1]) });
		}
	}

	/// <summary>The booster standing on the ring, or null.</summary>
	public Booster BoosterOnRing () {
		// Boosters handed back to the pool are re-parented away from this wrapper. The first
		// active child is taken as the one on the ring; with none active the result is null.
		Transform wrapper = game.boosterWrapper;
		for (int i = 0; i < wrapper.childCount; i++) {
			if (wrapper.GetChild(i).gameObject.activeSelf) {
				return wrapper.GetChild(i).GetComponent<Booster>();
			}
		}
		return null;
	}

	/// <summary>That many seconds of frames, 60 a second.</summary>
	public void Run (float seconds) {
		// The frame count is seconds × 60, rounded: 0.5 runs 30 frames, 0.01 runs 1, and 0.005
		// runs none.
		for (int i = 0; i < Math.Round(seconds * 60); i++) {
			Engine.Frame(1 / 60f);
		}
	}

	/// <summary>A finger drags the booster pages by dx; the content is held as a clamped ScrollRect holds it.</summary>
	public void Drag (float dx) {
		// PressScroll before the move and ReleaseBoosters after it stand for the finger going down
		// and lifting. A drag of 900 from 0 stops at 600.
		scroll.PressScroll();
		Vector2 pos = scroll.scrollWrapper.anchoredPosition;
		pos.x = Math.Clamp(pos.x + dx, -600, 600);
		scroll.scrollWrapper.anchoredPosition = pos;
		scroll.ReleaseBoosters();
	}

	/// <summary>
	/// A button or an animation event: the public method of that name without arguments. The
	/// popup's buttons close it first. False when no behaviour has it.
	/// </summary>
	public bool Press (string method) {
		// The game, the reward manager and the scroll are asked in that order, and the first with
		// the method wins. DeclaredOnly leaves out inherited methods, and EmptyTypes allows only
		// parameterless ones.
		foreach (MonoBehaviour b in new MonoBehaviour[] { game, reward, scroll }) {
			MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly, Type.EmptyTypes);
			if (m != null) {
				// The popup is hidden before the call, so the invoked method can show it again.
				if (method == "ContinueClick" || method == "Restart") {
					popup.gameObject.SetActive(false);
				}
				m.Invoke(b, null);
				return true;
			}
		}
		return false;
	}
}
