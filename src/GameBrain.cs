/*
 * Runs a missile-defence game from one Unity component. A state machine moves through attract
 * mode, game start, wave intro, play, wave end and game over, and each state has enter, per-frame,
 * GUI and exit methods that changeState, Update and OnGUI dispatch to. Update ticks a cascade of
 * blinking timers, runs the current state and turns controller, keyboard and touch input into
 * release-edge presses that call fire. It also steers the camera. The board is a ring of cities
 * and four launchers, looked up again by tag whenever needed, and missiles are spawned toward
 * surviving targets until the wave's count is spent. Other components reach the shared instance
 * for prefabs, sounds, scoring, HUD styles and hit handling.
 */
using UnityEngine;

public class GameBrain : MonoBehaviour
{
	/// <summary>
	/// Phases of play. NONE is the zero default, so the first changeState, called from Start, runs
	/// no exit method.
	/// </summary>
	private enum GAME_STATE
	{
		NONE,
		ATTRACT_MODE,
		START_GAME,
		START_LEVEL,
		PLAYING_LEVEL,
		END_LEVEL,
		GAME_OVER
	};
	
	// GAME OBJECTS
	private GameObject objectRocket = null;
	private GameObject objectRocketExplosion = null;
	private GameObject objectCity = null;
	private GameObject objectCityMeshDestroyed = null;
	private GameObject objectCityExplosion = null;
	private GameObject objectLauncher = null;
	private GameObject objectLauncherMeshDestroyed = null;
	private GameObject objectLauncherExplosion = null;
	private GameObject objectMissile = null;
	private GameObject objectMissileExplosion = null;
	private Font fontCharlieDotted = null;
	/// <summary>
	/// Five airborne explosion clips; getAirExplosionSound returns one picked at random on each
	/// call.
	/// </summary>
	private AudioClip[] soundAirExplosions = new AudioClip[5];
	/// <summary>
	/// Two ground explosion clips, picked at random by getGroundExplosionSound.
	/// </summary>
	private AudioClip[] soundGroundExplosions = new AudioClip[2];
	private AudioClip soundAirRaidSiren = null;
	private AudioClip soundRocketLaunch = null;
	private AudioClip soundIntroMusic = null;
	/// <summary>
	/// Six level tracks indexed by currentLevelMusic, which advances after every cleared wave and
	/// wraps back to 0 after index 5.
	/// </summary>
	private AudioClip[] soundLevelMusic = new AudioClip[6];
	/// <summary>
	/// Found by name in Start, shown only during play, and kept at screen centre by Update.
	/// </summary>
	private GameObject objectCrosshair = null;
	private GameObject objectPauseMenu = null;
	private GameObject objectTouchGUI = null;
	
	// GAME VALUES
	public float cityDistance = 250.0f;
	public float launcherDistance = 300.0f;
	public float entryPointAltitude = 500.0f;
	/// <summary>
	/// The seconds between launches shrink by missileIntervalDecrease per wave and are clamped at
	/// zero; see resetMissileInterval.
	/// </summary>
	public float missileIntervalBase = 3.0f;
	public float missileIntervalDecrease = 0.25f;
	public float missileMaximumBase = 3.0f;
	public float missileMaximumIncrease = 1.0f;
	/// <summary>
	/// Missile speed grows linearly per wave as base + (wave - 1) * increase, so wave 4 missiles
	/// fly at 20 + 3 * 3 = 29.
	/// </summary>
	public float missileBaseSpeed = 20.0f;
	public float missileSpeedIncrease = 3.0f;
	/// <summary>
	/// Missiles per wave are base + (wave - 1) * increase: 5 in wave 1, 15 in wave 3.
	/// </summary>
	public float missileCountBase = 5.0f;
	public float missileCountIncrease = 5.0f;
	public float rocketSpeed = 200.0f;
	public float rocketExplosionSize = 25.0f;
	/// <summary>
	/// Each city on a new board starts with this population; at wave end every remaining point of
	/// population adds scoreSurvivorBonus to the score.
	/// </summary>
	public int cityPopulation = 50;
	public int cityPopulationLostOnHit = 10;
	/// <summary>
	/// Launcher ammo per wave is the larger of this value and the wave's missile count; see
	/// getAmmoInWave.
	/// </summary>
	public int launcherAmmo = 50;
	public int launcherAmmoLostOnHit = 10;
	public int scoreForMissileHit = 25;
	public int scoreForWaveCleared = 250;
	public int scoreSurvivorBonus = 1;
	public int scoreAmmoBonus = 3;
	
	// GAME KEYS
	public float joystickSensitivityX = 5.0f;
	public float joystickSensitivityY = 5.0f;
	public float mouseSensitivityX = 5.0f;
	public float mouseSensitivityY = 5.0f;
	public float touchSensitivityX = 0.5f;
	public float touchSensitivityY = 0.5f;
	/// <summary>
	/// Camera yaw and pitch limits in degrees. Pitch runs from 10 degrees below level up to
	/// straight overhead.
	/// </summary>
	public float minimumX = -360.0F;
	public float maximumX = 360.0F;
	public float minimumY = -10.0F;
	public float maximumY = 90.0F;
	
	// Game Variables (NGUI)
	public OuyaPlayer player = OuyaPlayer.P01;
	public DeadzoneType deadzoneType = DeadzoneType.CircularClip;
	public float deadzone = 0.05f;
	public float triggerTreshold = 0.2f;
	
	// GUI
	static float guiWidth = 800.0f;
	static float guiHeight = 600.0f;
	
	// MISC
	private int lastTargetId = -1;
	
	// STATE
	private GAME_STATE state;
	/// <summary>
	/// Styles are built on the first OnGUI call. A null styleBigYellowLCD means that setup,
	/// including guiMatrix, has not run yet.
	/// </summary>
	private GUIStyle styleBigYellowLCD = null;
	private GUIStyle styleSmallYellowLCD = null;
	private GUIStyle styleSmallYellowLCDCentered = null;
	private GUIStyle styleSmallWhiteText = null;
	private GUIStyle styleSmallRedText = null;
	private GUIStyle styleMenu = null;
	/// <summary>
	/// Wave number. It is set to 0 when START_GAME exits and incremented on entering START_LEVEL,
	/// so the first wave is 1.
	/// </summary>
	private int gameWave = 0;
	private int gameScore = 0;
	/// <summary>
	/// Countdown in seconds to the next allowed missile launch during play.
	/// </summary>
	private float missileInterval;
	/// <summary>
	/// Missiles still to come this wave, counting those in flight. The wave ends only when this
	/// reaches zero and no missile is left; other components lower it through
	/// decrementMissilesRemaining.
	/// </summary>
	private int missilesRemaining = 0;
	public bool continiousScan = false;
	public EditorWorkPlatform editorWorkPlatform;
	
	// MUSIC
	private int currentLevelMusic = 0;
	
	/// <summary>
	/// Set in Start so other components can reach this manager; it is null until Start has run.
	/// </summary>
	public static GameBrain instance;

	// PAUSE
	private bool currentlyPaused = false;
	
	// INPUT
	private float rotationX = 0.0F;
	/// <summary>
	/// Accumulated pitch in degrees. Yaw is not accumulated; it is read back from the camera each
	/// frame.
	/// </summary>
	private float rotationY = 0.0F;
	/// <summary>
	/// Button states from the previous frame. A press counts when a button goes from held to
	/// released, so firing happens on release.
	/// </summary>
	private bool last_O = false;
	private bool last_U = false;
	private bool last_Y = false;
	private bool last_A = false;
	private bool last_System = false;
	/// <summary>
	/// Button states for the current frame, filled from controller and keyboard in Update and from
	/// the touch UI through setButtonState.
	/// </summary>
	private bool this_O = false;
	private bool this_U = false;
	private bool this_Y = false;
	private bool this_A = false;
	private bool this_System = false;
	private Vector2 leftJoystick = Vector2.zero;
	
	// RESOLUTION
    private Matrix4x4 guiMatrix = Matrix4x4.identity;
	/// <summary>
	/// Full virtual canvas rectangle, used for centred full-screen labels.
	/// </summary>
	private Rect guiRect = new Rect(0, 0, guiWidth, guiHeight);
	/// <summary>
	/// Window size captured when the component is created; both the GUI scaling and the crosshair
	/// centring use this value.
	/// </summary>
	private Vector2 screenSize = new Vector2(Screen.width, Screen.height);

