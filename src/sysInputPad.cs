/*
 * Tracks one player's controller and keyboard input each frame and turns raw key and axis readings
 * into press, repeat, hold and held-now flags. init builds a table of fixed slots indexed by
 * sysInput.ButtonType, with joystick names numbered from the player id. A dictionary holds named
 * entries whose pad key, keyboard key and two optional axes are bound at run time. update polls
 * the raw down state for both sets and then derives the timed flags from it, so the query methods
 * report only what the latest update computed. The named entries' bindings can be copied out to
 * and restored from sysInputSaveKey.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Xml.Serialization;

/// <summary>
/// Serializable snapshot of the named entries' bindings, one Key per entry with entryName as its
/// dictionary key; it holds no timing state.
/// </summary>
[System.Serializable]
public class sysInputSaveKey {
	[System.Serializable]
	public class Key {
		public string entryName;
		public string padName;
		public KeyCode padCode;
		public string kbdName;
		public KeyCode kbdCode;
		public string axisName1;
		public float axisDir1;
		public string axisName2;
		public float axisDir2;
	}
	public List<Key>	keyList;
};


public class sysInputPad {
	private const float m_syncroStickThreshold = 0.25f;
	/// <summary>
	/// State of one input: the binding fields say what to poll, down and downCompel are this
	/// frame's raw press, and the rest are derived by updateRepeatOne from how long the press has
	/// lasted.
	/// </summary>
	public class INPUT_DATA {
		public string name;
		public KeyCode code;
		public string kbdName;
		public KeyCode kbdCode;
		public string axisName1;
		public float  axisDir1;
		public string axisName2;
		public float  axisDir2;
		public bool down;
		/// <summary>
		/// Seconds the press has lasted, read before this frame's delta is added; it is zero while
		/// released, which is what marks the first pressed frame as a trigger.
		/// </summary>
		public float downTime;
		/// <summary>
		/// Set by SetDown(string) so the input counts as pressed for one repeat pass, and cleared
		/// there.
		/// </summary>
		public bool downCompel;

		public float repeatTime;
		public bool isRepeatStart;
		public bool isTrg;
		public bool isRep;
		public bool isNow;
		/// <summary>
		/// 0 until the press reaches toKeepTime, 1 on the first frame it does, 2 afterwards; Kep
		/// reports only the value 1.
		/// </summary>
		public int checkKep;
	};

	private int playerID;
	private int stickID;
	private bool enable;
	private INPUT_DATA[] m_InputData;
	/// <summary>
	/// Named entries, created on first use by the SetKeymap methods and polled alongside the fixed
	/// slots.
	/// </summary>
	private Dictionary<string,INPUT_DATA>	m_InputEx;

	private string m_stickL_X_name = null;
	private string m_stickL_Y_name = null;
	private string m_stickR_X_name = null;
	private string m_stickR_Y_name = null;

	private bool m_syncroStickMode;

	/// <summary>
	/// Chooses which confirm button feeds GAMBLE and which feeds ICON in UpdateDown.
	/// </summary>
	private bool EnterModeCircle = true;
	/// <summary>
	/// Both stay zero until setRepeatTime is called; with both zero, a held input repeats on every
	/// frame.
	/// </summary>
	private float firstTime;
	private float nextRepeatTime;
	/// <summary>
	/// Default hold time in seconds for Kep, changed by SetToKeepTime.
	/// </summary>
	private  float toKeepTime = 0.5f;


	private float m_LStickX;	//左スティック
	private float m_LStickY;
	private float m_RStickX;	//右スティック
	private float m_RStickY;

	/// <summary>
	/// Must run before any other call, since it allocates both tables; stickID is id+1, so player 0
	/// reads the joystick names numbered 1, e.g. Joystick1Button0.
	/// </summary>
	public void init(int id) {
		m_InputData = new INPUT_DATA[19];
		// Every slot gets an object, so the loops over m_InputData can touch each one without null
		// checks.
		for(int i=0; i<m_InputData.Length; i++) {
			m_InputData[i] = new INPUT_DATA();
		}
		m_InputEx = new Dictionary<string, INPUT_DATA>();
		enable = true;
		playerID = id;
		stickID = id+1;

		m_syncroStickMode = true;

		InitKeyMap();

		EnterModeCircle = true;
	}

	/// <summary>
	/// Looks up an entry and creates an empty one under that name when absent, so the setters never
	/// fail on a new name; the same object comes back through out and as the return value.
	/// </summary>
	INPUT_DATA getExDataNew(string entryName, out INPUT_DATA data) {
		if(m_InputEx.TryGetValue(entryName, out data) == false) {
			data = new INPUT_DATA();
			m_InputEx[entryName] = data;
		}

		return data;
	}
	/// <summary>
	/// Read-only lookup returning null for an unknown name, which the getters and queries turn into
	/// an empty string, KeyCode.None (0) or false.
	/// </summary>
	INPUT_DATA getExData(string entryName, out INPUT_DATA data) {
		if(m_InputEx.TryGetValue(entryName, out data) == true) {
			return	data;
		}

		return	null;
	}

	/// <summary>
	/// Each SetKeymap overload writes one binding field of the entry and leaves the others as they
	/// were, so pad key, keyboard key and axes can be set in any order.
	/// </summary>
	public void	SetKeymapPad(string entryName, string keyName) {
		INPUT_DATA	data;
		data = getExDataNew(entryName, out data);
		data.name = keyName;
	}
	public void	SetKeymapPad(string entryName, KeyCode keyCode) {
		INPUT_DATA	data;
		data = getExDataNew(entryName, out data);
		data.code = keyCode;
	}
	public void	SetKeymapAxis1(string entryName, string axisName, float axisDir) {
		INPUT_DATA	data;
		data = getExDataNew(entryName, out data);
		data.axisName1 = axisName;
		data.axisDir1 = axisDir;
	}
	public void	SetKeymapAxis2(string entryName, string axisName, float axisDir) {
		INPUT_DATA	data;
		data = getExDataNew(entryName, out data);
		data.axisName2 = axisName;
		data.axisDir2 = axisDir;
	}

	public void	SetKeymapKbd(string entryName, string keyName) {
		INPUT_DATA	data;
		data = getExDataNew(entryName, out data);
		data.kbdName = keyName;
	}
	public void	SetKeymapKbd(string entryName, KeyCode keyCode) {
		INPUT_DATA	data;
		data = getExDataNew(entryName, out data);
		data.kbdCode = keyCode;
	}

	public string	GetKeymapKeyNameStringPad(string entryName) {
		INPUT_DATA	data;
		data = getExData(entryName, out data);
		return	data != null ? data.name : string.Empty;
	}
	public KeyCode	GetKeymapKeyCodeStringPad(string entryName) {
		INPUT_DATA	data;
		data = getExData(entryName, out data);
		return	data != null ? data.code : 0;
	}
	public string	GetKeymapKeyAxis1String(string entryName) {
		INPUT_DATA	data;
		data = getExData(entryName, out data);
		return	data != null ? data.axisName1 : string.Empty;
	}
	public string	GetKeymapKeyAxis2String(string entryName) {
		INPUT_DATA	data;
		data = getExData(entryName, out data);
		return	data != null ? data.axisName2 : string.Empty;
	}
	public string	GetKeymapKeyNameStringKbd(string entryName) {
		INPUT_DATA	data;
		data = getExData(entryName, out data);
		return	data != null ? data.kbdName : string.Empty;
	}
	public KeyCode	GetKeymapKeyCodeStringKbd(string entryName) {
		INPUT_DATA	data;
		data = getExData(entryName, out data);
		return	data != null ? data.kbdCode : 0;
	}

	/// <summary>
	/// firstTime is how long an input must be held before auto-repeat starts and nextRepeatTime the
	/// gap between repeats; both apply to every slot and entry.
	/// </summary>
	public void setRepeatTime(float _firstTime, float _nextTime){
		firstTime = _firstTime;
		nextRepeatTime = _nextTime;
	}

	private void InitKeyMap()
	{
		//Assign a joystick to the controller
		m_InputData[(int)sysInput.ButtonType.UP].name = "dpad"+(stickID) +"_vertical";
		// UP and DOWN share one vertical axis and RIGHT and LEFT one horizontal axis; UpdateDown
		// tells them apart by the sign of the reading.
		m_InputData[(int)sysInput.ButtonType.DOWN].name = "dpad"+(stickID) +"_vertical";
		m_InputData[(int)sysInput.ButtonType.RIGHT].name = "dpad"+(stickID) +"_horizontal";
		m_InputData[(int)sysInput.ButtonType.LEFT].name = "dpad"+(stickID) +"_horizontal";

		//ボタン
		m_InputData[(int)sysInput.ButtonType.S_ENTER].code =
			(KeyCode) System.Enum.Parse(typeof(KeyCode), "Joystick"+(stickID)+"Button0", true);//猶予
		// Enum.Parse ignores case here and throws if the built name is not a KeyCode member.
		m_InputData[(int)sysInput.ButtonType.S_CANCEL].code =
			(KeyCode) System.Enum.Parse(typeof(KeyCode), "Joystick"+(stickID)+"Button1", true);//Space

		m_InputData[(int)sysInput.ButtonType.SHIFT].code =
			(KeyCode) System.Enum.Parse(typeof(KeyCode), "Joystick"+(stickID)+"Button2", true);//Shift
		m_InputData[(int)sysInput.ButtonType.CTRL].code =
			(KeyCode) System.Enum.Parse(typeof(KeyCode), "Joystick"+(stickID)+"Button3", true);//ctrl

		//LT
		m_InputData[(int)sysInput.ButtonType.LT].code =
			(KeyCode) System.Enum.Parse(typeof(KeyCode), "Joystick"+(stickID)+"Button4", true);//LB
		//RT
		m_InputData[(int)sysInput.ButtonType.RT].code =
			(KeyCode) System.Enum.Parse(typeof(KeyCode), "Joystick"+(stickID)+"Button5", true);//RB


		//左トリガー
		m_InputData[(int)sysInput.ButtonType.LST].name =	//LB
			"joystick"+(stickID) +"_left_trigger";
		//右トリガー
		m_InputData[(int)sysInput.ButtonType.RST].name =	//RB
			"joystick"+(stickID) +"_right_trigger";

		//軸移動(左スティック押し込み)
		m_InputData[(int)sysInput.ButtonType.LS].code =
			(KeyCode) System.Enum.Parse(typeof(KeyCode), "Joystick"+(stickID)+"Button8", true);

		//軸移動(右スティック押し込み)
		m_InputData[(int)sysInput.ButtonType.RS].code =
			(KeyCode) System.Enum.Parse(typeof(KeyCode), "Joystick"+(stickID)+"Button9", true);


		//決定(右側ボタン 遠くのボタン)
		m_InputData[(int)sysInput.ButtonType.BTN_ENTER].code =
			(KeyCode) System.Enum.Parse(typeof(KeyCode), "Joystick"+(stickID)+"Button6", true);//X

		//キャンセル(右側ボタン 近くのボタン)
		m_InputData[(int)sysInput.ButtonType.BTN_CANCEL].code =
			(KeyCode) System.Enum.Parse(typeof(KeyCode), "Joystick"+(stickID)+"Button7", true);//Circle

		//BACK
		m_InputData[(int)sysInput.ButtonType.BACK].code =
			(KeyCode) System.Enum.Parse(typeof(KeyCode), "Joystick"+(stickID)+"Button6", true);

		//START
		m_InputData[(int)sysInput.ButtonType.START].code =
			(KeyCode) System.Enum.Parse(typeof(KeyCode), "Joystick"+(stickID)+"Button7", true);


		//左スティック
		m_stickL_X_name = "leftstick"+(stickID) +"horizontal";
		m_stickL_Y_name = "leftstick"+(stickID) +"vertical";
		//右スティック
		m_stickR_X_name = "rightstick"+(stickID) +"horizontal";
		m_stickR_Y_name = "rightstick"+(stickID) +"vertical";

	}

	/// <summary>
	/// Only ever raises the flag, so an axis reading adds to a button press already polled in
	/// UpdateDown and never clears it.
	/// </summary>
	void SetDown(sysInput.ButtonType type)
	{
		m_InputData[(int)type].down = true;
	}

	/// <summary>
	/// Dead zone: any stick value strictly between -0.13 and 0.13 becomes 0, e.g. 0.1 is zeroed
	/// while 0.13 and -0.2 are kept.
	/// </summary>
	void clampStickLimit()
	{
		float stickThreshold = 0.13f;

		if(m_LStickX < stickThreshold && m_LStickX > -stickThreshold) 
		{
			m_LStickX = 0.0f;
		}
		if(m_LStickY < stickThreshold && m_LStickY > -stickThreshold) 
		{
			m_LStickY = 0.0f;
		}
		if(m_RStickX < stickThreshold && m_RStickX > -stickThreshold) 
		{
			m_RStickX = 0.0f;
		}
		if(m_RStickY < stickThreshold && m_RStickY > -stickThreshold) 
		{
			m_RStickY = 0.0f;
		}

	}

	void UpdateAnalogStick()
	{
	}

	void UpdateStickSyncroMode()
	{
	}

	void UpdateDown()
	{

		// Fixed slots are polled by their button code; the dpad and the triggers are axes.
		for(int i=0; i<(int)sysInput.ButtonType.NUM; i++) {
			// Slots with no code read as released here; the axis checks below may still raise
			// them.
			m_InputData[i].down = m_InputData[i].code != KeyCode.None && Input.GetKey(m_InputData[i].code);
		}
		// UP and RIGHT need a positive reading and DOWN and LEFT a negative one, with any nonzero
		// value counting; the triggers count on any positive value.
		if(Input.GetAxis(m_InputData[(int)sysInput.ButtonType.UP].name) > 0) SetDown(sysInput.ButtonType.UP);
		if(Input.GetAxis(m_InputData[(int)sysInput.ButtonType.DOWN].name) < 0) SetDown(sysInput.ButtonType.DOWN);
		if(Input.GetAxis(m_InputData[(int)sysInput.ButtonType.RIGHT].name) > 0) SetDown(sysInput.ButtonType.RIGHT);
		if(Input.GetAxis(m_InputData[(int)sysInput.ButtonType.LEFT].name) < 0) SetDown(sysInput.ButtonType.LEFT);
		if(Input.GetAxis(m_InputData[(int)sysInput.ButtonType.LST].name) > 0) SetDown(sysInput.ButtonType.LST);
		if(Input.GetAxis(m_InputData[(int)sysInput.ButtonType.RST].name) > 0) SetDown(sysInput.ButtonType.RST);

		// Swaps which confirm button drives GAMBLE and ICON, copying the polled confirm buttons.
		if(EnterModeCircle)
		{
			// Runs after the polling loop so it reads this frame's confirm buttons; any value the
			// loop gave GAMBLE and ICON is overwritten here.
			m_InputData[(int)sysInput.ButtonType.GAMBLE].down = m_InputData[(int)sysInput.ButtonType.BTN_CANCEL].down;
			m_InputData[(int)sysInput.ButtonType.ICON].down = m_InputData[(int)sysInput.ButtonType.BTN_ENTER].down;
		}
		else
		{
			m_InputData[(int)sysInput.ButtonType.GAMBLE].down = m_InputData[(int)sysInput.ButtonType.BTN_ENTER].down;
			m_InputData[(int)sysInput.ButtonType.ICON].down = m_InputData[(int)sysInput.ButtonType.BTN_CANCEL].down;
		}

		// Each named entry is cleared and then tested in order: pad name, pad code, keyboard name,
		// keyboard code, then Return and KeypadEnter standing in for each other; the first held
		// key wins, and the axes are checked only when no key is held.
		foreach(var entry in m_InputEx) {
			entry.Value.down = false;

			if(!string.IsNullOrEmpty(entry.Value.name) && Input.GetKey(entry.Value.name)) {
				entry.Value.down = true;
			}
			else if(entry.Value.code     != KeyCode.None  && Input.GetKey(entry.Value.code)) {
				entry.Value.down = true;
			}
			else if(!string.IsNullOrEmpty(entry.Value.kbdName) && Input.GetKey(entry.Value.kbdName)) {
				entry.Value.down = true;
			}
			else if(entry.Value.kbdCode  != KeyCode.None  && Input.GetKey(entry.Value.kbdCode)) {
				entry.Value.down = true;
			}
			else if(entry.Value.kbdCode == KeyCode.Return && Input.GetKey(KeyCode.KeypadEnter)) {
				entry.Value.down = true;
			}
			else if(entry.Value.kbdCode == KeyCode.KeypadEnter && Input.GetKey(KeyCode.Return)) {
				entry.Value.down = true;
			}
			else {
				// An axis counts only in its bound direction, e.g. axisDir1 of -1 needs a negative
				// reading; a direction of 0 never counts, and either axis alone is enough.
				if(!string.IsNullOrEmpty(entry.Value.axisName1)) {
					if(entry.Value.axisDir1 > 0 && Input.GetAxis(entry.Value.axisName1) > 0) {
						entry.Value.down = true;
					}
					else if(entry.Value.axisDir1 < 0 && Input.GetAxis(entry.Value.axisName1) < 0) {
						entry.Value.down = true;
					}
				}
				if(!string.IsNullOrEmpty(entry.Value.axisName2)) {
					if(entry.Value.axisDir2 > 0 && Input.GetAxis(entry.Value.axisName2) > 0) {
						entry.Value.down = true;
					}
					else if(entry.Value.axisDir2 < 0 && Input.GetAxis(entry.Value.axisName2) < 0) {
						entry.Value.down = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Derives the timed flags from down or downCompel. With firstTime 0.3, nextRepeatTime 0.1 and
	/// 60 frames a second, the first held frame sets isTrg and isRep and the next frames clear
	/// both. Once downTime passes 0.3 isRep fires, and then again whenever repeatTime, lowered by
	/// each frame's delta, reaches 0, about every 0.1 seconds.
	/// </summary>
	void	updateRepeatOne(INPUT_DATA data)
	{
		if(data.down || data.downCompel) {
			// Cleared at once, so a forced press lasts a single pass.
			data.downCompel	 = false;
			data.isNow	 = true;


			// downTime is still 0 only on the first pressed frame, so isTrg is true for exactly
			// that frame.
			if(data.downTime <= 0) data.isTrg = true;
			else				    data.isTrg = false;

			// Tested before downTime grows, so with toKeepTime 0.5 checkKep becomes 1 on the first
			// frame that starts at 0.5 seconds or more, and 2 from then on.
			if( data.downTime >= toKeepTime){
				if(data.checkKep == 0)data.checkKep = 1;
				else data.checkKep = 2;
			}

			data.downTime += Time.deltaTime;

			if(data.isRepeatStart) {
				data.repeatTime -= Time.deltaTime;

				if(data.repeatTime <= 0) {
					data.isRep = true;
					data.repeatTime = nextRepeatTime;
				}
				else {
					data.isRep = false;
				}
			}
			else {
				if(data.downTime > firstTime) {
					data.isRepeatStart = true;
					data.isRep = true;
					data.repeatTime = nextRepeatTime;
				}
				else {
					data.isRep = data.isTrg;
				}
			}
		}
		else {
			// Release resets every derived flag, so the next press starts again as a trigger.
			data.downTime = 0;
			data.isTrg = false;
			data.isRep = false;
			data.isNow = false;
			data.checkKep = 0;
			data.isRepeatStart = false;
		}
	}

	/// <summary>
	/// Walks the fixed slots and then the named entries; in update it must follow UpdateDown, since
	/// it reads the down flags set there.
	/// </summary>
	void UpdateRepeat()
	{
		for(int i=0; i<m_InputData.Length; i++) {
			updateRepeatOne(m_InputData[i]);
		}
		foreach(var entry in m_InputEx) {
			updateRepeatOne(entry.Value);
		}
	}

	/// <summary>
	/// A vibration request keeps vib called with its powers on each update until its time runs out,
	/// and then vib(0,0) is sent once.
	/// </summary>
	bool	vibrationRun = false;
	float	vibrationTime = 0f;
	float	vibrationLargePower = 0f;
	float	vibrationSmallPower = 0f;

	void UpdateVibration()
	{
		// Counts down only while a request is running with time left.
		if(vibrationRun && vibrationTime > 0f) {
			vibrationTime -= Time.deltaTime;

			if(vibrationTime <= 0f) {
				vibrationRun = false;
				vib(0f,0f);
			}
			else {
				vib(vibrationLargePower, vibrationSmallPower);
			}
		}
	}

	//! アップデート
	public void update()
	{
		// A disabled pad was released by SetEnable and stays so until it is enabled again.
		if(!enable) return;

		//左右スティックアナログ
		UpdateAnalogStick();

		//入力フラグON
		UpdateDown();

		//ステックがready以下なら他のボタンも同期
		UpdateStickSyncroMode();

		//トリガー、リピートフラグON
		UpdateRepeat();

		UpdateVibration();
	}

	/// <summary>
	/// These index the fixed slots directly and return what the last update computed.
	/// </summary>
	public bool Trg(sysInput.ButtonType type)		{ return m_InputData[(int)type].isTrg; }
	public bool Rep(sysInput.ButtonType type)		{ return m_InputData[(int)type].isRep; }
	public bool Now(sysInput.ButtonType type)		{ return m_InputData[(int)type].isNow; }
	public bool Kep(sysInput.ButtonType type)		{ return m_InputData[(int)type].checkKep == 1 ? true : false; }

	/// <summary>
	/// The named queries report false for a name that was never bound; they never create an entry.
	/// </summary>
	public bool Trg(string entryName) {
		INPUT_DATA	data = getExData(entryName, out data);
		return	data != null ? data.isTrg : false;
	}
	public bool Rep(string entryName) {
		INPUT_DATA	data = getExData(entryName, out data);
		return	data != null ? data.isRep : false;
	}
	public bool Now(string entryName) {
		INPUT_DATA	data = getExData(entryName, out data);
		return	data != null ? data.isNow : false;
	}
	public bool Kep(string entryName) {
		INPUT_DATA	data = getExData(entryName, out data);
		return	data != null ? (data.checkKep == 1) : false;
	}
	/// <summary>
	/// Forces a named entry to read as pressed on the next update even with nothing held; unknown
	/// names are ignored.
	/// </summary>
	public void SetDown(string entryName)		{
		INPUT_DATA	data = getExData(entryName, out data);
		if(data != null) {
			data.downCompel = true;
		}
	}


	/// <summary>
	/// True when any fixed slot or named entry was first pressed in the last update.
	/// </summary>
	public bool AnyTrg()
	{
		for(int i=0; i<m_InputData.Length; i++) {
			if(m_InputData[i].isTrg) return true;
		}
		foreach(var entry in m_InputEx) {
			if(entry.Value.isTrg) return true;
		}
		return false;
	}

	public bool AnyRep()
	{
		for(int i=0; i<m_InputData.Length; i++) {
			if(m_InputData[i].isRep) return true;
		}
		foreach(var entry in m_InputEx) {
			if(entry.Value.isRep  ) return true;
		}
		return false;
	}

	/// <summary>
	/// Return the stored stick values as they stand, with no polling of their own.
	/// </summary>
	public float LStickX()
	{
		return m_LStickX;
	}

	public float LStickY()
	{
		return m_LStickY;
	}

	public float RStickX()
	{
		return m_RStickX;
	}

	public float RStickY()
	{
		return m_RStickY;
	}

	public void SetEnable(bool flag)
	{
		enable = flag;
		// A disabled pad reads as released, so no press it had stays raised while it is off.
		if(!flag) {
			// Running updateRepeatOne with nothing held takes the release path and clears isTrg,
			// isRep, isNow and the hold count at once, since update does nothing while the pad is
			// disabled.
			foreach(var data in m_InputData) { data.down = data.downCompel = false; updateRepeatOne(data); }
			foreach(var entry in m_InputEx) { entry.Value.down = entry.Value.downCompel = false; updateRepeatOne(entry.Value); }
		}
	}

	private void vib(float largePower, float smallPower)
	{
	}

	/// <summary>
	/// Starts or replaces a timed vibration; UpdateVibration counts the time down on each update
	/// and sends zero power when it ends.
	/// </summary>
	public void Vibration(float largePower, float smallPower, float time)
	{
		vibrationRun = true;
		vibrationTime = time;
		vibrationLargePower = largePower;
		vibrationSmallPower = smallPower;

		vib(vibrationLargePower, vibrationSmallPower);
	}

	public void SetStickSyncroMode(bool flag)
	{
		m_syncroStickMode = flag;
	}

	//ボタン押下時間設定
	public void SetToKeepTime(float sec){
		// Hold time in seconds after which Kep reports true, shared by every slot and entry.
		toKeepTime = sec;
	}


	//--- セーブロード用 エントリ情報の取得
	public void	getInputExDataInfo(string entryName, sysInputSaveKey.Key outKey) {
		// Copies one entry's bindings into outKey; an unknown name leaves outKey untouched, and
		// entryName is never written here.
		INPUT_DATA	data = getExData(entryName, out data);

		if(data != null) {
			outKey.padName  = data.name;
			outKey.padCode  = data.code;
			outKey.kbdName  = data.kbdName;
			outKey.kbdCode  = data.kbdCode;
			outKey.axisName1 = data.axisName1;
			outKey.axisName2 = data.axisName2;
			outKey.axisDir1 = data.axisDir1;
			outKey.axisDir2 = data.axisDir2;
		}
	}

	//--- エントリ全情報を返す
	public sysInputSaveKey	getInputExDataSave() {
		sysInputSaveKey	save;
		save = new sysInputSaveKey();
		save.keyList = new List<sysInputSaveKey.Key>();

		// One Key per named entry, in dictionary enumeration order; only bindings are saved, not
		// timing state.
		foreach(var entry in m_InputEx) {
			sysInputSaveKey.Key	key;
			key = new sysInputSaveKey.Key();
			key.entryName = entry.Key;
			key.padName		= entry.Value.name;
			key.padCode		= entry.Value.code;
			key.kbdName		= entry.Value.kbdName;
			key.kbdCode		= entry.Value.kbdCode;
			key.axisName1		= entry.Value.axisName1;
			key.axisName2	= entry.Value.axisName2;
			key.axisDir1		= entry.Value.axisDir1;
			key.axisDir2		= entry.Value.axisDir2;
			save.keyList.Add(key);
		}

		return	save;
	}

	//--- キーリストを反映させる
	public void	applyInputExDataSave(sysInputSaveKey key) {
		// A null save changes nothing.
		if(key == null) return;

		// Every field of each saved entry is written and the entry is created if needed, so empty
		// strings or KeyCode.None in the save clear earlier bindings; entries absent from the save
		// keep theirs.
		foreach(var entry in key.keyList) {
			SetKeymapPad(entry.entryName, entry.padName);
			SetKeymapPad(entry.entryName, entry.padCode);
			SetKeymapKbd(entry.entryName, entry.kbdName);
			SetKeymapKbd(entry.entryName, entry.kbdCode);
			SetKeymapAxis1(entry.entryName, entry.axisName1, entry.axisDir1);
			SetKeymapAxis2(entry.entryName, entry.axisName2, entry.axisDir2);
		}
	}
}
