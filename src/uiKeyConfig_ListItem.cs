/*
 * A key-config row: UpdateItem binds it to an action index and shows the title; Update then
 * redraws that action's current key every frame, from the pad or keyboard map depending on the
 * mode; ClickItem asks the shared list to wait for a new key, except for pad directions.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// キー設定一覧の1行: 動作の名前と、今の割り当て(キーボードかパッド).
/// </summary>
public class uiKeyConfig_ListItem : UIBehaviour, sysUiScrollViewItemInterface
{
	public Text txtName;
	public Text txtKey;
	/// <summary>
	/// -1 means no action is bound yet, so Update does nothing.
	/// </summary>
	private int m_Index = -1;

	public void UpdateItem( int index )
	{
		m_Index = index;
		txtName.text = GameKey.GetKeyTitleName( index );
	}

	/// <summary>
	/// 割り当てを始める. パッドの方向は軸に割り当ててあり、ボタンでは変えられないので、そう知らせる.
	/// </summary>
	public void ClickItem( int index )
	{
		string key = GameKey.GetKeyName( index );
		uiKeyConfig_List list = uiKeyConfig_List.getObj();
		if( uiKeyConfig.isModeGamePad() && ( key == GameKey.Up || key == GameKey.Down || key == GameKey.Left || key == GameKey.Right ) )
		{
			list.startNotChangeMsg();
		}
		else
		{
			list.startKeyWait( key );
		}
	}

	void Update()
	{
		if( m_Index < 0 ) return;
		string key = GameKey.GetKeyName( m_Index );
		txtKey.text = ( uiKeyConfig.isModeGamePad() ? sysInput.GetKeymapPad( key ) : sysInput.GetKeymapKbd( key ) ).ToString();
	}
}
