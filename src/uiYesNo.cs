/*
 * Create instantiates the cached yes/no prefab, sets the message and draws the cursor marks.
 * Update moves the cursor with repeat input. Enter or a left click keeps the cursor's choice, and
 * Back or a right click picks NO. Decide then stores the result, sets end and destroys the object.
 * Callers poll isEnd, then read GetResult.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// はい・いいえの結果.
/// </summary>
public enum YesNoResult
{
	YES = 0,
	NO = 1,
}

/// <summary>
/// はい・いいえの確認ダイアログ. 上下左右で選び、決定キーかクリックで決める. キャンセルは「いいえ」.
/// </summary>
public class uiYesNo : MonoBehaviour
{
	[System.Flags]
	public enum CreateFlag
	{
		Non = 0,
	}

	public Text txtMessage;
	public Text txtYes;
	public Text txtNo;

	private YesNoResult cursor = YesNoResult.YES;
	private YesNoResult result;
	private bool end;

	public static string prefabName()
	{
		return "Prefabs/common/uiYesNo";
	}

	public static uiYesNo Create( string message, CreateFlag flag = CreateFlag.Non )
	{
		GameObject obj = (GameObject)Instantiate( GameCommon.getResCacheObject( prefabName() ) );
		obj.name = "uiYesNo";
		uiYesNo yesno = obj.GetComponent<uiYesNo>();
		yesno.txtMessage.text = message;
		yesno.UpdateCursor();
		return yesno;
	}

	void UpdateCursor()
	{
		// The cursor line gets "> " and the other line two spaces, so both labels stay aligned.
		txtYes.text = ( cursor == YesNoResult.YES ? "> " : "  " ) + "YES";
		txtNo.text = ( cursor == YesNoResult.NO ? "> " : "  " ) + "NO";
	}

	void Update()
	{
		if( end ) return;

		YesNoResult old = cursor;
		// Both tests run in order, so if a YES key and a NO key repeat in the same frame, NO wins;
		// a move to the side already chosen plays no sound.
		if( sysInput.Rep( GameKey.Left ) || sysInput.Rep( GameKey.Up ) ) cursor = YesNoResult.YES;
		if( sysInput.Rep( GameKey.Right ) || sysInput.Rep( GameKey.Down ) ) cursor = YesNoResult.NO;
		if( old != cursor )
		{
			GameSound.PlaySystemSE( "cursor" );
			UpdateCursor();
		}

		if( sysInput.Trg( GameKey.Enter ) || sysInput.isMouseClickL() )
		{
			GameSound.PlaySystemSE( "decide" );
			Decide( cursor );
		}
		else if( sysInput.Trg( GameKey.Back ) || sysInput.isMouseClickR() )
		{
			GameSound.PlaySystemSE( "cancel" );
			Decide( YesNoResult.NO );
		}
	}

	void Decide( YesNoResult res )
	{
		result = res;
		end = true;
		Destroy( gameObject );
	}

	public bool isEnd()
	{
		return end;
	}

	public YesNoResult GetResult()
	{
		return result;
	}
}
