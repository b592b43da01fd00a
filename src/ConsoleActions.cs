/*
 * Runs the game's bottom console. A single MonoBehaviour switches between the inventory,
 * hidden-object, mini-game, dialogue and empty sub-consoles, and also drives the diary icon, the
 * owl hint/skip charge bar, the dialogue sequence and the drop-down thought banner. Apart from
 * Awake and Update, its entry points are Msg listeners registered in OnEnable; callers pass a
 * Hashtable whose "Sender" identifies the requesting window. The Set*Console handlers go through
 * SwitchConsole, which stores the active ConsoleType in Reg under COMMON/ConsoleType, and most
 * later logic reads that value back, including inventory drawing, hint timing and progress saving.
 * Slides are coroutines with named iTween tweens that recheck their direction flags after each
 * wait, so a newer request overrides an older one.
 */
using UnityEngine;
using ObteRia;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class ConsoleActions : MonoBehaviour {

	/// <summary>
	/// Shared slide delay. The inventory waits this long before sliding down, the other
	/// sub-consoles wait it before sliding up, and a found item's flight into a slot takes half of
	/// it.
	/// </summary>
	public const float slideConsoleWaitTime = 0.7f;
	/// <summary>
	/// Duration of every slide tween here: sub-consoles, side borders and the thought banner.
	/// </summary>
	private const	float slideConsoleTime = 0.2f;
	/// <summary>
	/// Fade-in and fade-out times for the inventory name tip.
	/// </summary>
	private const	float invTipsOnTime = 0.05f;
	private const	float invTipsOffTime = 0.05f;
	/// <summary>
	/// BaseWindowControl on this same GameObject, fetched in Awake. It is used for
	/// interface-control lookup, config storage, jump-prepare lists and returning the cursor's
	/// object to the inventory.
	/// </summary>
	private BaseWindowControl _windowControl;

	// thoughts
	private GameObject _planeThoughts;
	private GameObject _textThoughts;

	// diary
	private GameObject _diaryGlow;
	private GameObject _diaryAnchor;
	/// <summary>
	/// Six diary frames named Diary1 to Diary6. Index 0 is the closed book and is the only one
	/// visible at start; the open and close coroutines cross-fade through the frames in order.
	/// </summary>
	private GameObject[] _diaryAnim = new GameObject[6];

	// inventory
	[SerializeField]
	private GameObject[] _inventorySlots = new GameObject[7];
	/// <summary>
	/// Slot index (0-6) of the item currently lifted onto the cursor, or 999 when nothing is
	/// picked. InventoryPick compares against 999 to decide whether a previous pick must be
	/// returned first.
	/// </summary>
	[SerializeField]
	private int _inventoryPicks = 999;	
	/// <summary>
	/// Item names from InventoryMgr. The item on the cursor is stored with a leading '!' so that
	/// DrawInventoryFromList renders it as picked.
	/// </summary>
	[SerializeField]
	private List<string> _inventoryItems = new List<string>();
	/// <summary>
	/// Target Y for items flying into a slot: the first slot's world Y minus WindowMgr.hidePos.y,
	/// taken once in CollectConsoleInventory.
	/// </summary>
	private float _inventorySlotUpY;
	private BaseMasterInterfaceControl _inventoryLeft;
	private BaseMasterInterfaceControl _inventoryRight;
	private Material _keyObjectMat;
	private GameObject _miniGameText;

	//for HO
	[SerializeField]
	private GameObject[] _hoSlots = new GameObject[12];
	/// <summary>
	/// Map from hidden-object name to control, read from the HO window's interwindow hash in
	/// SetHOConsole. UpdateHOConsole reuses it and does nothing while it is null.
	/// </summary>
	private Dictionary<string, HiddenObjectInterfaceControl> _ctrlSet;
	/// <summary>
	/// Window that sent the last accepted Set*Console message. UpdateHOConsole writes its remaining
	/// count back into this window's interwindow hash, and SetMGConsole reads the help text from
	/// its name.
	/// </summary>
	private BaseWindowControl _senderWindowControl;
	/// <summary>
	/// Thought banner size: 1024 wide, 90 high. Half the height, 45, sets both the shown and the
	/// parked positions of the banner.
	/// </summary>
	private Vector2 _sizeThoughts = new Vector2(1024.0f, 90.0f);
	/// <summary>
	/// Original text colour of the HO slots, read from the first slot found. SetFounded restores it
	/// when an item goes back to not found.
	/// </summary>
	private Color	_hoSlotsColor;
	private WindowMgr _windowMgr;
	private GameObject _invTipsPrefab;
	private GameObject _foundTrail;

	// for hint owl's eyes
	private GameObject _hintOwlEye;
	private GameObject _hintTimeBar;
	private GameObject _hintTimeBarAnchor;
	[SerializeField]
	private float skipProgress;	// for skippin mini-games
	private GameObject _hintTrail;
	private GameObject _hintStar;
	private GameObject _hintDust;
	private GameObject _hintTimeBarParticles;
	private GameObject _hintPartInstance;
	private GameObject hintText;
	private BaseMasterInterfaceControl _hint;
	/// <summary>
	/// Saved charge of the hint bar (0 to 1) for the inventory and HO consoles; skipProgress holds
	/// the same for mini-games. SaveProgress writes these values, and ContinueCharge and
	/// SwitchHintSkip resume from them.
	/// </summary>
	[SerializeField]
	private float hintProgress = 1.0f;
	/// <summary>
	/// Seconds a full recharge takes. SelectChargeTime overwrites it each time a charge starts.
	/// </summary>
	[SerializeField]
	private int _hintTime = 60;
	/// <summary>
	/// Seconds for the quick discharge animation and for the owl-eye fade.
	/// </summary>
	private float _hintAnim = 0.2f;
	/// <summary>
	/// Local offsets of the two owl eyes. Stars and hint trails start at these points.
	/// </summary>
	private Vector3[] _hintEyePos = new Vector3[] { new Vector3(-11.5f, 0.0f, -4.0f), new Vector3(11.5f, 0.0f, -5.0f) };
	/// <summary>
	/// Difficulty for which charging was last resumed. It starts at 99, which matches no case, so
	/// the first DifficultyChangeInternal with 0 or 1 always resumes charging.
	/// </summary>
	[SerializeField]
	private int difficulty = 99;
	/// <summary>
	/// True while a hint or skip discharge is running. SaveProgress then stores 0 instead of the
	/// half-animated bar scale; ChargeHintCor clears both flags when the discharge part ends.
	/// </summary>
	private bool _dischargeHint;
	private bool _dischargeSkip;
	/// <summary>
	/// Set when a console switch happens while the pause window is current. The following mini-game
	/// switch then keeps skipProgress instead of resetting it.
	/// </summary>
	private bool _fromPauseToMg;

	// for console border's
	[SerializeField]
	private int _inventoryListPos;
	private GameObject _borderLeft;
	private GameObject _borderRight;
	/// <summary>
	/// Whether the left and right borders are currently moved outward by 194 units.
	/// </summary>
	private bool _borderOut;
	private	Vector3 _borderLeftPos;
	private	Vector3 _borderRightPos;

	// for consoles SubConsole object
	private Dictionary<ConsoleType, SubConsole> _subConsoles;
	private ConsoleType _oldConsoleType;
	#region SubConsole
	/// <summary>
	/// Slide data for one sub-console. The plane moves between upperPos (up) and upperPos.y minus
	/// slideOffset (down). slideUp holds the latest requested direction, and the slide coroutines
	/// compare against it after every wait to drop outdated requests. Every console starts with
	/// slideUp true, so a first request to slide up does nothing.
	/// </summary>
	private class SubConsole {
		public GameObject plane;
		public GameObject title;
		public bool slideUp;
		public Vector3 upperPos;
		public float slideOffset;
		public float slideDownWait;
		public float slideUpWait;
	}
	#endregion SubConsole

	#region Dialogue

	private GameObject _textDlgMessage;
	private GameObject _textDlgNext;
	private GameObject _textDlgSkip;
	/// <summary>
	/// Dialogue lines parsed from StringParameter1 and looked up by the integer _dlgNum. Each value
	/// is a Hashtable with a "String" line name and a "Float" duration; null means no dialogue is
	/// running.
	/// </summary>
	private Hashtable _dlgParams;
	private int _dlgNum;
	private BaseMasterInterfaceControl _nextDialogue;
	private BaseMasterInterfaceControl _skipDialogue;
	private Material _strokeMat;
	/// <summary>
	/// Optional action run on the current window when the dialogue ends, in place of returning to
	/// the previous window.
	/// </summary>
	private string _dlgCallbackAction;
	#endregion Dialogue

	#region MonoBehaviour

	private bool _diaryMsg = false;
	/// <summary>
	/// Blocks re-entry into DiaryBook while its open animation and delayed window show are running.
	/// </summary>
	private bool _diaryOpenInProcess = false;
	/// <summary>
	/// Tip text that Update keeps attached to the cursor; null when no tip is shown.
	/// </summary>
	private GameObject _inventoryTips = null;

	/// <summary>
	/// Listeners given gameObject receive messages aimed at this console; the remaining ones are
	/// global. Each registration has a matching removal in OnDisable, so the two lists must change
	/// together.
	/// </summary>
	void OnEnable() {
		Msg.AddListener(gameObject, "DiaryBook", DiaryBook);
		Msg.AddListener(gameObject, "CloseDiary", CloseDiary);
		Msg.AddListener(gameObject, "InventoryPick", InventoryPick);
		Msg.AddListener(gameObject, "DrawInventory", DrawInventory);
		Msg.AddListener(gameObject, "UpdateHOConsole", UpdateHOConsole);
		Msg.AddListener(gameObject, "SetInvConsole", SetInvConsole);
		Msg.AddListener(gameObject, "SetInvPrepareConsole", SetInvPrepareConsole);
		Msg.AddListener(gameObject, "SetHOConsole", SetHOConsole);
		Msg.AddListener(gameObject, "SetMGConsole", SetMGConsole);
		Msg.AddListener(gameObject, "SetDlgConsole", SetDlgConsole);
		Msg.AddListener(gameObject, "SetNoneConsole", SetNoneConsole);
		Msg.AddListener(gameObject, "ShowHint", ShowHint);
		Msg.AddListener(gameObject, "SlideUpInventory", SlideUpInventory);
		Msg.AddListener(gameObject, "SlideDownInventory", SlideDownInventory);
		Msg.AddListener(gameObject, "InventoryLeft", InventoryLeft);
		Msg.AddListener(gameObject, "InventoryRight", InventoryRight);
		Msg.AddListener(gameObject, "AddFoudedItem", AddFoudedItem);
		Msg.AddListener(gameObject, "ReturnItem", ReturnItem);
		Msg.AddListener(gameObject, "StartDialogue", StartDialogue);
		Msg.AddListener(gameObject, "NextDialogue", NextDialogue);
		Msg.AddListener(gameObject, "DiaryMessage", DiaryMessage);
		Msg.AddListener(gameObject, "SetFromConfig", SetFromConfig);
		Msg.AddListener(gameObject, "ShowThought", ShowThought);
		Msg.AddListener(gameObject, "HideThought", HideThought);
		Msg.AddListener(gameObject, "InventoryTipsOn", InventoryTipsOn);
		Msg.AddListener(gameObject, "InventoryTipsOff", InventoryTipsOff);
		Msg.AddListener(gameObject, "SkipDialogue", SkipDialogue);
		Msg.AddListener(gameObject, "DiaryJumpSync", DiaryJumpSync);
		Msg.AddListener(gameObject, "DifficultyChange", DifficultyChange);
		Msg.AddListener(gameObject, "AddObjectToDiary", AddObjectToDiary);
		Msg.AddListener(gameObject, "ShowGamePause", ShowGamePause);

		// Global messages with no target object.
		Msg.AddListener("FarClick", FarClick);
		Msg.AddListener("Escape", Escape);
		Msg.AddListener("CheatsEnable", CheatsEnable);
		Msg.AddListener("CheatsDisable", CheatsDisable);
		Msg.AddListener("QuickChargeEnable", QuickChargeEnable);
		Msg.AddListener("QuickChargeDisable", QuickChargeDisable);
		Msg.AddListener("PauseEnable", PauseEnable);
		Msg.AddListener("HintTrailOff", HintTrailOff);

	}

	/// <summary>
	/// Mirrors OnEnable one for one.
	/// </summary>
	void OnDisable() {
		Msg.RemoveListener(gameObject, "DiaryBook", DiaryBook);
		Msg.RemoveListener(gameObject, "CloseDiary", CloseDiary);
		Msg.RemoveListener(gameObject, "InventoryPick", InventoryPick);
		Msg.RemoveListener(gameObject, "DrawInventory", DrawInventory);
		Msg.RemoveListener(gameObject, "UpdateHOConsole", UpdateHOConsole);
		Msg.RemoveListener(gameObject, "SetInvConsole", SetInvConsole);
		Msg.RemoveListener(gameObject, "SetInvPrepareConsole", SetInvPrepareConsole);
		Msg.RemoveListener(gameObject, "SetHOConsole", SetHOConsole);
		Msg.RemoveListener(gameObject, "SetMGConsole", SetMGConsole);
		Msg.RemoveListener(gameObject, "SetDlgConsole", SetDlgConsole);
		Msg.RemoveListener(gameObject, "SetNoneConsole", SetNoneConsole);
		Msg.RemoveListener(gameObject, "ShowHint", ShowHint);
		Msg.RemoveListener(gameObject, "SlideUpInventory", SlideUpInventory);
		Msg.RemoveListener(gameObject, "SlideDownInventory", SlideDownInventory);
		Msg.RemoveListener(gameObject, "InventoryLeft", InventoryLeft);
		Msg.RemoveListener(gameObject, "InventoryRight", InventoryRight);
		Msg.RemoveListener(gameObject, "AddFoudedItem", AddFoudedItem);
		Msg.RemoveListener(gameObject, "ReturnItem", ReturnItem);
		Msg.RemoveListener(gameObject, "StartDialogue", StartDialogue);
		Msg.RemoveListener(gameObject, "NextDialogue", NextDialogue);
		Msg.RemoveListener(gameObject, "DiaryMessage", DiaryMessage);
		Msg.RemoveListener(gameObject, "SetFromConfig", SetFromConfig);
		Msg.RemoveListener(gameObject, "ShowThought", ShowThought);
		Msg.RemoveListener(gameObject, "HideThought", HideThought);
		Msg.RemoveListener(gameObject, "InventoryTipsOn", InventoryTipsOn);
		Msg.RemoveListener(gameObject, "InventoryTipsOff", InventoryTipsOff);
		Msg.RemoveListener(gameObject, "SkipDialogue", SkipDialogue);
		Msg.RemoveListener(gameObject, "DiaryJumpSync", DiaryJumpSync);
		Msg.RemoveListener(gameObject, "DifficultyChange", DifficultyChange);
		Msg.RemoveListener(gameObject, "AddObjectToDiary", AddObjectToDiary);
		Msg.RemoveListener(gameObject, "ShowGamePause", ShowGamePause);

		Msg.RemoveListener("FarClick", FarClick);
		Msg.RemoveListener("Escape", Escape);
		Msg.RemoveListener("CheatsEnable", CheatsEnable);
		Msg.RemoveListener("CheatsDisable", CheatsDisable);
		Msg.RemoveListener("QuickChargeEnable", QuickChargeEnable);
		Msg.RemoveListener("QuickChargeDisable", QuickChargeDisable);
		Msg.RemoveListener("PauseEnable", PauseEnable);
		Msg.RemoveListener("HintTrailOff", HintTrailOff);

	}

	void Escape()
	{
		PauseEnable();
	}

	/// <summary>
	/// Only acts during gameplay when no window show is under way. The current window is
	/// deactivated, and the hint charge is paused and saved before the pause window appears. Tips
	/// are hidden and any object on the cursor goes back to the inventory.
	/// </summary>
	private void PauseEnable()
	{
		if (!_windowMgr.showInProgress && WindowMgr.IsGameplay())
		{
			WindowMgr.GetCurrentWindowControl().gameObject.ControlAlive(false);
			PauseCharge();
			BaseWindowControl.HideTips();
			_windowControl.ObjectToInventory();
			_windowMgr.Show("GamePause", false);
		}
	}

	/// <summary>
	/// A click far from any control closes a shown thought banner and drops the cursor's object
	/// back into the inventory. The ShowThought flag only becomes true once the banner has finished
	/// sliding down.
	/// </summary>
	void FarClick()
	{
		if (Reg.Get<bool>("COMMON", "ShowThought"))
		{
			HideThought(null);
		}
		if (Cur.GetPlugObjectName() != string.Empty)
		{
			_windowControl.ObjectToInventory();
		}
	}

	/// <summary>
	/// Recharge(1.0f) gives ChargeHintCor a start of 1, so k is 0 and every tween and wait takes
	/// zero time. The bar jumps to full and the button is re-enabled at once, as long as
	/// SelectChargeTime returns true.
	/// </summary>
	void CheatsEnable()
	{
		Recharge(1.0f);
	}

	/// <summary>
	/// Leaving cheat mode re-applies the player's difficulty. For difficulty 2 that empties and
	/// disables the hint.
	/// </summary>
	void CheatsDisable()
	{
		DifficultyChangeInternal();
	}

	void QuickChargeEnable()
	{
		Recharge(1.0f);
	}

	void QuickChargeDisable()
	{
		Recharge(1.0f);
	}


	/// <summary>
	/// Stops the hint flight and deletes the eye anchors anchor0 and anchor1 created by
	/// AnimationHint; their trail children are destroyed with them.
	/// </summary>
	void HintTrailOff()
	{
		if (_hintOwlEye != null)
		{
			StopCoroutine("AnimationHint");
			for (int i = 0; i < 2; ++i)
			{
				Transform t = _hintOwlEye.transform.FindChild("anchor" + i.ToString());
				if (t != null)
				{
					Destroy(t.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Collect order matters. CollectHint must run before CollectBorders, which re-parents the owl
	/// eye and time-bar anchor onto the right border. _subConsoles must exist before the Collect*
	/// calls add to it. The final SetInvConsole goes through the same handler the message uses,
	/// with this object's parameter hash.
	/// </summary>
	public void Awake() {
		_windowMgr = WindowMgr.GetInstance();
		_windowControl = gameObject.GetComponent<BaseWindowControl>();
		_subConsoles = new Dictionary<ConsoleType, SubConsole>();
		_windowControl.AddJumpPrepare("DiaryBook");
		CollectConsoleDialogue();
		CollectDiaryBook();
		CollectConsoleInventory();
		CollectConsoleHO();
		CollectConsoleMG();
		CollectHint();
		CollectBorders();
		CollectThoughts();
		_foundTrail = Resources.Load("Particles/FoundTrail1") as GameObject;
		_invTipsPrefab = Resources.Load("Texts/InventoryText") as GameObject;
		Hashtable empty = BaseControl.GetEmptyParams(gameObject);
		SetInvConsole(empty);
	}

	/// <summary>
	/// Attaches the diary animation and the Menu control to the left border, and the hint text, owl
	/// eye and time bar to the right border, so that SlideSideConsole moves them all. The borders'
	/// starting positions are stored as their "in" positions.
	/// </summary>
	void CollectBorders() {
		_borderLeft = BaseControl.FindChildGO(gameObject, "border_Left", true);
		GameObject diaryAnimGO = BaseControl.FindChildGO(gameObject, "DiaryAnim", true);
		diaryAnimGO.transform.parent = _borderLeft.transform;
		GameObject menuGO = _windowControl.GetInterfaceControl("Menu").gameObject;
		menuGO.transform.parent = _borderLeft.transform;
		_borderLeftPos = _borderLeft.transform.localPosition;
		_borderRight = BaseControl.FindChildGO(gameObject, "border_Right", true);
		hintText = BaseControl.FindChildGO(gameObject, "Helpers/textHINT", true);
		hintText.transform.parent = _borderRight.transform;
		_hintOwlEye.transform.parent = _borderRight.transform;
		_hintTimeBarAnchor.transform.parent = _borderRight.transform;
		_borderOut = false;
		_borderRightPos = _borderRight.transform.localPosition;
	}

	/// <summary>
	/// Builds a rotation pivot: a new DiaryAnchor at frame 0's position, under the same parent as
	/// the glow, with every frame and the glow moved beneath it. The flashing tweens rotate this
	/// anchor, so all frames tilt together.
	/// </summary>
	void CollectDiaryBook() {
		for (int i = 0; i < _diaryAnim.Length; ++i) {
			_diaryAnim[i] = BaseControl.FindChildGO(gameObject, "DiaryAnim/Diary" + (i + 1), true);
			if (i != 0) {
				_diaryAnim[i].renderer.enabled = false;
			}
		}
		_diaryGlow = BaseControl.FindChildGO(gameObject, "DiaryAnim/Diary_Glow", true);
		_diaryGlow.renderer.enabled = false;
		_diaryAnchor = new GameObject("DiaryAnchor");
		_diaryAnchor.transform.position = _diaryAnim[0].transform.position;
		_diaryAnchor.transform.parent = _diaryGlow.transform.parent;
		for (int i = 0; i < _diaryAnim.Length; ++i) {
			_diaryAnim[i].transform.parent = _diaryAnchor.transform;
		}
		_diaryGlow.transform.parent = _diaryAnchor.transform;
	}

	/// <summary>
	/// Sets up the inventory sub-console. Slots, arrows and title are re-parented onto border_Inv
	/// so they slide with it. Unlike the other consoles, it waits slideConsoleWaitTime before
	/// sliding down and slides up without delay.
	/// </summary>
	void CollectConsoleInventory() {

		SubConsole tmpConsole = new SubConsole();
		tmpConsole.plane = BaseControl.FindChildGO(gameObject, "border_Inv", true);
		tmpConsole.upperPos = tmpConsole.plane.transform.localPosition;
		tmpConsole.title = _windowControl.iTextObjects["Helpers/Helpers_x0020_Inventory/textInvTitle"];
		tmpConsole.title.transform.parent = tmpConsole.plane.transform;
		tmpConsole.slideOffset = 83.0f;
		tmpConsole.slideDownWait = slideConsoleWaitTime;
		tmpConsole.slideUpWait = 0.0f;
		tmpConsole.slideUp = true;
		
		_keyObjectMat = Resources.Load("KeyObjects/KeyObject_mat") as Material;
		// Every slot starts with the KeyObject material; DrawInventoryFromList assigns per-slot
		// textures later.
		for (int i = 0; i < _inventorySlots.Length; ++i) {
			_inventorySlots[i] = _windowControl.GetInterfaceControl("Inventory" + (i + 1)).gameObject;
			_inventorySlots[i].renderer.material = _keyObjectMat;
			_inventorySlots[i].transform.parent = tmpConsole.plane.transform;
		}
		_inventorySlotUpY = _inventorySlots[0].transform.position.y - WindowMgr.hidePos.y;
		_inventoryLeft = (BaseMasterInterfaceControl)_windowControl.GetInterfaceControl("InventoryLeft");
		_inventoryLeft.gameObject.transform.parent = tmpConsole.plane.transform;
		// Each state object of the arrow buttons is re-parented as well, so every state moves with
		// the plane.
		foreach (InterfaceState ins in _inventoryLeft.iObjects.Keys) {
			_inventoryLeft.iObjects[ins].transform.parent = tmpConsole.plane.transform;
		}
		_inventoryRight = (BaseMasterInterfaceControl)_windowControl.GetInterfaceControl("InventoryRight");
		_inventoryRight.gameObject.transform.parent = tmpConsole.plane.transform;
		foreach (InterfaceState ins in _inventoryRight.iObjects.Keys) {
			_inventoryRight.iObjects[ins].transform.parent = tmpConsole.plane.transform;
		}
		_inventoryListPos = 0;
		
		_subConsoles.Add(ConsoleType.Inventory, tmpConsole);
	}

	/// <summary>
	/// Slots textHO1 to textHO12 are looked up one by one, and missing ones stay null. The first
	/// one found supplies the default text colour.
	/// </summary>
	void CollectConsoleHO() {

		SubConsole tmpConsole = new SubConsole();
		tmpConsole.plane = BaseControl.FindChildGO(gameObject, "border_HO", true);
		tmpConsole.upperPos = tmpConsole.plane.transform.localPosition;
		tmpConsole.title = BaseControl.FindChildGO(gameObject, "Helpers/Helpers_HO/textCount", true);
		tmpConsole.title.transform.parent = tmpConsole.plane.transform;
		tmpConsole.slideOffset = 83.0f;
		tmpConsole.slideDownWait = 0.0f;
		tmpConsole.slideUpWait = slideConsoleWaitTime;
		tmpConsole.slideUp = true;

		_strokeMat = Resources.Load("Particles/Materials/Stroke") as Material;
		bool readHoSlotsColor = true;
		for (int i = 0; i < _hoSlots.Length; ++i) {
			_hoSlots[i] = BaseControl.FindChildGO(gameObject, "Helpers/Helpers_HO/textHO" + (i + 1), true);
			if (_hoSlots[i] != null) {
				if (readHoSlotsColor) {
					_hoSlotsColor = _hoSlots[i].SpriteTextGetVertexColor();
					readHoSlotsColor = false;
				}
				_hoSlots[i].renderer.enabled = false;
				_hoSlots[i].transform.parent = tmpConsole.plane.transform;
			}
		}

		_subConsoles.Add(ConsoleType.HiddenObject, tmpConsole);
	}

	/// <summary>
	/// Mini-game console with a title and a help message; SetMGConsole sets the help text per
	/// mini-game window.
	/// </summary>
	void CollectConsoleMG() {

		SubConsole tmpConsole = new SubConsole();
		tmpConsole.plane = BaseControl.FindChildGO(gameObject, "border_MiniGame", true);
		tmpConsole.upperPos = tmpConsole.plane.transform.localPosition;
		tmpConsole.title = _windowControl.iTextObjects["Helpers/Helpers_x0020_MomiGame/textHELP"];
		tmpConsole.title.transform.parent = tmpConsole.plane.transform;
		tmpConsole.slideOffset = 83.0f;
		tmpConsole.slideDownWait = 0.0f;
		tmpConsole.slideUpWait = slideConsoleWaitTime;
		tmpConsole.slideUp = true;

		_miniGameText = BaseControl.FindChildGO(gameObject, "Helpers/Helpers_x0020_MomiGame/textMessage", true);
		_miniGameText.transform.parent = tmpConsole.plane.transform;

		_subConsoles.Add(ConsoleType.MiniGame, tmpConsole);
	}

	/// <summary>
	/// The dialogue console slides by 166, twice the 83 used by the others. The skip text is not
	/// re-parented; its z is set 5 below the NextDialogue button's z.
	/// </summary>
	void CollectConsoleDialogue() {
		SubConsole tmpConsole = new SubConsole();
		tmpConsole.plane = BaseControl.FindChildGO(gameObject, "border_Dialogue", true);
		tmpConsole.upperPos = tmpConsole.plane.transform.localPosition;
		tmpConsole.slideOffset = 166.0f;
		tmpConsole.slideDownWait = 0.0f;
		tmpConsole.slideUpWait = slideConsoleWaitTime;
		tmpConsole.slideUp = true;

		_nextDialogue = (BaseMasterInterfaceControl)_windowControl.GetInterfaceControl("NextDialogue");
		_textDlgMessage = BaseControl.FindChildGO(gameObject, "Helpers/Helpers_Dlg/textDlgMessage", true);
		_textDlgMessage.transform.parent = tmpConsole.plane.transform;
		_textDlgSkip = BaseControl.FindChildGO(gameObject, "Helpers/Helpers_Dlg/textDlgSkip", true);
		_textDlgSkip.transform.position = Sprt.ReplaceZ(_textDlgSkip.transform.position, _nextDialogue.gameObject.transform.position.z - 5.0f);
		_skipDialogue = (BaseMasterInterfaceControl)_windowControl.GetInterfaceControl("SkipDialogue");
		_textDlgNext = BaseControl.FindChildGO(gameObject, "Helpers/Helpers_Dlg/textDlgNext", true);
		_textDlgNext.transform.parent = tmpConsole.plane.transform;

		_subConsoles.Add(ConsoleType.Dialogue, tmpConsole);
	}

	/// <summary>
	/// The time bar is scaled through a new anchor placed at the bar's bottom edge (its local
	/// position minus its vertical extent). Scaling the anchor's Y therefore grows the bar upward
	/// from a fixed base.
	/// </summary>
	void CollectHint() {
		_hintOwlEye = BaseControl.FindChildGO(gameObject, "Hint_Owl_Eyes", true);
		_hintOwlEye.renderer.enabled = false;
		_hintTimeBar = BaseControl.FindChildGO(gameObject, "Hint_TimeBar", true);
		_hintTimeBarAnchor = new GameObject("Hint_TimeBarAnchor");
		_hintTimeBarAnchor.transform.parent = _hintTimeBar.transform.parent;
		_hintTimeBarAnchor.transform.localPosition = _hintTimeBar.transform.localPosition - new Vector3(0.0f, _hintTimeBar.renderer.bounds.extents.y, 0.0f);
		_hintTimeBar.transform.parent = _hintTimeBarAnchor.transform;
		
		_hintTrail = (Resources.Load("Particles/HintTrail") as GameObject);
		_hintStar = (Resources.Load("Particles/StarOneHint") as GameObject);
		_hintDust = (Resources.Load("Particles/DustFromEye") as GameObject);
		_hintTimeBarParticles = (Resources.Load("Particles/HintBarLevel") as GameObject);

		// The Hint button; ChargeHintCor, ShowHint and DifficultyChangeInternal switch its
		// interactivity.
		_hint = _windowControl.iInterfaceControls["Hint"] as BaseMasterInterfaceControl;

	}

	/// <summary>
	/// Creates the thought banner at x 512 and y 768 minus 45, i.e. 723, so its top edge sits at
	/// 768. The text is placed 10 units in front of it. The banner starts inactive, with the shared
	/// ShowThought flag false.
	/// </summary>
	void CollectThoughts() {
		Vector3 pos = new Vector3(512.0f, 768.0f - _sizeThoughts.y * 0.5f, gameObject.transform.position.z);
		_planeThoughts = Sprt.Create(pos, _sizeThoughts);
		_planeThoughts.name = "PlaneFieldUp";
		_planeThoughts.transform.parent = gameObject.transform;
		_planeThoughts.transform.localPosition = new Vector3(512.0f, 768.0f - _sizeThoughts.y * 0.5f, 900.0f);
		_planeThoughts.renderer.material = Sprt.backMat;

		GameObject tPrefab = Resources.Load("Texts/BlockText") as GameObject;
		_textThoughts = Instantiate(tPrefab) as GameObject;
		if (_textThoughts != null) {
			_textThoughts.name = "TextFieldUp";
			_textThoughts.transform.parent = _planeThoughts.transform;
			_textThoughts.transform.localPosition = new Vector3(0.0f, 0.0f, -10.0f);
			SpriteTextMesh stm = _textThoughts.GetComponent<SpriteTextMesh>();
			stm.VertexColor = Color.white;
			stm.CharacterSize = 32.0f;
		}

		_planeThoughts.SetActiveRecursively(false);
		Reg.Set<bool>("COMMON", "ShowThought", false);

	}

	/// <summary>
	/// Restores whether the diary had an unread message; if it did, the diary starts flashing
	/// again.
	/// </summary>
	void SetFromConfig(object paramHash) {
		if (_windowControl.iConfig.Contains("Saved")) {
			Hashtable setConfig = (Hashtable)_windowControl.iConfig["Saved"];
			if (setConfig.Contains("DiaryMsgAnim")) {
				_diaryMsg = (bool)setConfig["DiaryMsgAnim"];
			}
		
			if (_diaryMsg) {
				StartDiaryFlashing();
			}
		}
	}

	/// <summary>
	/// Persists _diaryMsg under Saved/DiaryMsgAnim in the window config, creating the Saved table
	/// on first use.
	/// </summary>
	void SaveToConfig() {
		Hashtable setConfig;
		if (_windowControl.iConfig.Contains("Saved")) {
			setConfig = (Hashtable)_windowControl.iConfig["Saved"];			
		} else {
			setConfig = new Hashtable();
			_windowControl.iConfig.Add("Saved", setConfig);
		}
		setConfig.AddEx<bool>("DiaryMsgAnim", _diaryMsg);
		_windowControl.SaveConfig();
	}

	/// <summary>
	/// Rebuilds this window's jump-prepare list. Every entry starting with "Diary" is removed,
	/// DiaryBook is re-added, and the DiaryBook window's own prepares are copied in if that window
	/// exists.
	/// </summary>
	void DiaryJumpSync(object paramHash) {

		List<string> prepLst = _windowControl.GetJumpList();
		foreach (string prepName in prepLst) {
			if (prepName.StartsWith("Diary")) {
				_windowControl.RemoveJumpPrepare(prepName);
			}
		}

		_windowControl.AddJumpPrepare("DiaryBook");
		BaseWindowControl diaryBookCtrl = WindowMgr.GetWindowControl("DiaryBook");
		if (diaryBookCtrl != null) {
			List<string> diaryPrepLst = diaryBookCtrl.GetJumpList();
			foreach (string prepName in diaryPrepLst) {
				_windowControl.AddJumpPrepare(prepName);
			}
		}

	}

	/// <summary>
	/// Opening clears the unread flag, saves it and stops the flashing before the animation runs.
	/// </summary>
	void DiaryBook(object paramHash) {
		if (!_diaryOpenInProcess)
		{
			_diaryOpenInProcess = true;
			if (_diaryMsg) {
				_diaryMsg = false;
				SaveToConfig();
				StopDiaryFlashing();
			}
			StartCoroutine("DiaryBookCor");
		}
	}

	/// <summary>
	/// The open animation (about 0.375 s) runs in parallel. After 0.5 s the DiaryBook window is
	/// shown and the guard is released.
	/// </summary>
	IEnumerator DiaryBookCor() {
		StartCoroutine("DiaryBookOpenCor");
		yield return new WaitForSeconds(0.5f);
		_windowMgr.Show("DiaryBook", false);
		_diaryOpenInProcess = false;

	}

	/// <summary>
	/// Cross-fades from frame i-1 to frame i for i from 1 to 5: fade in, wait 0.025 s, fade out the
	/// previous frame, wait 0.05 s. Five steps take 0.375 s.
	/// </summary>
	IEnumerator DiaryBookOpenCor() {
		float tm = 0.05f;
		for (int i = 1; i < _diaryAnim.Length; ++i) {
			Sprt.FadeShow(_diaryAnim[i], true, 1.0f, tm, false, false);
			yield return new WaitForSeconds(tm * 0.5f);
			Sprt.FadeShow(_diaryAnim[i - 1], false, 1.0f, tm, false, false);
			yield return new WaitForSeconds(tm);
		}
	}

	/// <summary>
	/// Stops the flashing coroutine and its two named rotations, snaps the anchor back to z 0
	/// within 0.005 s and fades the glow out.
	/// </summary>
	void StopDiaryFlashing() {
		StopCoroutine("DiaryFlashingCor");
		iTween.StopByName(_diaryAnchor, "BeginAnimDiaryMessage");
		iTween.StopByName(_diaryAnchor, "RotateAnimDiaryMessage");
		iTween.RotateTo(_diaryAnchor, iTween.Hash("name", "NullAnimDiaryMessage", "z", 0, "easetype", iTween.EaseType.linear, "time", 0.005f));
		Sprt.FadeShow(_diaryGlow, false, 1.0f, 0.1f, false, false);
	}

	/// <summary>
	/// Stops any running flashing first so that only one instance drives the anchor.
	/// </summary>
	void StartDiaryFlashing() {
		StopCoroutine("DiaryFlashingCor");
		StartCoroutine("DiaryFlashingCor");
	}

	void CloseDiary(object paramHash) {
		StartCoroutine("CloseDiaryCor");
	}

	/// <summary>
	/// Reverse of DiaryBookOpenCor: for i from 5 down to 1 it fades frame i-1 in and frame i out,
	/// ending on the closed frame 0.
	/// </summary>
	IEnumerator CloseDiaryCor() {
		float tm = 0.05f;
		for (int i = 5; i > 0; --i) {
			Sprt.FadeShow(_diaryAnim[i - 1], true, 1.0f, tm, false, false);
			yield return new WaitForSeconds(tm * 0.5f);
			Sprt.FadeShow(_diaryAnim[i], false, 1.0f, tm, false, false);
			yield return new WaitForSeconds(tm);
		}
	}


	/// <summary>
	/// StringParameter1 is a two-part string parsed into page and side. Either part may stay empty,
	/// in which case only the sound, flag and flashing steps of DiaryMessageInternal run.
	/// "flashing" defaults to true.
	/// </summary>
	void DiaryMessage(object paramHash) {
		Hashtable hash = paramHash as Hashtable;
		if (hash == null) {
			return;
		}
		bool flashing = BaseControl.ParamFromPairs<bool>(hash, "flashing", true);
		string twoStr = hash["StringParameter1"] as string;
		string page = string.Empty;
		string side = string.Empty;
		if (!string.IsNullOrEmpty(twoStr)) {
			Hashtable twoStrHash = BaseActionsParser.ParseTwoString(twoStr);
			page = twoStrHash["StringParameter1"] as string;
			side = twoStrHash["StringParameter2"] as string;
		}
		BaseControl sender = (BaseControl)hash["Sender"];
		DiaryMessageInternal(page, side, flashing, sender);
	}

	/// <summary>
	/// When both page and side are present, the page goes to shared storage, the DiaryBook window
	/// is asked to add it, and DiaryMessages/page/side is set false and saved. The pen sound always
	/// plays. The unread flag is raised, saved and flashing started only if it was not already set.
	/// The jump list is resynced on every call.
	/// </summary>
	void DiaryMessageInternal(string page, string side, bool flashing = true, BaseControl sender = null) {
		if (!string.IsNullOrEmpty(page) && !string.IsNullOrEmpty(side)) {
			BaseControl.PutToShared(page, side);
			Hashtable hashPar = new Hashtable();
			hashPar.Add("Page", page);
			_windowControl.WaitAndCallToWindow("DiaryBook", "AddPage", hashPar);
			Reg.SetShared<bool>("DiaryMessages", page + "/" + side, false);
			Plr.SaveShared();
			if (Stat.isDebug) {
				string wName = string.Empty;
				string cName = string.Empty;
				if (sender != null) {
					BaseWindowControl senderWindowControl = BaseControl.GetWindowControl(sender);
					cName = sender.iName;
					wName = senderWindowControl.iName;
				}
				string msg = "DiaryMessage (" + page + ", " + side + ") from ctrl [" + cName + "] in window [" + wName + "]";
				if (!flashing)
				{
					msg += " with NO flashing";
				}
				Debug.Log(msg);
			}
		}
		SoundMgr.PlaySound(null, "WritingPen", false, false, 999.0f);	// for diary

		if (!_diaryMsg) {
			_diaryMsg = true;
			SaveToConfig();
			StopCoroutine("CloseDiaryCor");
			if (flashing)
			{
				StartDiaryFlashing();
			}
		}
		Hashtable hash = BaseControl.GetEmptyParams(gameObject);
		BaseWindowControl.CallToWindow(_windowControl.iName, "Console", "DiaryJumpSync", hash);
	}

	/// <summary>
	/// Fades to frame 1 plus the glow over 1 s, then tilts the anchor to -0.005 over 1 s. After
	/// that it rocks the anchor by 0.01 back and forth every 2 s in a ping-pong loop until
	/// StopDiaryFlashing.
	/// </summary>
	IEnumerator DiaryFlashingCor() {
		float tm = 1.0f;
		float angle = 0.005f;
		Sprt.FadeShow(_diaryAnim[1], true, 1.0f, tm, false, false);
		Sprt.FadeShow(_diaryGlow, true, 1.0f, tm, false, false);
		Sprt.FadeShow(_diaryAnim[0], false, 1.0f, tm, false, false);
		yield return new WaitForSeconds(tm);
		iTween.RotateTo(_diaryAnchor, iTween.Hash("name", "BeginAnimDiaryMessage", "z", -angle, "easetype", iTween.EaseType.linear, "time", tm));
		yield return new WaitForSeconds(tm);
		iTween.RotateBy(_diaryAnchor, iTween.Hash("name", "RotateAnimDiaryMessage", "z", angle * 2.0f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.pingPong, "time", tm * 2.0f));
	}

	void AddObjectToDiary(object paramHash) {
		Hashtable prms = paramHash as Hashtable;
		StartCoroutine("AddObjectToDiaryCor", prms);
	}

	/// <summary>
	/// Flies an object into the diary while input is blocked. The message is registered without
	/// flashing, a clone is made and the original hidden, and the clone moves and shrinks to 0.1
	/// over 1 s. At 0.5 s the book opens; at 1 s the clone is destroyed, the book closes and the
	/// sender's callback runs; at 1.5 s the pen sound plays, flashing starts and input is allowed
	/// again.
	/// </summary>
	IEnumerator AddObjectToDiaryCor(Hashtable prms) {
		if (prms == null) {
			yield break;
		}
		GameObject go = prms["Object"] as GameObject;
		if (go == null) {
			if (Stat.isDebug) {
				Debug.LogWarning("paramHash[\"Object\"] in ObjectToDiary for Console is null!");
			}
			yield break;
		}
		string page = prms["StringParameter1"] as string;
		string side = prms["StringParameter2"] as string;
		BaseControl sender = (BaseControl)prms["Sender"];
		Msg.Call("StopInputAllow");

		DiaryMessageInternal(page, side, false, sender);
		yield return null;

		GameObject goClone = (GameObject)Instantiate(go, go.transform.position, go.transform.rotation);
		goClone.name = go.name;
		MeshFilter mf = goClone.GetComponent<MeshFilter>();
		// Reading MeshFilter.mesh gives the clone its own mesh instance, so per-object changes on
		// the clone don't reach the mesh the original uses.
		mf.mesh = mf.mesh;
		Sprt.FadeShow(goClone, true, 1.0f, 0.0f, true, false);
		Sprt.FadeShow(go, false, 1.0f, 0.0f, true, false);

		// Puts the clone 200 units lower in z than the diary anchor, then targets the anchor's x
		// and y at that z.
		goClone.transform.position = Sprt.ReplaceZ(goClone.transform.position, _diaryAnchor.transform.position.z - 200.0f);
		Vector3 pos = Sprt.ReplaceZ(_diaryAnchor.transform.position, goClone.transform.position);
		iTween.MoveTo(goClone, iTween.Hash("position", pos, "easetype", iTween.EaseType.easeOutQuad, "time", 1.0f));
		iTween.ScaleTo(goClone, iTween.Hash("scale", new Vector3(0.1f, 0.1f, 0.1f), "easetype", iTween.EaseType.easeOutQuad, "time", 1.0f));
		yield return new WaitForSeconds(0.5f);

		// Stopping all diary animation first keeps the open and close sequences from overlapping
		// with flashing.
		StopAllDiaryAnim();
		StartCoroutine("DiaryBookOpenCor");
		yield return new WaitForSeconds(0.5f);

		Destroy(goClone);
		StopAllDiaryAnim();
		StartCoroutine("CloseDiaryCor");
		string callbackAction = prms["CallbackAction"] as string;
		if (!string.IsNullOrEmpty(callbackAction) && sender != null) {
			BaseWindowControl senderWindow = BaseControl.GetWindowControl(sender);
			senderWindow.CallAction(callbackAction);
		}

		yield return new WaitForSeconds(0.5f);
		StopAllDiaryAnim();
		SoundMgr.PlaySound(null, "WritingPen", false, false, 999.0f);
		StartDiaryFlashing();
		Msg.Call("StartInputAllow");
	}

	void StopAllDiaryAnim() {
		StopDiaryFlashing();
		StopCoroutine("CloseDiaryCor");
		StopCoroutine("DiaryBookOpenCor");
	}


	/// <summary>
	/// Keeps a shown inventory tip 10 units above the cursor and 2 units further in z every frame.
	/// </summary>
	void Update() {
		if (_inventoryTips != null) {
			_inventoryTips.transform.position = Cur.worldPos + new Vector3(0.0f, 10.0f, 2.0f);
		}
	}

	/// <summary>
	/// The message carries a 1-based slot number; n becomes the slot index and item the list index.
	/// Example: slot 3 with _inventoryListPos 4 gives n 2 and item 6.
	/// </summary>
	void InventoryPick(object paramHash) {
		int n = BaseActionsParser.ParseIntFromHash(paramHash as Hashtable) - 1;

		int item = n + _inventoryListPos;
		if (item < _inventoryItems.Count && item >= 0) {
			GameObject go = _inventorySlots[n];
			if (go != null) {
				// The clone gets its own mesh and material instances, because reading .mesh and
				// .material creates them. It can then be changed while the slot stays as it is.
				GameObject goClone = Sprt.SafeCopy(go, true);
				goClone.transform.parent = gameObject.transform;
				MeshFilter mf = goClone.GetComponent<MeshFilter>();
				mf.mesh = mf.mesh;
				goClone.renderer.material = goClone.renderer.material;
				string iName = _inventoryItems[item];
				goClone.name = iName;
				// A previous pick is returned to the inventory and the list reloaded before the
				// new item is marked.
				if (_inventoryPicks != 999) {
					_windowControl.ObjectToInventory();
					List<string> ts = InventoryMgr.GetObjectList();
					_inventoryItems.Clear();
					_inventoryItems = ts;
				}
				goClone.transform.localPosition = Sprt.ReplaceZ(goClone.transform.localPosition, 5.0f);
				Cur.PlugObject(goClone);
				Msg.Call("FarClickPlainEnable");
				// Records the slot and prefixes the entry with '!' so that the redraw shows it as
				// picked.
				_inventoryPicks = n;
				_inventoryItems[item] = "!" + iName;
				DrawInventoryFromList(_inventoryItems, _inventoryListPos);
			}
		} else {
			// A click past the end of the list cancels any pick and returns the cursor's object.
			_inventoryPicks = 999;
			_windowControl.ObjectToInventory();
			DrawInventory(null);
		}
	}

	/// <summary>
	/// Scrolls one item left, or six in cheat mode, never below 0.
	/// </summary>
	void InventoryLeft(object paramHash) {
		if (_inventoryListPos > 0)
		{
			if (Reg.GetCheatMode())
			{
				_inventoryListPos -= 6;
				if (_inventoryListPos < 0)
				{
					_inventoryListPos = 0;
				}
			} else {
				_inventoryListPos--;
			}
			DrawInventory(null);
		}
	}

	/// <summary>
	/// The list is reloaded first so that max, the largest left position, reflects the current
	/// count. Example: 15 items gives max 8; from position 5 a cheat step of 6 reaches 11 and is
	/// clamped to 8.
	/// </summary>
	void InventoryRight(object paramHash) {
		List<string> temp = InventoryMgr.GetObjectList();
		_inventoryItems.Clear();
		_inventoryItems = temp;
		int max = _inventoryItems.Count - 7;
		if (_inventoryListPos < max)
		{
			if (Reg.GetCheatMode())
			{
				_inventoryListPos += 6;
				if (_inventoryListPos > max)
				{
					_inventoryListPos = max;
				}			
			} else {
				_inventoryListPos++;
			}
			DrawInventoryFromList(_inventoryItems, _inventoryListPos);
		}
	}

	/// <summary>
	/// Reloads the list from InventoryMgr and redraws at the current scroll position.
	/// </summary>
	void DrawInventory(object paramHash) {
		List<string> temp = InventoryMgr.GetObjectList();
		_inventoryItems.Clear();
		_inventoryItems = temp;
		DrawInventoryFromList(_inventoryItems, _inventoryListPos);
	}

	/// <summary>
	/// Does nothing unless the inventory console is active. Before drawing, the entry named by
	/// FoundedItemsList in shared data is removed from the list.
	/// </summary>
	void DrawInventoryFromList(List<string> lst, int leftPos) {
		ConsoleType ct = Reg.Get<ConsoleType>("COMMON", "ConsoleType");
		if (ct == ConsoleType.Inventory) {
			string foundedItem = BaseWindowControl.GetActionFromShared("FoundedItemsList", false);
			if (!string.IsNullOrEmpty(foundedItem) && lst.Contains(foundedItem)) {
				lst.Remove(foundedItem);
			}
			
			// Clamps leftPos so that the window of seven slots is filled when possible. Example:
			// with 10 items and leftPos 5 only 5 would show, so leftPos becomes 3; with 6 items
			// leftPos becomes 0.
			int max = lst.Count;
			if (max <= 7) {
				leftPos = 0;
			}
			if (max > 7 && (max - leftPos) < 7) {
				leftPos = max - 7;
			}
			if (leftPos < 0) {
				leftPos = 0;
			}
			_inventoryListPos = leftPos;
			// The right arrow is active only when more than seven items remain from leftPos, and
			// the left arrow only when leftPos is above 0.
			if ((max - leftPos) > 7) {
				_inventoryRight.ChangeEnabled(true, true, false, true, true);
			} else {
				_inventoryRight.ChangeEnabled(false, false, false, true, true);
			}
			if (leftPos > 0) {
				_inventoryLeft.ChangeEnabled(true, true, false, true, true);
			} else {
				_inventoryLeft.ChangeEnabled(false, false, false, true, true);
			}

			int maxItem = max;
			if (maxItem > 7) {
				maxItem = 7;
			}
			char[] delim = new char[] { '!' };
			for (int i = 0; i < maxItem; ++i) {
				int lp = i + leftPos;
				if (lp < max && lp >= 0) {
					string objName = lst[i + leftPos];
					// A '!' entry is the picked item. Its texture is loaded from the name without
					// the '!', and its slot is enabled with the second flag false instead of true.
					if (objName.StartsWith("!")) {
						string[] objNameArr = objName.Split(delim, System.StringSplitOptions.RemoveEmptyEntries);
						_inventorySlots[i].renderer.material = _keyObjectMat;
						_inventorySlots[i].renderer.material.mainTexture = Resources.Load("KeyObjects/" + objNameArr[0]) as Texture2D;
						_inventorySlots[i].GetControl<BaseMasterInterfaceControl>().ChangeEnabled(true, false, false, true, true);

						// dirty trick to force texture load
						Sprt.FadeShow(_inventorySlots[i], true, 0.5f, 0.1f, false, true);

					} else {
						_inventorySlots[i].renderer.material = _keyObjectMat;
						_inventorySlots[i].renderer.material.mainTexture = Resources.Load("KeyObjects/" + objName) as Texture2D;
						_inventorySlots[i].GetControl<BaseMasterInterfaceControl>().ChangeEnabled(true, true, false, true, true);
					}
				} else {
					if (Stat.isDebug) {
						Debug.LogWarning("DrawInventoryFromList trying draw item with index out of range");
					}
				}
			}

			// Slots past the last shown item lose their material and are hidden.
			for (int i = maxItem; i < _inventorySlots.Length; ++i) {
				_inventorySlots[i].renderer.material = null;
				_inventorySlots[i].renderer.enabled = false;
			}
		}
	}

	/// <summary>
	/// Shows the localized KeyObjects name of the hovered item in a child InvTips text, created on
	/// first hover and reused afterwards; Update then moves it with the cursor.
	/// </summary>
	void InventoryTipsOn(object paramHash) {
		int n = BaseActionsParser.ParseIntFromHash(paramHash as Hashtable) - 1;
		int item = n + _inventoryListPos;

		if (item < _inventoryItems.Count && item >= 0) {
			GameObject go = _inventorySlots[n];
			if (go != null && _invTipsPrefab != null) {
				GameObject goText = BaseControl.FindChildGO(go, "InvTips", false);
				if (goText == null) {
					goText = (GameObject)Instantiate(_invTipsPrefab);
					goText.name = "InvTips";
					goText.transform.parent = go.transform;
				}
				string itemName = Reg.GetText("KeyObjects", _inventoryItems[item]);
				goText.SpriteTextSet(itemName);
				Sprt.FadeShow(goText, true, 1.0f, invTipsOnTime, true, false);
				_inventoryTips = goText;
			}
		}
	}
	
	/// <summary>
	/// Stops Update from moving the tip, then fades the slot's InvTips text out.
	/// </summary>
	void InventoryTipsOff(object paramHash) {
		_inventoryTips = null;
		int n = BaseActionsParser.ParseIntFromHash(paramHash as Hashtable) - 1;
		GameObject go = _inventorySlots[n];
		if (go != null) {
			GameObject goText = BaseControl.FindChildGO(go, "InvTips", false);
			Sprt.FadeShow(goText, false, 1.0f, invTipsOffTime, true, false);
		}
	}

	/// <summary>
	/// The Sender must be a BaseWindowControl whose interwindow hash holds the item under
	/// ItemToInventory.
	/// </summary>
	void AddFoudedItem(object paramHash) {
		Hashtable prms = paramHash as Hashtable;
		if (prms == null) {
			return;
		}
		BaseWindowControl sender = prms["Sender"] as BaseWindowControl;
		if (sender == null) {
			return;
		}
		GameObject go = sender.iInterwindowHash["ItemToInventory"] as GameObject;
		if (go == null) {
			if (Stat.isDebug) {
				Debug.LogError("AddFoudedItem. Not found [ItemToInventory] in interwindow hash");
			}
			return;
		}
		StartCoroutine(AddFoundedItemCor(go));
	}

	/// <summary>
	/// Picks the visible slot the item will land in, using index 0 if the item is not in the list.
	/// An index left of the window scrolls the window to the item; an index past slot 6 scrolls so
	/// the item lands in the last slot. Example: list position 3 and item at 12 give idx 9, so idx
	/// becomes 6 and the list position 6.
	/// </summary>
	IEnumerator AddFoundedItemCor(GameObject itemToInventory) {
		List<string> items = InventoryMgr.GetObjectList();
		int idxInList = items.IndexOf(itemToInventory.name);
		if (idxInList == -1) {
			idxInList = 0;
			if (Stat.isDebug) {
				Debug.LogError("Object [" + itemToInventory.name + "] not added to inventory");
			}
		}
		int idx = idxInList - _inventoryListPos;
		if (idx < 0) {
			idx = 0;
			_inventoryListPos = idxInList;
		}
		if (idx > _inventorySlots.Length - 1) {
			idx = _inventorySlots.Length - 1;
			_inventoryListPos = idxInList - 6;
		}
		// The item is placed 10 units in front of the slot in z and aimed at the slot's x, the
		// stored up Y and the centre of the slot mesh's bounds.
		itemToInventory.transform.position = Sprt.ReplaceZ(itemToInventory.transform.position, _inventorySlots[idx].transform.position.z - 10.0f);
		Vector3 pos = Sprt.ReplaceZ(_inventorySlots[idx].transform.position, itemToInventory.transform.position);
		pos.y = _inventorySlotUpY;
		MeshFilter mf = _inventorySlots[idx].GetComponent<MeshFilter>();
		pos += mf.sharedMesh.bounds.center;

		// Slides the inventory up while the item moves and halves its scale over half of
		// slideDownWait (0.35 s). The item is destroyed once the full 0.7 s have passed.
		StartCoroutine(SlideConsole(ConsoleType.Inventory, true));

		itemToInventory.active = true;
		iTween.MoveTo(itemToInventory, iTween.Hash("position", pos, "easetype", iTween.EaseType.linear, "time", _subConsoles[ConsoleType.Inventory].slideDownWait * 0.5f));
		iTween.ScaleTo(itemToInventory, iTween.Hash("scale", itemToInventory.transform.localScale * 0.5f, "easetype", iTween.EaseType.linear, "time", _subConsoles[ConsoleType.Inventory].slideDownWait * 0.5f));
		
		yield return new WaitForSeconds(_subConsoles[ConsoleType.Inventory].slideDownWait);
		Destroy(itemToInventory);
	}

	/// <summary>
	/// Plain far-click is turned off before the item flies back.
	/// </summary>
	void ReturnItem(object paramHash) {
		Hashtable prms = paramHash as Hashtable;
		if (prms == null) {
			return;
		}
		Msg.Call("FarClickPlainDisable");
		GameObject go = prms["ItemToInventory"] as GameObject;
		if (go == null) {
			if (Stat.isDebug) {
				Debug.LogError("ReturnItem. Not found [ItemToInventory] in parameters hash");
			}
			return;
		}
		StartCoroutine(ReturnItemCor(go));
	}

	/// <summary>
	/// Animates only when the inventory console is active; otherwise the item is destroyed after
	/// 0.1 s. Slot choice uses the same clamping as AddFoundedItemCor, and the list is redrawn once
	/// the 0.35 s move ends.
	/// </summary>
	IEnumerator ReturnItemCor(GameObject itemToInventory) {
		ConsoleType ctype = Reg.Get<ConsoleType>("COMMON", "ConsoleType");
		if (ctype == ConsoleType.Inventory) {
			List<string> items = InventoryMgr.GetObjectList();
			int idxInList = items.IndexOf(itemToInventory.name);
			int idx = idxInList - _inventoryListPos;
			if (idx < 0) {
				idx = 0;
				_inventoryListPos = idxInList;
			}
			if (idx > _inventorySlots.Length - 1) {
				idx = _inventorySlots.Length - 1;
				_inventoryListPos = idxInList - 6;
			}

			Vector3 pos = Sprt.ReplaceZ(_inventorySlots[idx].transform.position, itemToInventory.transform.position);
			pos.y = _inventorySlotUpY;

			StartCoroutine(SlideConsole(ConsoleType.Inventory, true));
			
			itemToInventory.active = true;
			float tweenTime = _subConsoles[ConsoleType.Inventory].slideDownWait * 0.5f; 
			iTween.MoveTo(itemToInventory, iTween.Hash("position", pos, "easetype", iTween.EaseType.linear, "time", tweenTime));

			yield return new WaitForSeconds(tweenTime);
			Destroy(itemToInventory, 0.1f);
			DrawInventory(null);
		} else {
			Destroy(itemToInventory, 0.1f);
		}
	}

	void ShowGamePause(object paramHash) {
		PauseEnable();
	}

	// SubConsole switch functions
	void SwitchConsole(ConsoleType consoleType) {
		// Exactly one flag ends up true for the requested type.
		bool invEnable = false;
		bool hoEnable = false;
		bool mgEnable = false;
		bool dlgEnable = false;
		bool noneEnable = false;

		switch (consoleType) {
		case ConsoleType.Inventory:		invEnable = true;		break;
		case ConsoleType.HiddenObject:	hoEnable = true;		break;
		case ConsoleType.MiniGame:		mgEnable = true;		break;
		case ConsoleType.Dialogue:		dlgEnable = true;		break;
		case ConsoleType.None:			noneEnable = true;		break;
		}
		// The previous type is kept for SwitchHintSkip. The new type is stored in Reg before any
		// sub-switch runs, because hint timing and drawing read it from Reg.
		_oldConsoleType = Reg.Get<ConsoleType>("COMMON", "ConsoleType");
		Reg.Set<ConsoleType>("COMMON", "ConsoleType", consoleType);
		SwitchNoneConsole(noneEnable);
		SwitchInvConsole(invEnable);
		SwitchHOConsole(hoEnable);
		SwitchMGConsole(mgEnable);
		SwitchDlgConsole(dlgEnable);
		SwitchHintSkip(consoleType);
	}

	/// <summary>
	/// The empty console moves the side borders out; any other type moves them in.
	/// </summary>
	void SwitchNoneConsole(bool noneEnable) {
		StartCoroutine(SlideSideConsole(noneEnable));
	}

	/// <summary>
	/// Shows or hides the mini-game texts and plane, then requests a slide down. SetMGConsole
	/// follows with a slide up for the chosen console, and the rechecks in SlideConsole let the
	/// later request win.
	/// </summary>
	void SwitchMGConsole(bool mgEnable) {
		BaseMasterInterfaceControl plCtrl = _subConsoles[ConsoleType.MiniGame].plane.GetControl<BaseMasterInterfaceControl>();
		plCtrl.ChangeEnabledStateGO(_miniGameText, mgEnable, 0.1f);
		plCtrl.ChangeEnabledStateGO(_subConsoles[ConsoleType.MiniGame].title, mgEnable, 0.1f);
		plCtrl.ChangeEnabled(mgEnable, mgEnable, false, true, true);
		StartCoroutine(SlideConsole(ConsoleType.MiniGame, false));
	}

	void SwitchDlgConsole(bool dlgEnable) {
		BaseMasterInterfaceControl plCtrl = _subConsoles[ConsoleType.Dialogue].plane.GetControl<BaseMasterInterfaceControl>();
		plCtrl.ChangeEnabledStateGO(_textDlgMessage, dlgEnable, 0.1f);
		plCtrl.ChangeEnabledStateGO(_textDlgNext, dlgEnable, 0.1f);
		plCtrl.ChangeEnabled(dlgEnable, dlgEnable, false, true, true);

		_skipDialogue.ChangeEnabled(dlgEnable, dlgEnable, false, true, true);
		_nextDialogue.ChangeEnabled(dlgEnable, dlgEnable, false, true, true);
		StartCoroutine(SlideConsole(ConsoleType.Dialogue, false));
	}


	/// <summary>
	/// Same pattern for all twelve HO slots and the count title.
	/// </summary>
	void SwitchHOConsole(bool hoEnable) {
		BaseMasterInterfaceControl plCtrl = _subConsoles[ConsoleType.HiddenObject].plane.GetControl<BaseMasterInterfaceControl>();
		for (int i = 0; i < _hoSlots.Length; i++) {
			plCtrl.ChangeEnabledStateGO(_hoSlots[i], hoEnable, 0.1f);
		}
		plCtrl.ChangeEnabledStateGO(_subConsoles[ConsoleType.HiddenObject].title, hoEnable, 0.1f);
		plCtrl.ChangeEnabled(hoEnable, hoEnable, false, true, true);
		
		StartCoroutine(SlideConsole(ConsoleType.HiddenObject, false));
	}

	/// <summary>
	/// Disabling also disables the slots and arrows; enabling leaves them for DrawInventoryFromList
	/// to set.
	/// </summary>
	void SwitchInvConsole(bool invEnable) {
		BaseMasterInterfaceControl plCtrl = _subConsoles[ConsoleType.Inventory].plane.GetControl<BaseMasterInterfaceControl>();
		if (!invEnable) {
			for (int i = 0; i < _inventorySlots.Length; ++i) {
				BaseMasterInterfaceControl slCtrl = _inventorySlots[i].GetControl<BaseMasterInterfaceControl>();
				slCtrl.ChangeEnabled(invEnable, invEnable, false, true, true);
			}
			_inventoryLeft.ChangeEnabled(invEnable, invEnable, false, true, true);
			_inventoryRight.ChangeEnabled(invEnable, invEnable, false, true, true);
		}
		plCtrl.ChangeEnabledStateGO(_subConsoles[ConsoleType.Inventory].title, invEnable, 0.1f);
		plCtrl.ChangeEnabled(invEnable, invEnable, false, true, true);
	}

	/// <summary>
	/// Every Set*Console handler needs a Sender that resolves to a window control and remembers it
	/// in _senderWindowControl before switching.
	/// </summary>
	void SetInvConsole(object paramHash) {
		Hashtable hash = paramHash as Hashtable;
		if (hash == null) {
			return;
		}
		BaseControl sender = hash["Sender"] as BaseControl;
		_senderWindowControl = BaseControl.GetWindowControl(sender);
		if (_senderWindowControl == null) {
			return;
		}

		SwitchConsole(ConsoleType.Inventory);
		DrawInventory(null);
		StartCoroutine(SlideSideConsole(false));
		StartCoroutine(SlideConsole(ConsoleType.Inventory, false));
	}

	void SetNoneConsole(object paramHash) {
		Hashtable hash = paramHash as Hashtable;
		if (hash == null) {
			return;
		}
		BaseControl sender = hash["Sender"] as BaseControl;
		_senderWindowControl = BaseControl.GetWindowControl(sender);
		if (_senderWindowControl == null) {
			return;
		}
		
		SwitchConsole(ConsoleType.None);
		StartCoroutine(SlideSideConsole(true));
	}

	void SetInvPrepareConsole(object paramHash) {
		Hashtable hash = paramHash as Hashtable;
		if (hash == null) {
			return;
		}
		BaseControl sender = hash["Sender"] as BaseControl;
		_senderWindowControl = BaseControl.GetWindowControl(sender);
		if (_senderWindowControl == null) {
			return;
		}
		
		SwitchConsole(ConsoleType.Inventory);
		StartCoroutine(SlideSideConsole(false));
		StartCoroutine(SlideConsole(ConsoleType.Inventory, false));
	}

	void SetMGConsole(object paramHash) {
		Hashtable hash = paramHash as Hashtable;
		if (hash == null) {
			return;
		}
		BaseControl sender = hash["Sender"] as BaseControl;
		_senderWindowControl = BaseControl.GetWindowControl(sender);
		if (_senderWindowControl == null) {
			return;
		}

		SwitchConsole(ConsoleType.MiniGame);
		// The help text comes from the sender window's localized Help entry.
		_miniGameText.SpriteTextSet(Reg.GetText(_senderWindowControl.iName, "Help"));
		StartCoroutine(SlideSideConsole(false));
		StartCoroutine(SlideConsole(ConsoleType.MiniGame, true));
	}

	void SetHOConsole(object paramHash) {
		Hashtable hash = paramHash as Hashtable;
		if (hash == null) {
			return;
		}
		BaseControl sender = hash["Sender"] as BaseControl;
		_senderWindowControl = BaseControl.GetWindowControl(sender);
		if (_senderWindowControl == null) {
			return;
		}
		// The HO window must publish its control set under HOControlSet; without it the console is
		// not switched.
		_ctrlSet = _senderWindowControl.iInterwindowHash["HOControlSet"] as Dictionary<string, HiddenObjectInterfaceControl>;
		if (_ctrlSet == null) {
			if (Stat.isDebug) {
				Debug.LogError("SetHOConsole. Not found HOControlSet in interwindow hash");
			}
			return;
		}
		SwitchConsole(ConsoleType.HiddenObject);

		// Fills slots in the dictionary's enumeration order, links each control to its slot and to
		// the found trail, and counts unfound items for the title.
		int i = 0;
		int c = 0;
		foreach (string s in _ctrlSet.Keys) {
			HiddenObjectInterfaceControl ctrl = _ctrlSet[s];
			GameObject go = _hoSlots[i];
			go.SpriteTextSet(Reg.GetText(_senderWindowControl.iName, s));
			SetFounded(go, ctrl.finded);
			ctrl.consoleItem = go;
			ctrl.foundTrail = _foundTrail;
			if (!ctrl.finded) {
				c++;
			}
			i++;
		}
		_subConsoles[ConsoleType.HiddenObject].title.SpriteTextSet(c.ToString());

		StartCoroutine(SlideSideConsole(false));
		StartCoroutine(SlideConsole(ConsoleType.HiddenObject, true));
	}

	void SetDlgConsole(object paramHash) {
		Hashtable hash = paramHash as Hashtable;
		if (hash == null) {
			return;
		}
		BaseControl sender = hash["Sender"] as BaseControl;
		_senderWindowControl = BaseControl.GetWindowControl(sender);
		if (_senderWindowControl == null) {
			return;
		}
		
		SwitchConsole(ConsoleType.Dialogue);
		StartCoroutine(SlideSideConsole(true));
		StartCoroutine(SlideConsole(ConsoleType.Dialogue, true));
	}

	/// <summary>
	/// Returns at once when the console already has the requested direction. Otherwise it records
	/// the direction, waits that direction's delay, and gives up if a later call has changed it
	/// meanwhile. After stopping the running slide tween it waits a frame and checks once more
	/// before moving.
	/// </summary>
	IEnumerator SlideConsole(ConsoleType consoleType, bool slideUp) {
		if (_subConsoles[consoleType].slideUp == slideUp) {
			yield break;
		}
		_subConsoles[consoleType].slideUp = slideUp;
		if (!slideUp) {
			if (_subConsoles[consoleType].slideDownWait > 0.0f)	{
				yield return new WaitForSeconds(_subConsoles[consoleType].slideDownWait);
			}
		} else {
			if (_subConsoles[consoleType].slideUpWait > 0.0f)	{
				yield return new WaitForSeconds(_subConsoles[consoleType].slideUpWait);
			}
		}
		if (slideUp != _subConsoles[consoleType].slideUp) {
			yield break;
		}
		iTween.StopByName(_subConsoles[consoleType].plane, "SlideConsole");
		yield return null;
		if (slideUp == _subConsoles[consoleType].slideUp) {
			Vector3 pos = _subConsoles[consoleType].upperPos;
			if (!slideUp) {
				pos.y = pos.y - _subConsoles[consoleType].slideOffset;
			} else {
				// The slide-up sound plays only when the plane starts exactly at its down
				// position.
				if (_subConsoles[consoleType].plane.transform.localPosition.y == (pos.y - _subConsoles[consoleType].slideOffset)) {
					SoundMgr.PlaySound(null, "ConsoleSlideUp", false, false, 999.0f);
				}
			}
			// The tween is named "SlideConsole"; StopByName above relies on this name to cancel a
			// slide still running on the same plane.
			iTween.MoveTo(_subConsoles[consoleType].plane, iTween.Hash(
				"name","SlideConsole",
				"time", slideConsoleTime,
				"islocal", true,
				"position", pos,
				"easetype", "linear"));
		}
	}

	/// <summary>
	/// When sliding out, moves both borders 194 units outward (left border to smaller x, right
	/// border to larger); otherwise moves them back to their stored positions. The direction is
	/// checked again after the one-frame wait.
	/// </summary>
	IEnumerator SlideSideConsole(bool slideOut) {
		bool brdOut = slideOut;
		if (brdOut != _borderOut) {
			iTween.StopByName(_borderLeft, "SlideConsole");
			iTween.StopByName(_borderRight, "SlideConsole");
			yield return null;
			if (brdOut != _borderOut) {
				Vector3 blPos = _borderLeftPos;
				if (brdOut) {
					blPos.x = blPos.x - 194.0f;
				}
				Vector3 brPos = _borderRightPos;
				if (brdOut) {
					brPos.x = brPos.x + 194.0f;
				}
				iTween.MoveTo(_borderLeft, iTween.Hash(
					"name","SlideConsole",
					"time", slideConsoleTime,
					"islocal", true,
					"position", blPos,
					"easetype", "linear"));
				iTween.MoveTo(_borderRight, iTween.Hash(
					"name","SlideConsole",
					"time", slideConsoleTime,
					"islocal", true,
					"position", brPos,
					"easetype", "linear"));
				_borderOut = brdOut;
			}
		}
	}

	/// <summary>
	/// Instant version of SlideConsole with no tween or wait. For the dialogue console it also
	/// snaps the borders out when going up and back in when going down.
	/// </summary>
	void QuickSlideConsole(ConsoleType consoleType, bool slideUp) {
		if (_subConsoles[consoleType].slideUp == slideUp) {
			return;
		}
		_subConsoles[consoleType].slideUp = slideUp;
		if (consoleType == ConsoleType.Dialogue) {
			if (slideUp != _borderOut) {
				Vector3 blPos = _borderLeftPos;
				if (slideUp) {
					blPos.x = blPos.x - 194.0f;
				}
				Vector3 brPos = _borderRightPos;
				if (slideUp) {
					brPos.x = brPos.x + 194.0f;
				}
				_borderLeft.transform.localPosition = blPos;
				_borderRight.transform.localPosition = brPos;
				_borderOut = slideUp;
			}
		}
		Vector3 pos = _subConsoles[consoleType].upperPos;
		if (!slideUp) {
			pos.y = pos.y - _subConsoles[consoleType].slideOffset;
		}
		_subConsoles[consoleType].plane.transform.localPosition = pos;
	}

	void SlideUpInventory(object paramHash) {
		StartCoroutine(SlideConsole(ConsoleType.Inventory, true));
	}

	void SlideDownInventory(object paramHash) {
		StartCoroutine(SlideConsole(ConsoleType.Inventory, false));
	}

	/// <summary>
	/// Recounts after a find. A slot is struck through when its control is findedComplete, and
	/// counted as still needed unless both finded and findedComplete are true. The count goes to
	/// the title and to HONeedCount in the sender window.
	/// </summary>
	void UpdateHOConsole(object paramHash) {
		if (_ctrlSet == null) {
			if (Stat.isDebug) {
				Debug.LogError("UpdateHOConsole. Not readed HOControlSet from interwindow hash");
			}
			return;
		}
		int i = 0;
		int c = 0;
		foreach (string s in _ctrlSet.Keys) {
			HiddenObjectInterfaceControl ctrl = _ctrlSet[s];
			SetFounded(_hoSlots[i], ctrl.findedComplete);
			if (!ctrl.finded || !ctrl.findedComplete) {
				c++;
			}
			i++;
		}
		_senderWindowControl.iInterwindowHash["HONeedCount"] = c;
		_subConsoles[ConsoleType.HiddenObject].title.SpriteTextSet(c.ToString());
	}

	/// <summary>
	/// Found: grey text and a stroke, created once, as wide as the rounded text width and half the
	/// character size high. Example: size 32 and width 120.4 give a 120 by 16 stroke centred 8
	/// below the line, shifted left by 60 times its x scale and animated from x scale 0.01 over 0.5
	/// s. Not found: the stroke is removed and the original colour restored.
	/// </summary>
	void SetFounded(GameObject slot, bool founded) {
		GameObject goStroke = null;
		Transform tsStroke = slot.transform.FindChild("Stroke");
		if (tsStroke != null) {
			goStroke = tsStroke.gameObject;
		}
		if (founded) {

			slot.SpriteTextVertexColor(Color.grey);
			if (goStroke == null) {
				float fontHeight = slot.SpriteTextGetComponent().CharacterSize;
				float fontWidth = Mathf.Round(slot.SpriteTextGetComponent().TextWidth);
				Vector2 sizeStroke = new Vector2(fontWidth, fontHeight * 0.5f);
				Vector2 centerStroke = new Vector2(0.0f, -sizeStroke.y * 0.5f);
				goStroke = Sprt.Create(Vector3.zero, sizeStroke, centerStroke);
				goStroke.name = "Stroke";
				goStroke.transform.parent = slot.transform;
				goStroke.transform.localPosition = new Vector3(-sizeStroke.x * 0.5f * goStroke.transform.localScale.x, 0.0f, -5.0f);
				goStroke.renderer.sharedMaterial = _strokeMat;
				ScaleXFrom sxf = goStroke.AddComponent<ScaleXFrom>();
				sxf.startScale = 0.01f;
				sxf.scaleTime = 0.5f;

			}
		} else {
			if (goStroke != null) {
				Destroy(goStroke);
			}
			slot.SpriteTextVertexColor(_hoSlotsColor);
		}
		slot.SpriteTextRebuild();
	}

	/// <summary>
	/// Runs on every console switch. From the pause window it resumes charging if the stored
	/// difficulty still matches, and returns at once otherwise. Entering a mini-game normally banks
	/// the current bar as hintProgress and restarts the skip bar from 0; after a pause the saved
	/// skipProgress is kept. Leaving a mini-game resumes from hintProgress.
	/// </summary>
	void SwitchHintSkip(ConsoleType consoleType) {
		SetHintText(consoleType);
		if (_windowMgr.currWindowName == "GamePause")
		{
			_fromPauseToMg = true;
			if (Reg.Get<int>("PLAYER", "Difficulty") == difficulty)
			{
				ContinueCharge();
			}
			else
			{
				return;
			}
		}

		if (consoleType == ConsoleType.MiniGame) {
			if (_fromPauseToMg) {
				_fromPauseToMg = false;
			} else {
				hintProgress = _hintTimeBarAnchor.transform.localScale.y;
				_dischargeSkip = true;
				skipProgress = 0.0f;
			}
			Recharge(skipProgress);
		}
		if (_oldConsoleType == ConsoleType.MiniGame) {
			Recharge(hintProgress);
		}
		else {
			_fromPauseToMg = false;
		}
	}

	/// <summary>
	/// The button label reads SKIP in a mini-game and HINT elsewhere.
	/// </summary>
	void SetHintText(ConsoleType consoleType) {
		if (consoleType == ConsoleType.MiniGame) {
			hintText.SpriteTextSet(Reg.GetText("Console", "SKIP"));
		} else {
			hintText.SpriteTextSet(Reg.GetText("Console", "HINT"));
		}
		hintText.SpriteTextVertexAlpha(1.0f);
	}

	/// <summary>
	/// Difficulty 2 without cheats disables the hint. In a mini-game the hint calls QuickSolve and
	/// empties the skip bar. Otherwise the target comes from the HO hint object or the current
	/// window; (-1, -1) means there is nothing to point at, and the window's NothingToDo action
	/// runs instead.
	/// </summary>
	void ShowHint(object paramHash) {
		int diff = Reg.Get<int>("PLAYER", "Difficulty");
		bool cheat = Reg.GetCheatMode();
		if (diff == 2 && !cheat) {
			_hint.ChangeInteractive(false, false, true);
			return;
		}
		Vector2 pos = new Vector2(-1.0f, -1.0f);
		
		switch (Reg.Get<ConsoleType>("COMMON", "ConsoleType")) {
			case ConsoleType.HiddenObject: 
				GameObject hoObject = BaseWindowControl.GetObjectForHint();
				if (hoObject != null) {
					// Converting to Vector2 keeps only the x and y of the object's position.
					pos = hoObject.transform.position;
				}
				break;

			case ConsoleType.MiniGame: 
				Msg.Call("QuickSolve");
				skipProgress = 0.0f;
				return;
	
			default:
				BaseWindowControl bwc = WindowMgr.GetCurrentWindowControl();
				pos = bwc.GetPositionForHint();
				break;
		}
		
		if (pos == new Vector2(-1.0f, -1.0f)) {
			_windowControl.CallAction("NothingToDo");
		} else {
			StartCoroutine("AnimationHint", pos);
		}
	}

	/// <summary>
	/// Dust appears in the owl eye at once, and after 0.5 s one star appears at each eye position.
	/// </summary>
	IEnumerator ShowHintStar() {
		GameObject[] stars = new GameObject[2];
		GameObject dust = Instantiate(_hintDust) as GameObject;
		dust.transform.parent = _hintOwlEye.transform;
		dust.transform.localPosition = new Vector3(0.0f, 0.0f, -2.0f);
		yield return new WaitForSeconds(0.5f);
		for (int i = 0; i < stars.Length; ++i) {
			stars[i] = Instantiate(_hintStar) as GameObject;
			stars[i].transform.parent = _hintOwlEye.transform;
			stars[i].transform.localPosition = _hintEyePos[i];
		}
	}


	/// <summary>
	/// Starts the stars and a discharge to 0, waits 1 s, then sends a trail from each eye toward
	/// the target. Each anchor aims at a point 75 units to one side of the target along a
	/// perpendicular n, with the two eyes on opposite sides.
	/// </summary>
	IEnumerator AnimationHint(Vector2 pos) {
		float tmStar = 1.0f;
		GameObject[] trails = new GameObject[2];
		Vector3[] dst = new Vector3[2];
		float tmFly = 0.0f;
		GameObject[] anch = new GameObject[2];
		StartCoroutine(ShowHintStar());
		StartCoroutine("ChargeHintCor", 0.0f);
		
		_dischargeHint = true;
		SoundMgr.PlaySound(null, "HintFly", false, false, 999.0f);
		yield return new WaitForSeconds(tmStar);
		for (int i = 0; i < trails.Length; ++i) {
			anch[i] = new GameObject("anchor" + i);
			trails[i] = Instantiate(_hintTrail) as GameObject;
			anch[i].transform.parent = _hintOwlEye.transform;
			anch[i].transform.localPosition = _hintEyePos[i];
			trails[i].transform.parent = anch[i].transform;
			trails[i].transform.localPosition = Vector3.zero;
			dst[i] = pos;
			dst[i] = Sprt.ReplaceZ(dst[i], anch[i].transform.position);
			Vector3 v = anch[i].transform.position - dst[i];
			Vector3 n = Vector3.zero;
			// OrthoNormalize normalizes v and makes n a unit vector perpendicular to it.
			Vector3.OrthoNormalize(ref v, ref n);
			Vector3 subDst = (i == 0)	? dst[i] + n * 75.0f : dst[i] - n * 75.0f;
			float tm = v.magnitude;
			tmFly = (tm > tmFly)	? tm : tmFly;
			iTween.MoveTo(anch[i], iTween.Hash("position", subDst, "easetype", iTween.EaseType.linear, "time", tm));
		}

		// wait for fly to end (flying time fly not equal for both owl's eyes, wait for max time)
		yield return new WaitForSeconds(tmFly);
		// Also waits until both MoveTo tweens have removed their iTween components.
		while (anch[0].GetComponent<iTween>() != null || anch[1].GetComponent<iTween>() != null) {
			yield return null;
		}
		
		// a little flying around
		float tmRot = 4.0f;
		// Trails are detached, each anchor snaps onto the target and the trail is re-attached 75
		// units away. The anchors then spin 990 degrees in opposite directions over 4 s, circling
		// the trails around the target.
		for (int i = 0; i < trails.Length; ++i) {
			trails[i].transform.parent = _hintOwlEye.transform;
			anch[i].transform.position = dst[i];
			anch[i].transform.parent = _hintOwlEye.transform;
			trails[i].transform.parent = anch[i].transform;
			float angl = (i == 0)	? 990.0f : -990.0f;
			iTween.RotateAdd(anch[i], iTween.Hash("z", angl, "easetype", iTween.EaseType.linear, "time", tmRot));
		}
		// Trail particles live up to maxEnergy seconds. Emission stops first and the objects are
		// destroyed only after that delay, so the last particles can fade.
		float tmEnd = trails[0].GetComponent<ParticleEmitter>().maxEnergy;
		yield return new WaitForSeconds(tmRot);

		// delete and clean
		for (int i = 0; i < trails.Length; ++i) {
			trails[i].GetComponent<ParticleEmitter>().emit = false;
			Destroy(trails[i], tmEnd);
			Destroy(anch[i], tmEnd);
		}
	}
	
	/// <summary>
	/// The bar's Y scale is the charge. With start b (0 raised to 0.001) and k = 1 - b, the bar
	/// first drops to b in _hintAnim*k seconds, then refills to 1 in _hintTime*k. Example: start 0
	/// at difficulty 0 outside a mini-game gives 45 s, so the refill takes about 44.96 s. At the
	/// end the eye opens and the button is re-enabled.
	/// </summary>
	IEnumerator ChargeHintCor(float begin) {
		
		_hint.ChangeInteractive(false, false, true);
		if (!SelectChargeTime())	{
			// When SelectChargeTime returns false, the button stays disabled and the bar is left
			// unchanged.
			yield break;
		}
		
		if (begin <= 0.0f) {
			begin = 0.001f;
		}
		float k = 1.0f - begin;
		
		if (_hintPartInstance == null) {
			_hintPartInstance = (GameObject)Instantiate(_hintTimeBarParticles);
			_hintPartInstance.transform.parent = _hintTimeBarAnchor.transform.parent;
		}
		float hintPartStart = _hintTimeBarAnchor.transform.localScale.y;
		// The particle height follows the bar: y = -51 + 108 * scale, so scale 1 maps to 57, the
		// refill target further down.
		_hintPartInstance.transform.localPosition = new Vector3(74.5f, -51.0f + 108.0f * hintPartStart, -115.0f);

		iTween.ScaleTo(_hintTimeBarAnchor, iTween.Hash("y", begin, "easetype", iTween.EaseType.linear, "time", _hintAnim * k));
		iTween.MoveTo(_hintPartInstance, iTween.Hash("y", -51.0f + 108.0f * begin, "islocal", true, "easetype", iTween.EaseType.linear, "time", _hintTime * k));
		yield return new WaitForSeconds(_hintAnim * k);
		
		_dischargeHint = false;
		_dischargeSkip = false;
		SetEye(false);

		if (_hintPartInstance != null) {
			_hintPartInstance.transform.localPosition = new Vector3(74.5f, -51.0f + 108.0f * begin, -115.0f);
			iTween.MoveTo(_hintPartInstance, iTween.Hash("y", 57.0f, "islocal", true, "easetype", iTween.EaseType.linear, "time", _hintTime * k));
		}
		iTween.ScaleTo(_hintTimeBarAnchor, iTween.Hash("y", 1.0f, "easetype", iTween.EaseType.linear, "time", _hintTime * k));

		yield return new WaitForSeconds(_hintTime * k);
		SetEye(true);
		ParticlesOff();
		_hint.ChangeInteractive(true, false, true);
		
	}
	
	/// <summary>
	/// Cheats or QuickCharge give 2 s. Difficulty 0 gives 45 s, or 90 s in a mini-game; difficulty
	/// 1 gives 120 s, or 180 s in a mini-game. Any other difficulty returns false, and no charge
	/// runs.
	/// </summary>
	bool SelectChargeTime()	{
		if (Reg.GetCheatMode() || Reg.Get<bool>("COMMON", "QuickCharge")) {
			_hintTime = 2;
			return true;
		}
		bool isMiniGame = Reg.Get<ConsoleType>("COMMON", "ConsoleType") == ConsoleType.MiniGame;
		switch(Reg.Get<int>("PLAYER", "Difficulty")) {
		case 0: 
			_hintTime = isMiniGame ? 90 : 45;
			return true;		
		case 1:
			_hintTime = isMiniGame ? 180 : 120;
			return true;		
		default:
			return false;
		}
	}	
	
	/// <summary>
	/// open false fades the owl-eye sprite in; open true fades it out and spawns dust and stars.
	/// </summary>
	void SetEye(bool open) {
		Sprt.FadeShow(_hintOwlEye, !open, 1.0f, _hintAnim, false, false);
		if(open) {
			StartCoroutine(ShowHintStar());
		}
	}
	
	void ParticlesOff() {
		if (_hintPartInstance != null) {
			_hintPartInstance.particleEmitter.emit = false;
			Destroy(_hintPartInstance);
		}
	}

	/// <summary>
	/// Ignored in cheat mode, where SelectChargeTime keeps the 2 s charge regardless of difficulty.
	/// </summary>
	void DifficultyChange(object paramHash) {
		if (!Reg.GetCheatMode())
		{
			DifficultyChangeInternal();
		}
	}

	/// <summary>
	/// Difficulty 0 or 1 resumes charging only when it differs from the last applied value.
	/// Difficulty 2 stops the charge, disables the button, drains the bar to 0.001 in 0.1 s,
	/// removes the particles and closes the eye.
	/// </summary>
	void DifficultyChangeInternal() {
		int d = Reg.Get<int>("PLAYER", "Difficulty");
		switch (d) {
		case 0:
		case 1:
			if (difficulty != d) {
				difficulty = d;
				ContinueCharge();
			}
			break;
		case 2:
			StopCoroutine("ChargeHintCor");
			iTween.Stop(_hintTimeBarAnchor);
			_hint.ChangeInteractive(false, false, true);
			iTween.ScaleTo(_hintTimeBarAnchor, iTween.Hash("y", 0.001f, "easetype", iTween.EaseType.linear, "time", 0.1f));
			ParticlesOff();
			SetEye(false);
			_dischargeHint = false;
			_dischargeSkip = false;
			break;
		}
	}

	/// <summary>
	/// Used on pause: stops the charge coroutine and saves the bar's current scale as the progress
	/// for the active console.
	/// </summary>
	void PauseCharge() {
		StopCoroutine("ChargeHintCor");
		SaveProgress();
		if (_hintPartInstance != null) {
			iTween.Stop(_hintPartInstance);
		}
	}

	/// <summary>
	/// A discharge in progress is saved as 0. Inventory and HO write hintProgress and a mini-game
	/// writes skipProgress; dialogue and empty consoles save nothing.
	/// </summary>
	void SaveProgress() {
		if (_hintTimeBarAnchor != null) {
			iTween.Stop(_hintTimeBarAnchor);
			float lpStore = (_dischargeHint)	? 0.0f : _hintTimeBarAnchor.transform.localScale.y;
			float mgStore = (_dischargeSkip)	? 0.0f : _hintTimeBarAnchor.transform.localScale.y;
			_dischargeHint = false;
			_dischargeSkip = false;
			ConsoleType ct = Reg.Get<ConsoleType>("COMMON", "ConsoleType");
			switch (ct) {
				case ConsoleType.Inventory:
				case ConsoleType.HiddenObject:
					hintProgress = lpStore;
					break;
				case ConsoleType.MiniGame:
					skipProgress = mgStore;
					break;
			}
		}
	}

	/// <summary>
	/// Resumes from the saved progress of the active console type; dialogue and empty consoles
	/// start nothing.
	/// </summary>
	void ContinueCharge() {
		ConsoleType ct = Reg.Get<ConsoleType>("COMMON", "ConsoleType");
		switch (ct) {
			case ConsoleType.Inventory:
			case ConsoleType.HiddenObject:
				StartCoroutine("ChargeHintCor", hintProgress);
				break;
			case ConsoleType.MiniGame:
				StartCoroutine("ChargeHintCor", skipProgress);
				break;
		}
	}

	/// <summary>
	/// Restarts the charge from the given progress and clears the hint-discharge flag.
	/// </summary>
	void Recharge(float progress) {
		StopCoroutine("ChargeHintCor");
		_dischargeHint = false;
		StartCoroutine("ChargeHintCor", progress);
	}

	void SkipDialogue(object paramHash) {
		EndDialogue();
	}

	/// <summary>
	/// Clears the dialogue so the next StartDialogue starts fresh. It then runs the stored callback
	/// on the current window, or shows the previous window if there is no callback.
	/// </summary>
	void EndDialogue() {
		_dlgParams.Clear();
		_dlgParams = null;
		StopCoroutine("NextDialogueCor");
		if (!string.IsNullOrEmpty(_dlgCallbackAction)) {
			BaseWindowControl sceneWindowControl = WindowMgr.GetCurrentWindowControl();
			sceneWindowControl.CallAction(_dlgCallbackAction);
			_dlgCallbackAction = null;
		} else {
			_windowMgr.ShowPrevious();
		}
	}
	
	void StartDialogue(object paramHash) {
		if (_dlgParams == null) {
			Hashtable hash = paramHash as Hashtable;
			if (hash == null) {
				return;
			}
			
			string dlgs = hash["StringParameter1"] as string;
			_dlgParams = BaseActionsParser.ParseStringFloatList(dlgs);
			if (hash.Contains("CallbackAction"))
			{
				_dlgCallbackAction = hash["CallbackAction"] as string;
			}
			_dlgNum = 0;
		} else {
			StopCoroutine("NextDialogueCor");
			if (_dlgNum > 0)
			{
				_dlgNum--;
			}
		}
		
		StartCoroutine("NextDialogueCor");
	}

	void NextDialogue(object paramHash) {
		StartCoroutine("NextDialogueCor");
	}
	
	/// <summary>
	/// Plays line _dlgNum and advances, ending the dialogue once past the last line. The sound is
	/// named window/line after the current window. The coroutine waits for it to load, sends
	/// StopTalk with the line's duration, waits a frame, sets the text, plays the sound and sends
	/// TalkMessage. It then prepares the next line's sound; a missing next entry gives null and the
	/// coroutine stops there.
	/// </summary>
	IEnumerator NextDialogueCor() {
		if (_dlgParams == null) {
			yield break;
		}
		if (_dlgNum > _dlgParams.Count - 1) {
			EndDialogue();
			yield break;
		}
		
		Hashtable twoHash = _dlgParams[_dlgNum] as Hashtable;
		if (twoHash == null) {
			yield break;
		}
		string dlgName = twoHash["String"] as string;
		BaseWindowControl sceneWindowControl = WindowMgr.GetCurrentWindowControl();
		string wndName = sceneWindowControl.iName;
		string sndName = sceneWindowControl.iName + "/" + dlgName;

		// wait load sound before continue
		yield return StartCoroutine(SoundMgr.GetInstance().WaitLoad(sndName));

		float dlgTime = (float)twoHash["Float"];
		Hashtable prms = BaseControl.GetEmptyParams(gameObject);
		prms.Add("DialogTime", dlgTime);

		BaseWindowControl.CallToWindow(_windowControl.iName, wndName, "StopTalk", prms);
		yield return null;
		string txt = Reg.GetText(wndName, dlgName);
		_textDlgMessage.SpriteTextSet(txt);

		if (_dlgParams != null) {
			if (_dlgNum < _dlgParams.Count) {
				SoundMgr.PlayDialogue(sndName, false, false, 999.0f);
			}
		}
		BaseWindowControl.CallToWindow(_windowControl.iName, wndName, "TalkMessage", prms);

		_dlgNum++;
		twoHash = null;
		if (_dlgParams != null) {
			twoHash = _dlgParams[_dlgNum] as Hashtable;
		}
		if (twoHash == null) {
			yield break;
		}
		dlgName = twoHash["String"] as string;
		Hashtable sndParams = new Hashtable();
		sndParams.Add("Name", dlgName);
		sndParams.Add("Volume", 1.0f);
		sndParams.Add("Internal", false);	// from sound path
		sceneWindowControl.SoundPrepare(sndParams);

	}

	/// <summary>
	/// With several thoughts, the last one shown for this sender is kept in the sender's
	/// NumberThought config. A random thought different from it is picked and stored, and the
	/// config is saved on the sender or on its owner. The first time, StringParameter1 is used.
	/// </summary>
	void ShowThought(object paramHash) {
		Hashtable hash = paramHash as Hashtable;
		if (hash == null) {
			return;
		}

		string thList = hash["StringParameter1"] as string;
		if (string.IsNullOrEmpty(thList))
		{
			return;
		}
		Hashtable thoughts = BaseActionsParser.ParseStringList(thList);
		if (thoughts == null) {
			return;
		}
		// Starts the banner at y 813, with its bottom edge at 768, before sliding it down to y
		// 723.
		_planeThoughts.transform.localPosition = new Vector3(512.0f, 768.0f + _sizeThoughts.y * 0.5f, 900.0f);
		_planeThoughts.SetActiveRecursively(true);
		
		string thName = string.Empty;
		if (thoughts.Count > 1) {
			BaseControl sender = hash["Sender"] as BaseControl;
			if (sender != null) {
				string strNumber = sender.iConfig["NumberThought"] as string;
				if (string.IsNullOrEmpty(strNumber)) {
					thName = thoughts["StringParameter1"] as string;
				} else {
					List<string> keys = new List<string>();
					foreach (string s in thoughts.Values) {
						if (s != strNumber) {
							keys.Add(s);	
						}
					}
					int k = UnityEngine.Random.Range(0, keys.Count);
					thName = keys[k];	
				}
				if (sender.iConfig.Contains("NumberThought")) {
					sender.iConfig["NumberThought"] = thName;
				} else {
					sender.iConfig.Add("NumberThought", thName);
				}
				if (sender.iOwner == null) {
					sender.SaveConfig();
				} else {
					sender.iOwner.GetControl<BaseControl>().SaveConfig();
				}
			}
		} else {
			thName = thoughts["StringParameter1"] as string;
		}

		string thText = string.Empty;
		if (!string.IsNullOrEmpty(thName)) {
			thText = Reg.GetText("Thoughts", thName);
		}
		_textThoughts.SpriteTextSet(thText);

		// invisible inventory!!!
		Msg.Call("FarClickPlainEnable");

		StopCoroutine("SlideUpThought");
		StopCoroutine("SlideDownThought");
		StartCoroutine("SlideDownThought");

	}

	/// <summary>
	/// The ShowThought flag is set only after the slide ends, so FarClick does not act on a banner
	/// that is still sliding in.
	/// </summary>
	IEnumerator SlideDownThought() {
		iTween.StopByName(_planeThoughts, "Slide");
		yield return null;
		Vector3 pos = new Vector3(512.0f, 768.0f - _sizeThoughts.y * 0.5f, 900.0f);
		iTween.MoveTo(_planeThoughts, iTween.Hash("name", "Slide", "time", slideConsoleTime, "islocal", true, "position",  pos, "easetype", "linear"));
		yield return new WaitForSeconds(slideConsoleTime);
		Reg.Set<bool>("COMMON", "ShowThought", true);
	}
		
	/// <summary>
	/// Turns plain far-click off and replaces any running banner slide with the slide up.
	/// </summary>
	void HideThought(object paramHash) {

		Msg.Call("FarClickPlainDisable");

		StopCoroutine("SlideDownThought");
		StopCoroutine("SlideUpThought");
		StartCoroutine("SlideUpThought");

	}
	
	/// <summary>
	/// Clears the flag at the start of the slide and deactivates the banner once it is back at y
	/// 813.
	/// </summary>
	IEnumerator SlideUpThought() {
		iTween.StopByName(_planeThoughts, "Slide");
		yield return null;
		Reg.Set<bool>("COMMON", "ShowThought", false);
		Vector3 pos = new Vector3(512.0f, 768.0f + _sizeThoughts.y * 0.5f, 900.0f);
		iTween.MoveTo(_planeThoughts, iTween.Hash("name", "Slide", "time", slideConsoleTime, "islocal", true, "position", pos, "easetype", "linear"));
		yield return new WaitForSeconds(slideConsoleTime);
		_planeThoughts.SetActiveRecursively(false);
	}

	#endregion MonoBehaviour
}