	// TIMERS
	float halfSecondTimer = 0.50f;
	/// <summary>
	/// Each timer counts down its period and flips its On flag when it expires. After resetTimers a
	/// flag reads true for one period, false for the next, and so on; the GUI uses these flags for
	/// blinking text and for phase lengths.
	/// </summary>
	bool halfSecondTimerOn = true;
	float oneSecondTimer = 1.0f;
	bool oneSecondTimerOn = true;
	float threeSecondTimer = 3.0f;
	bool threeSecondTimerOn = true;
	float sixSecondTimer = 6.0f;
	bool sixSecondTimerOn = true;
	float twelveSecondTimer = 12.0f;
	bool twelveSecondTimerOn = true;
	
	// ATTRACT MODE
	private float attractModeRotator = 0.0f;
	/// <summary>
	/// Which attract screen is showing: title, instructions or credits, cycled by
	/// stateGUI_ATTRACT_MODE.
	/// </summary>
	private int attractModeShowing = 0;
	private const int attractModeShowTitle = 0;
	private const int attractModeShowInstructions = 1;
	private const int attractModeShowCredits = 2;
	private GameObject attractModeRocket = null;
	private Vector3 attractModeRocketScreenPosition = Vector3.zero;
	private GameObject attractModeMissile = null;
	private Vector3 attractModeMissileScreenPosition = Vector3.zero;
	private GameObject attractModeCity = null;
	private Vector3 attractModeCityScreenPosition = Vector3.zero;
	private GameObject attractModeLauncher = null;
	private Vector3 attractModeLauncherScreenPosition = Vector3.zero;
	/// <summary>
	/// Far-off spot where preview models are parked while they are not shown.
	/// </summary>
	private Vector3 attractModeObjectHiddenPosition = new Vector3(2000, 2000, 2000);
	/// <summary>
	/// Preview models are shrunk to 3% so they fit beside the instruction text at
	/// attractModeObjectDistance units from the camera.
	/// </summary>
	private Vector3 attractModeObjectScale = new Vector3(0.03f, 0.03f, 0.03f);
	private float attractModeObjectDistance = 5.0f;
	
	// START GAME
	private AudioSource startGameMusic = null;
	/// <summary>
	/// Start-game page: 0 is instructions and 1 is key help. Each fire press advances it, and
	/// reaching 2 starts the first wave.
	/// </summary>
	private int startGameShowing = 0;
	private const int startGameShowInstructions = 0;
	private const int startGameShowKeys = 1;
	
	// PLAYING LEVEL
	private AudioSource startLevelAirRaidSound = null;
	private AudioSource playingLevelMusic = null;
	
	// END LEVEL
	private bool endLevelTimerFired = false;
	
	// CONTROLLER COLORS
	private Color[,] controllerColors = 
	{
		{ Color.yellow, Color.red, Color.green, Color.blue },		// Unknown
		{ Color.yellow, Color.red, Color.green, Color.blue },		// None (Keyboard/Mouse)
		{ Color.yellow, Color.red, Color.green, Color.blue },		// OUYA
		{ Color.yellow, Color.red, Color.green, Color.blue },		// XBox 360
		{ Color.green, Color.red, Color.blue, new Color(1.0f, 0.4117f, 0.7058f, 1.0f) },		// PS3
		{ Color.yellow, Color.red, Color.green, Color.blue },		// Joytron
		{ Color.yellow, Color.red, Color.green, Color.blue },		// Nyko
		{ Color.yellow, Color.red, Color.green, Color.blue },		// uRage
		{ Color.yellow, Color.red, Color.green, Color.blue },		// Now Gamestick
	};
	
	// CONTROLLER
	private OuyaControllerType currentController = OuyaControllerType.Unknown;

	void Awake()
	{
	}
	
	/// <summary>
	/// Runs the old state's exit method, switches state, then runs the new state's entry method.
	/// Entries depend on exits having run first: START_GAME builds a new board only after
	/// ATTRACT_MODE's exit has destroyed the old one, otherwise two boards would exist. It is
	/// called from Update, OnGUI and fire alike.
	/// </summary>
	private void changeState(GAME_STATE newState)
	{
		// Call this state's exit function.
		switch (state)
		{
		case GAME_STATE.ATTRACT_MODE:
			stateExit_ATTRACT_MODE();
			break;
		case GAME_STATE.START_GAME:
			stateExit_START_GAME();
			break;
		case GAME_STATE.START_LEVEL:
			stateExit_START_LEVEL();
			break;
		case GAME_STATE.PLAYING_LEVEL:
			stateExit_PLAYING_LEVEL();
			break;
		case GAME_STATE.END_LEVEL:
			stateExit_END_LEVEL();
			break;
		case GAME_STATE.GAME_OVER:
			stateExit_GAME_OVER();
			break;
		}
		
		// Set new state.
		state = newState;

		
		// Call this state's entry function.
		switch (state)
		{		
		case GAME_STATE.ATTRACT_MODE:
			stateEnter_ATTRACT_MODE();
			break;
		case GAME_STATE.START_GAME:
			stateEnter_START_GAME();
			break;
		case GAME_STATE.START_LEVEL:
			stateEnter_START_LEVEL();
			break;
		case GAME_STATE.PLAYING_LEVEL:
			stateEnter_PLAYING_LEVEL();
			break;
		case GAME_STATE.END_LEVEL:
			stateEnter_END_LEVEL();
			break;
		case GAME_STATE.GAME_OVER:
			stateEnter_GAME_OVER();
			break;
		}
	}
	
	/// <summary>
	/// Destroys every object tagged City or Launcher. Object.Destroy takes effect at the end of the
	/// frame, so tag searches later in the same frame still find these objects.
	/// </summary>
	private void destroyGameBoard()
	{
		GameObject[] cities = GameObject.FindGameObjectsWithTag("City");
		foreach (GameObject city in cities)
		{
			Object.Destroy(city);
		}
		
		GameObject[] launchers = GameObject.FindGameObjectsWithTag("Launcher");
		foreach (GameObject launcher in launchers)
		{
			Object.Destroy(launcher);
		}
	}
	
	/// <summary>
	/// Picks a city or launcher at random, destroyed or not, and returns the point at
	/// entryPointAltitude straight above it, where a new missile appears. Indices below the city
	/// count pick a city and the rest map onto launchers; with 12 cities, index 14 gives
	/// launchers[2].
	/// </summary>
	private Vector3 findEntryPoint()
	{
		GameObject[] cities = GameObject.FindGameObjectsWithTag("City");
		GameObject[] launchers = GameObject.FindGameObjectsWithTag("Launcher");
		GameObject startObject = null;
		
		int totalTargets = cities.Length + launchers.Length;
		int launchFromIndex = Random.Range(0, totalTargets);
		if (launchFromIndex < cities.Length)
		{
			startObject = cities[launchFromIndex];
		}
		else
		{
			launchFromIndex -= cities.Length;
			startObject = launchers[launchFromIndex];
		}
		
		return new Vector3(startObject.transform.position.x, entryPointAltitude, startObject.transform.position.z);
	}
	
	/// <summary>
	/// Returns a surviving city or launcher for a missile to aim at, or null when none survive. It
	/// draws random indices over the combined city-then-launcher list, rejects a repeat of
	/// lastTargetId while more than one target survives, and rejects destroyed targets. With a
	/// single survivor the repeat rule is lifted, so that target is attacked every time.
	/// </summary>
	private GameObject findTarget()
	{
		GameObject[] cities = GameObject.FindGameObjectsWithTag("City");
		GameObject[] launchers = GameObject.FindGameObjectsWithTag("Launcher");
		GameObject targetObject = null;
		bool goodTargetFound = false;		// Track if a surviving target was actually found
		
		int totalTargets = cities.Length + launchers.Length;

		// See if we have any surviving targets.
		int survivingTargetCount = 0;
		foreach (GameObject city in cities)
		{
			if (!city.GetComponentInChildren<City>().isDestroyed())
			{
				survivingTargetCount++;
			}
		}
		
		foreach (GameObject launcher in launchers)
		{
			if (!launcher.GetComponentInChildren<Launcher>().isDestroyed())
			{
				survivingTargetCount++;
			}
		}

		// If there are still surviving targets, find one semi-randomly.
		if (survivingTargetCount > 0)
		{
			do
			{
				// Always choose a new random target, unless it only has one remaining.  Then it's constantly attacking.
				int launchToIndex = 0;
				do
				{
					launchToIndex = Random.Range(0, totalTargets);
				}
				while ((launchToIndex == lastTargetId) && (survivingTargetCount > 1));
				
				if (launchToIndex < cities.Length)
				{
					targetObject = cities[launchToIndex];
					goodTargetFound = !targetObject.GetComponentInChildren<City>().isDestroyed();
				}
				else
				{
					targetObject = launchers[launchToIndex - cities.Length];
					goodTargetFound = !targetObject.GetComponentInChildren<Launcher>().isDestroyed();
				}
				
				if (goodTargetFound)
				{
					// Remembering the accepted index makes the next call prefer a different
					// target.
					lastTargetId = launchToIndex;
				}
			}
			while (!goodTargetFound);
		}
		
		return targetObject;
	}
	
