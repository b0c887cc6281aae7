/*
 * Runs a coin and dice rolling table on Android. It lays out the camera, plane and four walls for
 * portrait or landscape, and turns accelerometer readings into physics gravity and shake rolls. It
 * reads taps, drags, holds and swipes to roll, kick, freeze, move, add or remove dice. Mode
 * changes go through SetMode, which stops or restores time, shows the pause or menu panel and
 * reports the new mode to the Android activity that launch obtains. Rolls end in the Results
 * coroutine, which uses Wait to let the table settle and then totals the faces. Settings arrive as
 * a semicolon string through JavaMessage, state is saved to PlayerPrefs on pause or quit, and
 * Awake reads it back.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System;
using System.Collections.Generic;

public class demo : MonoBehaviour
{
	/// <summary>
	/// Saved as bundle_version; loadState deletes all stored prefs when the saved number differs,
	/// so changing it discards earlier saved state on the next start.
	/// </summary>
	public const int CODE_VERSION = 2;
	
	/// <summary>
	/// Ad area height in screen pixels, set by setAds. Wall3 moves by its share of screen height,
	/// e.g. 100 on a 1000 pixel screen puts wall3 in portrait at z 15.36 - 3.072 = 12.288. A value
	/// of zero also hides the remove-ads button in the menu.
	/// </summary>
	static public int adsHeight = 0;
	private bool isAds = false;
	
	public Dice dice;
	/// <summary>
	/// Holds one of the MODE_ constants; it is 0 until Start assigns MODE_ROLL directly, and later
	/// changes go through SetMode.
	/// </summary>
	static public int mode = 0;
	/// <summary>
	/// Number of the active table; the roll, result and saved-layout code pick dice by it.
	/// </summary>
	static public int table = 1;
	
	private bool DontShowRemoveAdsOpt = false;
	public tables tbl;
	
	public diceMenu dm;
	
	/// <summary>
	/// Last accelerometer sample and the change since it; FixedUpdate compares the change with
	/// accelSens to detect shakes.
	/// </summary>
	static public Vector3 pacc = Vector3.zero;
    static public Vector3 diff = Vector3.zero;
    static public float vibro_time = Time.time;
    static public float sound_time = Time.time;

    static public bool paused = false;
	/// <summary>
	/// True while Wait runs. Callers then skip makeBlindDraw and skip starting another Results, so
	/// one Results pass covers rolls started while dice are still moving.
	/// </summary>
	static public bool waiting = false;

    static public bool useVibration = true;
    /// <summary>
    /// Set from preference field 8; the floor sits at y 3.5 plus this value, so the default 9 gives
    /// 12.5.
    /// </summary>
    static public int dieSize = 9;
    static public bool useShake = true;
    static public bool useReshake = false;
    static public bool useSound = true;
    static public bool showTotal = true;
	static public bool useNarrowScreen = true;

    static public float trLevel = 1.0f;
    /// <summary>
    /// Results adds a history line only while this is set and clears it at once, so each setting
    /// records at most one roll.
    /// </summary>
    static public bool newRoll = false;
    static public float rollTm = 0.0f;
    public const int MAX_DICE_NUMBER = 120;
	
	/// <summary>
	/// Values for SetMode and mode; 0 is none of them and means no mode has been entered yet.
	/// </summary>
	public const int MODE_PAUSE = 1;
	public const int MODE_ROLL = 2;
	public const int MODE_REMOVE = 3;
	public const int MODE_MENU = 4;

    static public string theme = "_s";

    /// <summary>
    /// Direction of gravity in world axes. FixedUpdate rewrites it from the accelerometer and
    /// multiplies it by gravStrength into Physics.gravity.
    /// </summary>
    private Vector3 gravity = new Vector3(0, -1, 0);
	
    /// <summary>
    /// Screen size in pixels, refreshed by orientScreen and used for plane scale, wall placement
    /// and swipe thresholds.
    /// </summary>
    private int w = Screen.width;
    private int h = Screen.height;
	
	public Texture adsplace;

    private bool useGravity = true;
	private bool showDate = false;

    /// <summary>
    /// Multiplier on the gravity direction; parsePrefs picks 10, 50 or 100 from preference field 5.
    /// </summary>
    private int gravStrength = 70;
    private bool showFullInfo = true;
    private bool rollByDoubleTap = true;
    private bool useFreezeByLongTap = true;
    /// <summary>
    /// When set, a touch released on a resting die toggles its freeze instead of kicking it.
    /// </summary>
    private bool useFreeze;

    /// <summary>
    /// Threshold on the squared change in acceleration that counts as a shake. Field 16 maps values
    /// 1 to 10 onto 2 down to 0.05, so higher settings react to smaller shakes.
    /// </summary>
    private float accelSens = 0.5f;
    private int highlightSuccesses = 0;

    /// <summary>
    /// Orientation request from field 17: 1 portrait, 0 landscape, 2 auto rotation.
    /// </summary>
    private int scrOrient = 1;

    /// <summary>
    /// Change in acceleration remapped to world axes as (-y, z, x).
    /// </summary>
    private Vector3 F = Vector3.zero;

    /// <summary>
    /// Result lines of past rolls. They are joined with semicolons for saving and for openHistory,
    /// and split back on load with empty entries dropped.
    /// </summary>
    List<String> history = new List<String>();

    /// <summary>
    /// Android player class and its current activity, set by launch. Every call to the Java side
    /// goes through jo, so launch must run before SetMode, vibrate or the other bridge methods.
    /// </summary>
    private static AndroidJavaClass jc;
    private static AndroidJavaObject jo;
	
	static public bool p_mode = true; // Portrait mode 
	/// <summary>
	/// Rebuilds the table for one orientation. It turns and scales the plane from the saved pSize,
	/// turns and places the walls, sets the camera field of view and stores the far view corner in
	/// urBound. In portrait the plane width is pSize.x * w / (0.6 h); e.g. 1080 by 1920 gives 1080
	/// / 1152 = 0.9375 of pSize.x.
	/// </summary>
	private void orientScreen(bool pmode)
	{
		w = Screen.width;
	    h = Screen.height;
		if (pmode)
		{
			plane.transform.eulerAngles = new Vector3(0,180,0);
            p_mode = true;
            rollCamera.camera.fieldOfView = 56;
            rollCamera.transform.position = new Vector3(0,30,0);
            wall1.transform.eulerAngles = new Vector3 (25.4f,0, 0);
            wall2.transform.eulerAngles = new Vector3(-17, 90, 0);
            wall3.transform.eulerAngles = new Vector3(-27.4f, 0, 0);
            wall4.transform.eulerAngles = new Vector3(17f, 90, 0);
            wall2.transform.localPosition = new Vector3(9.4f, 2, 0);
            wall4.transform.localPosition = new Vector3(-9.4f, 2, 0);
			plane.transform.localScale = new Vector3(pSize.x* w / (h*0.6f), pSize.y, pSize.z);
			wall1.transform.position = new Vector3(0, 2, -10.36f);
            wall3.transform.position = new Vector3(0, 2, 15.36f - 30.72f * adsHeight / h);
            // Upper-right viewport corner at depth 33. It is taken after the camera move above so
            // it matches the new view.
            urBound = rollCamera.camera.ViewportToWorldPoint(new Vector3(1, 1, 33));
            floor.transform.position = new Vector3(0, 3.5f + dieSize, 0);
		}
		else
		{
			plane.transform.eulerAngles = new Vector3(0, 90, 0);
            rollCamera.camera.fieldOfView = 28;
			// Adds 30 to the camera height instead of setting it. From the portrait position at y
			// 30 this gives y 60, in line with the depth of 63 used for urBound below.
			rollCamera.transform.Translate(new Vector3(0,30,0), Space.World);
			p_mode = false;
            wall1.transform.eulerAngles = new Vector3(-9.1f, 0, 0);
            wall2.transform.eulerAngles = new Vector3(13.8f, 90, 0);
            wall3.transform.eulerAngles = new Vector3(9.1f, 0, 0);
            wall4.transform.eulerAngles = new Vector3(-13.8f, 90, 0);
            wall2.transform.localPosition = new Vector3(0, 2, 14.8f);
            wall4.transform.localPosition = new Vector3(0, 2, -14.8f);
            if (isAds)
            {
                // The narrow screen branch below overwrites wall1 in any case.
                wall1.transform.localPosition = new Vector3(10 - 20f * adsHeight / h, 2, 0);
            }
			// The narrow layout puts wall1 at 8.1 and wall3 at -7.5 rather than 10 and -10. In
			// both layouts wall3 moves inward by 20 times the ad share of height, e.g. 100 of 1000
			// pixels adds 2.
			if (useNarrowScreen)
			{
				wall1.transform.localPosition = new Vector3(8.1f, 2, 0);
				wall3.transform.localPosition = new Vector3(-7.5f + 20f * adsHeight / h, 2, 0);
			}
			else
			{
				wall1.transform.localPosition = new Vector3(10, 2, 0);
            	wall3.transform.localPosition = new Vector3(-10 + 20f * adsHeight / h, 2, 0);
			}
			
			// Landscape keeps a fixed 1.5 width factor and stretches depth by w/h.
			plane.transform.localScale = new Vector3(pSize.x * 1.5f, pSize.y, pSize.z*(1.0f*w/h));
			urBound = rollCamera.camera.ViewportToWorldPoint(new Vector3(1,1,63));
            
		}
		
	}
	
	/// <summary>
	/// Plane scale captured in Start before any layout. orientScreen always scales from it, so
	/// repeated rotations do not compound.
	/// </summary>
	private Vector3 pSize;
    public GameObject plane;
    public GameObject wall1;
    public GameObject wall2;
    public GameObject wall3;
    public GameObject wall4;
    public GameObject rollCamera;
    public GameObject pausdPanel;
    public GameObject menuPanel;
	public GameObject dicePanel;
	public GameObject floor;

    private TextMesh txt1;
    public GameObject p_sel;
    public GameObject btn;

	public LinkedSpriteManager spriteMan;

    /// <summary>
    /// Upper-right corner of the view in world space, recomputed on each orientation change.
    /// </summary>
    static public Vector3 urBound;

    /// <summary>
    /// Time and flag of the first tap on an empty table, used to detect a double tap within 0.5 s.
    /// </summary>
    private float tapTm;
    private bool tapped;
    /// <summary>
    /// Time scale saved on entering pause or menu, or by F2, and restored on return to roll.
    /// </summary>
    private float ts = 1.0f;
	/// <summary>
	/// pSize must be stored before orientScreen scales the plane, and launch must set jo before the
	/// first SetMode. Mode is assigned directly, so no panel change or Java report happens at
	/// start.
	/// </summary>
	private void Start()
	{
		pSize = plane.transform.localScale;
		Screen.sleepTimeout = 0;
        Screen.autorotateToPortrait = true;
        setScreenOrientation(true);
        launch();
		mode = MODE_ROLL;
	}
	
    private Vector3 dir;

    /// <summary>
    /// Name of the die under the current touch. It is set on touch down and cleared once a kick,
    /// freeze, menu action or tap uses it.
    /// </summary>
    private string selname = null;
    private Vector2 touchStartPos;
    private float touchStartTime;
    /// <summary>
    /// Set by btnPress and cleared by btnRelease; while set, further presses of that button do
    /// nothing.
    /// </summary>
    private bool isPlusBtnPressed = false;
    private bool isMinusBtnPressed = false;

	/// <summary>
	/// Undoes the current mode before entering the new one, so mode must still hold the old value
	/// until the last lines. Pause and menu stop time and turn the floor on; roll restores ts,
	/// turns the floor off and starts Results. Any other value only updates mode and informs the
	/// Java side.
	/// </summary>
	public void SetMode(int pMode)
	{
		switch (pMode)
		{
			case MODE_ROLL:
                if (mode == MODE_PAUSE)
                {
					pausdPanel.SetActiveRecursively(false);
                }
                if (mode == MODE_MENU)
                {
					menuPanel.SetActiveRecursively(false);
                }
				// ts holds the time scale saved on entering pause or menu; it starts at normal
				// time, so entering roll before any pause keeps time running.
				Time.timeScale = ts;
                if (mode == MODE_REMOVE)
                {
                    dice.unsetRemoveMode(table);
                }
				floor.active = false;
				StartCoroutine("Results");
				break;
			case MODE_PAUSE:
                ts = Time.timeScale;
                Time.timeScale = 0;
				pausdPanel.SetActiveRecursively(true);
				floor.active = true;
				break;
			case MODE_MENU:
                // ts is replaced only when it is zero. Going from pause to menu therefore keeps
                // the scale saved on pause rather than the 0 that pause set.
                if (ts == 0)
                {
                    ts = Time.timeScale;
                }
                Time.timeScale = 0;
				if (mode == MODE_PAUSE)
				{
					pausdPanel.SetActiveRecursively(false);
				}
				menuPanel.SetActiveRecursively(true);
				// The remove-ads button is hidden when there is no ad area or when
				// DontShowRemoveAdsOpt is set.
				if ((adsHeight == 0) || DontShowRemoveAdsOpt)
                {
                    GameObject.Find("_removeadsBtn").SetActiveRecursively(false);
                }
				floor.active = true;
				break;
		}
		mode = pMode;
		// The Android activity is told the new mode after the switch is complete.
		jo.Call("setMode", mode);
	}

    public void openHistory(string msg)
    {
        // Sends all history lines joined by semicolons to the Android activity.
        jo.Call("openHistory", String.Join(";", history.ToArray()));
    }
	
	public void setTableBG(string BG)
	{
		tbl.setTableBG(BG);
		SetMode(MODE_ROLL);
	}
	
	/// <summary>
	/// Sets the color for new coins and recolors each die in Dice.diceList through "key;color"
	/// messages. It then starts Results, returns to roll mode and loads the matching coin preview
	/// material. The loop runs over a copied key array, not over the dictionary itself.
	/// </summary>
	public void setDiceColor(string clr)
	{
		Dice2.color = clr;
        var keys = Dice.diceList.Keys.ToArray();
        foreach (string s in keys)
        {
            setDieColor(s + ";" + clr);
        }
		StartCoroutine("Results");
		SetMode(MODE_ROLL);
		GameObject.Find("coinModel").renderer.material = Resources.Load("Materials/coin_" + clr + "_mat") as Material;
	}

    public void setDiceColor()
    {
        jo.Call("setDiceColor");
    }
	
	/// <summary>
	/// Parses the ad height in pixels and places wall3 by the same portrait formula orientScreen
	/// uses; int.Parse throws on text that is not a number.
	/// </summary>
	private void setAds(string adsHeight)
	{
		demo.adsHeight = int.Parse(adsHeight);
		wall3.transform.position = new Vector3(0, 2, 15.36f - 30.72f * demo.adsHeight / h);
	}
    
    public void setBackground()
    {
        jo.Call("setBackground");
    }

    /// <summary>
    /// Known keywords switch modes or clear history, and any other text is parsed as a preference
    /// string. Menu toggles between menu and roll. Escape closes an open dice menu, pauses from
    /// roll, or returns to roll from menu or pause.
    /// </summary>
    void JavaMessage(string message)
    {
        if (message == "dice_select")
        {
        }
        else if (message == "enable_menu")
        {
        }
        else if (message == "clear_history")
        {
            history.Clear();
        }
        else if (message == "menu_pressed")
        {
            if (mode == MODE_ROLL || mode == MODE_PAUSE)
            {
                SetMode(MODE_MENU);
            }
            else
            if (mode == MODE_MENU)
            {
                SetMode(MODE_ROLL);
            }
        }
        else if (message == "escape_pressed")
        {
            if (mode == MODE_ROLL && !dm.isActive())
            {
                SetMode(MODE_PAUSE);
            }
            else
            if (mode == MODE_ROLL && dm.isActive())
            {
                StartCoroutine(crtHideDiceMenu());
            }
            else
            if (mode == MODE_MENU || mode == MODE_PAUSE)
            {
                SetMode(MODE_ROLL);
            }
        }
        else
        {
            parsePrefs(message);
        }
    }

    static public void vibrate()
    {
        jo.Call("vibrateOnColl");
    }

    /// <summary>
    /// Takes the current activity from UnityPlayer and calls its Launch method.
    /// </summary>
    static public void launch()
    {
        jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("Launch");
    }

    public void OnApplicationQuit()
    {
        SaveState();
    }

    public void OnApplicationPause()
    {
        SaveState();
    }

    /// <summary>
    /// Stores dice color, table and dice state, backgrounds, groups, active table, saved tables and
    /// history under the keys loadState reads, plus CODE_VERSION.
    /// </summary>
    void SaveState()
    {
        PlayerPrefs.SetString("diceColor", Dice2.color);
        PlayerPrefs.SetString("tables", tbl.getTablesState());
        PlayerPrefs.SetString("dice_types", dice.getDiceTypes());
		PlayerPrefs.SetString("tables_BG", tbl.getBGs());
        PlayerPrefs.SetString("dGroups", dice.getDiceGroups());
        PlayerPrefs.SetInt("active_table", table);
		PlayerPrefs.SetInt("bundle_version", CODE_VERSION);
        PlayerPrefs.SetString("cTables", dice.getCurrentTables());
		PlayerPrefs.SetString("sTables", tbl.getSavedTables());
        PlayerPrefs.SetString("history", String.Join(";", history.ToArray()));
    }

    /// <summary>
    /// A version mismatch deletes all prefs first, so each read falls back to its default. Loading
    /// runs in order: color and coin material, dice types, saved tables, backgrounds, dice groups,
    /// table state, dice placement, then the active table, which enables its dice and starts
    /// Results.
    /// </summary>
    void loadState()
    {
		if (PlayerPrefs.GetInt("bundle_version") != CODE_VERSION)
		{
			PlayerPrefs.DeleteAll();
		}
        Dice2.color = PlayerPrefs.GetString("diceColor", "25cents");
        GameObject.Find("coinModel").renderer.material = Resources.Load("Materials/coin_" + Dice2.color + "_mat") as Material;
        dice.loadDiceTypes(PlayerPrefs.GetString("dice_types"));
		tbl.loadSavedTables(PlayerPrefs.GetString("sTables"));
		tbl.loadBGs(PlayerPrefs.GetString("tables_BG"));
        dice.loadDiceGroups(PlayerPrefs.GetString("dGroups"));
        tbl.loadTablesState(PlayerPrefs.GetString("tables"));
        dice.loadCurrentTables(PlayerPrefs.GetString("cTables"));
        this.setActiveTable(PlayerPrefs.GetInt("active_table", 1));
        this.history = new List<string>(PlayerPrefs.GetString("history").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
    }

    protected Dictionary<string, Sprite> controlsSprites = new Dictionary<string, Sprite>();

    /// <summary>
    /// Creates tbl and restores saved state before Start, so the first layout already has its dice
    /// and background.
    /// </summary>
    void Awake()
    {
        tbl = new tables();
        loadState();
    }

    /// <summary>
    /// Disables the dice on each table in tables.tableList other than newTable, enables those on
    /// newTable and starts a Results pass.
    /// </summary>
    private void setActiveTable(int newTable)
    {
        tbl.setActiveTable(newTable);
        foreach (KeyValuePair<int, table> tableDesc in tables.tableList)
        {
			if (tableDesc.Key != newTable)
			{
                dice.disableDice(tableDesc.Key);
			}
        }
        dice.enableDice(newTable);
        StartCoroutine("Results");
    }

    /// <summary>
    /// Reads numeric settings by position. Fields 0 gravity, 1 vibration, 2 sound, 3 freeze, 4
    /// shake and 5 gravity strength are read without a length check; fields 6 to 17 apply only when
    /// present. Dice are resized and the floor placed even when field 8 is missing.
    /// </summary>
    private void parsePrefs(string prefs)
    {
        string[] elems = prefs.Split(';');
        if (elems.Length > 8)
        {
            if (elems[8] != null)
            {
                demo.dieSize = int.Parse(elems[8]);
            }
        }
        this.dice.resizeDice();
        floor.transform.position = new Vector3(0, 3.5f + dieSize, 0);
        int[] gravStr = new int[3] { 10, 50, 100 };
        // Field 5 indexes the table: 0, 1 and 2 give 10, 50 and 100.
        gravStrength = gravStr[int.Parse(elems[5])];
        useGravity = int.Parse(elems[0]) == 1;
        // With tracking off, gravity is fixed straight down, e.g. strength 50 gives (0, -50, 0).
        // FixedUpdate only writes Physics.gravity while useGravity is set, so this value stays.
        if (!useGravity)
        {
            gravity = new Vector3(0, -1, 0);
            Physics.gravity = gravStrength * gravity;
        }

        useFreeze = int.Parse(elems[3]) == 1;
        // Turning freeze mode off releases any dice that are frozen.
        if (!useFreeze)
        {
            dice.unfreezeAllDice();
        }
		if (elems.Length > 10)
		{
            if (elems[10] != null)
            {
                if ((int.Parse(elems[10]) == 1) && (demo.theme == "_s"))
                {
                }
                else
                    if ((int.Parse(elems[10]) == 0) && (demo.theme == "_l"))
                    {
                    }
            }
		}
        useShake = int.Parse(elems[4]) == 1;
        useVibration = int.Parse(elems[1]) == 1;
        if (elems.Length > 7)
        {
            if (elems[7] != null)
            {
                showFullInfo = int.Parse(elems[7]) == 1;
            }
        }
        if (elems.Length > 12)
        {
            if (elems[12] != null)
            {
                rollByDoubleTap = int.Parse(elems[12]) == 1;
            }
        }
        if (elems.Length > 13)
        {
            if (elems[13] != null)
            {
                highlightSuccesses = int.Parse(elems[13]);
            }
        }
        if (elems.Length > 6)
        {
            if (elems[6] != null)
            {
                // The field's own text is passed as the background name, but only when it parses
                // above zero.
                if (int.Parse(elems[6]) > 0)
                {
                    tbl.setTableBG(elems[6]);
                }
            }
        }
        useSound = int.Parse(elems[2]) == 1;
        if (elems.Length > 11)
        {
            if (elems[11] != null)
            {
                showTotal = int.Parse(elems[11]) == 1;
            }
        }
		if (elems.Length > 14)
		{
			if (elems[14] != null)
			{
				useNarrowScreen = int.Parse(elems[14]) == 1;
			}
		}
        if (elems.Length > 15)
        {
            if (elems[15] != null)
            {
                showDate = int.Parse(elems[15]) == 1;
            }
        }
        // Field 16 runs from 1 to 10 and selects sens[value - 1], e.g. 3 gives 1.0 and 10 gives
        // 0.05.
        float[] sens = new float[] {2f, 1.5f, 1.0f, 0.7f, 0.5f, 0.3f, 0.2f, 0.15f, 0.1f, 0.05f};
        if (elems.Length > 16)
        {
            if (elems[16] != null)
            {
                accelSens = sens[int.Parse(elems[16]) - 1];
            }
        }
        if (elems.Length > 17)
        {
            if (elems[17] != null)
            {
                scrOrient = int.Parse(elems[17]);
                Debug.Log("newScrOrient" + scrOrient);
                // Orientation is forced only when it differs from p_mode. Update then sees the new
                // screen shape and calls orientScreen.
                if ((scrOrient == 1) && (p_mode == false))
                {
                    Screen.orientation = ScreenOrientation.Portrait;
                    Screen.autorotateToPortrait = true;
                }
                else
                    if ((scrOrient == 0) && (p_mode == true))
                    {
                        Screen.orientation = ScreenOrientation.Landscape;
                        Screen.autorotateToLandscapeLeft = true;
                    }
                    else if (scrOrient == 2)
                    {
                        Screen.orientation = ScreenOrientation.AutoRotation;
                    }
            }
        }
    }

    private void setScreenOrientation(bool rotateToPortrait)
    {
		orientScreen(rotateToPortrait);
    }

    public void settings()
    {
        jo.Call("Settings");
    }
    
    public void removeAds()
    {
        jo.Call("removeAds");
    }

    public void openHelp()
    {
        jo.Call("showHelp");
    }

    public void exitPressed()
    {
        Application.Quit();
    }
    
	/// <summary>
	/// Each frame it re-lays out the table when screen shape and p_mode disagree, and handles
	/// Escape and the function keys. In roll mode it then handles touch down, release and hold.
	/// Early returns keep most frames to a single action.
	/// </summary>
	void Update()
	{
        // The layout follows the actual screen shape rather than Screen.orientation, so it is
        // redone after any rotation.
        if (Screen.height < Screen.width)
        {
            if (p_mode)
            {
                setScreenOrientation(false);
            }
        }
        else
        {
            if (!p_mode)
            {
                setScreenOrientation(true);
            }
        }
		
        // Escape pauses from roll and quits from pause.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (mode == MODE_ROLL)
            {
                SetMode(MODE_PAUSE);
            }
            else if (mode == MODE_PAUSE)
            {
                Application.Quit();
            }
        }
        // F7 rolls the way a double tap does; F8 rolls without makeBlindDraw.
        if (Input.GetKeyDown(KeyCode.F7))
        {
            if (!waiting)
            {
                dice.makeBlindDraw(table);
            }
            dice.randomRoll(table);
            if (!waiting)
            {
                StartCoroutine("Results");
            }
            return;
        }
        if (Input.GetKeyDown(KeyCode.F8))
        {
            dice.randomRoll(table);
            if (!waiting)
            {
                StartCoroutine("Results");
            }
            return;
        }
        if (Input.GetKeyDown(KeyCode.F4))
        {
            setDiceColor("coin");
        }
        if (Input.GetKeyDown(KeyCode.F3))
        {
        }
        // F6 puts back the dice and background saved under "tbl1" by F5.
        if (Input.GetKeyDown(KeyCode.F6))
        {
			string ctnm = "tbl1";
            dice.removeDiceOnTable(demo.table);
			dice.setDiceOnTable(demo.table,tables.savedTables[ctnm][0]);
			tbl.setTableBG(tables.savedTables[ctnm][1]);
            return;
        }
        // F5 stores the active table's dice and texture name under "tbl1", adding the entry or
        // replacing it.
        if (Input.GetKeyDown(KeyCode.F5))
        {
			string ctnm = "tbl1";
			if(!tables.savedTables.ContainsKey(ctnm))
			{
				tables.savedTables.Add(ctnm, new string[2] {dice.getDiceOnTable(demo.table), tables.tableList[demo.table].textureName});
			}
			else
			{
				tables.savedTables[ctnm] = new string[2] {dice.getDiceOnTable(demo.table), tables.tableList[demo.table].textureName};
			}
			return;
        }
		if (Input.GetKeyDown(KeyCode.F2))
		{
			if (Time.timeScale > 0)
			{
				ts = Time.timeScale;
				Time.timeScale = 0;
			}
			else
			{
				Time.timeScale = ts;
			}
			
		}
        if (Input.GetKeyDown(KeyCode.F1))
        {
            // Cycles tables 1 to 7: 3 goes to 4, and 7 wraps to 1.
            setActiveTable((demo.table % 7) + 1);
        }
        if (Input.GetKeyDown(KeyCode.F2))
        {
            rollCamera.transform.position = new Vector3(0, 30, 0);
            return;
        }
        // On touch down, onPoint2 checks whether a tap falls outside an open dice menu, which
        // closes it. onPoint then finds the plus and minus buttons or a die under the finger.
        if (Input.GetMouseButtonDown(0) && demo.mode == MODE_ROLL)
        {
            RaycastHit hit = onPoint2();

            if (dm.isActive())
            {
                if ((hit.transform == null) || (hit.transform.tag != "diceMenu"))
                {
                    StartCoroutine(crtHideDiceMenu());
                    return;
                }
            }

            hit = onPoint();
            if ((hit.transform != null) && (hit.transform.tag == "button"))
            {
                switch (hit.transform.name)
                {
                    case "minus":
                        if (isMinusBtnPressed == false)
                        {
                            dice.removeDie();
                            StartCoroutine(btnPress("minus"));
                            if (!waiting)
                            {
                                StartCoroutine("Results");
                            }
                        }
                        break;
                    case "plus":
                        if (isPlusBtnPressed == false)
                        {
                            setDieColor("-1;" + Dice2.color);
                            this.dice.addDie("coin-" + Dice2.color);
                            StartCoroutine(btnPress("plus"));
                            if (!waiting)
                            {
                                StartCoroutine("Results");
                            }
                        }
                        break;
                }
            }
            
            // A die is selected only while no dice menu is open; selname then drives the release
            // and hold handling.
            if ((hit.transform != null) && (hit.rigidbody != null) && (hit.transform.tag == "die"))
            {
                if (!dm.isActive())
                {
                    selname = hit.transform.name;
                }
            }
            touchStartPos = Input.mousePosition;
            touchStartTime = Time.time;
            return;
        }
        // On release the buttons move back. Then, in order, a selected die is kicked or has its
        // freeze toggled, a swipe in the bottom strip changes the coin color, a level swipe
        // changes the background, and a tap on empty table rolls.
        if (Input.GetMouseButtonUp(0) && demo.mode == MODE_ROLL)
        {
            if (isPlusBtnPressed)
            {
                StartCoroutine(btnRelease("plus"));
            }
            if (isMinusBtnPressed)
            {
                StartCoroutine(btnRelease("minus"));
            }
            if (dm.isActive())
            {
                return;
            }
            Vector2 accel = (Vector2) Input.mousePosition - touchStartPos;
            float ta = Time.time - touchStartTime;
            if (selname != null)
            {
                if (!useFreeze)
                {
                    Die d = GameObject.Find(selname).GetComponent<Die>();
                    if (!d.isFrozen && !dm.isActive())
                    {
                        // Kicks only when the finger moved little, a squared distance of at most 4
                        // * Dice.save_dim.
                        if (accel.sqrMagnitude <= 4*Dice.save_dim)
                        {
							d.kickDie();
                        }
                        if (!waiting)
                        {
                            StartCoroutine("Results");
                        }
                        selname = null;
                        return;
                    }
                }
                else
                {
                    // Freeze toggles only on a resting die. A rolling die falls through to the
                    // swipe and tap checks with selname still set.
                    if (!dice.isRolling(selname))
                    {
						dice.toggleDieFreeze(selname);
						selname = null;
						return;
                    }
                }
            }
            Vector3 pt = Camera.main.ScreenToViewportPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
            // The strip is the middle 40% of width and lowest 15% of height. Mathf.Sign gives 1
            // for zero, so only a leftward swipe steps forward in Dice.coinTypes. Both directions
            // wrap, e.g. with 4 types index 0 goes to 1 or to 3.
            if ((pt.x >= 0.3f) && (pt.x <= 0.7f) && (pt.y >= 0.0f) && (pt.y <= 0.15f))
            {
                int c = System.Array.IndexOf(Dice.coinTypes, Dice2.color);
                if (Mathf.Sign(accel.x) <= 0)
                {
                    Dice2.color = Dice.coinTypes[(c + 1) % Dice.coinTypes.Length];
                }
                else
                {
                    Dice2.color = Dice.coinTypes[(c - 1 + Dice.coinTypes.Length) % Dice.coinTypes.Length];
                }
                GameObject.Find("coinModel").renderer.material = Resources.Load("Materials/coin_" + Dice2.color + "_mat") as Material;
            }
            // A mostly level swipe of at least 20% of screen width over the table cycles
            // backgrounds 1 to 12 with wraparound, based on the active table's texture, which must
            // parse as a number.
            if ((Mathf.Abs(accel.x / w) >= 0.2f) && (Mathf.Abs(accel.y / h) <= 0.1f))
            {
                pt = Camera.main.ScreenToViewportPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
                if ((pt.x >= 0.0f) && (pt.x <= 1.0f) && (pt.y >= 0.15f) && (pt.y <= 0.9f))
                {
                    // A leftward swipe steps up with 12 wrapping to 1; any other steps down with 1
                    // wrapping to 12.
                    int t = int.Parse(tables.tableList[demo.table].textureName);
                    if (Mathf.Sign(accel.x) < 0)
                    {
                        tbl.setTableBG(((t % 12) + 1).ToString());
                    }
                    else
                    {
                        tbl.setTableBG((t > 1 ? t - 1 : 12).ToString());
                    }
                }
                return;
            }
            RaycastHit hit = onPoint();
            // A tap that hits no rigidbody can roll. With double tap on, a first tap, or one 0.5 s
            // or more after the last, only records its time, and a second within 0.5 s rolls.
            // Rolls start only between 10% and 90% of screen height.
            if (hit.rigidbody == null)
            {
                if (rollByDoubleTap)
                {
                    if (!tapped || ((Time.time - tapTm) >= 0.5f))
                    {
                        tapTm = Time.time;
                        tapped = true;
                        return;
                    }
                }
                if (!rollByDoubleTap || (tapped && ((Time.time - tapTm) < 0.5f)))
                {
                    pt = Camera.main.ScreenToViewportPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
                    if ((pt.x >= 0.0f) && (pt.x <= 1.0f) && (pt.y >= 0.1f) && (pt.y <= 0.9f))
                    {
                        tapped = false;
                        if (!waiting)
                        {
                            dice.makeBlindDraw(table);
                        }
                        dice.randomRoll(table);
                        if (!waiting)
                        {
                            StartCoroutine("Results");
                        }
                        return;
                    }
                }
            }
            selname = null;
        }
        // While the finger is held, a selected die follows it once it has moved over about 31.6
        // pixels (squared 1000), with the camera height as depth. A die held still for over 0.5 s
        // opens the dice menu with its freeze state.
        if ((Input.GetMouseButton(0)) && (mode == MODE_ROLL))
        {
            if ((selname != null) && (!dm.isActive()))
            {
                Vector2 accel = (Vector2) Input.mousePosition - touchStartPos;
                if (accel.sqrMagnitude > 1000f)
                {
                    GameObject.Find(selname).transform.localPosition = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, rollCamera.transform.localPosition.y));
                    return;
                }
            }
            if (selname != null)
            {
                if (Time.time - touchStartTime > 0.5f)
                {
                    dm.showMenu(Input.mousePosition, GameObject.Find(selname).GetComponent<Die>().isFrozen);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Sets the pressed flag before the yield, so a release in the next frame finds it, and moves
    /// the button in; btnRelease reverses it.
    /// </summary>
    private IEnumerator btnPress(string btnName)
    {
        int steps = 1;
        switch (btnName)
        {
            case "plus":
                GameObject btn = GameObject.Find("plus");
                float dx = 0.05f;
                float dy = 0.0f;
                float dz = -0.15f;
                isPlusBtnPressed = true;
                for (int i = 0; i < steps; i++)
                {
                    btn.transform.Translate(new Vector3(dx / steps, dy / steps, dz / steps));
                    yield return new WaitForSeconds(0.001f);
                }
                break;
            case "minus":
                btn = GameObject.Find("minus");
                dx = 0.05f;
                dy = 0.0f;
                dz = -0.16f;
                isMinusBtnPressed = true;
                for (int i = 0; i < steps; i++)
                {
                    btn.transform.Translate(new Vector3(dx / steps, dy / steps, dz / steps));
                    yield return new WaitForSeconds(0.001f);
                }
                break;
        }
    }

    /// <summary>
    /// Moves the button back by the opposite offset and clears its flag only after the wait, so the
    /// button cannot be pressed again until it is back.
    /// </summary>
    private IEnumerator btnRelease(string btnName)
    {
        int steps = 1;
        switch (btnName)
        {
            case "plus":
                GameObject btn = GameObject.Find("plus");
                float dx = -0.05f;
                float dy = 0.0f;
                float dz = 0.15f;
                for (int i = 0; i < steps; i++)
                {
                    btn.transform.Translate(new Vector3(dx / steps, dy / steps, dz / steps));
                    yield return new WaitForSeconds(0.001f);
                }
                isPlusBtnPressed = false;
                break;
            case "minus":
                btn = GameObject.Find("minus");
                dx = -0.05f;
                dy = 0.0f;
                dz = 0.16f;
                for (int i = 0; i < steps; i++)
                {
                    btn.transform.Translate(new Vector3(dx / steps, dy / steps, dz / steps));
                    yield return new WaitForSeconds(0.001f);
                }
                isMinusBtnPressed = false;
                break;
        }
    }
    
    /// <summary>
    /// Turns off the floor and wall3 only for the raycast so taps reach dice and buttons behind
    /// them, then puts them back as they were; both must be restored before returning.
    /// </summary>
    private RaycastHit onPoint()
    {
		bool floorOn = (floor != null) && floor.active;
		if (floor != null)
		{
			floor.active = false;
		}
		if (wall3 != null)
		{
			wall3.active = false;
		}
		Vector3 touchPosition;
		if (Input.touchCount > 0)
		{
			touchPosition = Input.touches[0].position;
		}
		else
		{
			touchPosition = Input.mousePosition;
		}
		RaycastHit hit;
        Physics.Raycast(rollCamera.camera.ScreenPointToRay(touchPosition), out hit);
		if (floor != null)
		{
			floor.active = floorOn;
		}
		if (wall3 != null)
		{
			wall3.active = true;
		}
        return hit;
    }

    /// <summary>
    /// Runs the same hide, cast and restore steps as onPoint, but casts from the object named
    /// Camera instead of rollCamera.
    /// </summary>
    private RaycastHit onPoint2()
    {
        GameObject cm = GameObject.Find("Camera");
		bool floorOn = (floor != null) && floor.active;
		if (floor != null)
		{
			floor.active = false;
		}
		if (wall3 != null)
		{
			wall3.active = false;
		}
		Vector3 touchPosition;
		if (Input.touchCount > 0)
		{
			touchPosition = Input.touches[0].position;
		}
		else
		{
			touchPosition = Input.mousePosition;
		}
		RaycastHit hit;
        Physics.Raycast(cm.camera.ScreenPointToRay(touchPosition), out hit);
		if (floor != null)
		{
			floor.active = floorOn;
		}
		if (wall3 != null)
		{
			wall3.active = true;
		}
        return hit;
    }

    public void loadBG(string bgName)
    {
		tbl.setTableBG(bgName);
    }
    
    /// <summary>
    /// Casts from Camera.main without hiding the floor or walls.
    /// </summary>
    private RaycastHit onPoint4()
    {
        Vector3 p = Input.mousePosition;
        RaycastHit hit;
        Physics.Raycast(Camera.main.ScreenPointToRay(p), out hit);
        return hit;
    }

    /// <summary>
    /// Each physics step maps device acceleration (x, y, z) to world gravity (-y, z, x), keeping
    /// the last direction when the reading is zero. For example, (0, -1, 0) gives (1, 0, 0) times
    /// gravStrength.
    /// </summary>
    void FixedUpdate()
    {
        dir = Input.acceleration;
        if (useGravity)
        {
            if (dir.sqrMagnitude > 0)
            {
                gravity.Set(-dir.y, dir.z, dir.x);
            }
            Physics.gravity = gravStrength * gravity;
        }
        // A shake rolls the table when the remapped change exceeds accelSens. For example, a
        // change of (1, 0, 0) gives F = (0, 0, 1); its squared length 1 beats the default 0.5, and
        // the force is (0, -10 * random, 50).
        if (useShake && (mode == MODE_ROLL))
        {
            diff = dir - pacc;
            pacc = dir;
            F.Set(-diff.y, diff.z, diff.x);
            if (F.sqrMagnitude > accelSens)
            {
                if (!waiting)
                {
                    dice.makeBlindDraw(table);
                }
                dice.randomRoll(table, 50 * (new Vector3(-diff.y, -0.2f * (UnityEngine.Random.value + diff.z), diff.x)));
                if (!waiting)
                {
                    StartCoroutine("Results");
                }
            }
        }
    }

    /// <summary>
    /// Sets waiting and waits 0.2 s, then polls every 0.2 s until no die on the active table is
    /// rolling, and clears the flag.
    /// </summary>
    private IEnumerator Wait()
    {
        waiting = true;
		yield return new WaitForSeconds(0.2f);
        while (dice.isRolling(table))
        {
            yield return new WaitForSeconds(0.2f);
        }
        waiting = false;
    }

    /// <summary>
    /// Kicks the die and waits for the table to stop, repeating while the die reads below zero, a
    /// value Results does not count.
    /// </summary>
    private IEnumerator Reroll(RollingDie rDie)
    {
        do
        {
			rDie.die.kickDie();
            yield return new WaitForSeconds(0.2f);
			while (dice.isRolling(table))
			{
				yield return new WaitForSeconds(0.1f);
			}
        } while (rDie.die.getVal < 0);
    }

    /// <summary>
    /// Waits for the dice on the active table to stop, then reads every awake die on that table
    /// group by group, shows the result through guitext.total and, after a real roll, adds it to
    /// history; the routine ends by waking every die on the table.
    /// </summary>
    private IEnumerator Results()
    {
        guitext.total = String.Empty;
        if (!waiting)
        {
            yield return StartCoroutine("Wait");
        }
        else yield return true;
        string rollDetails = String.Empty;
        int total = 0;
        // Groups are taken in Dice.dGroups order; the first semicolon field of each group string
        // labels it in the details.
        for (int i = 0; i < Dice.dGroups.Count; i++)
        {
            string[] dGroup = ((string)Dice.dGroups[i]).Split(';');
            int n = 0;
			List<string> s = new List<string>();
			List<int> v = new List<int>();
            foreach (KeyValuePair<string, RollingDie> rDie in Dice.diceList)
            {
                if ((rDie.Value.grp == i) &&
                    (rDie.Value.tableNum == demo.table)
					&& (!rDie.Value.sleeping))
                {
                    // getVal counts faces from 1, so dv - 1 indexes the face name and value
                    // arrays. A negative reading is rerolled only with useReshake on and the die's
                    // sleep flag clear; otherwise the die is skipped.
                    int dv = rDie.Value.die.getVal;
                    if (dv < 0 && useReshake && !rDie.Value.sleep)
                    {
                        yield return StartCoroutine(Reroll(rDie.Value));
                        dv = rDie.Value.die.getVal;
                    }
                    if (dv > -1)
                    {
						s.Add(Dice.dArray[rDie.Value.type][dv - 1]);
						v.Add(Dice.dValues[rDie.Value.type][dv - 1]);
                        n++;
                    }
                }
            }
            // Groups with no readable die on this table add nothing to the details or the total.
            if (n == 0)
			{
				continue;
			}
			// Two dice in a group labelled X with faces A and B add "2 X: A B, ", while total adds
			// their face values.
			rollDetails += n.ToString() + " " + dGroup[0] + ": " + String.Join(" ", s.ToArray()) + ", ";
			total += v.Sum();
		}
		guitext.total = (showFullInfo ? rollDetails : String.Empty) + (showTotal ? "total " + total : String.Empty);
		if (newRoll)
		{
			newRoll = false;
			// The history line always holds details and total, whatever showFullInfo and showTotal
			// are set to.
			history.Add((showDate ? DateTime.Now.ToString("yyyy-MM-dd HH:mm ") : String.Empty) + rollDetails + "total " + total);
		}
		Dice.unsleepAllDice(demo.table);
    }

  /// <summary>
  /// Kicks the selected die straight up with (0, 30, 0), then hides the menu, which also clears
  /// selname.
  /// </summary>
  public void onRollBtnPressed()
  {
	  Debug.Log("Roll");
	  if (selname != null)
		  GameObject.Find(selname).GetComponent<Die>().kickDie(new Vector3(0, 30, 0));
	  StartCoroutine(crtHideDiceMenu());
  }

  public void onFreezeBtnPressed()
  {
	  if (selname != null)
		  dice.toggleDieFreeze(selname);
	  StartCoroutine(crtHideDiceMenu());
  }

  public void onColorBtnPressed()
  {
	  // Asks the Android side to choose a color for the selected die, passing its name.
	  if (selname != null)
	  jo.Call("setDieColor", selname);
	  StartCoroutine(crtHideDiceMenu());
  }

  /// <summary>
  /// Waits 0.1 s of scaled time, then hides the dice menu and clears selname.
  /// </summary>
  private IEnumerator crtHideDiceMenu()
  {
	  yield return new WaitForSeconds(0.1f);
	  dm.hideMenu();
	  selname = null;
  }

    /// <summary>
    /// Expects "dieName;color" and passes both parts to dice.recolorDie; text without a semicolon
    /// throws on the second index.
    /// </summary>
    public void setDieColor(string msg)
    {
        dice.recolorDie(msg.Split(';')[0], msg.Split(';')[1]);
    }
}
