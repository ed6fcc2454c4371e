/*
 * Polls for a keyboard key or pad button pressed this frame and stores the first match in the key
 * map under targetKeyName, with a decide sound. allKeyNoneWait lets the caller wait until every
 * key is released.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// キー設定一覧: 割り当てるキーの入力待ち.
/// </summary>
public partial class uiKeyConfig_List
{
	/// <summary>
	/// 何も押されていなくなるまで待つ.
	/// </summary>
	IEnumerator allKeyNoneWait()
	{
		while( Input.anyKey ) yield return null;
	}

	/// <summary>
	/// 押されたキーボードのキーを割り当てる(マウス・パッドは除く). 割り当てたら true.
	/// </summary>
	bool getKeyboard()
	{
		foreach( KeyCode code in System.Enum.GetValues( typeof(KeyCode) ) )
		{
			// Skips None and every KeyCode from Mouse0 upward, which in the enum covers mouse and
			// joystick codes. The first pressed key in enum order wins.
			if( code == KeyCode.None || code >= KeyCode.Mouse0 || !Input.GetKeyDown( code ) ) continue;
			sysInput.SetKeymapKbd( targetKeyName, code, 0 );
			GameSound.PlaySystemSE( "decide" );
			return true;
		}
		return false;
	}

	/// <summary>
	/// 押されたパッドのボタンを割り当てる. 割り当てたら true.
	/// </summary>
	bool getGamePad()
	{
		// Only buttons 0-19 of the first joystick are checked.
		for( KeyCode code = KeyCode.Joystick1Button0; code <= KeyCode.Joystick1Button19; ++code )
		{
			if( !Input.GetKeyDown( code ) ) continue;
			sysInput.SetKeymapPad( targetKeyName, code, 0 );
			GameSound.PlaySystemSE( "decide" );
			return true;
		}
		return false;
	}
}