	/// <summary>
	/// Lays out 16 slots evenly around the origin, 22.5 degrees apart. Slots 0, 4, 8 and 12 (0, 90,
	/// 180 and 270 degrees) become launchers at launcherDistance, and the other 12 become cities at
	/// cityDistance. Each launcher gets a line from the centre to its base in the colour for
	/// launcher index 0 to 3.
	/// </summary>
	private void generateGameBoard()
	{
		float totalObjects = 16.0f;
		int launcherControlIndex = 0;
		
		for (int i=0; i<totalObjects; i++)
		{
			// Example: slot 4 gives 0.25 of a turn, i.e. 90 degrees, so sin gives x =
			// launcherDistance and cos gives z = 0.
			float percentAround = i / totalObjects;	
			float amountAround = percentAround * Mathf.PI * 2.0f;
			
			if (i % 4 == 0) // Launcher
			{
				float launcherX = Mathf.Sin(amountAround) * launcherDistance;
				float launcherZ = Mathf.Cos(amountAround) * launcherDistance;
				
				GameObject launcher = newLauncher(launcherX, launcherZ, getAmmoInWave());
				LineRenderer line = (LineRenderer)launcher.AddComponent("LineRenderer");
				line.material = new Material(Shader.Find("Particles/Additive"));
				line.useWorldSpace = true;
				line.SetWidth(0.25f, 0.25f);
				// The start colour is the end colour divided by 4 on every channel, alpha
				// included, so the line brightens toward the launcher. The controllerColors row is
				// chosen by the cast controller type and the column by the launcher counter.
				line.SetColors(controllerColors[(int)currentController, launcherControlIndex] / 4.0f, controllerColors[(int)currentController, launcherControlIndex]);
				launcherControlIndex++;
				line.SetVertexCount(2);
				// In world space, both ends sit at height 0.1, just above the height 0 where board
				// objects stand; the line runs from the origin to the launcher.
				line.SetPosition(0, new Vector3(0.0f, 0.1f, 0.0f));
				line.SetPosition(1, new Vector3(launcher.transform.position.x, 0.1f, launcher.transform.position.z));
			}
			else	// City
			{
				float cityX = Mathf.Sin(amountAround) * cityDistance;
				float cityZ = Mathf.Cos(amountAround) * cityDistance;
				
				newCity(cityX, cityZ, cityPopulation);
			}
		}
	}
	
	/// <summary>
	/// Ammo is at least the wave's missile count: wave 1 gives max(50, 5) = 50, and wave 11 gives
	/// max(50, 55) = 55.
	/// </summary>
	private int getAmmoInWave()
	{
		return launcherAmmo < getMissilesInWave() ? getMissilesInWave() : launcherAmmo;
	}
	
	/// <summary>
	/// Wave 1 gives 5 + 0 * 5 = 5 missiles. Before the first wave gameWave is 0, which gives 0.
	/// </summary>
	private int getMissilesInWave()
	{
		return (int)(missileCountBase + ((gameWave - 1) * missileCountIncrease));
	}
	
	private void hideCrosshair()
	{
		objectCrosshair.SetActive(false);
	}
	
	/// <summary>
	/// Instantiates the city prefab at (x, 0, z) and sets the population on the City component
	/// found on it or its children.
	/// </summary>
	private GameObject newCity(float x, float z, int population)
	{
		GameObject cityObject = (GameObject)Object.Instantiate(objectCity);
		cityObject.transform.position = new Vector3(x, 0.0f, z);
		
		City city = cityObject.GetComponentInChildren<City>();
		city.setPopulation(population);
		
		return cityObject;
	}
	
	/// <summary>
	/// Same as newCity, for launchers and their ammo.
	/// </summary>
	private GameObject newLauncher(float x, float z, int ammo)
	{
		GameObject launcherObject = (GameObject)Object.Instantiate(objectLauncher);
		launcherObject.transform.position = new Vector3(x, 0.0f, z);
		
		Launcher launcher = launcherObject.GetComponentInChildren<Launcher>();
		launcher.setAmmo(ammo);
		
		return launcherObject;
	}
	
	/// <summary>
	/// Spawns a missile at start, aimed at target, with its speed set for the current wave. Callers
	/// that want a still model set the speed to 0 afterwards.
	/// </summary>
	private GameObject newMissile(Vector3 start, GameObject target)
	{
		GameObject missileObject = (GameObject)Object.Instantiate(objectMissile);
		missileObject.transform.position = start;
		
		Missile missile = missileObject.GetComponentInChildren<Missile>();
		
		missile.setSpeed(missileBaseSpeed + ((gameWave - 1) * missileSpeedIncrease));
		
		missile.setTarget(target);
		
		return missileObject;
	}
	
	private void OnDestroy()
	{
	}
	
	/// <summary>
	/// Builds the styles and scaling matrix once, then, unless paused, draws the current state's
	/// GUI through guiMatrix. It resets GUI.matrix afterwards so later GUI code is not scaled.
	/// Several state GUI methods also switch states, so part of the phase timing runs here.
	/// </summary>
	private void OnGUI()
	{
		if (styleBigYellowLCD == null)
		{
			float x = screenSize.x;
			float y = screenSize.y;

			float currentRatio = x / y;
			float guiScale = 1.0f;
			Vector3 matrixOffset = Vector3.zero;
			
			// Fits the 800 by 600 canvas inside the window. A 1280 by 720 window is wider (1.78 >
			// 1.33), so scale = 720 / 600 = 1.2 and x offset = (1280 - 960) / 2 = 160. An 800 by
			// 1000 window is taller, so scale = 1 and y offset = (1000 - 600) / 2 = 200.
			if (currentRatio < guiWidth / guiHeight)
			{
				// Window is too tall - center vertically.
				guiScale = x / guiWidth;
				matrixOffset.y += (y - guiHeight * guiScale) * 0.5f;
			}
			else
			{
				// Window is too wide - center horizontally.
				guiScale = y / guiHeight;
				matrixOffset.x += (x - guiWidth * guiScale) * 0.5f;
			}

			guiMatrix = Matrix4x4.identity;
			guiMatrix.SetTRS(matrixOffset, Quaternion.identity, Vector3.one * guiScale);

			// Building a style from the skin's label style needs the GUI skin, which is only
			// available inside OnGUI; that is why this setup lives here.
			styleBigYellowLCD = new GUIStyle("label");
			styleBigYellowLCD.alignment = TextAnchor.MiddleCenter;
			styleBigYellowLCD.fontSize = 72;
			styleBigYellowLCD.normal.textColor = Color.yellow;
			styleBigYellowLCD.font = fontCharlieDotted;

			styleSmallYellowLCD = new GUIStyle("label");
			styleSmallYellowLCD.alignment = TextAnchor.UpperLeft;
			styleSmallYellowLCD.fontSize = 32;
			styleSmallYellowLCD.normal.textColor = Color.yellow;
			styleSmallYellowLCD.font = fontCharlieDotted;

			styleSmallYellowLCDCentered = new GUIStyle("label");
			styleSmallYellowLCDCentered.alignment = TextAnchor.MiddleCenter;
			styleSmallYellowLCDCentered.fontSize = 32;
			styleSmallYellowLCDCentered.normal.textColor = Color.yellow;
			styleSmallYellowLCDCentered.font = fontCharlieDotted;

			styleSmallWhiteText = new GUIStyle("label");
			styleSmallWhiteText.normal.textColor = Color.white;

			styleSmallRedText = new GUIStyle("label");
			styleSmallRedText.normal.textColor = Color.red;

			styleMenu = new GUIStyle();
			styleMenu.normal.background = (Texture2D)Resources.Load("MenuBackground");
			styleMenu.margin = new RectOffset(25, 25, 25, 25);
	    }

		if (!isPaused())
		{
			GUI.matrix *= guiMatrix;
			
			switch (state)
			{
			case GAME_STATE.ATTRACT_MODE:
				stateGUI_ATTRACT_MODE();
				break;
			case GAME_STATE.START_GAME:
				stateGUI_START_GAME();
				break;
			case GAME_STATE.START_LEVEL:
				stateGUI_START_LEVEL();
				break;
			case GAME_STATE.PLAYING_LEVEL:
				stateGUI_PLAYING_LEVEL();
				break;
			case GAME_STATE.END_LEVEL:
				stateGUI_END_LEVEL();
				break;
			case GAME_STATE.GAME_OVER:
				stateGUI_GAME_OVER();
				break;
			}
			
			GUI.matrix = Matrix4x4.identity;
		}
	}
	
