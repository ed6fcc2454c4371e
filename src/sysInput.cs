/*
 * A single static sysInputPad, created lazily by Pad, handles key mapping, trigger and repeat.
 * This component's Update advances the pad and also works out mouse click, repeat and flick state
 * once per frame. The execution order of -100 runs that Update before scripts with the default
 * order, so their reads in the same frame see current input. The static getters return what the
 * last Update computed.
 */
using UnityEngine;

/// <summary>
/// 入力管理. sysInputPad(キー割り当て・トリガー・リピート)を持ち、毎フレーム更新する.
/// マウスのクリック・ホイール・フリックもここで判定する.
/// </summary>
[DefaultExecutionOrder(-100)]
public class sysInput : MonoBehaviour
{
	/// <summary>
	/// 固定ボタン. BACK/START は BTN_ENTER/BTN_CANCEL と同じボタンを指す.
	/// </summary>
	public enum ButtonType
	{
		UP,
		DOWN,
		RIGHT,
		LEFT,
		S_ENTER,
		S_CANCEL,
		SHIFT,
		CTRL,
		LT,
		RT,
		LST,
		RST,
		LS,
		RS,
		BTN_ENTER,
		BTN_CANCEL,
		GAMBLE,
		ICON,
		NUM,

		/// <summary>
		/// BACK and START share values with BTN_ENTER and BTN_CANCEL, so each pair converts to and
		/// compares as the same number.
		/// </summary>
		BACK = BTN_ENTER,
		START = BTN_CANCEL,
	}

	/// <summary>
	/// Compared against Time.time, so a slowed time scale stretches the window in real time.
	/// </summary>
	private const float FLICK_TIME = 0.3f;			// フリックと見なす時間
	private const float FLICK_DISTANCE = 80f;		// フリックと見なす距離
	private const float LONG_FLICK_DISTANCE = 200f;	// 長いフリックと見なす距離

	/// <summary>
	/// Static, so every sysInput instance and every static call share the same pad and mapping.
	/// </summary>
	private static sysInputPad pad;
	private static bool forceClickR;
	private static bool clickR;
	private static float downTimeL;
	private static float repeatTimeL;
	private static bool repL;
	private static Vector3 pressPos;
	private static float pressTime;
	private static Vector3 flick;

	void Awake()
	{
		Pad();
	}

	static sysInputPad Pad()
	{
		// Created on first use, so static calls made before any Awake still get a ready pad. The
		// repeat times of 0.4 s and 0.1 s match the mouse repeat in Update.
		if( pad == null )
		{
			pad = new sysInputPad();
			pad.init( 0 );
			pad.setRepeatTime( 0.4f, 0.1f );
		}
		return pad;
	}

	void Update()
	{
		Pad().update();

		// A forced click set by setMouseClickR is used here once and then cleared, so it lasts
		// exactly one frame.
		clickR = forceClickR || Input.GetMouseButtonDown( 1 );
		forceClickR = false;

		// 左ボタンのリピート(キーと同じ間隔)
		repL = false;
		if( Input.GetMouseButton( 0 ) )
		{
			// The press frame fires at once and arms a 0.4 s delay; later repeats come every 0.1
			// s. At 60 fps that means frame 1, about 24 frames later, and then every 6 frames.
			if( downTimeL <= 0f ) { repL = true; repeatTimeL = 0.4f; }
			downTimeL += Time.deltaTime;
			repeatTimeL -= Time.deltaTime;
			if( repeatTimeL <= 0f ) { repL = true; repeatTimeL = 0.1f; }
		}
		else
		{
			// Resetting to 0 on release lets the next press fire at once again.
			downTimeL = 0f;
		}

		// フリック(押した位置から離した位置まで)
		flick = Vector3.zero;
		if( Input.GetMouseButtonDown( 0 ) )
		{
			pressPos = Input.mousePosition;
			pressTime = Time.time;
		}
		// Only a release within 0.3 s of the press counts. A slow drag leaves flick at zero,
		// however far it moved.
		if( Input.GetMouseButtonUp( 0 ) && Time.time - pressTime <= FLICK_TIME )
		{
			flick = Input.mousePosition - pressPos;
		}
	}

