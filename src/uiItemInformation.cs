/*
 * Gathers one held item's name, description, icon and kind from dbSavedata into MainItemStruct and
 * reports when they are ready. SetItemInf clears the flags and starts three loads: name and
 * description are read at once, while the icon arrives later through CallBack_Icon, which turns
 * the loaded texture into a sprite. Callers poll is_run or GetItemInf, and GetItemInf hands out
 * the data with the icon size fitted into a 360-unit square and sets finish_f.
 */
using UnityEngine;

public class uiItemInformation : MonoBehaviour {
    //========================================================================
    //		public Constructor내, Reference
    //========================================================================
    public struct ItemStruct {
        public int kind;
        public string name;
        public string memo;
        public Sprite icon;
        /// <summary>
        /// Pixel width and height of the loaded icon texture, which GetItemInf uses to compute the
        /// displayed size.
        /// </summary>
        public Vector2 icon_size;
    }

    //========================================================================
    //		내부 시스템 사용 함수
    //========================================================================
	// Use this for initialization
	void Start () {
        name_f = false;
        memo_f = false;
        icon_f = false;
        finish_f = true;
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    //========================================================================
    //		내부 함수
    //========================================================================
    public void reset_flag(){
        name_f = false;
        memo_f = false;
        icon_f = false;
    }
  
    //========================================================================
    //		public 함수
    //========================================================================
    public void SetItemInf (int _item_num) {
        reset_flag();
        // finish_f stays false until GetItemInf has delivered this item, which keeps is_run
        // returning true meanwhile.
        finish_f = false;

        //아이템 종류 기억
        MainItemStruct.kind = dbSavedata.EnumHaveItemGetID(_item_num);

        LoadName(_item_num);
        LoadMemo(_item_num);
        LoadIcon(_item_num);
    }
    //모두 읽었는지 판정(없으면 실행)
    public bool is_run () {
        // True is returned until all three loads have finished and GetItemInf has been called once
        // since SetItemInf.
        if (name_f && memo_f && icon_f && finish_f) {
            return false;
        }
        return true;
    }
    //정보 개별로 얻기
    public bool GetItemInf (out string _name, out string _memo, out Sprite _icon, out Vector2 _icon_size) {
        _name = string.Empty;
        _memo = string.Empty;
        _icon = null;
        _icon_size = Vector2.one;

        // Any one flag is enough to go on, and name and memo are set synchronously in SetItemInf,
        // so this passes right after it even before the icon callback has fired.
        if (!name_f && !memo_f && !icon_f) {
            return false;
        }

        _name = MainItemStruct.name;
        _memo = MainItemStruct.memo;
        _icon = MainItemStruct.icon;

        float size = 360;       //size in ui
        Vector2 size_px = Vector2.one;
        float temp_m = 1f;
        size_px = MainItemStruct.icon_size;
        // The longer side is scaled to 360 and the other keeps the ratio: a 720x360 texture gives
        // temp_m 0.5 and a size of 360x180, while a square 100x100 takes the y branch and becomes
        // 360x360.
        if (size_px.x > size_px.y)
        {
            temp_m = size / size_px.x;
        }
        else
        { 
            temp_m = size / size_px.y;
        }
        _icon_size.x = size_px.x * temp_m;
        _icon_size.y = size_px.y * temp_m;

        finish_f = true;                                //정보 두번 다시 읽지 않도록 체크

        return true;
    }

    void LoadName( int _item_num ) {
        MainItemStruct.name = dbSavedata.EnumHaveItemGetName(_item_num);

        name_f = true;
    }
    
    void LoadMemo( int _item_num ) {
        MainItemStruct.memo = dbSavedata.EnumHaveItemGetExplain(_item_num);

        memo_f = true;
    }
    
    void LoadIcon (int _item_num) {
		// 아이콘 이미지 불러옴
        string filepath = "---";
		filepath = dbSavedata.EnumHaveItemGetImagePath(_item_num);
		// Loading is asynchronous, and icon_f is set only inside CallBack_Icon.
		GameFs.LoadResources(CallBack_Icon, filepath);
    }

    //콜백
    void CallBack_Icon(Object obj, params object[] objects)
    {
        // On a null result icon_f stays false, so is_run keeps returning true.
        if (obj == null)
        {
            return;
        }

        Texture2D tex2D_temp = (Texture2D)obj;
        // The sprite covers the whole texture, with its pivot at the centre and one pixel per
        // unit.
        MainItemStruct.icon = Sprite.Create(tex2D_temp, new Rect(0, 0, tex2D_temp.width, tex2D_temp.height), new Vector2(0.5f, 0.5f), 1f);
        MainItemStruct.icon_size = new Vector2(tex2D_temp.width, tex2D_temp.height);
        icon_f = true;
    }

	//メインスプライトを開放
	public void free_Icon()
	{
		MainItemStruct.icon = null;
	}

    //========================================================================
    //		全般的パラメータ
    //========================================================================

    public ItemStruct MainItemStruct;
    public bool name_f;                 //名前読元
    public bool memo_f;                 //説明してロード完了か
    public bool icon_f;                 //アイコン読元完了
    public bool finish_f;               //終了か
}