	private void resetCamera()
	{
		Camera.main.transform.localEulerAngles = Vector3.zero;
	}
	
	/// <summary>
	/// Wave 5 gives 3 - 4 * 0.25 = 2 seconds. From wave 13 on the result is 0, so a missile may
	/// launch on any frame with a free slot.
	/// </summary>
	private void resetMissileInterval()
	{
		missileInterval = missileIntervalBase - ((gameWave - 1) * missileIntervalDecrease);
		if (missileInterval < 0.0f)
		{
			missileInterval = 0.0f;
		}
	}

	/// <summary>
	/// Restarts every blink timer with its flag on, so the caller's phase begins at the start of
	/// each period. State code calls this whenever it changes phase.
	/// </summary>
	private void resetTimers()
	{
		halfSecondTimer = 0.5f;
		halfSecondTimerOn = true;
		oneSecondTimer = 1.0f;
		oneSecondTimerOn = true;
		threeSecondTimer = 3.0f;
		threeSecondTimerOn = true;
		sixSecondTimer = 6.0f;
		sixSecondTimerOn = true;
		twelveSecondTimer = 12.0f;
		twelveSecondTimerOn = true;
	}
	
	private void showCrosshair()
	{
		objectCrosshair.SetActive(true);
	}

	/// <summary>
	/// Loads the prefabs, font and sounds from Resources and finds the crosshair, pause menu and
	/// touch UI in the scene. It then hides both menus, locks the cursor, colours the crosshair
	/// arms and enters attract mode. Loading has to come before changeState, because attract mode
	/// immediately instantiates the city, launcher, rocket and missile prefabs.
	/// </summary>
	private void Start()
	{
		instance = this;
		
		objectRocket = (GameObject)Resources.Load("Rocket");
		objectRocketExplosion = (GameObject)Resources.Load("RocketExplosion");
		
		objectCity = (GameObject)Resources.Load("City");
		objectCityMeshDestroyed = (GameObject)Resources.Load("CityMeshDestroyed");
		objectCityExplosion = (GameObject)Resources.Load("CityExplosion");
		
		objectLauncher = (GameObject)Resources.Load("Launcher");
		objectLauncherMeshDestroyed = (GameObject)Resources.Load("LauncherMeshDestroyed");
		objectLauncherExplosion = (GameObject)Resources.Load("LauncherExplosion");
		
		objectMissile = (GameObject)Resources.Load("Missile");
		objectMissileExplosion = (GameObject)Resources.Load("MissileExplosion");
		
		fontCharlieDotted = (Font)Resources.Load("charlie_dotted");
		
		soundAirRaidSiren = (AudioClip)Resources.Load("Sound/AirRaidSiren");
		soundRocketLaunch = (AudioClip)Resources.Load("Sound/Rocket");
		soundGroundExplosions[0] = (AudioClip)Resources.Load("Sound/NearExplosionA");
		soundGroundExplosions[1] = (AudioClip)Resources.Load("Sound/NearExplosionB");
		soundAirExplosions[0] = (AudioClip)Resources.Load("Sound/Explode1");
		soundAirExplosions[1] = (AudioClip)Resources.Load("Sound/Explode2");
		soundAirExplosions[2] = (AudioClip)Resources.Load("Sound/Explode3");
		soundAirExplosions[3] = (AudioClip)Resources.Load("Sound/Explode4");
		soundAirExplosions[4] = (AudioClip)Resources.Load("Sound/Explode5");
		
		soundIntroMusic = (AudioClip)Resources.Load("Music/DST-DFear");
		soundLevelMusic[0] = (AudioClip)Resources.Load("Music/DST-BlazeOn");
		soundLevelMusic[1] = (AudioClip)Resources.Load("Music/DST-BossRide");
		soundLevelMusic[2] = (AudioClip)Resources.Load("Music/DST-CreepAlong");
		soundLevelMusic[3] = (AudioClip)Resources.Load("Music/DST-DarkFuture");
		soundLevelMusic[4] = (AudioClip)Resources.Load("Music/DST-Darko(Boss)");
		soundLevelMusic[5] = (AudioClip)Resources.Load("Music/DST-DarkSeid");

		objectCrosshair = GameObject.Find("Crosshair");
		objectPauseMenu = GameObject.Find("PauseMenu");
		objectTouchGUI = GameObject.Find("MobileUI");
		
		NGUITools.SetActive(objectTouchGUI, false);
		NGUITools.SetActive(objectPauseMenu, false);
		Screen.lockCursor = true;
		Screen.showCursor = false;

		// The four arms take colour columns 0 to 3 in the order top, right, bottom, left, the same
		// columns used for the lines to launchers 0 to 3.
		findChildGameObject(objectCrosshair, "Top").GetComponent<LineRenderer>().SetColors(controllerColors[(int)currentController, 0], controllerColors[(int)currentController, 0]);
		findChildGameObject(objectCrosshair, "Right").GetComponent<LineRenderer>().SetColors(controllerColors[(int)currentController, 1], controllerColors[(int)currentController, 1]);
		findChildGameObject(objectCrosshair, "Bottom").GetComponent<LineRenderer>().SetColors(controllerColors[(int)currentController, 2], controllerColors[(int)currentController, 2]);
		findChildGameObject(objectCrosshair, "Left").GetComponent<LineRenderer>().SetColors(controllerColors[(int)currentController, 3], controllerColors[(int)currentController, 3]);
		
		changeState(GAME_STATE.ATTRACT_MODE);
	}

	/// <summary>
	/// Each frame, ticks the blink timers, runs the current state's behaviour and reads input;
	/// unless paused, it then steers the camera and fires launchers. Pause toggling and crosshair
	/// placement run even while paused.
	/// </summary>
	private void Update()
	{
		// Check half second timer.
		halfSecondTimer -= Time.deltaTime;
		if (halfSecondTimer <= 0.0f)
		{
			halfSecondTimer = 0.5f;
			halfSecondTimerOn = !halfSecondTimerOn;
			
			// A slower timer is decremented only when the faster one expires, by the faster one's
			// freshly reset period. The one-second timer loses 0.5 twice, the three-second loses 1
			// three times, the six-second loses 3 twice and the twelve-second loses 6 twice, so
			// each flag flips once per its named period. Time.deltaTime is 0 while paused, so
			// every timer freezes.
			oneSecondTimer -= halfSecondTimer;
			if (oneSecondTimer <= 0.0f)
			{
				oneSecondTimer = 1.0f;
				oneSecondTimerOn = !oneSecondTimerOn;

				threeSecondTimer -= oneSecondTimer;
				if (threeSecondTimer <= 0.0f)
				{
					threeSecondTimer = 3.0f;
					threeSecondTimerOn = !threeSecondTimerOn;
	
					sixSecondTimer -= threeSecondTimer;		
					if (sixSecondTimer <= 0.0f)
					{
						sixSecondTimer = 6.0f;
						sixSecondTimerOn = !sixSecondTimerOn;

						twelveSecondTimer -= sixSecondTimer;		
						if (twelveSecondTimer <= 0.0f)
						{
							twelveSecondTimer = 12.0f;
							twelveSecondTimerOn = !twelveSecondTimerOn;
						}
					}
				}
			}
		}
		
		// Call the current state's behavior.
		switch (state)
		{
		case GAME_STATE.ATTRACT_MODE:
			state_ATTRACT_MODE();
			break;
		case GAME_STATE.START_GAME:
			state_START_GAME();
			break;
		case GAME_STATE.START_LEVEL:
			state_START_LEVEL();
			break;
		case GAME_STATE.PLAYING_LEVEL:
			state_PLAYING_LEVEL();
			break;
		case GAME_STATE.END_LEVEL:
			state_END_LEVEL();
			break;
		case GAME_STATE.GAME_OVER:
			state_GAME_OVER();
			break;
		}
		
		// INPUT
		OuyaInput.UpdateControllers();
		leftJoystick = OuyaInput.GetJoystick(OuyaJoystick.LeftStick, player);
		// Keys S, A, W and D stand in for buttons O, U, Y and A. GetKeyDown is true only in the
		// frame the key goes down, so a key press reads as held for one frame and fires on the
		// next frame's release edge.
		this_O = OuyaInput.GetButton(OuyaButton.O, player) || Input.GetKeyDown(KeyCode.S);
		this_U = OuyaInput.GetButton(OuyaButton.U, player) || Input.GetKeyDown(KeyCode.A);
		this_Y = OuyaInput.GetButton(OuyaButton.Y, player) || Input.GetKeyDown(KeyCode.W);
		this_A = OuyaInput.GetButton(OuyaButton.A, player) || Input.GetKeyDown(KeyCode.D);
		this_System = OuyaInput.GetButton(OuyaButton.SYSTEM, player) || OuyaInput.GetButton(OuyaButton.START, player) || Input.GetKeyDown(KeyCode.Escape);
		
		// Release edge: true only in the frame where the button was held last frame and is not
		// held now.
		bool buttonO = !this_O && last_O;
		bool buttonU = !this_U && last_U; 
		bool buttonY = !this_Y && last_Y;
		bool buttonA = !this_A && last_A;
		bool buttonSystem = !this_System && last_System;
		
		last_O = this_O;
		last_U = this_U;
		last_Y = this_Y;
		last_A = this_A;
		last_System = this_System;
	
		if (!isPaused())
		{
			// MOVEMENT
			if (isMovementEnabled())
			{
				// Yaw is read back from the camera, so the stick and mouse add to whatever angle
				// the camera already has.
				rotationX = Camera.main.transform.localEulerAngles.y;
				rotationX += leftJoystick.x * joystickSensitivityX;
				rotationY += leftJoystick.y * joystickSensitivityY;
				rotationX += Input.GetAxis("Mouse X") * mouseSensitivityX;
				rotationY += Input.GetAxis("Mouse Y") * mouseSensitivityY;
				rotationX = Mathf.Clamp(rotationX, minimumX, maximumX);
				rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);
			
				// Pitch is applied negated, so a positive rotationY tilts the view upward.
				Camera.main.transform.localEulerAngles = new Vector3(-rotationY, rotationX, 0);
			}

			// FIRE
			if (buttonY)
			{
				fire(0);
			}
			if (buttonA)
			{
				fire(1);
			}
			if (buttonO)
			{
				fire(2);
			}
			if (buttonU)
			{
				fire(3);
			}
		}
		
