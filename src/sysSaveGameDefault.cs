/*
 * Registers the save-list prefab in the UI pool and opens it from there. Open takes the pooled
 * object, activates it, sets the mode on its uiSaveLoadDefUI and then starts it. CreatePool and
 * Open find the object by the same prefab path.
 */
using UnityEngine;

/// <summary>
/// セーブ一覧画面(uiSaveLoadDefUI)の既定の設定と呼び出し.
/// </summary>
public class sysSaveGameDefault
{
	/// <summary>
	/// 一覧を開いたときのカーソル位置.
	/// </summary>
	public enum FocusPosMode
	{
		Top,			// 先頭
		Latest,			// 最新のセーブ
		SpecificPos,	// 指定のスロット
	}

	public static string prefName()
	{
		return "Prefabs/saveload/uiSaveLoadList";
	}

	public static void CreatePool()
	{
		GamePool.EntryObject( GamePool.Type.UI, prefName() );
	}

	/// <summary>
	/// 一覧画面をモード(セーブ・ロード・削除)で開く.
	/// </summary>
	public static void Open( uiSaveLoadDefUI.Mode mode )
	{
		GameObject obj = GamePool.GetObject( prefName() );
		obj.SetActive( true );
		uiSaveLoadDefUI ui = obj.GetComponent<uiSaveLoadDefUI>();
		// The mode is set before uiStart so the screen starts in the requested mode.
		ui.SetMode( mode );
		ui.uiStart();
	}
}
