/*
 * Names the logical input actions as strings and binds them to keyboard keys and joystick buttons
 * or axes through sysInput. init builds keyList, which pairs each action with its display name
 * from the system string table. The config screen walks that list by index, so init must run
 * before any lookup method, and dbCore must already be initialized to supply the names. The
 * setDefault methods only write bindings and do not touch keyList.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using System.Collections.Generic;

public class GameKey
{
	/// キーボード割り当てファイル ----------------- キーボード
	/// 						   |				   コントローラー

	/// 方向キー
	public static readonly string Up   = "Up";
	public static readonly string Down = "Down";
	public static readonly string Left = "Left";
	public static readonly string Right= "Right";

	/// 決定キー
	public static readonly string Enter = "Enter";

	/// 東西キー
	public static readonly string Back = "Back";

	/// ページャー移動キー
	public static readonly string PageLeft = "PageLeft";
	public static readonly string PageRight = "PageRight";

	/// ズームイン、アウト
	public static readonly string ZoomIn = "ZoomIn";
	public static readonly string ZoomOut = "ZoomOut";

	/// ログ開く
	public static readonly string AdvBacklog = "Backlog";

	/// スキップキー有効	スキップ短縮	誘いキーとして使用
	public static readonly string AdvSkipStart	 = "AdvSkipStart";

	/// スキップ中速くする
	public static readonly string AdvSkipChange = "AdvSkipChange";


	/// キーID(GameConfigパネルでキー割り当てする為に使用する)
	public class Key
	{
		/// <summary>
		/// Display text is looked up once, at construction, and is not refreshed afterwards.
		/// </summary>
		public string configName;
		public string gameKeyName;

		public Key( int idStr, string key)
		{
			this.configName		= dbCore.GetStrSystem( idStr );
			this.gameKeyName	= key;
		}
	}
	/// <summary>
	/// Null until init runs. Each init call replaces it with a fresh list of thirteen entries.
	/// </summary>
	public static List<Key> keyList;

	public static void init()
	{
		keyList = new List<Key>();

		// String ids 147 through 159 follow the list order, so list index i uses id 147+i.
		keyList.Add( new Key(147, Up ) );
		keyList.Add( new Key(148, Down ) );
		keyList.Add( new Key(149, Left ) );
		keyList.Add( new Key(150, Right ) );
		keyList.Add( new Key(151, Enter ) );
		keyList.Add( new Key(152, Back ) );
		keyList.Add( new Key(153, PageLeft ) );
		keyList.Add( new Key(154, PageRight ) );
		keyList.Add( new Key(155, ZoomIn ) );
		keyList.Add( new Key(156, ZoomOut ) );
		keyList.Add( new Key(157, AdvBacklog ) );
		keyList.Add( new Key(158, AdvSkipStart ) );
		keyList.Add( new Key(159, AdvSkipChange ) );

	}

	/// コントローラーボタン割り当てデフォルト設定
	public static void setDefaultPad() // デフォ
	{
		// Each direction gets two axis bindings, one through SetKeymapAxis1 and one through
		// SetKeymapAxis2. The third argument is 1 for Up and Right and -1 for Down and Left on the
		// same axis names.
		sysInput.SetKeymapAxis1( GameKey.Up, "PC_Vertical", 1,0 );
		sysInput.SetKeymapAxis2( GameKey.Up, "dpad1_vertical", 1,0 );
		sysInput.SetKeymapAxis1( GameKey.Down, "PC_Vertical", -1,0 );
		sysInput.SetKeymapAxis2( GameKey.Down, "dpad1_vertical", -1,0 );
		sysInput.SetKeymapAxis1( GameKey.Left, "PC_Horizontal", -1,0 );
		sysInput.SetKeymapAxis2( GameKey.Left, "dpad1_horizontal", -1,0 );
		sysInput.SetKeymapAxis1( GameKey.Right, "PC_Horizontal", 1,0 );
		sysInput.SetKeymapAxis2( GameKey.Right, "dpad1_horizontal", 1,0 );

		sysInput.SetKeymapPad( GameKey.Enter, KeyCode.Joystick1Button2,0 );
		sysInput.SetKeymapPad( GameKey.Back, KeyCode.Joystick1Button1,0 );
		sysInput.SetKeymapPad( GameKey.PageLeft, KeyCode.Joystick1Button4,0 );	// left-sholder
		sysInput.SetKeymapPad( GameKey.PageRight, KeyCode.Joystick1Button5,0 );	// right-sholder
		sysInput.SetKeymapPad( GameKey.ZoomIn, KeyCode.Joystick1Button0,0 );
		sysInput.SetKeymapPad( GameKey.ZoomOut, KeyCode.Joystick1Button3,0 );

		// Joystick1Button0, 3 and 5 each carry two actions: ZoomIn with AdvBacklog, ZoomOut with
		// AdvSkipChange, and PageRight with AdvSkipStart.
		sysInput.SetKeymapPad( GameKey.AdvBacklog, KeyCode.Joystick1Button0,0 );
		sysInput.SetKeymapPad( GameKey.AdvSkipStart, KeyCode.Joystick1Button5,0 );	// right-sholder
		sysInput.SetKeymapPad( GameKey.AdvSkipChange, KeyCode.Joystick1Button3,0 );
	}

	/// キーボード割り当てデフォルト設定
	public static void setDefaultKeyboard()
	{
		sysInput.SetKeymapKbd(GameKey.Up, KeyCode.UpArrow,0);
		sysInput.SetKeymapKbd(GameKey.Down, KeyCode.DownArrow,0);
		sysInput.SetKeymapKbd(GameKey.Left, KeyCode.LeftArrow,0);
		sysInput.SetKeymapKbd(GameKey.Right, KeyCode.RightArrow,0);

		sysInput.SetKeymapKbd(GameKey.Enter, KeyCode.Return,0);
		sysInput.SetKeymapKbd(GameKey.Back, KeyCode.Escape,0);
		sysInput.SetKeymapKbd(GameKey.PageLeft, KeyCode.Q,0);
		sysInput.SetKeymapKbd(GameKey.PageRight, KeyCode.E,0);
		sysInput.SetKeymapKbd(GameKey.ZoomIn, KeyCode.KeypadPlus,0);
		sysInput.SetKeymapKbd(GameKey.ZoomOut, KeyCode.KeypadMinus,0);

		sysInput.SetKeymapKbd(GameKey.AdvBacklog, KeyCode.B,0);
		sysInput.SetKeymapKbd(GameKey.AdvSkipStart, KeyCode.LeftControl,0);
		sysInput.SetKeymapKbd(GameKey.AdvSkipChange, KeyCode.C,0);
	}

	/// キーの総数
	public static int GetKeyMax()
	{
		// Throws if init has not run, since keyList is still null.
		return keyList.Count;
	}

	/// キーの名称(config表示用)を返す
	public static string GetKeyTitleName( int index )
	{
		// index must lie in 0 to GetKeyMax()-1, or the List indexer throws.
		return keyList[ index ].configName;
	}

	/// キーの名称(ゲーム内で使用します)を返す
	public static string GetKeyName( int index )
	{
		return keyList[ index ].gameKeyName;
	}

	/// ゲーム内で使用するキー配列を渡すと表示名称を配布する
	public static string SearchConfigKeyName(string gameKeyName)
	{
		// Linear scan. An action name not in the list gives an empty string rather than null.
		for(int idx = 0; idx < keyList.Count; idx++)
		{
			if(keyList[idx].gameKeyName == gameKeyName)
			{
				return keyList[idx].configName;
			}
		}
		return string.Empty;
	}
}