		// PAUSE
		if (buttonSystem)
		{
			togglePause();
		}
		
		// MISC
		if (Input.GetKeyDown("="))
		{
			Application.CaptureScreenshot("SDI3D-shot.png");
		}
		
		// KEEP CROSSHAIR CENTERED
		objectCrosshair.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(screenSize.x / 2, screenSize.y / 2, 30));
		objectCrosshair.transform.localEulerAngles = new Vector3(Camera.main.transform.localEulerAngles.x, Camera.main.transform.localEulerAngles.y, Camera.main.transform.localEulerAngles.y);
	}

	/// <summary>
	/// Destroys the four preview models. ATTRACT_MODE_prepareInstructions must rebuild them before
	/// the display or hide methods run again.
	/// </summary>
	private void ATTRACT_MODE_cleanUpInstructions()
	{
		Object.Destroy(attractModeRocket);
		Object.Destroy(attractModeMissile);
		Object.Destroy(attractModeCity);
		Object.Destroy(attractModeLauncher);
	}

	/// <summary>
	/// Moves each preview model to the screen point last stored by
	/// ATTRACT_MODE_displayInstructionsGUI, at attractModeObjectDistance in front of the camera,
	/// and spins it slowly about its up axis.
	/// </summary>
	private void ATTRACT_MODE_displayInstructions()
	{		
		attractModeRocket.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(attractModeRocketScreenPosition.x, attractModeRocketScreenPosition.y, attractModeObjectDistance));
		attractModeRocket.transform.RotateAroundLocal(new Vector3(0.0f, 1.0f, 0.0f), 5.0f * Time.deltaTime);
		attractModeMissile.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(attractModeMissileScreenPosition.x, attractModeMissileScreenPosition.y, attractModeObjectDistance));
		attractModeMissile.transform.RotateAroundLocal(new Vector3(0.0f, 1.0f, 0.0f), -5.0f * Time.deltaTime);
		attractModeCity.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(attractModeCityScreenPosition.x, attractModeCityScreenPosition.y, attractModeObjectDistance));
		attractModeCity.transform.RotateAroundLocal(new Vector3(0.0f, 1.0f, 0.0f), 3.0f * Time.deltaTime);
		attractModeLauncher.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(attractModeLauncherScreenPosition.x, attractModeLauncherScreenPosition.y, attractModeObjectDistance));
		attractModeLauncher.transform.RotateAroundLocal(new Vector3(0.0f, 1.0f, 0.0f), -5.0f * Time.deltaTime);
	}
	
	/// <summary>
	/// Draws the mission text with an unlabelled legend block and stores a screen point for each
	/// legend row's 3D preview. Text sizes are measured after the heading (s1size) and after the
	/// body (s2size). line1y is the height down to the end of the body less half a line, and each
	/// later row is 1.7 line heights lower, with the city row 10 units more. Rows are passed as
	/// guiHeight minus their depth, so y is measured from the bottom, as ScreenToWorldPoint
	/// expects.
	/// </summary>
	private void ATTRACT_MODE_displayInstructionsGUI()
	{
		string s = "Mission Directive:   Protect your cities!";
		Vector2 s1size = styleSmallYellowLCD.CalcSize(new GUIContent(s));

		s += "\n\nUse your rocket launchers to shoot down incoming\n";
		s += "enemy missiles.  You have four launchers with\n";
		s += "limited ammunition surrounding your territory.\n\n";
		s += "Use them carefully!\n\n\n";
		Vector2 s2size = styleSmallYellowLCD.CalcSize(new GUIContent(s));

		s += "   - Friendly Rocket:\n\n";
		s += "   - Enemy Missile:\n\n";
		s += "   - City:\n\n";
		s += "   - Rocket Launcher:";
		Vector2 size = styleSmallYellowLCD.CalcSize(new GUIContent(s));
		Rect sRect = new Rect(guiWidth/2 - size.x/2, guiHeight/2 - size.y/2, guiWidth, guiHeight);		
		GUI.Label(sRect, s, styleSmallYellowLCD);	
		
		float line1y = sRect.y + s2size.y - (s1size.y/2);
		float lineAdjust = 1.7f;

		attractModeRocketScreenPosition = GUIUtility.GUIToScreenPoint(new Vector2(guiWidth/2, guiHeight - line1y)); 
		attractModeMissileScreenPosition = GUIUtility.GUIToScreenPoint(new Vector2(guiWidth/2, guiHeight - (line1y + s1size.y*lineAdjust))); 
		attractModeCityScreenPosition = GUIUtility.GUIToScreenPoint(new Vector2(guiWidth/2, guiHeight - (line1y + s1size.y*lineAdjust*2 + 10))); 
		attractModeLauncherScreenPosition = GUIUtility.GUIToScreenPoint(new Vector2(guiWidth/2, guiHeight - (line1y + s1size.y*lineAdjust*3)));
	}
	
	/// <summary>
	/// Turns the camera left at 4 degrees per second of scaled time, wrapping below 0 back into 0
	/// to 360; a full turn takes 90 seconds.
	/// </summary>
	private void ATTRACT_MODE_doRotator()
	{
		Camera.main.transform.localEulerAngles = new Vector3(0.0f, attractModeRotator, 0.0f);
		attractModeRotator -= Time.deltaTime * 4.0f;
		if (attractModeRotator < 0.0f)
		{
			attractModeRotator += 360.0f;
		}
	}

	/// <summary>
	/// Parks the previews far away instead of destroying them, so they can reappear on the next
	/// instruction screen.
	/// </summary>
	private void ATTRACT_MODE_hideInstructions()
	{
		attractModeRocket.transform.position = attractModeObjectHiddenPosition;
		attractModeMissile.transform.position = attractModeObjectHiddenPosition;
		attractModeCity.transform.position = attractModeObjectHiddenPosition;
		attractModeLauncher.transform.position = attractModeObjectHiddenPosition;
	}
		
	/// <summary>
	/// Creates the four preview models at the hidden spot, shrunk and frozen: the rocket and
	/// missile get speed 0 and no smoke, and the city and launcher get no HUD. The missile aims at
	/// the scene object named Sun and is untagged, so tag searches for Missile (spawn count, wave
	/// end, game over cleanup) skip it.
	/// </summary>
	private void ATTRACT_MODE_prepareInstructions()
	{
		// Rocket
		attractModeRocket = newRocket(attractModeObjectHiddenPosition, new Vector3(3000.0f, 3000.0f, 3000.0f), false);
		attractModeRocket.GetComponentInChildren<Rocket>().setSpeed(0.0f);
		attractModeRocket.GetComponentInChildren<Rocket>().stopSmoke();
		attractModeRocket.transform.localScale = attractModeObjectScale;
		
		// Missile
		attractModeMissile = newMissile(attractModeObjectHiddenPosition, GameObject.Find("Sun"));
		attractModeMissile.GetComponentInChildren<Missile>().setSpeed(0.0f);
		attractModeMissile.GetComponentInChildren<Missile>().stopSmoke();
		attractModeMissile.transform.localScale = attractModeObjectScale;
		attractModeMissile.tag = "Untagged";

		// City
		attractModeCity = newCity(attractModeObjectHiddenPosition.x, attractModeObjectHiddenPosition.y, 1);
		attractModeCity.transform.localScale = attractModeObjectScale;
		// Zeroing the mesh child's offset centres the model on the object's pivot, which is the
		// point it is placed at and spins about.
		findChildGameObject(attractModeCity, "CityMesh").transform.localPosition = Vector3.zero;
		attractModeCity.GetComponentInChildren<City>().setHUD(false);

		// Launcher
		attractModeLauncher = newLauncher(attractModeObjectHiddenPosition.x, attractModeObjectHiddenPosition.y, 1);
		attractModeLauncher.transform.localScale = attractModeObjectScale;
		findChildGameObject(attractModeLauncher, "LauncherMesh").transform.localPosition = Vector3.zero;
		attractModeLauncher.GetComponentInChildren<Launcher>().setHUD(false);
	}

	/// <summary>
	/// Begins on the title screen with a demo board and the camera level at yaw 0. resetTimers
	/// comes last so the title's six seconds start now.
	/// </summary>
	private void stateEnter_ATTRACT_MODE()
	{
		attractModeRotator = 0.0f;
		attractModeShowing = attractModeShowTitle;
		ATTRACT_MODE_prepareInstructions();
		generateGameBoard();
		hideCrosshair();
		resetCamera();

		resetTimers();
	}
	
	/// <summary>
	/// Previews show only on the instruction screen, during its twelve-second flag and while not
	/// paused; the rest of the time they are parked out of sight.
	/// </summary>
	private void state_ATTRACT_MODE()
	{
		// Title screen - start game button switches to start game state.
		ATTRACT_MODE_doRotator();

		if (twelveSecondTimerOn && (attractModeShowing == attractModeShowInstructions) && !isPaused())
		{
			ATTRACT_MODE_displayInstructions();
		}
		else
		{
			ATTRACT_MODE_hideInstructions();
		}
	}
	
	/// <summary>
	/// Cycles through title (6 s, with the start prompt blinking every half second), instructions
	/// (12 s) and credits (6 s). A phase ends when its flag first turns false; the code then
	/// switches phase and resets the timers, and the following if blocks see the new phase in the
	/// same call.
	/// </summary>
	private void stateGUI_ATTRACT_MODE()
	{
		string s;
		
		if (attractModeShowing == attractModeShowTitle)
		{
			if (sixSecondTimerOn)
			{
				s = "S.D.I.  3D\n\n";
				GUI.Label(guiRect, s, styleBigYellowLCD);

				if (halfSecondTimerOn)
				{
					s = "\n\nPress  Fire  to  Start!";
					GUI.Label(guiRect, s, styleBigYellowLCD);
				}
				
				s = "Copyright 2013 Sample Author - Sample Studio";
				Vector2 s1size = styleSmallYellowLCD.CalcSize(new GUIContent(s));
				Rect sRect = new Rect(guiWidth/2 - s1size.x/2, guiHeight - s1size.y*3, guiWidth, guiHeight);
				GUI.Label(sRect, s, styleSmallYellowLCD);
			}
			else
			{
				attractModeShowing = attractModeShowInstructions;
				resetTimers();
			}
		}

		if (attractModeShowing == attractModeShowInstructions)
		{
			if (twelveSecondTimerOn)
			{
				ATTRACT_MODE_displayInstructionsGUI();
			}
			else
			{
				attractModeShowing = attractModeShowCredits;
				resetTimers();
			}
		}
		
		if (attractModeShowing == attractModeShowCredits)
		{
		
			if (sixSecondTimerOn)
			{				
				s = "CREDITS\n\n\n";
				s += "Design & Programming:  Sample Author\n\n";
				s += "Music:  Sample Composer  @  http://www.music.example\n\n\n\n";
				s += "2013  Sample  Studio  -  http://studio.example";
				GUI.Label(guiRect, s, styleSmallYellowLCDCentered);
			}
			else
			{
				attractModeShowing = attractModeShowTitle;
				resetTimers();
			}
		}
	}

	/// <summary>
	/// Leaving attract mode clears the demo board and previews, so START_GAME can build fresh ones.
	/// </summary>
	private void stateExit_ATTRACT_MODE()
	{
		destroyGameBoard();
		ATTRACT_MODE_cleanUpInstructions();
	}
	
	/// <summary>
	/// Starts a game on a fresh board with score 0 and the first level track queued. It re-creates
	/// the previews for the instruction page and plays the intro music.
	/// </summary>
	private void stateEnter_START_GAME()
	{
		generateGameBoard();
		gameScore = 0;
		currentLevelMusic = 0;
		startGameShowing = startGameShowInstructions;
		ATTRACT_MODE_prepareInstructions();
		
		startGameMusic = PlayClipAtLocation(soundIntroMusic, Vector3.zero);
	}
	
	/// <summary>
	/// Fire presses raise startGameShowing: page 0 shows the previews, page 1 hides them for the
	/// key help, and 2 moves on to the first wave.
	/// </summary>
	private void state_START_GAME()
	{
		ATTRACT_MODE_doRotator();
		
		if (startGameShowing == startGameShowInstructions && !isPaused())
		{
			ATTRACT_MODE_displayInstructions();
		}
		
		if (startGameShowing == startGameShowKeys || isPaused())
		{
			ATTRACT_MODE_hideInstructions();
		}
		
		if (startGameShowing == 2)
		{
			changeState(GAME_STATE.START_LEVEL);
		}
	}
	
	/// <summary>
	/// The key help wording follows the controller type; for keyboard and mouse the text says key
	/// instead of button.
	/// </summary>
	private void stateGUI_START_GAME()
	{
		if (halfSecondTimerOn)
		{
			string s = "Press  Fire!";
			Vector2 size = styleSmallYellowLCD.CalcSize(new GUIContent(s));
			// Anchored at the right edge of the canvas, three text heights above the bottom.
			Rect sRect = new Rect(guiWidth-size.x, guiHeight-(size.y*3), size.x, size.y);
			GUI.Label(sRect, s, styleSmallYellowLCDCentered);
		}

		if (startGameShowing == startGameShowInstructions)
		{
			ATTRACT_MODE_displayInstructionsGUI();
		}
		
		if (startGameShowing == startGameShowKeys)
		{
			string c = "button";
			string s = "Detailed  Instructions\n\n\n";			
			switch (currentController)
			{
			case OuyaControllerType.None:
				s += "Use your mouse or trackpad to aim\nand the W, A, S, and D keys to fire.";
				c = "key";
				break;
			case OuyaControllerType.Ouya:
				s += "Use the left analog stick or touchpad to aim\nand the O, U, Y, and A buttons to fire.";
				break;
			case OuyaControllerType.XBox360:
				s += "Use the left analog stick to aim\nand the A, B, X, and Y buttons to fire.";
				break;
			case OuyaControllerType.PS3:
				s += "Use the left analog stick to aim\nand the SQUARE, TRIANGLE, CIRCLE, and X buttons to fire.";
				break;
			default:
				s += "Use the left analog stick to aim\nand the face buttons to fire.";
				break;
			}
			s += "\n\nThe colored lines leading to each launcher\n";
			s += "correspond to the " + c + " used to fire it.\n\n";
			s += "The colors of the crosshair represent the relative\n";
			s += "position of each launcher to the current view.\n\n";
			s += "Cities and launchers in immediate danger will be\n";
			s += "marked with red directional ticks.  Protect them!";
			Vector2 size = styleSmallYellowLCD.CalcSize(new GUIContent(s));
			Rect sRect = new Rect(guiWidth/2 - size.x/2, guiHeight/2 - size.y/2, size.x, size.y);
			GUI.Label(sRect, s, styleSmallYellowLCDCentered);
		}
	}
	
	/// <summary>
	/// Resets the wave counter so START_LEVEL's increment yields wave 1, removes the previews and
	/// stops the intro music. The null check also covers a music object already destroyed at the
	/// end of its clip, because a destroyed Unity object compares equal to null.
	/// </summary>
	private void stateExit_START_GAME()
	{
		gameWave = 0;
		ATTRACT_MODE_cleanUpInstructions();
		if (startGameMusic != null)
			startGameMusic.Stop();
	}
	
	/// <summary>
	/// Advances the wave, loads its missile count and launch interval, and sounds the siren. The
	/// stored source turns null once the siren clip ends, which state_PLAYING_LEVEL waits for
	/// before starting the music.
	/// </summary>
	private void stateEnter_START_LEVEL()
	{
		resetTimers();
		gameWave++;
		missilesRemaining = getMissilesInWave();
		resetMissileInterval();
		
		startLevelAirRaidSound = PlayClipAtLocation(soundAirRaidSiren, Vector3.zero);
	}
	
	private void state_START_LEVEL()
	{
	}
	
	/// <summary>
	/// Shows the wave banner for three seconds, then switches to PLAYING_LEVEL from here in the GUI
	/// pass.
	/// </summary>
	private void stateGUI_START_LEVEL()
	{
		if (threeSecondTimerOn)
		{
			GUI.Label(guiRect, "Wave  " + gameWave + ".   Get  Ready!", styleBigYellowLCD);
		}
		else
		{
			changeState(GAME_STATE.PLAYING_LEVEL);
		}
	}
	
	private void stateExit_START_LEVEL()
	{
	}
	
	/// <summary>
	/// Shows the crosshair and refills every standing launcher with the wave's ammo; destroyed
	/// launchers are skipped.
	/// </summary>
	private void stateEnter_PLAYING_LEVEL()
	{
		showCrosshair();
		
		// Reset launcher ammo.
		GameObject[] launchers = GameObject.FindGameObjectsWithTag("Launcher");
		foreach (GameObject obj in launchers)
		{
			Launcher lnch = obj.GetComponentInChildren<Launcher>();
			if (!lnch.isDestroyed())
				lnch.setAmmo(getAmmoInWave());
		}
	}
	
	/// <summary>
	/// Launches a missile when the interval has run out and fewer missiles are live than remain in
	/// the wave. It ends the wave when none remain and none fly, and ends the game when no city
	/// stands. Example: with 5 remaining and 5 in flight, nothing launches; the wave then ends as
	/// decrementMissilesRemaining counts each one down and each is removed.
	/// </summary>
	private void state_PLAYING_LEVEL()
	{
		missileInterval -= Time.deltaTime;
		GameObject[] missiles = GameObject.FindGameObjectsWithTag("Missile");
		if ((missiles.Length < missilesRemaining) && (missileInterval <= 0.0f))
		{
			resetMissileInterval();

			GameObject targetObject = findTarget();
			Vector3 entryPoint = findEntryPoint();
			newMissile(entryPoint, targetObject);

			// Searched again so the end-of-wave test below counts the new missile.
			missiles = GameObject.FindGameObjectsWithTag("Missile");
		}
		
		if ((missilesRemaining == 0) && (missiles.Length == 0))
		{
			changeState(GAME_STATE.END_LEVEL);
		}
		
		// Check to see if all cities have been destroyed.
		int survivingCities = 0;
		GameObject[] cities = GameObject.FindGameObjectsWithTag("City");
		foreach (GameObject city in cities)
		{
			if (!city.GetComponentInChildren<City>().isDestroyed())
			{
				survivingCities++;
			}
		}
		
		if (survivingCities == 0)
		{
			changeState(GAME_STATE.GAME_OVER);
		}

		// Wait for intro sound to play out, then start level music.
		if ((startLevelAirRaidSound == null) && (playingLevelMusic == null))
		{
			// PlayClipAtLocation destroys the source after its clip, after which the reference
			// compares equal to null. When a track finishes, the same index therefore starts again
			// on the next frame.
			playingLevelMusic = PlayClipAtLocation(soundLevelMusic[currentLevelMusic], Vector3.zero);
			playingLevelMusic.volume = 0.5f;
		}
	}
	
	private void stateGUI_PLAYING_LEVEL()
	{
	}
	
	private void stateExit_PLAYING_LEVEL()
	{
		hideCrosshair();
	}
	
	/// <summary>
	/// Adds the wave bonus, plus every city's population times scoreSurvivorBonus and every
	/// launcher's ammo times scoreAmmoBonus, over all tagged objects. Example: 250 + 400 population
	/// + 100 ammo * 3 = 950.
	/// </summary>
	private void stateEnter_END_LEVEL()
	{
		// Survivor bonus.
		gameScore += scoreForWaveCleared;
		
		GameObject[] surivingCities = GameObject.FindGameObjectsWithTag("City");
		foreach (GameObject city in surivingCities)
		{
			gameScore += city.GetComponentInChildren<City>().getPopulation() * scoreSurvivorBonus;
		}
		
		GameObject[] surivingLaunchers = GameObject.FindGameObjectsWithTag("Launcher");
		foreach (GameObject launcher in surivingLaunchers)
		{
			gameScore += launcher.GetComponentInChildren<Launcher>().getAmmo() * scoreAmmoBonus;
		}
		
		resetTimers();
		endLevelTimerFired = false;
	}
	
	private void state_END_LEVEL()
	{
	}
	
	/// <summary>
	/// Holds the result screen back for one second. The latch sets when the one-second flag first
	/// turns false after resetTimers and stays set, so later flips of that flag do not hide the
	/// text. Fire can still start the next wave before the text appears.
	/// </summary>
	private void stateGUI_END_LEVEL()
	{		
		if (!oneSecondTimerOn)
		{
			endLevelTimerFired = true;
		}
		
		if (endLevelTimerFired)
		{
			if (halfSecondTimerOn)
			{
				GUI.Label(guiRect, "\nCongratulations!\n\n\n\n", styleBigYellowLCD);
			}
			GUI.Label(guiRect, "Wave  " + gameWave + "  Complete!" + "\n\n\nScore:  " + gameScore + "\n\nPress  Fire.", styleBigYellowLCD);
		}
	}
	
	/// <summary>
	/// Stops this wave's track and moves to the next of the six, wrapping to the first after the
	/// last.
	/// </summary>
	private void stateExit_END_LEVEL()
	{
		if (playingLevelMusic != null)
		{
			playingLevelMusic.Stop();
			playingLevelMusic = null;
		}
		
		// Cycle music
		currentLevelMusic++;
		if (currentLevelMusic >= soundLevelMusic.Length)
		{
			currentLevelMusic = 0;
		}
	}
	
	/// <summary>
	/// Clears missiles and rockets still in flight and restarts the timers for the six-second game
	/// over hold.
	/// </summary>
	private void stateEnter_GAME_OVER()
	{
		// Remove active missiles and rockets.
		GameObject[] missiles = GameObject.FindGameObjectsWithTag("Missile");
		foreach (GameObject missile in missiles)
		{
			Object.Destroy(missile);
		}

		GameObject[] rockets = GameObject.FindGameObjectsWithTag("Rocket");
		foreach (GameObject rocket in rockets)
		{
			Object.Destroy(rocket);
		}

		resetTimers();
	}
	
	/// <summary>
	/// Returns to attract mode after six seconds; fire presses are ignored in this state.
	/// </summary>
	private void state_GAME_OVER()
	{
		if (!sixSecondTimerOn)
		{
			changeState(GAME_STATE.ATTRACT_MODE);
		}
	}
	
	private void stateGUI_GAME_OVER()
	{
		GUI.Label(guiRect, "GAME  OVER\n\nFinal Score:  " + gameScore, styleBigYellowLCD);
	}
	
	/// <summary>
	/// Removes leftover explosions, the board and the level music before attract mode builds its
	/// own board.
	/// </summary>
	private void stateExit_GAME_OVER()
	{
		GameObject[] explosions = GameObject.FindGameObjectsWithTag("Explosion");
		foreach (GameObject explosion in explosions)
		{
			Object.Destroy(explosion);
		}
		
		destroyGameBoard();
		
		if (playingLevelMusic != null)
		{
			playingLevelMusic.Stop();
			playingLevelMusic = null;
		}
	}
	
	public void addScoreForMissileHit()
	{
		gameScore += scoreForMissileHit;
	}
	
	/// <summary>
	/// Parents child to parent but restores the child's old local position, scale and rotation, so
	/// that offset is now taken relative to the new parent. Assigning transform.parent alone would
	/// keep the world placement instead.
	/// </summary>
	public void attachChildGameObject(GameObject parent, GameObject child)
	{
		Vector3 lp = child.transform.localPosition;
		Vector3 ls = child.transform.localScale;
		Vector3 le = child.transform.localEulerAngles;
		
		child.transform.parent = parent.transform;
		child.transform.localPosition = lp;
		child.transform.localScale = ls;
		child.transform.localEulerAngles = le;
	}
	
	/// <summary>
	/// Lowers the wave's remaining count; state_PLAYING_LEVEL ends the wave once it is 0 and no
	/// missile is left.
	/// </summary>
	public void decrementMissilesRemaining()
	{
		missilesRemaining--;
	}
	
	/// <summary>
	/// Searches parent and its active descendants for the first object named child, also accepting
	/// the name with "(Clone)" appended, as Instantiate names copies. Returns null when nothing
	/// matches.
	/// </summary>
	public GameObject findChildGameObject(GameObject parent, string child)
	{
		Transform[] transforms = parent.GetComponentsInChildren<Transform>();
		
		foreach (Transform tran in transforms)
		{
			if ((tran.gameObject.name == child) || (tran.gameObject.name == child + "(Clone)"))
			{
				return tran.gameObject;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Acts on a release of the button for whichLauncher (0 to 3). It starts a game from attract
	/// mode, pages through the start screens, fires that launcher during play, or starts the next
	/// wave from the end-of-wave screen; other states ignore it. During play the launcher is picked
	/// by its position in the tag search result.
	/// </summary>
	public void fire(int whichLauncher)
	{
		switch (state)
		{
		case GAME_STATE.ATTRACT_MODE:
			{
				changeState(GAME_STATE.START_GAME);
			}
			break;
		case GAME_STATE.START_GAME:
			{
				startGameShowing++;
			}
			break;
		case GAME_STATE.PLAYING_LEVEL:
			{
				GameObject[] launchers = GameObject.FindGameObjectsWithTag("Launcher");
				launchers[whichLauncher].GetComponentInChildren<Launcher>().fire();
			}
			break;
		case GAME_STATE.END_LEVEL:
			{
				changeState(GAME_STATE.START_LEVEL);
			}
			break;
		}
	}
	
	public AudioClip getAirExplosionSound()
	{
		// Random.Range with ints excludes the upper bound, so any of the five clips can be
		// returned.
		return soundAirExplosions[Random.Range(0, soundAirExplosions.Length)];
	}
	
	public int getAmmoHitLoss()
	{
		return launcherAmmoLostOnHit;
	}
	
	public AudioClip getGroundExplosionSound()
	{
		return soundGroundExplosions[Random.Range(0, soundGroundExplosions.Length)];
	}
	
	public bool getHalfSecondTimerOn()
	{
		return halfSecondTimerOn;
	}
	
	public GUIStyle getHUDStyle()
	{
		return styleSmallWhiteText;
	}

	public GUIStyle getHUDAlertStyle()
	{
		return styleSmallRedText;
	}

	/// <summary>
	/// Largest of the city ring radius, launcher ring radius and entry altitude; with the defaults,
	/// max(250, 300, 500) = 500.
	/// </summary>
	public float getMaximumRange()
	{
		float maxRange = cityDistance < launcherDistance ? launcherDistance : cityDistance;
		maxRange = entryPointAltitude < maxRange ? maxRange : entryPointAltitude;
		return maxRange;
	}
	
	/// <summary>
	/// Reports whether O (or the S key) was held at the most recent Update, since last_O is
	/// refreshed there.
	/// </summary>
	public bool getOButtonState()
	{
		return last_O;
	}
	
	public int getPopulationHitLoss()
	{
		return cityPopulationLostOnHit;
	}
	
	public float getRocketExplosionSize()
	{
		return rocketExplosionSize;
	}
	
	public AudioClip getRocketLaunchSound()
	{
		return soundRocketLaunch;
	}

	public Vector2 getScreenSize()
	{
		return screenSize;
	}


	/// <summary>
	/// Targets tagged City get City.hit; every other target is treated as a launcher.
	/// </summary>
	public void hitTarget(GameObject target)
	{
		if (target.tag == "City")
		{
			target.GetComponentInChildren<City>().hit();
		}
		else
		{
			target.GetComponentInChildren<Launcher>().hit();
		}
	}
	
	/// <summary>
	/// Aiming is allowed from the wave banner through the end-of-wave screen, but not on the title,
	/// start or game over screens.
	/// </summary>
	public bool isMovementEnabled()
	{
		return (state == GAME_STATE.START_LEVEL) || (state == GAME_STATE.PLAYING_LEVEL) || (state == GAME_STATE.END_LEVEL);
	}
	
	public bool isPaused()
	{
		return currentlyPaused;
	}
	
	public GameObject newCityMeshDestroyed()
	{
		return (GameObject)Object.Instantiate(objectCityMeshDestroyed);
	}
	
	public GameObject newLauncherMeshDestroyed()
	{
		return (GameObject)Object.Instantiate(objectLauncherMeshDestroyed);
	}
	
	/// <summary>
	/// Creates a rocket at start, flying toward the target point at rocketSpeed. willExplode is
	/// passed through as given; the attract preview passes false.
	/// </summary>
	public GameObject newRocket(Vector3 start, Vector3 target, bool willExplode)
	{
		GameObject rocketObject = (GameObject)Object.Instantiate(objectRocket);
		rocketObject.transform.position = start;
		
		Rocket rocket = rocketObject.GetComponentInChildren<Rocket>();
		rocket.setSpeed(rocketSpeed);
		rocket.setWillExplode(willExplode);
		rocket.setTarget(target);

		return rocketObject;
	}
	
	/// <summary>
	/// These factories copy the prefabs loaded in Start and place the copies at start for callers.
	/// </summary>
	public GameObject newCityExplosion(Vector3 start)
	{
		GameObject cityExplosionObject = (GameObject)Object.Instantiate(objectCityExplosion);
		cityExplosionObject.transform.position = start;
		
		return cityExplosionObject;
	}
	
	public GameObject newLauncherExplosion(Vector3 start)
	{
		GameObject launcherExplosionObject = (GameObject)Object.Instantiate(objectLauncherExplosion);
		launcherExplosionObject.transform.position = start;
		
		return launcherExplosionObject;
	}
	
	public GameObject newRocketExplosion(Vector3 start)
	{
		GameObject rocketExplosionObject = (GameObject)Object.Instantiate(objectRocketExplosion);
		rocketExplosionObject.transform.position = start;
		
		return rocketExplosionObject;
	}
	
	public GameObject newMissileExplosion(Vector3 start)
	{
		GameObject missileExplosionObject = (GameObject)Object.Instantiate(objectMissileExplosion);
		missileExplosionObject.transform.position = start;
		
		return missileExplosionObject;
	}
	
	/// <summary>
	/// Toggles pause in the same way as the system button in Update.
	/// </summary>
	public void OuyaMenuButtonUp()
	{
		togglePause();
	}
	
	/// <summary>
	/// Plays clip from a temporary object with linear rolloff and schedules that object's
	/// destruction after the clip length. Callers keep the returned source and treat its turning
	/// null as the end of the sound.
	/// </summary>
	public AudioSource PlayClipAtLocation(AudioClip clip, Vector3 pos)
	{
		GameObject aso = new GameObject("TempAudio");
		aso.transform.position = pos; // set the temp audio source's position
		
		AudioSource a_s = aso.AddComponent<AudioSource>();
		a_s.clip = clip; // define the clip
		a_s.volume = 1.0f;
		a_s.rolloffMode = AudioRolloffMode.Linear;
		
		a_s.Play(); // start the sound
		Object.Destroy(aso, clip.length); // destroy object after clip duration
		return a_s; // return the AudioSource reference
	}

	/// <summary>
	/// Touch controls set a button's held state by corner name: bottom left is U, bottom right O,
	/// top left Y and top right A. Unknown names are ignored.
	/// </summary>
	public void setButtonState(string which, bool isDown)
	{
		switch (which)
		{
		case "bottomleft":
			this_U = isDown;
			break;
		case "bottomright":
			this_O = isDown;
			break;
		case "topleft":
			this_Y = isDown;
			break;
		case "topright":
			this_A = isDown;
			break;
		}
	}
	
	/// <summary>
	/// Stores a stick deflection from the touch UI in the same field Update reads for aiming.
	/// </summary>
	public void setJoystickState(Vector2 delta)
	{
		leftJoystick = delta;
	}
	
	/// <summary>
	/// Pausing sets the time scale to 0, which stops the deltaTime-driven timers, missile spawning
	/// and attract camera turn. It also pauses all audio, frees and shows the cursor, and shows the
	/// pause menu; unpausing reverses each step.
	/// </summary>
	public void togglePause()
	{

		if (!currentlyPaused)
		{
			// Pause
			currentlyPaused = true;
			Time.timeScale = 0.0f;
			AudioListener.pause = true;
			Screen.lockCursor = false;
			Screen.showCursor = true;
			NGUITools.SetActive(objectPauseMenu, true);
		}
		else
		{
			// Unpause
			currentlyPaused = false;
			Time.timeScale = 1.0f;
			AudioListener.pause = false;
			Screen.lockCursor = true;
			Screen.showCursor = false;
			NGUITools.SetActive(objectPauseMenu, false);
		}
	}
}
