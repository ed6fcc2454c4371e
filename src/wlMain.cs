/*
 * Runs a world-map screen where the player picks an area from a scrolling list that is split
 * across two maps, Matue and Izumo, and then moves to that area's quest. Start waits for
 * GameCommon, finds the scene objects, builds one list entry per open area and tints the overlay
 * by time of day. From then on Update calls whatever method updateFunc holds, so each phase
 * (forced script, list, map switch, quest launch) hands over control by replacing updateFunc.
 * M_map_kind chooses which of the two entry arrays the list routines work on. Seven rows are
 * visible at a time, and the selected entry is recomputed from scroll offset plus cursor row after
 * each move.
 */
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class wlMain : MonoBehaviour
{
	/*------------------------------------------------------*/

    // エリアの最大数
    private const int MATUE_DEF_AREA_MAX = 29;      // 初期化から決めているエリア数
    /// <summary>
    /// Locator IDs 1 to 29 belong to the Matue list and 30 to 33 to the Izumo list, because
    /// SummaryDate offsets Izumo IDs by MATUE_DEF_AREA_MAX.
    /// </summary>
    private const int IZUMO_DEF_AREA_MAX = 4;      // 初期化から決めているエリア数
    public  const int CONTENT_MAX = 9;

    /// <summary>
    /// False until Start_IE has finished setup and handed control to FirstPhaseStart, then true.
    /// </summary>
    public bool wlmain_work;

    /*------------------------------------------------------*/

    public GameObject screenAroundEffect;

    /*------------------------------------------------------*/
    // リストのデータ

    private int	M_area_Max = 12; // リスト総数


    /*------------------------------------------------------*/

    private GameObject  CanvasWorld_obj;
    /// <summary>
    /// Parent of HerePos. ChangeMap_IE hides it while the maps slide and shows it again only when
    /// the new map has open areas.
    /// </summary>
    private GameObject  AreaRoot_obj;

	/// <summary>
	/// Parent of every list entry of both maps. Scrolling moves this object rather than the
	/// entries, by 10 in x and 90 in y per scrolled row.
	/// </summary>
	private GameObject  Contents_obj;
    /// <summary>
    /// Loaded in SetObject. CreatAllContent activates it only while cloning, so the copies start
    /// active.
    /// </summary>
    private GameObject  ContentPrefab_obj;

	private GameObject  Cursor_obj;
	/// <summary>
	/// Taken from the same object as Cursor_obj. LV_IconOnOff(0) fades it out when an area is
	/// confirmed.
	/// </summary>
	private CanvasGroup  Cursor_CG;

	/// <summary>
	/// Both icons are spun every frame by LV_CursorRot and scaled by LV_IconOnOff.
	/// </summary>
	private GameObject  Icon1_obj;
	private GameObject  Icon2_obj;


    /// <summary>
    /// Parked at x 1250 by ListView_init until LV_OpenBoard slides it in to x 710.
    /// </summary>
    private GameObject  ListView_obj;

    private GameObject  IzumoMap_obj;
    private GameObject  MatueMap_obj;
    /// <summary>
    /// Map-switch button. Its scale is set to zero whenever the map it would switch to has no open
    /// areas.
    /// </summary>
    private GameObject  ChangeMap_obj;
    private GameObject  HerePos_obj;
    private Image ChangeMap_Img;

	private GameObject	ArrowU_obj;
	private GameObject	ArrowD_obj;

    /*------------------------------------------------------*/

	private Image[] Environment_Img = new Image[2];

    /*------------------------------------------------------*/

    private int[] matue_list_idu = new int[MATUE_DEF_AREA_MAX]; // エリアのリスト(ID)
    /// <summary>
    /// Open locator IDs packed from index 0 and sorted by sort key. Slots past the open count hold
    /// -1.
    /// </summary>
    private int[] izumo_list_idu = new int[IZUMO_DEF_AREA_MAX]; // エリアのリスト(ID)

	/// <summary>
	/// LV_CONTENT is a struct, so fields are written through the array element itself
	/// (M_Matue_Content[num].obj = ...). Copying an element to a local and writing to that copy
	/// would leave the array unchanged.
	/// </summary>
	private LV_CONTENT[] M_Matue_Content = new LV_CONTENT[MATUE_DEF_AREA_MAX]; // コンポーネント群
	private LV_CONTENT[] M_Izumo_Content = new LV_CONTENT[IZUMO_DEF_AREA_MAX]; // コンポーネント群

	/// <summary>
	/// Multiplier for the icon spin in LV_CursorRot. ShiftQuest raises it to 2 while an area is
	/// being confirmed and sets it back to 1 on cancel.
	/// </summary>
	private float	rot_speed	= 1.0f;

    /*------------------------------------------------------*/

    private delegate void UPDATE_FUNC();
    /// <summary>
    /// Update runs this method once per frame. When it is null, all per-frame logic stops except
    /// the cursor spin.
    /// </summary>
    private UPDATE_FUNC updateFunc;

    /*------------------------------------------------------*/

    public int		lv_state;

    /*------------------------------------------------------*/

	private bool		lv_open_trigger;
	/// <summary>
	/// ListView_start clears this, and ListView_whitclose starts the close sequence only while it
	/// is true.
	/// </summary>
	private bool		lv_close_trigger;

    /*------------------------------------------------------*/

    public int			M_flomarea_idE; // ひとつ前に選んでいたID(ID)
	public int			M_toarea_idE;   // 今選んでいるID(ID)

	/// <summary>
	/// Kept equal to M_scroll_amount + M_cursor_hierarchynum by LV_ChangeContent. ListView_open_IE
	/// zeroes it first, and its later LV_ChangeContent(0) call restores it from the other two.
	/// </summary>
	public int			M_selectarea_listnum;	// 実際に選んでいるリスト番号（全部のエリアに対するリスト番号）

	public int			M_cursor_hierarchynum;	// 7個以上の時、ずれているリスト番号 0～6

	public int			M_scroll_amount;	// 7個以上の時、スクロールさせるリストの番号

    /// <summary>
    /// Counts of open areas per map. A count of 0 makes isCanMove false while that map is shown.
    /// </summary>
    private int matue_area_max = 0;
    private int izumo_area_max = 0;

    /// <summary>
    /// True while LV_OpenBoard runs. ListView_open_IE polls it before continuing.
    /// </summary>
    private bool LV_OpenBoard_run;
    /// <summary>
    /// Gates LV_Input. It stays false until the list has opened and during a map switch.
    /// </summary>
    private bool Input_f;

    // マウスの入力コントロール用
    private bool overed_upCursor;
    /// <summary>
    /// Set by the pointer-over callbacks and cleared when LV_Input takes the step, so one hover
    /// event moves the cursor one row.
    /// </summary>
    private bool overed_downCursor;

	/// <summary>
	/// Phase of the arrow bobbing, which grows by 4 radians per second.
	/// </summary>
	private float	arrow_addpos;

	/// <summary>
	/// Phase of the HerePos bob, kept within 0 to 2π.
	/// </summary>
	private float	HerePos_time;
    /// <summary>
    /// Timer for the NEW icon blink. It restarts from 0 each time it passes 1 second.
    /// </summary>
    private float newicon_time;
    /*------------------------------------------------------*/

    public int	now_idu; // 今いるエリアのID
    /// <summary>
    /// Filled by GetAreaIDU with the value it returned on its previous call.
    /// </summary>
    public int	old_idu; // 元いたエリアのID

    /// <summary>
    /// 0 selects the Matue arrays and 1 the Izumo arrays. InitChangeMap sets it from the current
    /// area and ChangeMap_IE flips it.
    /// </summary>
    public int M_map_kind = 1; // 本来はドラマの松江はマップ2にある・・
    /// <summary>
    /// Follows M_map_kind but is updated only at the end of ChangeMap_IE. GetAreaIDU indexes the
    /// list through this value.
    /// </summary>
    private int M_map_Kind_Set;
    /// <summary>
    /// Horizontal gap between the two map objects. The map not shown is parked this far away.
    /// </summary>
    private float map_distance = 2304f;

    /// <summary>
    /// Map-switch button sprites. InitChangeMap copies the "1" variants and the highlight variants
    /// into the M_ fields that ToChangeMap_Sprite uses.
    /// </summary>
    [SerializeField]
    private Sprite to_matuemap_spr;
    [SerializeField]
    private Sprite to_izumomap_spr;
    [SerializeField]
    private Sprite to_matuemap1_spr;
    [SerializeField]
    private Sprite to_izumomap1_spr;
    [SerializeField]
    private Sprite to_matuemap_highlight_spr;
    [SerializeField]
    private Sprite to_izumomap_highlight_spr;

    private Sprite M_matuemap_spr;
    private Sprite M_matuemap_highlight_spr;
    private Sprite M_izumomap_spr;
    private Sprite M_izumomap_highlight_spr;

    /// <summary>
    /// Setup runs in Start_IE because it must wait for GameCommon. wlmain_work is set false here
    /// and turned true only at the end of that coroutine.
    /// </summary>
    void Start()
	{
		GameCommon.CreateSceneAuto();

		StartCoroutine(Start_IE());

		wlmain_work = false;
	}

	/// <summary>
	/// SetObject must finish before ListView_init and the time-zone tint, since both use the
	/// objects it finds. After the fade-in, updateFunc becomes FirstPhaseStart, so the next Update
	/// decides between a forced script and the list.
	/// </summary>
	IEnumerator Start_IE()
	{
		while(GameCommon.isInitialized() == false){
			yield return null;
		}

		{
			GameObject around = sysUtility.Instantiate(screenAroundEffect) as GameObject;
			// The effect becomes a sibling of this object, under the same parent.
			around.transform.SetParent(transform.parent);
		}

		yield return SetObject();

		ListView_init();

		// 時間帯の設定
		switch(dbSavedata.GetNowTimeZone()){
			// Noon clears the tint, evening lays translucent orange over both environment images,
			// and night lays translucent blue. A time zone not listed leaves the colors unchanged.
			case dbSavedata.TimeZone.Noon:{
				Environment_Img[0].color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
				Environment_Img[1].color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
				break;
			}
			case dbSavedata.TimeZone.Evening:{
				Environment_Img[0].color = new Color(1.0f, 0.5f, 0.0f, 0.4f);
				Environment_Img[1].color = new Color(1.0f, 0.5f, 0.0f, 0.4f);
				break;
			}
			case dbSavedata.TimeZone.Night:{
				Environment_Img[0].color = new Color(0.0f, 0.5f, 1.0f, 0.4f);
				Environment_Img[1].color = new Color(0.0f, 0.5f, 1.0f, 0.4f);
				break;
			}
		}

		yield return null;
		GameScene.ScreenFadeEnd(0.5f);
		GameScene.PartShiftEnd();

		// From here Update drives everything through updateFunc.
		updateFunc = FirstPhaseStart;

		yield return null;

		wlmain_work = true;
	}

	private int m_FirstPhaseMode;
	/// <summary>
	/// Starts the named script when the name is not empty, waits while any script runs, then sets
	/// m_FirstPhaseMode to 0. FirstPhaseMain polls that value to re-enter FirstPhaseStart.
	/// </summary>
	IEnumerator FirstPhase_MainFlow(string scriptName)
	{
		// 強制ワールドマップ会話を開始する
		if(scriptName != string.Empty){
			AdvEngineMain.StartScript(GameCore.GetMainScriptPath(scriptName));
		}

		while(AdvEngineMain.isScriptRun()){
			yield return null;
		}
		m_FirstPhaseMode = 0;

	}

	/// <summary>
	/// Waits out a script that is already running, or a start script from dbEvent, through
	/// FirstPhase_MainFlow and FirstPhaseMain, then runs again and checks once more. Control passes
	/// to ListView with BGM 19 only when neither kind of script is present.
	/// </summary>
	void FirstPhaseStart()
	{
		m_FirstPhaseMode = 0;

		bool script_on = false;
		string scriptName;

		if(AdvEngineMain.isScriptRun()){
			script_on = true;
			scriptName = string.Empty;
		} else {
			scriptName = dbEvent.GetWorldPartStartScript();
		}

		if(script_on || scriptName != string.Empty)
		{
			// Set before starting the coroutine because the coroutine runs synchronously up to its
			// first yield and may already reset the mode to 0. In that case FirstPhaseMain
			// re-checks on the next frame.
			m_FirstPhaseMode = 1;
			StartCoroutine(FirstPhase_MainFlow(scriptName));
			updateFunc = FirstPhaseMain;
			return;
		}
		else
		{
			updateFunc = ListView;

			// BGM再生
			GameSound.PlayPartBgm(19);

			return;
		}
	}

	void FirstPhaseMain()
	{
		// 強制会話シーケンス中（スキップ、カットしている間は常に実行）
		if(m_FirstPhaseMode == 0){
			FirstPhaseStart();
		}
	}


	/// <summary>
	/// Loads the entry prefab asynchronously, then looks up named objects: BackGround across the
	/// scene, HerePos under AreaRoot, and the rest under this transform through FindDeep. A lookup
	/// that finds nothing only logs "not find" and leaves the field unset.
	/// </summary>
	IEnumerator SetObject()
	{
		{ // コンテンツのPrefab
			GameResourceRequest res = GameResources.LoadAsync("Prefabs/world/Content");
			yield return res;
			ContentPrefab_obj = res.asset as GameObject;
		}

		GameObject _obj = null;

		_obj = GameObject.Find("BackGround");

		if(_obj != null){
			CanvasWorld_obj = _obj;
		}
		else{
			Debug.Log("not find");
		}

		_obj = transform.FindDeep("Contents");

		if(_obj != null){
			Contents_obj = _obj;
		}
		else{
			Debug.Log("not find");
		}

		_obj = transform.FindDeep("Cursor");

		if(_obj != null){
			Cursor_obj = _obj;
		}
		else{
			Debug.Log("not find");
		}

		if(_obj != null){
			Cursor_CG = _obj.GetComponent<CanvasGroup>();
		}
		else{
			Debug.Log("not find");
		}

		_obj = transform.FindDeep("icon1");

		if(_obj != null){
			Icon1_obj = _obj;
		}
		else{
			Debug.Log("not find");
		}

		_obj = transform.FindDeep("icon2");

		if(_obj != null){
			Icon2_obj = _obj;
		}
		else{
			Debug.Log("not find");
		}

		_obj = transform.FindDeep("ListView");

		if(_obj != null){
			ListView_obj = _obj;
		}
		else{
			Debug.Log("not find");
		}

		_obj = transform.FindDeep("IzumoArea");

		if(_obj != null){
			IzumoMap_obj = _obj;
		}
		else{
			Debug.Log("not find");
		}

		_obj = transform.FindDeep("MatueArea");

		if(_obj != null){
			MatueMap_obj = _obj;
		}
		else{
			Debug.Log("not find");
		}

		_obj = transform.FindDeep("ChangeMap");

		if(_obj != null){
			ChangeMap_obj = _obj;
		}
		else{
			Debug.Log("not find");
		}

		_obj = transform.FindDeep("ChangeMapImage");

		if(_obj != null){
			ChangeMap_Img = _obj.GetComponent<Image>();
		}
		else{
			Debug.Log("not find");
		}

		_obj = transform.FindDeep("AreaRoot");

		if(_obj != null){
			AreaRoot_obj = _obj;
		}
		else{
			Debug.Log("not find");
		}

		// Searched under AreaRoot, so it has to come after the AreaRoot lookup.
		_obj = AreaRoot_obj.transform.FindDeep("HerePos");

		if(_obj != null){
			HerePos_obj = _obj;
		}
		else{
			Debug.Log("not find");
		}

		_obj = transform.FindDeep("ArrowUp");

		if(_obj != null){
			ArrowU_obj = _obj;
		}
		else{
			Debug.Log("not find");
		}

		_obj = transform.FindDeep("ArrowDown");

		if(_obj != null){
			ArrowD_obj = _obj;
		}
		else{
			Debug.Log("not find");
		}

		{ // 文字1
			// Indexes 0 and 1 receive the same tint in Start_IE.
			_obj = transform.FindDeep("EnvironmentImage_I");

			if(_obj != null){
				Environment_Img[0] = _obj.GetComponent<Image>();
			}
			else{
				Debug.Log("not find");
			}
			
		}

		{ // 文字2
			_obj = transform.FindDeep("EnvironmentImage_m");

			if(_obj != null){
				Environment_Img[1] = _obj.GetComponent<Image>();
			}
			else{
				Debug.Log("not find");
			}
			
		}	
		
	}

  /// <summary>
  /// True, used while the Matue map is shown, puts the switch image at x -20, and false puts it at
  /// x -10. In both cases y and z are kept and the scale is reset to 1.
  /// </summary>
  private void ToChangeMap_Img_SetLocalPos(bool izumoHelp) {
    if(izumoHelp) {
      ChangeMap_Img.transform.localScale = new Vector2(1.0f, 1.0f);
      ChangeMap_Img.transform.localPosition = new Vector3(-20.0f, ChangeMap_Img.transform.localPosition.y, ChangeMap_Img.transform.localPosition.z);
    } else {
      ChangeMap_Img.transform.localScale = new Vector2(1.0f, 1.0f);
      ChangeMap_Img.transform.localPosition = new Vector3(-10.0f, ChangeMap_Img.transform.localPosition.y, ChangeMap_Img.transform.localPosition.z);
    }
  }

  /// <summary>
  /// Swaps the button's normal and highlighted sprites. A new SpriteState leaves the pressed and
  /// disabled sprites empty, and SetNativeSize then resizes the image to the chosen sprite.
  /// </summary>
  private void ToChangeMap_Sprite(bool izumoHelp) {
    Button btn = ChangeMap_Img.GetComponent<Button>();
    SpriteState spriteState = new SpriteState();
    if(izumoHelp) {
      ChangeMap_Img.sprite = M_matuemap_spr;
      spriteState.highlightedSprite = M_matuemap_highlight_spr;
      spriteState.pressedSprite = null;
      spriteState.disabledSprite = null;
    } else {
      ChangeMap_Img.sprite = M_izumomap_spr;
      spriteState.highlightedSprite = M_izumomap_highlight_spr;
      spriteState.pressedSprite = null;
      spriteState.disabledSprite = null;
    }
    btn.spriteState = spriteState;
    ChangeMap_Img.SetNativeSize();
  }

  /*------------------------------------------------------*/
  /*!
	* @brief Update is called once per frame
	*/
  /*------------------------------------------------------*/
  void Update()
	{
		if(updateFunc != null){
			updateFunc();
		}

		// The cursor spin and arrow bob run every frame once Cursor is found, whatever phase
		// updateFunc is in.
		if(Cursor_obj != null){
			LV_CursorRot(1.0f);
		}
  }

	void OnDestroy()
	{
		// Destroys the sprite of each child named "UnderLine" that GetChildrens returns, with
		// asset destruction allowed.
		GameObject[] _objs = Contents_obj.transform.GetChildrens();

		for(int num = 0; num < _objs.Length; num++){
			if(_objs[num].name == "UnderLine"){
				DestroyImmediate(_objs[num].GetComponent<Image>().sprite, true);
			}
		}
	}

	/*------------------------------------------------------*/
	/*!
* @brief リスト部分
*/
	/*------------------------------------------------------*/
	void ListView()
	{
		// These are separate ifs rather than else-ifs, so one frame can pass through several
		// states. State 0 starts the entry animation and sets 1, whose branch then runs at once
		// and starts ListView_open_IE, which sets 2 before its first yield. State 2 has no branch
		// and waits until the coroutine sets 3. State 3 runs both the close check and
		// ListView_main every frame.
		if(lv_state == 0){			// 通常
			ListView_start();
		}

		if(lv_state == 1){	// 白フェード着弾
			ListView_whitopen();
		}

		if(lv_state == 3){	// 白フェード発射
			ListView_whitclose();
		}

		if(lv_state == 3){	// リスト表示
			ListView_main();
		}

		if(lv_state == 5){	// リスト終了
			ListView_end();
		}
	}

	/// <summary>
	/// InitChangeMap must run before SummaryDate, because SummaryDate ends with SetMareaMax, which
	/// reads M_map_kind. SetCursorPos and CreatAllContent both rely on the lists that SummaryDate
	/// has already sorted.
	/// </summary>
	void ListView_init()
	{
		// マップの初期設定
		InitChangeMap();

		M_flomarea_idE = dbSavedata.GetSaveAreaID();

		SummaryDate();

		HerePos_time = 0.0f;

		SetCursorPos();

		CreatAllContent();

		// Example: Matue shown (kind 0) with no open Izumo areas hides the switch button.
		if((M_map_kind == 0 && izumo_area_max == 0) || (M_map_kind == 1 && matue_area_max == 0)){
      ChangeMap_obj.transform.localScale = Vector3.zero;
    } else {
      ChangeMap_obj.transform.localScale = Vector3.one;
    }

		ListView_obj.transform.localPosition = new Vector3(1250.0f, 0.0f, 0.0f);

		// The arrows stay hidden until ListView_open_IE calls SetListArrow.
		ArrowU_obj.transform.localScale
			= ArrowD_obj.transform.localScale
			= Vector3.zero;
	}

	/// <summary>
	/// The entry fade-in starts here without waiting for the board to slide in.
	/// </summary>
	void ListView_start()
	{
		lv_open_trigger = true;
		lv_close_trigger = false;

		StartCoroutine(LV_ContentIn());

		lv_state = 1;

	}

	/// <summary>
	/// LV_Input does nothing until Input_f is set. The blink and the HerePos bob run regardless.
	/// </summary>
	void ListView_main()
	{
		LV_Input();

		LV_newIconDraw();
		LV_HerePosMove();
	}

	/// <summary>
	/// ListView has no branch for state 6, so all list logic stops after this.
	/// </summary>
	void ListView_end()
	{
		lv_state = 6;
	}

	// ------------------------------------------

	IEnumerator ListView_open_IE()
    {
        // Set before the first yield, so ListView_whitopen, which runs in the same frame while
        // lv_state is still 1, cannot start this coroutine twice.
        lv_state = 2;

        // Zeroed here. The LV_ChangeContent(0) call further down recomputes it from the scroll
        // offset and row, and redraws if it differs.
        M_selectarea_listnum = 0;

		StartCoroutine(LV_OpenBoard());

        yield return null;

		while(LV_OpenBoard_run)
		{
			yield return null;
		}

    // Shown once per save, and only when the Izumo list has at least one open area. The flag stays
    // 0 until the message box has been dismissed.
    if (dbSavedata.GetFlag("izumo_first_msg") == 0 && izumo_area_max != 0) {
      yield return new WaitForSeconds(0.2f);

      string msgText = string.Format(dbCore.GetStrMenu(17));
      uiMsgbox msgbox = uiMsgbox.Create(msgText, uiMsgbox.CreateFlag.KeyWait | uiMsgbox.CreateFlag.OpenSE | uiMsgbox.CreateFlag.CloseSE);

      while (msgbox.isPushKeyWait()) {
        yield return null;
      }

      msgbox.Close();
      yield return new WaitForSeconds(0.2f);

      dbSavedata.SetFlag("izumo_first_msg", 1);
    }

		SetListArrow();

		// The cursor grows to full size over 0.3 s while it is placed on the selected row.
		Cursor_obj.transform.DOScale(Vector3.one, 0.3f);


		// カーソルの位置へ移動
		LV_CursorMove();

		//２回目以降はここから実行、選択できるようにする
		LV_ChangeContent();

		// State 3 makes ListView call ListView_main, and Input_f unlocks LV_Input. The list
		// therefore becomes interactive only after the board, the optional message and cursor
		// placement are done.
		lv_state = 3;

		// 操作許可
		Input_f = true;

        yield return null;
	}

	IEnumerator ListView_close_IE()
    {
		// Passes through state 4 at once and lands on 5, which ListView turns into 6 on its next
		// call.
		lv_state = 4;

        lv_state = 5;

        yield return null;

	}

	/// <summary>
	/// Starts the open sequence only once, because that coroutine moves lv_state off 1 before
	/// returning.
	/// </summary>
	void ListView_whitopen()
	{
		if(lv_open_trigger){
			StartCoroutine(ListView_open_IE());
		}

	}

	void ListView_whitclose()
	{
		if(lv_close_trigger){
			StartCoroutine(ListView_close_IE());
		}
	}

	/*------------------------------------------------------*/
	/*!
* @brief 関数
*/
	/*------------------------------------------------------*/

	private void SummaryDate()
	{
        // 未解放エリアは飛ばす
        matue_area_max = 0;
        // Each slot is reset to -1 before the conditional write, and the write index
        // matue_area_max never exceeds num, so open IDs pack to the front without overwriting
        // slots not yet checked. Example: if only IDs 2 and 5 are open, the array starts 2, 5, the
        // rest is -1 and the count is 2.
        for (int num = 0; num < MATUE_DEF_AREA_MAX; num++) {
          matue_list_idu[num] = -1;
            if (dbSavedata.WorldAreaIsOpen(ChangetoIDE(num+1))) {
                matue_list_idu[matue_area_max] = num+1;
                matue_area_max++;
            }
        }
        izumo_area_max = 0;
        for (int num = 0; num < IZUMO_DEF_AREA_MAX; num++) {
          izumo_list_idu[num] = -1;
            // Izumo locator IDs follow the Matue ones, so they run from 30 to 33.
            if (dbSavedata.WorldAreaIsOpen(ChangetoIDE(num+1+MATUE_DEF_AREA_MAX))) {
                izumo_list_idu[izumo_area_max] = num+1+MATUE_DEF_AREA_MAX;
                izumo_area_max++;
            }

        }
        // With no open areas the range is 0 to -1. SortPivot returns -1 for it, so nothing is
        // sorted.
        AreaNameSort(0, 0, matue_area_max - 1);
        AreaNameSort(1, 0, izumo_area_max - 1);

		SetMareaMax();

	}

	/// <summary>
	/// Finds the current area's locator ID in either list and places the seven-row window so that
	/// entry is visible. Near the top the entry becomes the first visible row, and near the end the
	/// window stops at the last seven entries. Example with 10 Matue areas: index 2 gives scroll 2
	/// and row 0, and index 8 gives scroll 3 and row 5. If the ID is in neither list, the earlier
	/// values stay.
	/// </summary>
	private void SetCursorPos()
	{
		// カーソルがあるエリアにする
		int act_id = dbArea.SearchWldLocatorID_ByNowAreaID();

		// IDから順番決定
		for(int num = 0; num < matue_area_max; num++){
			if(matue_list_idu[num] == act_id) {
            	M_selectarea_listnum = num;
				if(matue_area_max < 7){
					M_cursor_hierarchynum = num;
					M_scroll_amount = 0;
				} else {
					if(matue_area_max - 7 > num){
						M_cursor_hierarchynum = 0;
						M_scroll_amount = num;
					} else {
						M_scroll_amount = matue_area_max - 7;
						M_cursor_hierarchynum = num - M_scroll_amount;
					}
				}
				break;
			}
		}

        // IDから順番決定
		for(int num = 0; num < izumo_area_max; num++){
			if(izumo_list_idu[num] == act_id) {
            	M_selectarea_listnum = num;
				if(izumo_area_max < 7){
					M_cursor_hierarchynum = num;
					M_scroll_amount = 0;
				} else {
					if(izumo_area_max - 7 > num || izumo_area_max < 7){
						M_cursor_hierarchynum = 0;
						M_scroll_amount = num;
					} else {
						M_scroll_amount = izumo_area_max - 7;
						M_cursor_hierarchynum = num - M_scroll_amount;
					}
				}
				break;
			}
		}





	   	// DOKill stops any running move first. Contents then glides to match the scroll; scroll 2,
	   	// for example, moves it to (-236, 90) over 0.2 s.
	   	Contents_obj.transform.DOKill();
		Contents_obj.transform.DOLocalMove(new Vector3(-256.0f + M_scroll_amount*10, -90 + 90*M_scroll_amount, 0.0f), 0.2f).SetEase(Ease.OutQuad);


	}


	private GameObject createContent()
    {
        return Instantiate(ContentPrefab_obj);

    }

	private void CreatAllContent()
	{
		int act_id = 0;
		int idu = 0;
		Image _img = null;

		// Activated only during cloning so that Instantiate produces active copies. It is
		// deactivated again at the end.
		ContentPrefab_obj.SetActive(true);

		for(int num = 0; num < matue_area_max; num++){
			
			// 生成
			M_Matue_Content[num].obj = createContent();
			M_Matue_Content[num].obj.transform.SetParent(Contents_obj.transform);
			M_Matue_Content[num].newicon_obj = M_Matue_Content[num].obj.transform.FindDeep("newicon");

			// コンポーネント代入
			M_Matue_Content[num].con = M_Matue_Content[num].obj.GetComponent<wlContents>();

			// データ準備
			idu = ChangetoIDE(matue_list_idu[num]);

			act_id = matue_list_idu[num];

			// Each entry receives its locator ID, its area ID and its list index, the index passed
			// twice.
			M_Matue_Content[num].con.Preparation(act_id, idu, num, num);

			// Areas still flagged new get a fully opaque NEW icon. The blinking itself is done
			// through scale by LV_newIconDraw.
			if(dbSavedata.WorldIsNew(idu)){
				// NEWアイコン描画
				_img = M_Matue_Content[num].newicon_obj.GetComponent<Image>();
				_img.SetAlpha(1.0f);

			}

		}

		for(int num = 0; num < izumo_area_max; num++){

			// 生成
			M_Izumo_Content[num].obj = createContent();
			M_Izumo_Content[num].obj.transform.SetParent(Contents_obj.transform);
			M_Izumo_Content[num].newicon_obj = M_Izumo_Content[num].obj.transform.FindDeep("newicon");

			// コンポーネント代入
			M_Izumo_Content[num].con = M_Izumo_Content[num].obj.GetComponent<wlContents>();

			// データ準備
			idu = ChangetoIDE(izumo_list_idu[num]);

			act_id = izumo_list_idu[num];

			M_Izumo_Content[num].con.Preparation(act_id, idu, num, num);

			if(dbSavedata.WorldIsNew(idu)){
				// NEWアイコン描画
				_img = M_Izumo_Content[num].newicon_obj.GetComponent<Image>();
				_img.SetAlpha(1.0f);
			}
		}

		ContentPrefab_obj.SetActive(false);
	}


	/// <summary>
	/// LV_OpenBoard_run clears after 0.2 s, before the 0.3 s slide finishes, so ListView_open_IE
	/// resumes while the board is still settling.
	/// </summary>
	IEnumerator LV_OpenBoard()
	{
		LV_OpenBoard_run = true;
		ListView_obj.transform.localPosition = new Vector3(1250.0f, 0.0f, 0.0f);

		// 入場
		ListView_obj.transform.DOLocalMoveX(710.0f, 0.3f).SetEase(Ease.OutBack);

		yield return new WaitForSeconds(0.2f);

		LV_OpenBoard_run = false;

		yield return null;
	}

	/// <summary>
	/// Every entry of the shown map gets MoveSlide(1), but only entries inside the window
	/// [M_scroll_amount, M_scroll_amount+7) fade in, 0.02 s apart. With scroll 3, entries 3 to 9
	/// fade in. The other map's entries are not touched.
	/// </summary>
	IEnumerator LV_ContentIn(int map_typ = 0)
	{
		yield return new WaitForSeconds(0.1f);

		if (M_map_kind == 0) {
        for (int num = 0; num < matue_area_max; num++){
			M_Matue_Content[num].con.MoveSlide(1);

			// ７個以上はスクロールさせるように
			if(num >= M_scroll_amount + 7 || M_scroll_amount > num){
				continue;
			}

			M_Matue_Content[num].con.FadeIn(0.3f);

			yield return new WaitForSeconds(0.02f);
		}
    } else {
        for (int num = 0; num < izumo_area_max; num++){
			M_Izumo_Content[num].con.MoveSlide(1);

			// ７個以上はスクロールさせるように
			if(num >= M_scroll_amount + 7 || M_scroll_amount > num){
				continue;
			}

			M_Izumo_Content[num].con.FadeIn(0.3f);

			yield return new WaitForSeconds(0.02f);
		}
    }

        yield return null;
	}

	/// <summary>
	/// All entries of the shown map slide out and fade together in a single frame, with no stagger.
	/// </summary>
	IEnumerator LV_ContentOut()
    {
		if (M_map_kind == 0) {
			for (int num = 0; num < matue_area_max; num++){
			M_Matue_Content[num].con.MoveSlide(-1);

			M_Matue_Content[num].con.FadeOut(0.3f);

		}
		}
		else{
		    for (int num = 0; num < izumo_area_max; num++){
			M_Izumo_Content[num].con.MoveSlide(-1);

			M_Izumo_Content[num].con.FadeOut(0.3f);

		}
    }

        yield return null;
	}

	/*------------------------------------------------------*/
	/*!
* @brief 押した後の挙動
*/
	/*------------------------------------------------------*/

    private void setCanvasUiRaycastEnable(bool flag) {
        // While this raycaster is off, pointer input on the Canvas-Ui canvas does not register.
        transform.Find("Canvas-Ui").GetComponent<GraphicRaycaster>().enabled = flag;
    }

    /// <summary>
    /// 動く状態かどうか.
    /// </summary>
    private bool isCanMove()
    {
        // True only when the shown map has at least one open area. The moves, swipes and confirm
        // all check it.
        if ((M_map_kind == 0 && matue_area_max == 0) ||
            (M_map_kind == 1 && izumo_area_max == 0)) {
            return false;
        } else {
            return true;
        }
    }

    /// <summary>
    /// updateFunc becomes LV_newIconDraw, so input stops while NEW icons keep blinking during
    /// ShiftQuest. ShiftQuest restores ListView if the player backs out.
    /// </summary>
    public void onClick()
    {
        if (!isCanMove()) {
            return;
        }

        setCanvasUiRaycastEnable(false);

        // 決定音
        StartCoroutine(ShiftQuest());
        updateFunc = LV_newIconDraw;

        GameSound.PlaySystemSE("decide"); 
    }

    /// <summary>
    /// Leaves by shifting to M_flomarea_idE, the area read from the save in ListView_init, and
    /// clears updateFunc so no more input is handled. Unlike onClick, it does not check isCanMove.
    /// </summary>
    public void onCancel() {
        setCanvasUiRaycastEnable(false);
        // 操作
        GameScene.shiftQuest(M_flomarea_idE, 0.25f);
        updateFunc = null;

        // 停止音
        GameSound.PlaySystemSE("cancel");
    }
    private void onCursorUp()
    {
        // Clearing the hover flag after the step keeps a single hover event from repeating the
        // move each frame.
        if (isCanMove()) { LV_ChangeContent(  -1); overed_upCursor = false; }
    }

    private void onCursorDown()
    {
        if (isCanMove()) { LV_ChangeContent(+1);   overed_downCursor = false; }
    }

    public void cbCursorUp(UnityEngine.EventSystems.PointerEventData eventData, GameObject obj) { onCursorUp(); }
    public void cbCursorDown(UnityEngine.EventSystems.PointerEventData eventData, GameObject obj) { onCursorDown(); }



	/// <summary>
	/// GetComponentsInChildren includes obj itself, which the name check skips. For each other
	/// child with a positive x scale, obj pops to 1.8 and the cursor SE plays; children scaled to
	/// zero in x are ignored.
	/// </summary>
	public void onArrowPointerIn (UnityEngine.EventSystems.PointerEventData eventData, GameObject obj)
	{
		Transform [] _tras = obj.transform.GetComponentsInChildren<Transform>();

		foreach(Transform _t in _tras){

			if(_t.name != obj.name){

				if(_t.transform.localScale.x > Vector3.zero.x){
					// クルクルするよ
					obj.transform.DOKill();
					obj.transform.DOScale(new Vector3(1.8f, 1.8f, 1.0f), 0.2f).SetEase(Ease.OutBack);
          GameSound.PlaySystemSE("cursor");
			}
		}
		}

	}

	public void onArrowPointerOut (UnityEngine.EventSystems.PointerEventData eventData, GameObject obj)
	{
		// 止める
				obj.transform.DOKill();
				// Settles back to 1.5 rather than 1.
				obj.transform.DOScale(new Vector3(1.5f, 1.5f, 1.0f), 0.15f).SetEase(Ease.OutSine);
	}

	public void cbPointerOveredUpCursor (GameObject obj)
	{
		overed_upCursor = true;
	}

	public void cbPointerOveredDownCursor (GameObject obj)
	{
		overed_downCursor = true;
	}

	/// <summary>
	/// Only swaps updateFunc. ChangeMap runs on the next Update, starts ChangeMap_IE and clears
	/// updateFunc, so several calls within one frame still start a single switch.
	/// </summary>
	public void cbClickChangeMap ()
	{
			updateFunc = ChangeMap;
	}
	

	/*------------------------------------------------------*/

	private void LV_Input()
	{
        // The else-if chain handles at most one action per frame, in this priority: confirm, back,
        // up, down, swipes, map switch.
        if (Input_f) {
            Vector3 v = sysInput.getPointerPosition();

            // エリアを決定する１
            if (sysInput.Trg(GameKey.Enter, 0)) {

                onClick();
            }
            // エリアを決定しない
            else if (sysInput.Trg(GameKey.Back, 0)) {
                onCancel();
            }
            // 移動１
            else if (sysInput.Rep(GameKey.Up, 0) || sysInput.isMouseWheelDeltaUp() || overed_upCursor) {
                onCursorUp();
            }
            // 移動２
            else if (sysInput.Rep(GameKey.Down, 0) || sysInput.isMouseWheelDeltaDown() || overed_downCursor) {
                onCursorDown();
            }
            // 下から上へスワイプ
            else if( sysInput.isMouseLeft_LongFlickDown() && v.x < Screen.width*0.7f){ // < 0.7fは画面の端が右、左パネルをスワイプするときに誤反応しないため
                if (isCanMove()) { LV_ChangeContentFlick(-1); overed_downCursor = false; }
            }
            // 上から下へスワイプ
            else if( sysInput.isMouseLeft_LongFlickUp() && v.x < Screen.width*0.7f){ // < 0.7fは画面の端が右、左パネルをスワイプするときに誤反応しないため 
                if (isCanMove()) { LV_ChangeContentFlick(+1); overed_upCursor = false; }
             }
			else if((sysInput.Rep(GameKey.PageLeft, 0) || sysInput.Rep(GameKey.PageRight, 0)) && M_map_kind == 0 && izumo_area_max != 0)
			{
                cbClickChangeMap();
			}
			else if((sysInput.Rep(GameKey.PageLeft, 0) || sysInput.Rep(GameKey.PageRight, 0)) && M_map_kind == 1 && matue_area_max != 0)
			{
                cbClickChangeMap();
			}
		}
	}

	/// <summary>
	/// A _move outside -1..1 is ignored, and 0 only resyncs and redraws, without SE. The cursor
	/// walks rows 0 to 6, scrolls only when pushed past an edge, and stops at the first and last
	/// entry. Example with 10 entries, scroll 0 and row 6 (entry 6): +1 scrolls to 1, selects entry
	/// 7, moves Contents to (-246, 0) and shows both arrows.
	/// </summary>
	public void LV_ChangeContent(int _move = 0)
	{
		int old_num = M_selectarea_listnum;
		int old_sc_num = M_scroll_amount;

		if(_move < -1 || _move > 1){
			return;
		}

		// 上下判定
		if(_move == 1 && M_selectarea_listnum != M_area_Max-1){
			if(M_cursor_hierarchynum != 6){
				M_cursor_hierarchynum++;
			} else {
				M_scroll_amount++;
			}
		} else if(_move == -1 && M_selectarea_listnum != 0){
			if(M_cursor_hierarchynum != 0){
				M_cursor_hierarchynum--;
			} else {
				M_scroll_amount--;
			}
		}

		M_selectarea_listnum = M_scroll_amount + M_cursor_hierarchynum;

		// Clamping keeps the index valid for the shown map's array.
		M_selectarea_listnum = Mathf.Clamp(M_selectarea_listnum, 0, M_area_Max - 1);

		int c_num = 0;

		c_num = M_area_Max;

		if(c_num < 8){
			c_num = 8;
		}
		
		M_cursor_hierarchynum = Mathf.Clamp(M_cursor_hierarchynum, 0, c_num);

		// スクロール
		if(old_sc_num != M_scroll_amount){
		   	Contents_obj.transform.DOKill();
		   	Contents_obj.transform.DOLocalMove(new Vector3(-256.0f + M_scroll_amount*10, -90 + 90*M_scroll_amount, 0.0f), 0.2f).SetEase(Ease.OutQuad);

			// 矢印の設定
			SetListArrow();
		}

		// 絵柄変更
		if(old_num != M_selectarea_listnum){
			DrawContent();
		
			// カーソルの位置へ移動
			LV_CursorMove();

			// SE
			if(_move != 0){
                GameSound.PlaySystemSE("cursor");
			}
		}

	}

	/// <summary>
	/// Shifts the window first and moves the cursor row only once the window cannot go further, so
	/// the row stays put and the selection travels with the list. Example with 10 entries, scroll 0
	/// and row 2: +1 gives scroll 1 and entry 3. Once scroll reaches 3, +1 moves the row instead,
	/// up to row 6 or the last entry.
	/// </summary>
	public void LV_ChangeContentFlick(int _move = 0)
	{
		int old_num = M_selectarea_listnum;
		int old_sc_num = M_scroll_amount;

		if(_move < -1 || _move > 1){
			return;
		}

		// 上下判定
		if(_move == 1){
			if(M_scroll_amount < M_area_Max - 7){
				M_scroll_amount++;
			} else if(M_selectarea_listnum != M_area_Max-1 && M_cursor_hierarchynum != 6){
				M_cursor_hierarchynum++;
			}
		} else if(_move == -1){
			if(M_scroll_amount > 0){
				M_scroll_amount--;
			} else if(M_selectarea_listnum != 0 && M_cursor_hierarchynum != 0){
				M_cursor_hierarchynum--;
			}
		}

		M_selectarea_listnum = M_scroll_amount + M_cursor_hierarchynum;

		M_selectarea_listnum = Mathf.Clamp(M_selectarea_listnum, 0, M_area_Max - 1);

		int c_num = 0;

		c_num = M_area_Max;

		if(c_num < 8){
			c_num = 8;
		}
		
		M_cursor_hierarchynum = Mathf.Clamp(M_cursor_hierarchynum, 0, c_num);

		// スクロール
		if(old_sc_num != M_scroll_amount){
		   	Contents_obj.transform.DOKill();
		   	Contents_obj.transform.DOLocalMove(new Vector3(-256.0f + M_scroll_amount*10, -90 + 90*M_scroll_amount, 0.0f), 0.2f).SetEase(Ease.OutQuad);

			// 矢印の設定
			SetListArrow();
		}

		// 絵柄変更
		if(old_num != M_selectarea_listnum){
			DrawContent();
		
			// カーソルの位置へ移動
			LV_CursorMove();
			
			// SE
			if(_move != 0){
                GameSound.PlaySystemSE("cursor");
            }
		}
		
	}

	/// <summary>
	/// Arrows appear only when there are more than seven entries: up once scrolled past the top,
	/// down while scroll is below count minus 7. With 10 entries and scroll 3, only the up arrow
	/// shows.
	/// </summary>
	private void SetListArrow()
	{
		ArrowU_obj.transform.localScale
			= ArrowD_obj.transform.localScale
			= Vector3.zero;

		if(M_area_Max > 7){
			if(M_scroll_amount > 0){
				ArrowU_obj.transform.localScale = Vector3.one;
			}

			if(M_scroll_amount < M_area_Max - 7){
				ArrowD_obj.transform.localScale = Vector3.one;
			}

		}
	}

	/// <summary>
	/// Fades in the seven entries inside the scroll window and fades out all others of the shown
	/// map.
	/// </summary>
	private void DrawContent()
	{
		if (M_map_kind == 0) {
        for(int num = 0; num < matue_area_max; num++){

			// ７個以上は画面から消したりする
			if(num >= M_scroll_amount + 7 || M_scroll_amount > num){
				M_Matue_Content[num].con.FadeOut(0.3f);
				continue;
			}

			M_Matue_Content[num].con.FadeIn(0.3f);
		}
    } else {
        for(int num = 0; num < izumo_area_max; num++){

			// ７個以上は画面から消したりする
			if(num >= M_scroll_amount + 7 || M_scroll_amount > num){
				M_Izumo_Content[num].con.FadeOut(0.3f);
				continue;
			}

			M_Izumo_Content[num].con.FadeIn(0.3f);
		}
    }

	}

	/// <summary>
	/// Each row moves the cursor 10 left and 90 down, the same per-row step as the Contents scroll
	/// offset. Row 0 gives (-220, 260), row 3 gives (-250, -10) and row 6 gives (-280, -280).
	/// </summary>
	private void LV_CursorMove()
	{
		Vector3 mp = new Vector3(-210.0f - (M_cursor_hierarchynum+1)*10, -10 + (M_cursor_hierarchynum+1 - 4)*-90, 0.0f);

		Cursor_obj.transform.localPosition = mp;
	}

	private void LV_CursorRot(float _spd = 1.0f)
	{
		// The icons spin in opposite directions at 100° per second times rot_speed. The arrows bob
		// ±10 in opposite phase.
		Icon1_obj.transform.AddEulerAnglesZ(100.0f * Time.deltaTime * rot_speed);
		Icon2_obj.transform.AddEulerAnglesZ(-100.0f * Time.deltaTime * rot_speed);

		arrow_addpos += Time.deltaTime*4.0f;

		ArrowU_obj.transform.SetLocalPositionY(Mathf.Sin(arrow_addpos) * 10.0f);
		ArrowD_obj.transform.SetLocalPositionY(-Mathf.Sin(arrow_addpos) * 10.0f);
	}

	/// <summary>
	/// Pattern 0 enlarges both icons to 2 and fades the cursor out (on confirm), 1 shrinks them to
	/// nothing (at the start of a map switch), and 2 restores scale 1 (at its end). Any other value
	/// does nothing.
	/// </summary>
	private void LV_IconOnOff(int _pattern)
	{
		switch(_pattern){
			case 0:	// 出現
				Icon1_obj.transform.DOScale(Vector3.one*2.0f, 0.2f);
				Icon2_obj.transform.DOScale(Vector3.one*2.0f, 0.2f);
				Cursor_CG.DOFade(0.0f, 0.2f);
				break;
			case 1:	// 消える
				Icon1_obj.transform.DOScale(Vector3.zero, 0.5f);
				Icon2_obj.transform.DOScale(Vector3.zero, 0.5f);
				break;
			case 2:	// 戻る
				Icon1_obj.transform.DOScale(Vector3.one, 0.5f);
				Icon2_obj.transform.DOScale(Vector3.one, 0.5f);
				break;
		}


	}


	private void LV_HerePosMove()
	{
		// The marker's y swings between 35 and 65, completing one cycle every 2π seconds.
		HerePos_obj.transform.SetLocalPositionY(Mathf.Cos(HerePos_time)*15.0f + 50.0f);

		HerePos_time += Time.deltaTime;

		// Wrapping keeps the phase small however long the screen stays open.
		HerePos_time = Mathf.Repeat(HerePos_time, Mathf.PI*2);
	}

	/// <summary>
	/// Runs a one-second cycle: icons are shown while newicon_time is at most 0.75 and hidden after
	/// that, roughly 0.75 s on and 0.25 s off. Only the seven visible rows are touched, skipping
	/// rows past the list end, so entries scrolled out keep whatever scale they had last.
	/// </summary>
	private void LV_newIconDraw()
	{
                newicon_time = newicon_time + Time.deltaTime;
                if(newicon_time > 1.0f ) {
                  newicon_time = 0f;
                }
		for(int num = 0; num < 7; num++){

        		if (M_map_kind == 0) {
				// 描画有無
				if(M_scroll_amount+num >= matue_area_max){
					continue;
				}

        			if(newicon_time > 0.75f){
					M_Matue_Content[M_scroll_amount+num].newicon_obj.transform.localScale = Vector3.zero;
				} else {
					M_Matue_Content[M_scroll_amount+num].newicon_obj.transform.localScale = Vector3.one;
				}
        		}
			else{

				// 描画有無
				if(M_scroll_amount+num >= izumo_area_max){
					continue;
				}

			if(newicon_time > 0.75f){
					M_Izumo_Content[M_scroll_amount+num].newicon_obj.transform.localScale = Vector3.zero;
				} else {
					M_Izumo_Content[M_scroll_amount+num].newicon_obj.transform.localScale = Vector3.one;
				}
        		}


		}
	}
	/*------------------------------------------------------*/

	public int GetAreaIDU()
	{
		// Indexes the list chosen by M_map_Kind_Set, which ChangeMap_IE updates only at its end.
		// The returned value is a locator ID, and the one returned on the previous call moves to
		// old_idu.
		old_idu = now_idu;

		switch(M_map_Kind_Set){
			case 0:{
				now_idu = matue_list_idu[M_selectarea_listnum];
				break;
			}
			case 1:{
				now_idu = izumo_list_idu[M_selectarea_listnum];
				break;
			}
		}

		return now_idu;
	}

    /// <summary>
    /// 仕様が変わった時、データベースの回収方法で同じ結果にならない場合があるので不使用
    /// </summary>
    /// <returns>The to idu.</returns>
    /// <param name="id">Identifier.</param>
    private int ChangetoIDU(int id)
    {
		// Linear search over locator IDs 0 to 32 for the first one whose area ID equals id.
		// Returns -1 if none matches.
		int _u = 0;

		for(int num = 0; num < 33; num++){

			_u = dbArea.SearchAreaID_ByWldLocatorID(num);

			if(_u == id){
				return num;
			}

		}
		return -1;
	}
	private int ChangetoIDE(int id)
	{
	  // Maps a locator ID to an area ID through dbArea. The open check, NEW flags, sort keys and
	  // entry preparation all take the area ID.
	  return dbArea.SearchAreaID_ByWldLocatorID(id);
	}



	/*------------------------------------------------------*/

	private void InitChangeMap()
	{
		// Picks the map by whether the current area is in Matsue. It then sets the switch button
		// for that map and parks the other map map_distance away: Matue at +2304 when Izumo is
		// shown, or Izumo at -2304 when Matue is shown.
		if(dbArea.WorldNowAreaIsMatsue() == true){
			M_map_kind = 0;
		}else{
			M_map_kind = 1;
		}

		M_map_Kind_Set = M_map_kind;

    M_matuemap_spr = to_matuemap1_spr;
    M_izumomap_spr = to_izumomap1_spr;
    M_matuemap_highlight_spr = to_matuemap_highlight_spr;
    M_izumomap_highlight_spr = to_izumomap_highlight_spr;
    ToChangeMap_Sprite(M_map_kind == 0 ? true : false);
    ToChangeMap_Img_SetLocalPos(M_map_kind == 0 ? true : false);

    if (M_map_kind == 1){
      MatueMap_obj.transform.SetLocalPositionX(map_distance);
      IzumoMap_obj.transform.SetLocalPositionX(0.0f);
        }
    else if (M_map_kind == 0){
      MatueMap_obj.transform.SetLocalPositionX(0.0f);
      IzumoMap_obj.transform.SetLocalPositionX(-map_distance);
      }
	}

	private void SetMareaMax()
	{
		// M_area_Max drives the scroll limits, the clamps and the arrows, so this must run after
		// every change of M_map_kind.
		switch(M_map_kind){
			case 0:{
			M_area_Max = matue_area_max;
				break;
			}
			case 1:{
			M_area_Max = izumo_area_max;
				break;
			}
		}
	}
	private void ChangeMap()
	{
		StartCoroutine(ChangeMap_IE());

		updateFunc = null;
        GameSound.PlaySystemSE("decide");
	}

	IEnumerator ChangeMap_IE()
	{
		// Input stays off for the whole switch, about one second, until the icons return. Both
		// maps are active during the slide, and the one left behind is deactivated near the end.
		Input_f = false;

		MatueMap_obj.SetActive(true);
		IzumoMap_obj.SetActive(true);

		// リスト退場
		StartCoroutine(LV_ContentOut());
		LV_IconOnOff(1);	// 必ずこいつが先

		if(M_map_kind == 0){
			// The incoming map is placed 2304 - 320 = 1984 beside the outgoing one, then both
			// slide for 0.5 s so the incoming one lands at 0. With Matue at 0, Izumo starts at
			// -1984 and Matue ends at 1984.
			IzumoMap_obj.transform.SetPositionX(MatueMap_obj.transform.localPosition.x - map_distance + 320f);

			MatueMap_obj.transform.DOLocalMoveX(map_distance-320f - MatueMap_obj.transform.localPosition.x, 0.5f);
			IzumoMap_obj.transform.DOLocalMoveX(0.0f, 0.5f);
			IzumoMap_obj.transform.SetPositionY(0.0f);

			// The kind flips here, before the list is rebuilt, so every list routine after this
			// works on the new map.
			M_map_kind = 1;
		} else if(M_map_kind == 1){
			MatueMap_obj.transform.SetPositionX(IzumoMap_obj.transform.localPosition.x + map_distance - 320f);

			MatueMap_obj.transform.DOLocalMoveX(0.0f, 0.5f);
			IzumoMap_obj.transform.DOLocalMoveX(-(map_distance-320f - IzumoMap_obj.transform.localPosition.x), 0.5f);
			IzumoMap_obj.transform.SetPositionY(0.0f);

			M_map_kind = 0;
		}

		SetMareaMax();

		// マップ切り替えテキスト削除
		ChangeMap_obj.transform.DOLocalMoveY(600.0f, 0.3f);

		// 矢印、説明文削除
		ArrowU_obj.transform.localScale
			= ArrowD_obj.transform.localScale
				= AreaRoot_obj.transform.localScale
					= Vector3.zero;

		yield return null;


		// 説明の削除
		if((M_map_kind == 0 && izumo_area_max == 0) || (M_map_kind == 1 && matue_area_max == 0)){
     
      ChangeMap_obj.transform.localScale = Vector3.zero;
    } else {
      ChangeMap_obj.transform.localScale = Vector3.one;
    }
	
		// 枠	
		if((M_map_kind == 0 && matue_area_max == 0) || (M_map_kind == 1 && izumo_area_max == 0)){
      // 隠さない
    } else {
      AreaRoot_obj.transform.localScale = Vector3.one;
    }

    // maskを消す
    if ((M_map_kind == 0 && matue_area_max == 0) || (M_map_kind == 1 && izumo_area_max == 0)) {
        // 隠す
        CanvasWorld_obj.transform.DOMove(new Vector3(0.0f, 0.0f, 0.0f), 0.5f).SetEase(Ease.InOutQuad);
    }

		yield return new WaitForSeconds(0.5f);

		// 初期化
		M_scroll_amount = 0;
		// The selection restarts at the top with scroll 0, so Contents returns to (-256, -90).
		M_selectarea_listnum = 0;
		M_cursor_hierarchynum = 0;

		// マップ切り替えテキスト追加
		ChangeMap_obj.transform.DOLocalMoveY(450.0f, 0.3f);
		ToChangeMap_Sprite(M_map_kind == 0 ? true : false);
    ToChangeMap_Img_SetLocalPos(M_map_kind == 0 ? true : false);

		// エリアの上昇
	   	Contents_obj.transform.DOKill();
	   	Contents_obj.transform.DOLocalMove(new Vector3(-256.0f + M_scroll_amount*10, -90 + 90*M_scroll_amount, 0.0f), 0.2f).SetEase(Ease.OutQuad);

		//リスト入場
		StartCoroutine(LV_ContentIn());
	
		// カーソルの位置へ移動
		LV_CursorMove();

		// 矢印の設定
		SetListArrow();

		yield return null;

		DrawContent();

		// ListView resumes with lv_state still 3, but Input_f stays false until the end, so
		// meanwhile only the blink and the marker bob run.
		updateFunc = ListView;

		// 前のを削除
		if(M_map_kind == 0){
			IzumoMap_obj.SetActive(false);
		} else if(M_map_kind == 1){
			MatueMap_obj.SetActive(false);
		}

		// GetAreaIDU follows the new map only from this point on.
		M_map_Kind_Set = M_map_kind;

		yield return new WaitForSeconds(0.5f);

		LV_IconOnOff(2);	

		Input_f = true;
	}

	/// <summary>
	/// Blinks the selected entry and gives the player 0.5 s to press Back. If not cancelled, the
	/// icons pop, the entry's NEW flag is cleared, and the game shifts to that entry's quest
	/// through its idE.
	/// </summary>
	IEnumerator ShiftQuest()
	{
		wlContents _con = null;
		CanvasGroup _CG = null;

		// 一時描画領域
		if (M_map_kind == 0) {
			_con = M_Matue_Content[M_selectarea_listnum].obj.GetComponent<wlContents>();
			_CG  = M_Matue_Content[M_selectarea_listnum].obj.GetComponent<CanvasGroup>();
		}

		// Indexed by row rather than list index. The Izumo list holds at most four entries, so it
		// never scrolls and its row equals its list index.
		if (M_map_kind == 1) {
			_con = M_Izumo_Content[M_cursor_hierarchynum].obj.GetComponent<wlContents>();
			_CG  = M_Izumo_Content[M_cursor_hierarchynum].obj.GetComponent<CanvasGroup>();
		}

		rot_speed = 2.0f;

		// 待機ループ
		_CG.alpha = 0.0f;
		// The entry flashes from transparent to opaque three times, 0.1 s each.
		_CG.DOFade(1.0f, 0.1f).SetLoops(3, LoopType.Restart);




		float time = 0.0f;

		while (time < 0.5f)
		{
            if (sysInput.Trg(GameKey.Back, 0))
            {
                _CG.DOKill();
                _CG.alpha = 1.0f;
                GameSound.PlaySystemSE("cancel");
                break;
            }

			time += Time.deltaTime;
			yield return null;
		}

        yield return new WaitForSeconds(0.1f); //繰り返し終了時に黄色い四角が残ったままになるのを防ぐため

        // time stays below 0.5 only when the loop was left through Back.
        if (time >= 0.5f)
        {

            LV_IconOnOff(0);

            yield return new WaitForSeconds(0.2f);

            // The NEW flag is cleared before the scene shift, so the area no longer shows as new.
            dbSavedata.WorldSetNew(_con.idE, false);
           	GameScene.shiftQuest(_con.idE, 0.25f);
        }
		else
		{
			// Cancelled: onClick turned the raycaster off, so clicks reach the list again.
			setCanvasUiRaycastEnable(true);
			updateFunc = ListView;
			rot_speed = 1.0f;
		}
	}

    //----------------------------------------------
    //クイック整列
    //----------------------------------------------

    private void AreaNameSort(int _typ, int _min, int _max)
    {
        // Quicksort of the chosen list (0 for Matue, otherwise Izumo) over indexes _min to _max,
        // ordered by the dbArea sort key of each locator ID. Single-entry ranges, empty ranges and
        // ranges of identical IDs end the recursion.
        if (_min == _max) return;

        int pivot = SortPivot(_typ, _min, _max);
        if (pivot != -1)
        {
            int v = partition(_typ, _min, _max, pivot);
            AreaNameSort(_typ, _min, v - 1);
            AreaNameSort(_typ, v, _max);
        }
    }
    //----------------------------------
    //[min -max]の配列を走査し異なる要素があれば先にあるIDを返す
    //----------------------------------
    private int SortPivot(int _typ, int _min, int _max)
    {
        // The pivot is always the first index. -1 means no later ID differs from the first, which
        // includes an empty range.
        int para = _min + 1;
        if( _typ == 0 ) while (para <= _max && matue_list_idu[_min] == matue_list_idu[para]) { para++; }
        if( _typ != 0 ) while (para <= _max && izumo_list_idu[_min] == izumo_list_idu[para]) { para++; }

        if (para > _max) return -1;

        return _min;
    }


    //----------------------------------
    //配列の境界を決める関数
    //----------------------------------
    private int partition(int _typ, int _min, int _max, int x)
    {
        // i stops at the first entry whose key is not below the pivot's, and j at the first from
        // the right whose key is not above it. The pair is swapped, and scanning continues until
        // they cross. The returned i splits the range into [_min, i-1] and [i, _max].
        int i = _min;
        int j = _max;
        while (i <= j)
        {
            if (_typ == 0) while (i <= _max && AreaIsGreater(dbArea.GetSortKey(ChangetoIDE(matue_list_idu[x])), dbArea.GetSortKey(ChangetoIDE(matue_list_idu[i])))) { i++; }
            if (_typ != 0) while (i <= _max && AreaIsGreater(dbArea.GetSortKey(ChangetoIDE(izumo_list_idu[x])), dbArea.GetSortKey(ChangetoIDE(izumo_list_idu[i])))) { i++; }
            if (_typ == 0) while (j >= _min && AreaIsGreater(dbArea.GetSortKey(ChangetoIDE(matue_list_idu[j])), dbArea.GetSortKey(ChangetoIDE(matue_list_idu[x])))) { j--; }
            if (_typ != 0) while (j >= _min && AreaIsGreater(dbArea.GetSortKey(ChangetoIDE(izumo_list_idu[j])), dbArea.GetSortKey(ChangetoIDE(izumo_list_idu[x])))) { j--; }
 
            if (i > j) break;
            if (_typ == 0) { int t = matue_list_idu[i]; matue_list_idu[i] = matue_list_idu[j]; matue_list_idu[j] = t; i++; j--; }
            if (_typ != 0) { int t = izumo_list_idu[i]; izumo_list_idu[i] = izumo_list_idu[j]; izumo_list_idu[j] = t; i++; j--; }
        }
        return i;
    }

	// _str1 が _str2 より大きければ true、そうでなければ false
    private bool AreaIsGreater(string _str1, string _str2) 
    {
		// Compares position by position using each character's GetHashCode value. A longer string
		// with an equal prefix counts as greater, while equal strings, an empty _str1 and a prefix
		// of _str2 all give false. Example: "ab" against "a" is true, and "a" against "ab" is
		// false.
		for (int i = 0; i < _str1.Length; ++i) {
			if (_str2.Length - 1 < i) { 
				return true; 
			} else if (_str1[i].GetHashCode() < _str2[i].GetHashCode()) {
				return false; 
			} else if (_str1[i].GetHashCode() > _str2[i].GetHashCode()) {
				return true;
			}
		}
		return false;
    }

    /*------------------------------------------------------*/
    /*!
	* @brief データの持ち方
	*/
    /*------------------------------------------------------*/

    private struct LV_CONTENT
	{
		//エリアのオブジェクト
		public GameObject obj;
		/// <summary>
		/// The entry's "newicon" child, found by FindDeep. Its alpha marks the area as new and its
		/// scale is blinked by LV_newIconDraw.
		/// </summary>
		public GameObject newicon_obj;

		//エリアのコンポーネント
		public wlContents con;
	}

}
