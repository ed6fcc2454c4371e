/*
 * Fills one row of the save/load scroll list from uiSaveLoadDefUI data by slot index, and forwards
 * clicks to that screen's confirm dialog. The save icon's Image is found lazily under saveIconObj
 * and cached.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using System;

/// <summary>
/// セーブ画面のリスト単体
/// </summary>
public class uiSaveLoadDefUI_Item : UIBehaviour ,sysUiScrollViewItemInterface
{
	public Text              txtSlotNo;					// スロット数値テキスト
	public Text              txtTitleName;				// シーン数テキスト
	public Text              txtSubTitleName;			// シーン番号テキスト
	public Text              txtSaveDate;				// 保存時刻テキスト

	public Text              txtNoData;					// データなしのテキスト
	public GameObject        saveIconObj;				// 保存画面に出すアイコン
	private GameObject       __SaveIcon;
	private Image            __IconImage;

	GameObject m_SaveIcon
	{
		get 
		{
			// Searched on first access and cached. A failed search leaves null and is retried on
			// the next access.
			if( __SaveIcon == null ){
				__SaveIcon = saveIconObj.transform.FindDeep("body", false);
			}

			return __SaveIcon;
		}
	}
	Image  m_IconImage{
		get {
			if( __IconImage == null && m_SaveIcon != null ){
				__IconImage = m_SaveIcon.transform.GetComponent<Image>();
			}

			return __IconImage;
		}
	}


	/// <summary>
	/// アイテム更新.
	/// </summary>
	/// <param name="index">Index.</param>
	public void UpdateItem( int index ){
		// Slots are shown one-based: index 0 displays 1.
		this.txtSlotNo.text = ( index + 1 ).ToString();

		if( uiSaveLoadDefUI.IsExist( index ) == true ){
			this.txtTitleName.text    = uiSaveLoadDefUI.GetTitleName( index );
			this.txtSubTitleName.text = uiSaveLoadDefUI.GetSubTitleName( index );
			this.txtSaveDate.text     = uiSaveLoadDefUI.GetSaveDateStr( index );
			this.txtNoData.text       = string.Empty;
			this.txtNoData.gameObject.SetActive( false );

			// Picks the icon from the saved chapter and resizes it to the sprite's own pixel size.
			m_IconImage.sprite = GameResource.getSaveIcon(uiSaveLoad.getGameSaveIconNumber(uiSaveLoadDefUI.GetChapter(index)));
			m_IconImage.SetNativeSize();
			m_IconImage.gameObject.SetActive(true);
		}else{
			this.txtTitleName.text    = string.Empty;
			this.txtSubTitleName.text = string.Empty;
			this.txtSaveDate.text     = string.Empty;
			this.txtNoData.text       = dbCore.GetStrSystem( 45 );
			this.txtNoData.gameObject.SetActive( true );

			// Empty slots clear the sprite and hide the icon object.
			m_IconImage.sprite = null;
			m_IconImage.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// クリック
	/// </summary>
	/// <param name="index"></param>
	public void ClickItem( int index )
	{
		// Passes only the index. The screen's confirm dialog decides what happens to that slot.
		uiSaveLoadDefUI _ui = uiSaveLoadDefUI.getObj();
		_ui.CreateConfirm( index );
	}
}