	//-------------------------------------------------------------------------
	// キー割り当て
	//-------------------------------------------------------------------------
	public static void SetKeymapKbd( string entryName, KeyCode keyCode, int playerNo )	{ Pad().SetKeymapKbd( entryName, keyCode ); }
	public static void SetKeymapPad( string entryName, KeyCode keyCode, int playerNo )	{ Pad().SetKeymapPad( entryName, keyCode ); }
	public static void SetKeymapAxis1( string entryName, string axisName, float axisDir, int playerNo )	{ Pad().SetKeymapAxis1( entryName, axisName, axisDir ); }
	public static void SetKeymapAxis2( string entryName, string axisName, float axisDir, int playerNo )	{ Pad().SetKeymapAxis2( entryName, axisName, axisDir ); }
	public static KeyCode GetKeymapKbd( string entryName )	{ return Pad().GetKeymapKeyCodeStringKbd( entryName ); }
	public static KeyCode GetKeymapPad( string entryName )	{ return Pad().GetKeymapKeyCodeStringPad( entryName ); }

	/// <summary>
	/// キー割り当ての書き出し(システムデータ保存用).
	/// </summary>
	public static sysInputSaveKey ExportKeyConfig()				{ return Pad().getInputExDataSave(); }
	public static void ImportKeyConfig( sysInputSaveKey key )	{ Pad().applyInputExDataSave( key ); }

	//-------------------------------------------------------------------------
	// キー入力
	//-------------------------------------------------------------------------
	public static bool Trg( string entryName, int playerNo = 0 )	{ return Pad().Trg( entryName ); }
	public static bool Rep( string entryName, int playerNo = 0 )	{ return Pad().Rep( entryName ); }
	public static bool Now( string entryName, int playerNo = 0 )	{ return Pad().Now( entryName ); }
	public static bool AnyRep()										{ return Pad().AnyRep(); }

	//-------------------------------------------------------------------------
	// マウス
	//-------------------------------------------------------------------------
	public static bool isMouseClickL()			{ return Input.GetMouseButtonDown( 0 ); }
	public static bool isMouseClickR()			{ return clickR; }
	/// <summary>
	/// 右クリックを1フレーム発生させる(次のフレームで判定される).
	/// </summary>
	public static void setMouseClickR()			{ forceClickR = true; }
	public static bool isMouseDownL()			{ return Input.GetMouseButton( 0 ); }
	public static bool isMouseDownR()			{ return Input.GetMouseButton( 1 ); }
	public static bool isMouseClickDownRepL()	{ return repL; }
	public static bool isMouseWheelDeltaUp()	{ return Input.mouseScrollDelta.y > 0f; }
	public static bool isMouseWheelDeltaDown()	{ return Input.mouseScrollDelta.y < 0f; }
	public static Vector3 getPointerPosition()	{ return Input.mousePosition; }

	/// <summary>
	/// A flick counts only when it clears its distance and its axis dominates. For example, (-100,
	/// 30) is a left flick. (-100, 120) is none at all: y dominates, but 120 is short of the 200
	/// needed for a long flick.
	/// </summary>
	public static bool isMouseLeft_FlickLeft()		{ return flick.x <= -FLICK_DISTANCE && Mathf.Abs( flick.x ) > Mathf.Abs( flick.y ); }
	public static bool isMouseLeft_FlickRight()		{ return flick.x >= FLICK_DISTANCE && Mathf.Abs( flick.x ) > Mathf.Abs( flick.y ); }
	public static bool isMouseLeft_LongFlickUp()	{ return flick.y >= LONG_FLICK_DISTANCE && Mathf.Abs( flick.y ) > Mathf.Abs( flick.x ); }
	public static bool isMouseLeft_LongFlickDown()	{ return flick.y <= -LONG_FLICK_DISTANCE && Mathf.Abs( flick.y ) > Mathf.Abs( flick.x ); }
}
