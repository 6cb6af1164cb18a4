using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using CompleteProject;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part: lays out the game's scene with every public field filled, runs its frames and
/// hands in the player's touches, the physics' reports and the buttons' presses.
/// </summary>
public class GameScene {

	/// <summary>
	/// Size of the ball pool; it sizes the ball arrays of ballManager and panelSkins and the balls
	/// field.
	/// </summary>
	public const int poolSize = 8;

	// Panels, popups and buttons that the scripts show and hide; all but noAds start hidden.
	static readonly string[] popups = { "allGO", "panelMissions", "popUpSkin", "calendarGO", "askRate", "bestGO", "allFireWorks", "goContinue", "goRetry", "noAdsCorner", "canvasWarning", "yellowBackground", "noAds" };

	/// <summary>
	/// Element counts for the array fields Fill builds, keyed by field name alone, so a name gets
	/// the same count in every script; an array field not listed here stays null.
	/// </summary>
	static readonly Dictionary<string, int> lengths = new Dictionary<string, int> {
		{ "allFireWorks", 5 }, { "goContinue", 3 }, { "ParticlesScores", 8 }, { "yellowBackground", 7 }, { "allInfo", 35 },
		{ "allBallons", 35 }, { "mystereGO", 8 }, { "sliders", 2 }, { "textSlider", 2 }, { "AllSkins", 35 }, { "allTextures", 10 }, { "allBalls", 35 }
	};

