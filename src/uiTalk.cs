/*
 * Shows one list of titles from dbChara for a character id, lets the player pick one by keys,
 * wheel, mouse or the public on* callbacks, and keeps the result in statics. Create stores the id
 * and starts a coroutine that waits on a CorMgr request, loads and instantiates the window prefab
 * and calls Init on its uiTalk. From then Update runs a numbered state machine: build rows, tween
 * open, handle input, tween closed, Destroy. Callers read ReturnData and IsCancel, which still
 * hold the result after the window is gone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class uiTalk : MonoBehaviour
{
    private delegate void UPDATE_FUNC ();
    /// <summary>
    /// Called by Update; null until Init assigns TalkUpdate, so nothing runs before setup.
    /// </summary>
    private UPDATE_FUNC updateFunc = null;

    // カレントコルーチンをキャンセルできる管理
    static CoroutineRequestManager CorMgr = new CoroutineRequestManager ();

    /// <summary>
    /// Cursor tween time; hover sets 0.02 and TalkMain puts back 0.1 after each move.
    /// </summary>
    float cursorMoveTime = 0.1f;

    /// <summary>
    /// Static, so only one window runs at a time and its result outlives it.
    /// </summary>
    static int M_chara_id = 0;
    static int M_ans_item = 0;
    static GameObject TalkObj = null;
    static uiTalk TalkCs = null;
    static bool is_run = false;
    static bool is_cancel = false;

    GameObject BaseWindow_Obj;
    GameObject Items_Obj;
    GameObject NoItems_Obj;
    Text NoItems_Txt;
    GameObject TalkItem_Obj;

    /// <summary>
    /// TalkUpdate step: 0 build, 1 wait to open, 2 opening, 3 input, 4 closing, 5 destroy, 6
    /// finished.
    /// </summary>
    int talkupdate_state = 0;
    /// <summary>
    /// talk_op_trg starts the open tween once rows are ready or the list is empty; talk_cl_trg
    /// starts the close tween.
    /// </summary>
    bool talk_op_trg = false;
    bool talk_cl_trg = false;

    /// <summary>
    /// Parallel lists indexed by item number, filled in order by SetTalkItem.
    /// </summary>
    List<GameObject> Item_Obj_L = new List<GameObject>();
    List<Image> Item_Img_L = new List<Image>();
    List<Text> Item_Text_L = new List<Text>();

    int item_max = 0;
    /// <summary>
    /// Rows shown at once; rows are 90 units apart.
    /// </summary>
    private const int view_item_max = 4;
    /// <summary>
    /// SelectItem sets select_item_listnum to cursor_hierarchynum (visible row 0..3) plus
    /// scroll_amount (first visible item).
    /// </summary>
    public int select_item_listnum = 0;
    public int scroll_amount = 0;
    public int cursor_hierarchynum = 0;
    bool change_item = false;

    /// <summary>
    /// Set by the on* callbacks, read with keys and mouse by the isSelectItem* checks, reset by
    /// clearTrigger.
    /// </summary>
    bool m_isSelectItemEnterTrigger	= false;
	bool m_isSelectItemBackTrigger	= false;
    bool m_isSelectItemUpTrigger	= false;
    bool m_isSelectItemDownTrigger	= false;
    /// <summary>
    /// Hover stores a visible row here; SelectItem moves the cursor to it when no key moved it.
    /// </summary>
    bool pointerInMode				= false;
    int pointerIn_cursornum			= 0;
    /// <summary>
    /// Once true, SelectItem ignores all input, so a choice or cancel happens only once.
    /// </summary>
    bool is_select = false;

    GameObject Cursor_Obj;
    GameObject Cursoricon1_Obj;
    GameObject Cursoricon2_Obj;
    public Sprite ItemOnImg;
    public Sprite ItemOffImg;
    float cursor_icon_rot_speed = 1.0f;
    CanvasGroup ArrowU_CG;
    CanvasGroup ArrowD_CG;
    Image ArrowU_Img;
    Image ArrowD_Img;
    /// <summary>
    /// ArrowFlash timer; _arrow_switch 0 is white, 1 is orange.
    /// </summary>
    float _flash_time				= 0.0f;
	float _flash_interval			= 0.3f;
	int _arrow_switch				= 0;

	/// <summary>
	/// Sets is_run at once, so a second call is rejected even before the prefab has loaded.
	/// </summary>
	public static void Create( int _chara_id ) 
	{
		if ( isRun() || TalkObj != null ) {
			Debug.LogError( "old talk is run" );
			return;
		}
		is_run = true;

		M_chara_id = _chara_id;

		GameCore.createCoroutine( CreatMainObj() );
	}

    public static void preLoad(){
        return;
    }

	static IEnumerator CreatMainObj()
	{
		CoroutineRequest creq = CorMgr.Get ();
		yield return creq;

		GameObject prefab = null;

        GameResourceRequest req = GameResources.LoadAsync ("Prefabs/Talk/TalkWindow");

        yield return req;
        prefab = req.asset as GameObject;

        if ( prefab != null )
        {
        	yield return new WaitForSeconds (0.0f);

    		TalkObj = GameObject.Instantiate( prefab );
            TalkObj.name = "uiTalkWindow";

            // The prefab's own uiTalk becomes the live instance; Init starts its state machine.
            TalkCs = TalkObj.GetComponent<uiTalk>();
            TalkCs.Init();
        }
        else
        {
            Debug.LogError( "TalkBase prefab is not found" );
        }
        
		yield return new WaitForSeconds (CorMgr.End ());
	}
 
    /// <summary>
    /// Works only through the statics: it clears is_run, lets the live instance destroy its assets,
    /// then destroys the window object.
    /// </summary>
    public void Destroy()
    {
        is_run = false;

        if ( TalkObj != null )
        {
            if ( TalkCs != null ) 
            {
                TalkCs.Delete();
                TalkCs = null;
            }
            Object.Destroy( TalkObj );
        	TalkObj = null;
        }
    }

    public static bool isRun()
    {
        return is_run;
    }

    public static int GetCharaID()
    {
        return M_chara_id;
    }

    public static void SetData( int item )
    {
        M_ans_item = item;
    }

    /// <summary>
    /// Returns 0 when cancelled; otherwise dbChara maps the chosen list index to a value for this
    /// character.
    /// </summary>
    public static int ReturnData()
    {
        if ( is_cancel )		{	return 0;	}
        return dbChara.HearListEnumGetReturnData( M_chara_id, M_ans_item );
    }

    public static bool IsCancel()
    {
        return is_cancel;
    }

    public static void SetCancel( bool flag )
    {
        is_cancel = flag;
    }

    /// <summary>
    /// GameObject.Find searches the whole scene for an active object by name; a miss is only
    /// logged.
    /// </summary>
    private void SetObject()
    {
        GameObject _obj = null;

        _obj = GameObject.Find( "BaseImage" );
        if ( _obj != null )    {   BaseWindow_Obj  = _obj; }
        else    {   Debug.Log( "not find" );    }

        _obj = GameObject.Find( "Items" );
        if ( _obj != null )    {   Items_Obj  = _obj; }
        else    {   Debug.Log( "not find" );    }

        _obj = GameObject.Find( "NoItems" );
        if ( _obj != null )    {   NoItems_Obj  = _obj; }
        else    {   Debug.Log( "not find" );    }

        if ( _obj != null )    {   NoItems_Txt  = _obj.GetComponent<Text>(); }
        else    {   Debug.Log( "not find" );    }

        // The child named Item is the template cloned for each row.
        TalkItem_Obj = Items_Obj.transform.Find( "Item" ).gameObject;

        _obj = GameObject.Find( "Cursor" );
        if ( _obj != null )    {   Cursor_Obj  = _obj; }
        else    {   Debug.Log( "not find" );    }
        _obj = GameObject.Find( "Cursor1" );
        if ( _obj != null )    {   Cursoricon1_Obj  = _obj; }
        else    {   Debug.Log( "not find" );    }
        _obj = GameObject.Find( "Cursor2" );
        if ( _obj != null )    {   Cursoricon2_Obj  = _obj; }
        else    {   Debug.Log( "not find" );    }

        _obj = GameObject.Find( "ArrowUp" );
        if ( _obj != null )    {   ArrowU_CG  = _obj.GetComponent<CanvasGroup>(); }
        else    {   Debug.Log( "not find" );    }
        if ( _obj != null )    {   ArrowU_Img  = _obj.GetComponent<Image>(); }
        else    {   Debug.Log( "not find" );    }
        _obj = GameObject.Find( "ArrowDown" );
        if ( _obj != null )    {   ArrowD_CG  = _obj.GetComponent<CanvasGroup>(); }
        else    {   Debug.Log( "not find" );    }
        if ( _obj != null )    {   ArrowD_Img  = _obj.GetComponent<Image>(); }
        else    {   Debug.Log( "not find" );    }

		// Uses a dbCore menu string when the save data gives no text for an empty list.
		string msg = dbSavedata.GetQuestHearNoTopicText();
		if (string.IsNullOrEmpty( msg )) { msg = dbCore.GetStrMenu(18); }
        NoItems_Txt.text = msg;
    }

    /// <summary>
    /// Destroys the window's sprites and fonts as assets (allowDestroyingAssets true), then drops
    /// each scene reference.
    /// </summary>
    private void DelObject()
    {
        Object.DestroyImmediate( ItemOnImg, true );
        Object.DestroyImmediate( ItemOffImg, true );

        uiCloseButton close_button = GameObjectExtensions.FindDeep(TalkObj, "uiCloseButton").GetComponent<uiCloseButton>();
        Object.DestroyImmediate( close_button.imageNormal, true );

        Button button = GameObjectExtensions.FindDeep(TalkObj, "uiCloseButton").GetComponent<Button>();
        button.transition = Selectable.Transition.ColorTint;
        Object.DestroyImmediate( ((Image)button.targetGraphic).sprite, true );
        button.transition = Selectable.Transition.SpriteSwap;
        Object.DestroyImmediate( ((Image)button.targetGraphic).sprite, true );
        Object.DestroyImmediate( button.spriteState.pressedSprite, true );
        Object.DestroyImmediate( button.spriteState.highlightedSprite, true );
        button.transition = Selectable.Transition.Animation;
        Object.DestroyImmediate( GameObjectExtensions.FindDeep(TalkObj, "uiCloseButton").GetComponent<Image>().sprite, true );

        Object.DestroyImmediate( ArrowD_Img.sprite, true );
        Object.DestroyImmediate( ArrowU_Img.sprite, true );
        Object.DestroyImmediate( Cursoricon2_Obj.GetComponent<Image>().sprite, true );
        Object.DestroyImmediate( Cursoricon1_Obj.GetComponent<Image>().sprite, true );


        // After NoItemInit destroyed the template, Unity's equality reports it as null, so this
        // step is skipped.
        if( TalkItem_Obj != null )
        {
            Object.DestroyImmediate( GameObjectExtensions.FindDeep(TalkItem_Obj, "Text").GetComponent<Text>().font, true );
        }
        Object.DestroyImmediate( NoItems_Txt.font, true );
        Object.DestroyImmediate( BaseWindow_Obj.GetComponent<Image>().sprite, true );

        ArrowD_Img = null;
        ArrowU_Img = null;
        ArrowD_CG = null;
        ArrowU_CG = null;
        Cursoricon2_Obj = null;
        Cursoricon1_Obj = null;
        Cursor_Obj = null;
        TalkItem_Obj = null;
        NoItems_Txt = null;
        NoItems_Obj = null;
        Items_Obj = null;
        BaseWindow_Obj = null;
    }

    void Start()
    {
    }

    public void Init()
    {
        SetObject();
        // Starts at zero height; TalkOpening_IE scales Y back to 1.
        BaseWindow_Obj.transform.localScale = new Vector3( 1, 0, 1 );

        updateFunc = TalkUpdate;
    }

    void Update () 
    {
        if( updateFunc != null ) updateFunc();
    }

    /// <summary>
    /// The lists were filled only when there were items, so ListClear runs only then.
    /// </summary>
    public void Delete()
    {
        if( item_max != 0 ) ListClear();
        DelObject();
    }

    /// <summary>
    /// Checks run in sequence, so a state set by one step runs its next step in the same frame:
    /// from 0, TalkOpen runs at once. In state 3, TalkClose's coroutine sets state 4 before its
    /// first yield, so TalkMain is skipped that frame.
    /// </summary>
    void TalkUpdate()
    {
        if( talkupdate_state == 0 )     {   TalkStart();    }

        if( talkupdate_state == 1 )     {   TalkOpen();     }
        if( talkupdate_state == 3 )     {   TalkClose();    }

        if( talkupdate_state == 3 )     {   TalkMain();     }

        if( talkupdate_state == 5 )     {   TalkEnd();      }
    }

    /// <summary>
    /// Builds the rows over several frames, sets highlight, cursor and arrows for row 0, and only
    /// then sets talk_op_trg, so the window opens with content ready.
    /// </summary>
    IEnumerator CreateItem()
    {
		CoroutineRequest req = CorMgr.Get ();
		yield return req;

        yield return StartCoroutine( SetTalkItem() );

        ScrollDrawOnOff();
        CursorIconPos();

        // With text width 200 the cursor goes to x = -100 - 96 = -196; y 135 is row 0 from
        // CursorIconPos: (0-2)*-90 - 45.
        float _width = sysUtility.GetTextPreferredWidth(Item_Text_L[0]);
        Cursor_Obj.transform.SetLocalPositionXY( ( - _width / 2.0f ) - 96.0f, 135.0f );

        ArrowDraw();
        
        yield return new WaitForSeconds (CorMgr.End ());
        talk_op_trg = true;
    }

    /// <summary>
    /// An empty list opens at once with its message; otherwise opening waits for CreateItem.
    /// </summary>
    void TalkStart()
    {
        SetVariable();

        if( item_max == 0 )
        {
            talk_op_trg = true;
            NoItemInit();
        }
        else
        {
            talk_op_trg = false;
            StartCoroutine( CreateItem() );
        }
        talkupdate_state = 1;
    }



    /// <summary>
    /// With no items, any confirm, back or mouse click closes the window.
    /// </summary>
    bool isNoItemTriggerEnter()
	{
		if (sysInput.Trg (GameKey.Enter))	return true;
		if (sysInput.Trg (GameKey.Back))	return true;

		if (sysInput.isMouseClickL ())		return true;
		if (sysInput.isMouseClickR ())		return true;

		return false;
	}

    /// <summary>
    /// A changed selection redraws highlight, cursor, scroll and arrows once; flashing and spinning
    /// run every frame.
    /// </summary>
    void TalkMain()
    {
        if( item_max == 0 )
        {
            if (isNoItemTriggerEnter ()) 
			{
				SetCancel (true);
				SetData (0);
				talk_cl_trg = true;
				GameSound.PlaySystemSE ("cancel");
			}
        }
        else
        {
            SelectItem();
            if( change_item == true )
            {
                change_item = false;
                ScrollDrawOnOff();
                CursorIconPos();
                ScrollMoveItem();
                ArrowDraw();

                cursorMoveTime = 0.1f;
            }
            ArrowFlash();
            CursorIconRot();
        }
    }

    void TalkEnd()
    {
        Destroy();
        // State 6 matches no branch, so TalkUpdate does nothing more.
        talkupdate_state = 6;
    }


    /// <summary>
    /// State 2 keeps TalkUpdate idle; after 0.3 s of scaling and cursor fade, state 3 takes input.
    /// </summary>
    IEnumerator TalkOpening_IE()
    {
        talkupdate_state = 2;

        BaseWindow_Obj.transform.DOScaleY( 1, 0.3f ).SetEase( Ease.OutBack );
        yield return new WaitForSeconds( 0.2f );
        CanvasGroup _cursor_CG = Cursor_Obj.GetComponent<CanvasGroup>();
        _cursor_CG.DOFade( 1, 0.2f );
        yield return new WaitForSeconds( 0.1f );

        talkupdate_state = 3;
    }

    /// <summary>
    /// After the 0.3 s shrink, state 5 lets TalkEnd destroy the window.
    /// </summary>
    IEnumerator TalkClosing_IE()
    {
        talkupdate_state = 4;

        BaseWindow_Obj.transform.DOScaleY( 0, 0.3f ).SetEase( Ease.InCirc );
        yield return new WaitForSeconds( 0.3f );

        talkupdate_state = 5;
    }

    void TalkOpen()
    {
        if( talk_op_trg == true )
        {
            talk_op_trg = false;

            StartCoroutine( TalkOpening_IE() );
        }
    }

    void TalkClose()
    {
        if( talk_cl_trg == true )
        {
            talk_cl_trg = false;
            
            StartCoroutine( TalkClosing_IE() );
        }
    }



    /// <summary>
    /// Cursor, scroll and spin speed 3 are reset only when the character has items.
    /// </summary>
    void SetVariable()
    {
        item_max = dbChara.HearListEnum( M_chara_id );
        
        if( item_max == 0 )
        {

        }
        else
        {
            select_item_listnum = 0;
            scroll_amount = 0;
            cursor_hierarchynum = 0;
            cursor_icon_rot_speed = 3.0f;
        }
    }

    /// <summary>
    /// Shows the message, hides the cursor by zero scale and destroys the row template, which this
    /// path never clones.
    /// </summary>
    void NoItemInit()
    {
        NoItems_Obj.transform.localScale = Vector3.one;
        Cursor_Obj.transform.localScale = Vector3.zero;

        Object.Destroy( TalkItem_Obj );
        
    }

    /// <summary>
    /// Yields before each row, spreading the build over frames.
    /// </summary>
    IEnumerator SetTalkItem()
    {
        GameObject _obj = null;
        GameObject _obj2 = null;
        Image _Img = null;
        Text _text = null;

        for( int i = 0; i < item_max; i++ )
        {
            _obj = null;
            _obj2 = null;
            _Img = null;
            
        	yield return new WaitForSeconds (0.0f);

            _obj = Object.Instantiate( TalkItem_Obj );
            // onSelectItemPointerIn parses the number after TalkItem back into the index.
            _obj.name = "TalkItem" + i;
            _obj.SetActive( true );
            _obj.transform.SetParent( Items_Obj.transform );
            _obj.transform.localPosition = Vector3.zero;
            // Row i sits at y = (i-2)*-90 - 45: 135, 45, -45, -135 for i = 0..3, then further down
            // in 90 steps.
            _obj.transform.SetLocalPositionY( ( ( i - 2 ) * -90 ) + - 45 );
            _obj.transform.localScale = Vector3.one;

            _Img = _obj.GetComponent<Image>();

            _obj2 = _obj.transform.FindDeep("Text");
            if( _obj2 != null )     {   _text = _obj2.GetComponent<Text>();  }
            else    {   Debug.Log( "not find" );    }
            
            _text.text = dbChara.HearListEnumGetTitleName( M_chara_id, i );
            _text.fontSize = 60;

            Item_Obj_L.Add( _obj );
            Item_Img_L.Add( _Img );
            Item_Text_L.Add( _text );
        }

        // Hides the template after cloning so only the clones show.
        TalkItem_Obj.SetActive( false );
    }
    
    /// <summary>
    /// Only empties and drops the lists; the row objects are not destroyed here.
    /// </summary>
    void ListClear()
    {
        Item_Text_L.Clear();
        Item_Text_L = null;
        Item_Img_L.Clear();
        Item_Img_L = null;
        Item_Obj_L.Clear();
        Item_Obj_L = null;
    }


    void clearTrigger() {
		this.m_isSelectItemEnterTrigger	= false;
		this.m_isSelectItemBackTrigger	= false;
        this.m_isSelectItemUpTrigger	= false;
        this.m_isSelectItemDownTrigger	= false;
    }

	/// <summary>
	/// Enter and Back fire once per press (Trg); Up and Down use Rep, so a held key repeats. Right
	/// click also counts as Back, the wheel as Up or Down.
	/// </summary>
	bool isSelectItemEnterTrigger() {
		if (sysInput.Trg (GameKey.Enter))			return true;
		return this.m_isSelectItemEnterTrigger;
	}
	bool isSelectItemBackTrigger() {
		if (sysInput.Trg (GameKey.Back))			return true;
        if (sysInput.isMouseClickR())				return true;
		return this.m_isSelectItemBackTrigger;
	}
    bool isSelectItemUpTrigger() {
		if (sysInput.Rep (GameKey.Up))				return true;
        if (sysInput.isMouseWheelDeltaUp())         return true;
        return this.m_isSelectItemUpTrigger;
	}
    bool isSelectItemDownTrigger() {
		if (sysInput.Rep (GameKey.Down))   			return true;
		if (sysInput.isMouseWheelDeltaDown())       return true;
		return this.m_isSelectItemDownTrigger;
	}

    public void onSelectItemUp()                    {   this.m_isSelectItemUpTrigger	= true; }
    public void onSelectItemDown()                  {   this.m_isSelectItemDownTrigger	= true; }
	public void onSelectItemEnter()					{   this.m_isSelectItemEnterTrigger	= true; }
	public void onSelectItemBack()					{   this.m_isSelectItemBackTrigger	= true; }

    /// <summary>
    /// Turns the hovered item index into a visible row: item 5 with scroll_amount 2 gives row 3.
    /// The short tween lets the cursor follow the pointer.
    /// </summary>
    public void onSelectItemPointerIn( UnityEngine.EventSystems.PointerEventData data, GameObject target )
    {
        // The item index is the number after "TalkItem" in the name (SetTalkItem).
        int targetno = int.Parse( target.name.Substring( "TalkItem".Length ) );

        if( targetno >= 0 && targetno < item_max )
        {
            pointerInMode = true;
            pointerIn_cursornum = targetno - scroll_amount;

            cursorMoveTime = 0.02f;
        }
        else
        {
            Debug.LogError( "error" );
        }
    }

    /// <summary>
    /// Order is confirm, back, up, down, hover. Confirm and back return before clearTrigger, but
    /// is_select then blocks all later input.
    /// </summary>
    void SelectItem()
    {
        if( is_select ) return;

        if( isSelectItemEnterTrigger() )
        {
            is_select = true;
            StartCoroutine( DecisionItem_IE() );
            GameSound.PlaySystemSE( "decide" );

            return;
        }

        if( isSelectItemBackTrigger() )
        {
            // Shrinks both cursor icons away before closing.
            Cursoricon1_Obj.transform.DOScale( Vector3.zero * 2.0f, 0.1f );
            Cursoricon2_Obj.transform.DOScale( Vector3.zero * 2.0f, 0.1f );

            is_select = true;
			SetCancel (true);
			SetData (0);
			talk_cl_trg = true;
            GameSound.PlaySystemSE( "cancel" );

            return;
        }

        // Up moves within the visible rows and scrolls only from the top row, stopping at scroll
        // 0.
        if( isSelectItemUpTrigger() )
        {
            if( cursor_hierarchynum != 0 )
            {
                --cursor_hierarchynum;
            }
            else
            {
                if( scroll_amount != 0 ) --scroll_amount;
            }
        }
        else if( isSelectItemDownTrigger() )
        {
            // Down stops on the last item when the list is shorter than the window (3 items stop
            // at row 2); otherwise it moves to row 3 and then scrolls up to item_max - 4, so 6
            // items scroll at most 2, making row 3 item 5.
            if( cursor_hierarchynum >= item_max-1 ) { }
            else if( cursor_hierarchynum != 3 )
            {
                ++cursor_hierarchynum;
            }
            else
            {
                if( scroll_amount != item_max - view_item_max ) ++scroll_amount;
            }
        }
        else if( pointerInMode )
        {
            cursor_hierarchynum = pointerIn_cursornum;
        }

        // Only a real index change redraws and plays the cursor sound; it also ends hover mode.
        int before_num = select_item_listnum;
        select_item_listnum = cursor_hierarchynum + scroll_amount;
        
        if( before_num != select_item_listnum )
        {
            change_item = true;
            pointerInMode = false;
            GameSound.PlaySystemSE( "cursor" );
        }
        

        clearTrigger();
    }
    
    /// <summary>
    /// Blinks the chosen row three times with faster-spinning icons; at 0.5 s expands the icons and
    /// fades the cursor, at 0.6 s records the index as a non-cancel result and asks to close.
    /// </summary>
    IEnumerator DecisionItem_IE()
    {
        CanvasGroup _cursor_CG = Cursor_Obj.GetComponent<CanvasGroup>();

        cursor_icon_rot_speed = 4.5f;
        Item_Img_L[select_item_listnum].SetAlpha( 0.0f );
        Item_Img_L[select_item_listnum].DOFade( 1, 0.1f ).SetLoops( 3 );
        yield return new WaitForSeconds( 0.5f );
        Cursoricon1_Obj.transform.DOScale( Vector3.one * 2.0f, 0.1f );
        Cursoricon2_Obj.transform.DOScale( Vector3.one * 2.0f, 0.1f );
        _cursor_CG.DOFade( 0, 0.1f );

        yield return new WaitForSeconds( 0.1f );

        SetCancel (false);
		SetData (select_item_listnum);
        talk_cl_trg = true;
    }
    
    /// <summary>
    /// Moves the container up 90 per scrolled row: at scroll 2, item 2 (y -45) shows at 135, the
    /// top row.
    /// </summary>
    void ScrollMoveItem()
    {
        Items_Obj.transform.DOLocalMoveY( (float)(scroll_amount * 90), 0.1f );
    }

    /// <summary>
    /// The selected row gets the on sprite; rows from scroll_amount to scroll_amount+3 fade to full
    /// alpha, others to half.
    /// </summary>
    void ScrollDrawOnOff()
    {
        for( int i = 0; i < item_max; i++ )
        {
            if( select_item_listnum == i ) Item_Img_L[i].sprite = ItemOnImg;
            else                        Item_Img_L[i].sprite = ItemOffImg;
        }
        
        for( int i = 0; i < item_max; i++ )
        {
            if( scroll_amount <= i && scroll_amount + view_item_max > i )       Item_Img_L[i].DOFade( 1, 0.2f );
            else                                                    Item_Img_L[i].DOFade( 0.5f, 0.2f );
        }
    }

    /// <summary>
    /// Y uses SetTalkItem's row formula with the visible row in place of the item index; X follows
    /// the selected text's width. Rows outside the window lose raycastTarget, so the pointer can't
    /// hover them.
    /// </summary>
    void CursorIconPos()
    {
        Cursor_Obj.transform.DOLocalMoveY( ( ( cursor_hierarchynum - 2 ) * -90 ) + - 45, cursorMoveTime );

        float _width = sysUtility.GetTextPreferredWidth(Item_Text_L[select_item_listnum]);
        Cursor_Obj.transform.DOLocalMoveX( ( - _width / 2.0f ) - 96.0f, cursorMoveTime );

        for( int i = 0; i < Item_Img_L.Count; ++i )
        {
            if( i < scroll_amount || scroll_amount + view_item_max <= i )
            {
                Item_Img_L[i].raycastTarget = false;
            }
            else
            {
                Item_Img_L[i].raycastTarget = true;
            }
        }
    }

    /// <summary>
    /// The icons turn in opposite directions at speed*100 degrees per second: 300 normally, 450
    /// after a choice.
    /// </summary>
    void CursorIconRot()
    {
        Cursoricon1_Obj.transform.AddEulerAnglesZ( Time.deltaTime * cursor_icon_rot_speed * -100.0f);
        Cursoricon2_Obj.transform.AddEulerAnglesZ( Time.deltaTime * cursor_icon_rot_speed * 100.0f);
    }

    /// <summary>
    /// Arrows stay hidden when all items fit; otherwise up shows once scrolled and down until the
    /// last scroll position.
    /// </summary>
    void ArrowDraw()
    {
        if( item_max <= view_item_max )
        {
            ArrowU_CG.alpha = 0;
            ArrowD_CG.alpha = 0;
        }
        else
        {
            if( scroll_amount != 0 )     ArrowU_CG.DOFade( 1, 0.3f );
            else                        ArrowU_CG.DOFade( 0, 0.3f );

            if( scroll_amount != item_max-view_item_max ) ArrowD_CG.DOFade( 1, 0.3f );
            else                            ArrowD_CG.DOFade( 0, 0.3f );
        }
    }

    /// <summary>
    /// The threshold halves while orange, but each switch subtracts the full 0.3: orange lasts
    /// about 0.15 s, leaving the timer near -0.15, so after the first cycle white lasts about 0.45
    /// s.
    /// </summary>
    void ArrowFlash()
    {
        _flash_time += Time.deltaTime;
        if (_flash_time >= _flash_interval / (_arrow_switch + 1)) {
            _flash_time -= _flash_interval;
            _arrow_switch = (_arrow_switch + 1) % 2;
        }
        if (_arrow_switch == 0) {
            ArrowU_Img.color = new Color( 1, 1, 1 );
            ArrowD_Img.color = new Color( 1, 1, 1 );
        } else if (_arrow_switch == 1) {
            ArrowU_Img.color = new Color( 1, 0.75f, 0 );
            ArrowD_Img.color = new Color( 1, 0.75f, 0 );
        }
    }
}
