/*
 * Declares a MonoBehaviour with no members and a list item type for a scroll view. The item
 * implements sysUiScrollViewItemInterface, whose UpdateItem and ClickItem each receive the item's
 * index.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

//--------------------------------------------------------------------------------------------------------
public class SaveDebugFlagList : MonoBehaviour {
}

//--------------------------------------------------------------------------------------------------------
// 個々のアイテム.
public class dbgFlagList_Item : UIBehaviour, sysUiScrollViewItemInterface
{
    /// <summary>
    /// Has no initializer and is not set anywhere in this class.
    /// </summary>
    public Text         uiText;     // 番号表示

    // アイテム表示部反映.
    public void UpdateItem( int index )
    {
    }

    // アイテムをクリックされた.
    public void ClickItem( int index )
    {
    }
}