	// The game's static fields as the process first had them, before any script ran.
	static readonly Dictionary<FieldInfo, object> initialStatics = typeof(ScoreManagerScript).Assembly.GetTypes()
		.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
		.Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));

	/// <summary>
	/// Every object made by Place or Make, keyed by name. Make reuses an existing entry, which is
	/// how fields of one name in different scripts end up on one object; the hiding loops and Show
	/// look only at these objects.
	/// </summary>
	public Dictionary<string, GameObject> named = new Dictionary<string, GameObject>();
	/// <summary>
	/// One instance per script type, made by Add; Make returns it for any field of exactly that
	/// type.
	/// </summary>
	Dictionary<Type, MonoBehaviour> managers = new Dictionary<Type, MonoBehaviour>();

	public TraductionScript traduction;
	public CalendarScript calendar;
	public StarsGameScript starsGame;
	public StarsScript stars;
	public MissionsScript missions;
	public ScoreManagerScript scoreManager;
	public BallManagerScript ballManager;
	public MoveBasketScript moveBasket;
	public PanelSkinsScript panelSkins;
	public AdsManagerScript adsManager;
	public Purchaser purchaser;
	public BallScript[] balls = new BallScript[poolSize];
	public GameObject basket;

	/// <summary>
	/// Erases all saved preferences before launching, so the scripts see a first run.
	/// </summary>
	public static GameScene FreshInstall() {
		PlayerPrefs.DeleteAll();
		return Launch();
	}

	/// <summary>
	/// Starts the app as a new process would: the game's and the plug-ins' static state as at first, saved data kept.
	/// </summary>
	public static GameScene Launch() {
		// Clear comes first so the old scene's behaviours get OnDisable while the statics still
		// hold their state, and its objects and pending timers are gone before anything new is
		// built.
		Engine.Clear();
		// Only non-const, non-readonly static fields of the assembly holding ScoreManagerScript
		// are restored; readonly ones keep what they hold.
		foreach (KeyValuePair<FieldInfo, object> field in initialStatics) {
			field.Key.SetValue(null, field.Value);
		}
		// The plug-in stubs' state is put back too: Facebook not initialised, no banner showing.
		FB.IsInitialized = false;
		AdinCube.Banner.shown = false;
		// The scene is built while Engine.loaded is false, so AddComponent wakes nothing; Load
		// then sends Awake and OnEnable only to behaviours on active objects, and Frame(0)
		// delivers Start and one Update without moving the clock.
		GameScene scene = new GameScene();
		Engine.Load();
		Engine.Frame(0);
		return scene;
	}

	/// <summary>
	/// Managers are added first so that Fill, run later, can hand them to any field of their type.
	/// </summary>
	GameScene() {
		traduction = Add<TraductionScript>();
		calendar = Add<CalendarScript>();
		starsGame = Add<StarsGameScript>();
		stars = Add<StarsScript>();
		missions = Add<MissionsScript>();
		scoreManager = Add<ScoreManagerScript>();
		ballManager = Add<BallManagerScript>();
		moveBasket = Add<MoveBasketScript>();
		panelSkins = Add<PanelSkinsScript>();
		adsManager = Add<AdsManagerScript>();
		purchaser = Add<Purchaser>();
		Add<FacebookScript>();

		// Camera at z -10 and touch plane on layer 8 at z 1: a tap at screen (450, 300) becomes a
		// ray from (1, 4, -10) along +z that meets the plane 11 units on, at (1, 4, 1), if the ray
		// cast's mask includes layer 8.
		GameObject camera = Place("mainCamera", "MainCamera", 0, new Vector3(0, 4, -10));
		ballManager.mainCamera = camera.AddComponent<Camera>();
		Place("touchPlane", "Untagged", 8, new Vector3(0, 4, 1)).AddComponent<Collider>();
		basket = Place("basket", "basket", 0, new Vector3(0, 2, 0));
		moveBasket.basketTrans = basket.transform;
		moveBasket.offset = new Vector3(0, 0, -1);
		foreach (string tag in new[] { "ground", "hider" }) {
			Place(tag, tag, 0, new Vector3(0, -3, 0)).AddComponent<Collider>();
		}
		// detector1 to detector3 get the enum values 0 to 2 in order, so the enum's declared order
		// decides which detector is which.
		for (int i = 0; i < 3; i++) {
			Trigger<DetectBallScript>("detector" + (i + 1)).currDetector = (DetectBallScript.detector)i;
		}
		Trigger<ForceDefeatScript>("defeat");
		Trigger<ChangeBallLayerScript>("layer");

		ballManager.newTransform = new Transform[poolSize];
		ballManager.myBall = new Rigidbody[poolSize];
		panelSkins.allBallsSkin = new BallSkinScript[poolSize];
		for (int i = 0; i < poolSize; i++) {
			// Each ball starts inactive, so it is not in play until the game's code activates it.
			GameObject ball = Place("ball" + i, "Untagged", 9, Vector3.zero);
			ball.SetActive(false);
			ballManager.newTransform[i] = ball.transform;
			ballManager.myBall[i] = ball.AddComponent<Rigidbody>();
			// This sets the tag of the ball's own object, since the collider's gameObject is that
			// object.
			ball.AddComponent<Collider>().gameObject.tag = "ball";
			balls[i] = ball.AddComponent<BallScript>();
			balls[i].smallVector = new Vector3(0.6f, 0.6f, 0.6f);
			balls[i].ballSkins = panelSkins.allBallsSkin[i] = ball.AddComponent<BallSkinScript>();
			// The prefix, such as "ball3.", and the ball as parent give each ball its own child
			// objects; as both scripts use the same prefix, their fields of one name share an
			// object.
			Fill(balls[i], ball.name + ".", ball.transform);
			Fill(balls[i].ballSkins, ball.name + ".", ball.transform);
		}
		ballManager.ballScript = moveBasket.allBalls = balls;

		// Set before the managers' Fill pass, which skips non-null fields, so these 35 images are
		// named newSkin0 to newSkin34.
		scoreManager.allBalls = new Image[35];
		for (int i = 0; i < 35; i++) {
			scoreManager.allBalls[i] = Make(typeof(Image), "newSkin" + i, null) as Image;
		}
		// No prefix or parent: a field name used by two managers, or by a manager and a trigger,
		// lands on one shared top-level object.
		foreach (MonoBehaviour script in managers.Values.ToList()) {
			Fill(script, "", null);
		}
		// These child images are not in named, so the hiding loop leaves them enabled and Show
		// never lists them.
		foreach (RectTransform button in panelSkins.allBalls) {
			new GameObject("ballon").AddComponent<Image>().transform.SetParent(button);
		}
		// Runs after every object exists, so popups made by Fill are hidden too; noAds is the one
		// popup left visible.
		foreach (GameObject go in named.Values.Where(g => IsPopup(g) && g.name != "noAds")) {
			go.SetActive(false);
		}
		// Every Image on a named object starts disabled except the continue circle, so Show's
		// image list names only what scripts have turned on.
		foreach (Image image in named.Values.Select(g => g.GetComponent<Image>()).Where(i => i != null && i != scoreManager.circleBlue)) {
			image.enabled = false;
		}

		// The scene's data.
		traduction.english = new[] { "BEST SCORE", "NEW RECORD" };
		traduction.french = new[] { "MEILLEUR SCORE", "NOUVEAU RECORD" };
		traduction.chinese = new[] { "最高分", "新纪录" };
		panelSkins.allText = new[] { "Score", "Perfects in all", "Perfects in a row", "Games played", "Come back each day" };
		missions.valueScore = new[] { 10, 20, 30, 50, 75, 100, 150, 200 };
		missions.valuePerfect = new[] { 10, 25, 50, 100 };
		missions.valueMaxPerfect = new[] { 3, 5, 8, 11 };
		missions.valueLaunch = new[] { 5, 10, 25, 50 };
		// Twenty colours from blue to red: i = 0 gives (0, 0.5, 1), i = 10 gives (0.5, 0.5, 0.5).
		ballManager.colorLevel = Enumerable.Range(0, 20).Select(i => new Color(i / 20f, 0.5f, 1 - i / 20f, 1)).ToArray();
		ballManager.force = 600;
		ballManager.torkMe = new Vector3(0, 0, -40);
		ballManager.torkFront = new Vector3(40, 0, 0);
		moveBasket.newColor = new Color(1, 0.6f, 0.2f, 1);
	}

	static bool IsPopup(GameObject go) {
		// Trailing digits are dropped first, so numbered copies such as goContinue2 or
		// allFireWorks4 count as their popup.
		return popups.Contains(go.name.TrimEnd("0123456789".ToCharArray()));
	}

	T Add<T>() where T : MonoBehaviour {
		T script = new GameObject(typeof(T).Name).AddComponent<T>();
		managers[typeof(T)] = script;
		return script;
	}

	/// <summary>
	/// Registers the object under its name, replacing any earlier entry of that name.
	/// </summary>
	GameObject Place(string name, string tag, int layer, Vector3 position) {
		GameObject go = new GameObject(name);
		go.tag = tag;
		go.layer = layer;
		go.transform.position = position;
		return named[name] = go;
	}

	/// <summary>
	/// A collider plus the given script, filled like a manager so its fields share objects with the
	/// managers' fields of the same name.
	/// </summary>
	T Trigger<T>(string name) where T : MonoBehaviour {
		GameObject go = Place(name, "Untagged", 0, Vector3.zero);
		go.AddComponent<Collider>();
		T script = go.AddComponent<T>();
		Fill(script, "", null);
		return script;
	}

	/// <summary>
	/// Fills each empty public field as the scene would: the manager of that type, or an object named
	/// after the field (shared by fields of one name), with the component the field wants.
	/// </summary>
	void Fill(Component script, string prefix, Transform parent) {
		foreach (FieldInfo field in script.GetType().GetFields()) {
			Type type = field.FieldType;
			// Skips statics, fields already set, value types and strings.
			if (field.IsStatic || field.GetValue(script) != null || type.IsValueType || type == typeof(string)) {
				continue;
			}
			if (!type.IsArray) {
				field.SetValue(script, Make(type, prefix + field.Name, parent));
			} else if (lengths.ContainsKey(field.Name)) {
				// Elements are made under the field name plus index, so allInfo gives allInfo0 to
				// allInfo34.
				Array array = Array.CreateInstance(type.GetElementType(), lengths[field.Name]);
				for (int i = 0; i < array.Length; i++) {
					array.SetValue(Make(type.GetElementType(), prefix + field.Name + i, parent), i);
				}
				field.SetValue(script, array);
			}
		}
	}

	/// <summary>
	/// Materials and textures are new plain instances on every call, never named or shared; any
	/// other type comes from the object of that name, made once and parented only then, using its
	/// existing component of the type or a new one.
	/// </summary>
	object Make(Type type, string name, Transform parent) {
		if (managers.ContainsKey(type)) {
			return managers[type];
		} else if (type == typeof(Material) || type == typeof(Texture)) {
			return Activator.CreateInstance(type);
		}
		if (!named.ContainsKey(name)) {
			named[name] = new GameObject(name);
			if (parent != null) {
				named[name].transform.SetParent(parent);
			}
		}
		GameObject go = named[name];
		return type == typeof(GameObject) ? go : go.GetComponent(type) ?? go.AddComponent(type);
	}

	public void Wait(float seconds) {
		// Sixty frames per simulated second, rounded: 0.5 s runs 30 frames, 0.02 s runs 1, and
		// 0.005 s runs none.
		for (int frames = (int)Math.Round(seconds * 60); frames > 0; frames--) {
			Engine.Frame(1f / 60);
		}
	}

	/// <summary>
	/// Each array is one frame's touches. The over-button flag stays as set until the next call,
	/// while touches are cleared so later frames see no finger.
	/// </summary>
	void Touch(bool onButton, params Touch[][] frames) {
		EventSystem.current.pointerOverButton = onButton;
		foreach (Touch[] touches in frames) {
			Input.touches = touches;
			Engine.Frame(1f / 60);
		}
		Input.touches = new Touch[0];
	}

	/// <summary>
	/// Runs one command of the player's or the engine's, as README lists them. Returns the scene that
	/// plays on (a new one after a relaunch), or null for a line that is no command.
	/// </summary>
	public GameScene Run(string line) {
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// numbers[k] holds words[k + 1] as a number, or NaN when that word is not one, so indices
		// stay aligned with the words.
		float[] numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float n) ? n : float.NaN).ToArray();
		switch (words.FirstOrDefault()) {
		case "tap":
			Touch(words.Length > 3 && words[3] == "ui", new[] { new Touch { position = new Vector3(numbers[0], numbers[1], 0), phase = TouchPhase.Began } });
			return this;
		case "drag":
			Touch(false, new[] { new Touch { position = new Vector3(numbers[0], numbers[1], 0), phase = TouchPhase.Began } },
				new[] { new Touch { position = new Vector3(numbers[2], numbers[3], 0), phase = TouchPhase.Moved } });
			return this;
		case "fingers":
			// Triples x y phase, all sent in one frame: "fingers 100 200 began 300 200 moved"
			// gives a Began touch at (100, 200) and a Moved one at (300, 200). Any phase word
			// other than moved means Began.
			Touch(false, Enumerable.Range(0, numbers.Length / 3).Select(i => new Touch { position = new Vector3(numbers[i * 3], numbers[i * 3 + 1], 0), phase = words[i * 3 + 3] == "moved" ? TouchPhase.Moved : TouchPhase.Began }).ToArray());
			return this;
		case "wait":
			Wait(numbers[0]);
			return this;
		case "ball":
			// "enters" sends OnTriggerEnter to the named object with the ball's collider; any
			// other verb sends OnCollisionEnter to the ball with the named object.
			GameObject ball = balls[(int)numbers[0]].gameObject;
			if (!ball.activeInHierarchy) {
				Console.WriteLine("ball " + words[1] + " is not in play");
			} else if (words[2] == "enters") {
				named[words[3]].SendMessage("OnTriggerEnter", ball.GetComponent<Collider>());
			} else {
				ball.SendMessage("OnCollisionEnter", new Collision { gameObject = named[words[3]] });
			}
			return this;
		case "press":
			string[] call = words[1].Split('.');
			// Finds the manager by type name, then a public method of that name, converting each
			// following word to the matching parameter's type.
			MonoBehaviour script = managers.Values.First(m => m.GetType().Name == call[0]);
			MethodInfo method = script.GetType().GetMethod(call[1]);
			ParameterInfo[] parameters = method.GetParameters();
			method.Invoke(script, parameters.Select((p, i) => Convert.ChangeType(words[i + 2], p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
			return this;
		case "pause":
		case "resume":
			// pause sends true and resume sends false to every behaviour on an active object.
			Engine.Broadcast("OnApplicationPause", words[0] == "pause");
			return this;
		case "show":
			Show();
			return this;
		case "relaunch":
			// Quit reaches the old scene first; saved preferences survive, and the caller must go
			// on with the returned scene.
			Engine.Broadcast("OnApplicationQuit");
			return Launch();
		}
		// The caller treats null as an unknown command.
		return null;
	}

	void Show() {
		Console.WriteLine("labels: " + string.Join(", ", named.Values.Select(g => g.GetComponent<Text>()).Where(t => t != null && t.text != "").Select(t => t.gameObject.name + " \"" + t.text + "\"")));
		Console.WriteLine("showing: " + string.Join(" ", named.Values.Where(g => IsPopup(g) && g.activeInHierarchy).Select(g => g.name)));
		Console.WriteLine("images: " + string.Join(" ", named.Values.Select(g => g.GetComponent<Image>()).Where(i => i != null && i.enabled).Select(i => i.gameObject.name)) +
			"; continue circle " + scoreManager.circleBlue.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) + "; gift button " + (starsGame.buttonGift.enabled ? "on" : "off") + "; banner " + (AdinCube.Banner.shown ? "shows" : "hidden"));
		Console.WriteLine("animations: " + string.Join(" ", named.Values.Select(g => g.GetComponent<Animator>()).Where(a => a != null && a.state != null).Select(a => a.gameObject.name + "=" + a.state)));
		if (panelSkins.allGO.activeInHierarchy) {
			// Indices 0 to 34 of skins whose image colour is not pure white.
			Console.WriteLine("skins panel, dimmed: " + string.Join(" ", Enumerable.Range(0, 35).Where(i => !panelSkins.allSkinImage[i].color.Equals(Color.white))));
		}
		// The texture index is -1 when the material's texture is not one of allTextures.
		Console.WriteLine("background " + ballManager.mainCamera.backgroundColor + ", ball texture " + Array.IndexOf(ballManager.allTextures, ballManager.ballonMaterial.mainTexture) + ", gravity " + Physics.gravity + ", time scale " + Time.timeScale.ToString(CultureInfo.InvariantCulture));
		for (int i = 0; i < poolSize; i++) {
			if (balls[i].gameObject.activeInHierarchy) {
				Transform ball = balls[i].transform;
				Console.WriteLine("ball " + i + " at " + ball.position + (ballManager.myBall[i].isKinematic ? " held" : " in flight") + (balls[i].stars ? ", star" : "") + ", layer " + balls[i].gameObject.layer + ", scale " + ball.localScale.x.ToString("0.00", CultureInfo.InvariantCulture));
			}
		}
		Console.WriteLine("basket at " + basket.transform.position);
	}
}
