/*
 * Shows the item held by the uiItemInformation component on the object named ShowItemMain in this
 * panel's name text, description text and icon image. Update runs a swappable delegate. First
 * SetItemInf polls GetItemInf every frame, and once it succeeds the copied values are kept and the
 * delegate switches to ItemUpdate, which writes them to the UI each frame. Clicks on the item are
 * forwarded to the uiShowItemMain component.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class uiItemPart : MonoBehaviour 
{
	//========================================================================
	//		public Constructor내, Reference
	//========================================================================
	
	//========================================================================
	//		内部システム使用 関数
	//========================================================================
	delegate void UPDATE_FUNC ();

	// Use this for initialization
	void Start () {

        // Starts in polling mode, and SetItemInf replaces this delegate once data is available.
        updateFunc = new UPDATE_FUNC (SetItemInf);
        // Clearing the shared flags makes GetItemInf return false until a later load sets one of
        // them.
        m_ItemInf.reset_flag();

        // Each child is looked up by name, and a missing child leaves its field null, which
        // ItemUpdate checks for the two texts.
        GameObject obj = transform.FindDeep("NameText");
        if (obj != null) item_nameText = obj.GetComponent<Text>();

        obj = transform.FindDeep("MemoText");
        if (obj != null) item_memoText = obj.GetComponent<Text>();

        obj = transform.FindDeep("IconImage");
        if( obj != null ) item_iconImage = obj.GetComponent<Image>();

        obj = transform.FindDeep("ItemIcon");
        if( obj != null ) Item_ItemIcon = obj.transform as RectTransform;

       // GetComponent is called directly on the result of Find, so a missing path throws here.
       itemMain = GameObject.Find("ShowItem/ShowItemMain").GetComponent<uiShowItemMain>();
    
    }

	// Update is called once per frame
	void Update () {
        if (updateFunc != null) updateFunc();
       
    }

    //========================================================================
    //		内部 関数
    //========================================================================
    GameObject m_ItemInf_Obj {
        get
        {
            // The object is found once by a global name lookup and cached, and the search repeats
            // while the cached value is null.
            if (__ItemInf_Obj == null)
            {
                __ItemInf_Obj = GameObject.Find("ShowItemMain");
            }
            return __ItemInf_Obj;
        }
    }
    uiItemInformation m_ItemInf
    {
        get
        {
            if (__ItemInf == null)
            {
                __ItemInf = m_ItemInf_Obj.GetComponent<uiItemInformation>();
            }
            return __ItemInf;
        }
    }
    
    //========================================================================
    //		public 関数
    //========================================================================
    //情報獲得
    public void SetItemInf () {
		string tmp_name = "";
		string tmp_memo = "";
		Sprite tmp_icon = null;
        Vector2 tmp_iconsize = Vector2.one;

        if (m_ItemInf.GetItemInf(out tmp_name, out tmp_memo, out tmp_icon, out tmp_iconsize) == true) {
			item_name = tmp_name;
			item_memo = tmp_memo;
			item_icon = tmp_icon;

			// Switching to ItemUpdate stops further polling, so later changes in uiItemInformation
			// are not copied again.
			updateFunc = new UPDATE_FUNC(ItemUpdate);

            item_iconsize = tmp_iconsize;
		}
	}

    void ItemUpdate() {
        if ( item_nameText != null) {
            item_nameText.text = item_name;
        }
        if ( item_memoText != null) {
            item_memoText.text = item_memo;
        }
        if ( item_icon != null) {
			item_iconImage.sprite = item_icon;
            // The size comes from GetItemInf, which fits the icon's longer side to 360 units.
            Item_ItemIcon.sizeDelta = item_iconsize;
        }
    }
    //========================================================================
    //		event
    //========================================================================
    //マウスキー(マウスが画像をポイントになると)
    public void itemPointerClick(PointerEventData data, GameObject target)
    {
        // Only clicks have behaviour here, and the enter and exit handlers below are empty.
        itemMain.onTriggerEnter(data, target);
    }

    //マウス進入
    public void itemPointerIn(PointerEventData data, GameObject target)
    {
    }

    //マウスアウト
    public void itemPointerOut(PointerEventData data, GameObject target)
    {
    }

    //========================================================================
    //		public Parameter
    //========================================================================
    public string item_name;
    public string item_memo;
    public Sprite item_icon;
    public int item_kind;

    //========================================================================
    //		内部 Parameter
    //========================================================================
    GameObject __ItemInf_Obj;
    uiShowItemMain itemMain;
    
    uiItemInformation __ItemInf;
    UPDATE_FUNC updateFunc;
    
    public Text item_nameText;
    public Text item_memoText;
    public Image item_iconImage;
    Vector2 item_iconsize;
    RectTransform Item_ItemIcon;


    }
