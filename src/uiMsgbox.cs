/*
 * Create instantiates the cached message-box prefab, stores the flags and text, and plays a sound
 * if OpenSE is set. With KeyWait, the caller polls isPushKeyWait until the first Enter, Back or
 * mouse click, then calls Close, which plays a sound if CloseSE is set and destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// メッセージボックス. KeyWait なら決定・キャンセル・クリックまで待つ. Close() で閉じる.
/// </summary>
public class uiMsgbox : MonoBehaviour
{
	[System.Flags]
	public enum CreateFlag
	{
		Non		= 0,
		KeyWait	= 1 << 0,	// キー入力待ち
		OpenSE	= 1 << 1,	// 開くときにSE
		CloseSE	= 1 << 2,	// 閉じるときにSE
	}

	public Text txtMessage;

	private CreateFlag flag;
	private bool pushed;

	public static string prefabName()
	{
		return "Prefabs/common/uiMsgbox";
	}

	public static uiMsgbox Create( string message, CreateFlag flag )
	{
		GameObject obj = (GameObject)Instantiate( GameCommon.getResCacheObject( prefabName() ) );
		obj.name = "uiMsgbox";
		uiMsgbox msgbox = obj.GetComponent<uiMsgbox>();
		msgbox.flag = flag;
		msgbox.txtMessage.text = message;
		if( ( flag & CreateFlag.OpenSE ) != 0 ) GameSound.PlaySystemSE( "decide" );
		return msgbox;
	}

	void Update()
	{
		// Without KeyWait there is nothing to wait for; pushed never resets, so later presses are
		// ignored.
		if( ( flag & CreateFlag.KeyWait ) == 0 || pushed ) return;

		if( sysInput.Trg( GameKey.Enter ) || sysInput.Trg( GameKey.Back ) || sysInput.isMouseClickL() || sysInput.isMouseClickR() )
		{
			pushed = true;
		}
	}

	/// <summary>
	/// キー入力待ちの間 true.
	/// </summary>
	public bool isPushKeyWait()
	{
		return ( flag & CreateFlag.KeyWait ) != 0 && !pushed;
	}

	public void Close()
	{
		if( ( flag & CreateFlag.CloseSE ) != 0 ) GameSound.PlaySystemSE( "cancel" );
		Destroy( gameObject );
	}
}
