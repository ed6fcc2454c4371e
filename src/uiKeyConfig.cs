/*
 * Runs the key-config screen as a single static instance that exists from Open until closing
 * finishes. Update ignores input while closing or while the list waits for a key. Either page key
 * flips the keyboard/pad mode that isModeGamePad reports. Cancel closes the list, and
 * CloseCoroutine then waits for it, runs a system save, waits for the save and destroys the
 * screen.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// キー設定画面. 一覧(uiKeyConfig_List)で動作を選び、新しいキーかパッドのボタンを押して割り当てる.
/// ページキーでキーボードとパッドを切り替え、キャンセルで閉じる(入力待ちは右クリックで取り消す). 閉じるとシステムデータに保存する.
/// </summary>
public class uiKeyConfig : MonoBehaviour
{
	private static uiKeyConfig mine;
	private bool modeGamePad;
	private uiKeyConfig_List list;
	private bool closing;

	public static string prefName()
	{
		return "Prefabs/common/uiKeyConfig";
	}

	public static void Open()
	{
		GameObject obj = (GameObject)Instantiate( GameCommon.getResCacheObject( prefName() ) );
		obj.name = "uiKeyConfig";
		mine = obj.GetComponent<uiKeyConfig>();
	}

	public static bool isRun()
	{
		return mine != null;
	}

	/// <summary>
	/// パッドのボタンを割り当てる画面か.
	/// </summary>
	public static bool isModeGamePad()
	{
		return mine != null && mine.modeGamePad;
	}

	void Start()
	{
		list = transform.Find( "List" ).GetComponent<uiKeyConfig_List>();
	}

	void Update()
	{
		// The closing flag keeps cancel from being handled again during the close.
		if( closing || list.isKeyWait() )
		{
			// 入力待ちは右クリックで取り消す(割り当てはそのまま)
			if( !closing && sysInput.isMouseClickR() ) list.onAttachCancel();
			return;
		}
		if( sysInput.Trg( GameKey.PageLeft ) || sysInput.Trg( GameKey.PageRight ) )
		{
			// Either page key toggles, so the two keys act the same.
			modeGamePad = !modeGamePad;
			GameSound.PlaySystemSE( "cursor" );
		}
		else if( sysInput.Trg( GameKey.Back ) || sysInput.isMouseClickR() )
		{
			GameSound.PlaySystemSE( "cancel" );
			closing = true;
			list.Close();
			StartCoroutine( CloseCoroutine() );
		}
	}

	/// <summary>
	/// 一覧が閉じたら割り当てをシステムデータに保存して終わる.
	/// </summary>
	IEnumerator CloseCoroutine()
	{
		while( list.isActive() ) yield return null;
		uiSaveLoad.SystemSave();
		while( uiSaveLoad.isRun() ) yield return null;
		// Cleared only after the save finishes, so a caller waiting on isRun, such as the title
		// option flow, also waits for the save.
		mine = null;
		Destroy( gameObject );
	}
}
