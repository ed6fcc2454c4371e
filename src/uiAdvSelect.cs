/*
 * Shows a window of choices and reports which one the player picks. Callers add texts with
 * AddSelect, call Create, poll isRun, then read GetSelectNo. Update runs updateFunc, and
 * SelectUpdate dispatches on update_state: 0 builds the rows, 1 starts the opening coroutine, 3
 * handles input and closing, 5 tears down, and the coroutines move through 2 and 4. At most four
 * rows are visible; scroll_amount is the first visible index, cursor_hierarchynum the cursor's row
 * within the view, and their sum is select_item_listnum. Keys, wheel and UI callbacks feed
 * one-frame triggers that SelectItem reads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

//■■■選択肢画面クラス■■■
public class uiAdvSelect : MonoBehaviour
{
	private delegate void UPDATE_FUNC();

	/// <summary>
	/// Rows visible at once; layout uses view_item_max / 2, which is 2 in integer division.
	/// </summary>
	const int view_item_max = 4;           //一画面に表示できる項目数

	/// <summary>
	/// Zero-based chosen index, set only when the decision animation ends.
	/// </summary>
	private int M_ans_item;                //結果

	private bool is_run;

	private GameObject BaseWindow_Obj;      //BaseWindow
	private GameObject Items_Obj;           //Items
	/// <summary>
	/// Template cloned once per choice in SetSelectItem.
	/// </summary>
	public GameObject SelectItem_Obj; //初期化用 (プレハブにして関数でインスタンス、ヒエラルキー上から消す)
	private GameObject Cursor_Obj;              //Cursor
	private GameObject Cursoricon1_Obj;         //Cursoricon1
	private GameObject Cursoricon2_Obj;         //Cursoricon2
	private Image ArrowU_Img;               //ArrowUp
	private Image ArrowD_Img;               //ArrowDown


	private float cursorMoveTime = 0.1f;
	private List<GameObject> Item_Obj_L = new List<GameObject>();    //SelectItemの配列
	private List<Image> Item_Img_L = new List<Image>();				//SelectItemのImageコンポーネント
	private List<Text> Item_Text_L = new List<Text>();               //SelectItemのTextコンポーネント
	private List<string> item_text = new List<string>();

	/// <summary>
	/// Null until Create, so Update does nothing before then.
	/// </summary>
	private UPDATE_FUNC updateFunc;		//現在実行中のUpdateメソッド

	/// <summary>
	/// 0 start, 1 open, 2 opening, 3 selecting, 4 closing, 5 end, 6 finished.
	/// </summary>
	private int update_state;			//ステートフラグ

	private bool Select_op_trg;         //開く
	private bool Select_cl_trg;         //閉じる

	private bool is_select;             //項目が決定されているか
	/// <summary>
	/// Counts AddSelect calls and is reset to 0 only in Destroy, so texts add up until the window
	/// is torn down.
	/// </summary>
	private int item_max = 0;           //ステージにさせる項目の個数
	/// <summary>
	/// Always cursor_hierarchynum plus scroll_amount after SelectItem runs.
	/// </summary>
	public int select_item_listnum;    //項目のリスト番号
	public int scroll_amount;          //表示項目番号
	public int cursor_hierarchynum;    //階層数

	private float cursor_icon_rot_speed = 1f;
	private bool change_item;			//アイテムが変わったか

	/// <summary>
	/// Set by UI callbacks and cleared at the end of each SelectItem call and in Create, so each
	/// press counts once.
	/// </summary>
	private bool m_isSelectItemEnterTrigger;
	private bool m_isSelectItemUpTrigger;
	private bool m_isSelectItemDownTrigger;

	//なにかポインタが来てるか
	private bool pointerInMode;
	/// <summary>
	/// Visible row under the pointer, applied by SelectItem on a frame with no key or wheel input.
	/// </summary>
	private int pointerIn_cursornum;

	public Sprite ItemOnImg;
	public Sprite ItemOffImg;

	//初期化
	private void SetData(int no)
	{
		this.M_ans_item = no;
	}

	//破壊
	public void Destroy()
	{
		// Leaves the window ready for a fresh AddSelect and Create cycle.
		is_run = false;

		this.gameObject.SetActive(false); //自分自身を非表示にする
		item_max = 0;
		//SelectItemの削除
		for (int i = 0; i < Item_Obj_L.Count; i++)
		{
			// With an argument this resolves to UnityEngine.Object.Destroy, not the parameterless
			// method above.
			Destroy(Item_Obj_L[i]);
		}
		Item_Obj_L.Clear();
		Item_Img_L.Clear();
		Item_Text_L.Clear();
		item_text.Clear();

		ArrowU_Img.SetAlpha(0.0f);
		ArrowD_Img.SetAlpha(0.0f);
	}

	//オブジェクトのセット
	private void SetObject()
	{
		// Found by a fixed scene path; a missing object makes these lookups throw.
		Transform uiAdvSelect2_Obj = GameObject.Find("AdvEngine/UI/Root/SelectWindow").transform;
		BaseWindow_Obj = uiAdvSelect2_Obj.FindDeep("Bg").gameObject;
		Items_Obj = uiAdvSelect2_Obj.FindDeep("Items").gameObject;
		Cursor_Obj = uiAdvSelect2_Obj.FindDeep("Cursor").gameObject;
		Cursoricon1_Obj = uiAdvSelect2_Obj.FindDeep("Cursor1").gameObject;
		Cursoricon2_Obj = uiAdvSelect2_Obj.FindDeep("Cursor2").gameObject;
		ArrowU_Img = uiAdvSelect2_Obj.FindDeep("ArrowUp").GetComponent<Image>();
		ArrowD_Img = uiAdvSelect2_Obj.FindDeep("ArrowDown").GetComponent<Image>();
	}

	


	private void Start()
	{
	}

	private void Update()
	{
		if(updateFunc != null)
		{
			updateFunc();
		}
	}


	// ☆☆☆☆☆☆☆☆☆☆ 選択肢関数 ☆☆☆☆☆☆☆☆☆☆

	//*******************************************
	//概要　：更新関数
	//引数　：ない
	//戻り値：ない
	//*******************************************
	private void SelectUpdate()
	{
		// In state 0 SelectStart sets 1 and SelectOpen runs the same frame. In state 3 SelectClose
		// runs first: its coroutine sets 4 before yielding, so SelectMain is skipped on the frame
		// closing starts.
		if (update_state == 0) SelectStart();
		if (update_state == 1) SelectOpen();
		if (update_state == 3) SelectClose();
		if (update_state == 3) SelectMain();
		if (update_state == 5) SelectEnd();
	}

	//*******************************************
	//概要　：スタート
	//引数　：ない
	//戻り値：ない
	//*******************************************
	private void SelectStart()
	{
		Select_op_trg = true;

		//変数の初期化
		SetVariable();

		//もし項目が無ければエラーを吐く
		if (item_max == 0)
		{
			// With no choices only an error is logged; the state still moves on to opening.
			Debug.LogError("No Set Item");
		}
		else
		{
			//SelectItemの表示
			SetSelectItem();

			//下矢印表示
			ScrollDrawOnOff();

			//カーソルの位置
			CursorIconPos();

			//カーソルの初期位置
			float width = sysUtility.GetTextPreferredWidth(Item_Text_L[0]); //文字の長さ
			// x is -width/2 - 96, e.g. -196 for 200-wide text, just left of the centred text; y
			// 135 is row 0, since (0 - 2) * -90 - 45 = 135.
			Cursor_Obj.transform.SetLocalPositionXY(-width / 2 - 96, 135); //カーソルを横に表示
		}

		//更新
		update_state = 1;
	}

	//*******************************************
	//概要　：メイン
	//引数　：ない
	//戻り値：ない
	//*******************************************
	private void SelectMain()
	{
		//ドロップされた時の処理用
		SelectItem();

		//選ばれた項目が変わったら
		if (change_item)
		{
			change_item = false;

			ScrollDrawOnOff();      //表示切替
			CursorIconPos();        //カーソル移動

			ScrollMoveItem();       //ドロップダウンメニューの移動
			ArrowDraw();            //矢印表示

			// Resets the faster pointer speed after the move it was set for.
			cursorMoveTime = 0.1f;
		}

		CursorIconRot();            //カーソルアイコンの回転
	}

	//*******************************************
	//概要　：エンド
	//引数　：ない
	//戻り値：ない
	//*******************************************
	private void SelectEnd()
	{
		Destroy();   //消す

		update_state = 6;
	}

	//*******************************************
	//概要　：開演中
	//引数　：ない
	//戻り値：ない
	//*******************************************
	private IEnumerator SelectOpening_IE()
	{
		// The caller already cleared Select_op_trg; state 2 has no handler in SelectUpdate, so
		// nothing runs until this sets 3.
		update_state = 2;

		//ウィンドウが開く
		BaseWindow_Obj.transform.DOScaleY(1.0f, 0.3f).SetEase(Ease.OutBack);
		yield return new WaitForSeconds(0.2f);

		//カーソルが開く
		var _cursor_CG = Cursor_Obj.GetComponent<CanvasGroup>();
		_cursor_CG.DOFade(endValue: 1, duration: 0.2f);

		//下矢印が開く
		if (item_max > view_item_max) ArrowD_Img.DOFade(endValue: 1, duration: 0.3f);

		// After 0.3 seconds in all, input opens in state 3.
		yield return new WaitForSeconds(0.1f);

		//終了
		update_state = 3;
	}

	//*******************************************
	//概要　：閉演中
	//引数　：ない
	//戻り値：ない
	//*******************************************
	private IEnumerator SelectClosing_IE()
	{
		update_state = 4;

		//ウィンドウが閉じる
		BaseWindow_Obj.transform.DOScaleY(0.0f, 0.3f).SetEase(Ease.InCirc);
		// Waits for the 0.3-second close tween before state 5 tears the window down.
		yield return new WaitForSeconds(0.3f);

		//終了
		update_state = 5;
	}

	//*******************************************
	//概要　：開演
	//引数　：ない
	//戻り値：ない
	//*******************************************
	private void SelectOpen()
	{
		if (Select_op_trg)
		{
			Select_op_trg = false;

			StartCoroutine(SelectOpening_IE()); //コルーチンの開始
		}
	}

	//*******************************************
	//概要　：閉演
	//引数　：ない
	//戻り値：ない
	//*******************************************
	private void SelectClose()
	{
		if (Select_cl_trg)
		{
			Select_cl_trg = false;

			StartCoroutine(SelectClosing_IE()); //コルーチンの開始
		}
	}

	//*******************************************
	//概要　：変数の初期化
	//引数　：ない
	//戻り値：ない
	//*******************************************
	private void SetVariable()
	{
		is_select = false;
		select_item_listnum = 0;
		scroll_amount = 0;
		cursor_hierarchynum = 0;
		// Spin speed while choosing; the decision raises it to 4.5.
		cursor_icon_rot_speed = 3f;
		change_item = false;
	}


	//*******************************************
	//概要　：SetSelectItemObj()から
	//引数　：ない
	//戻り値：ない
	//*******************************************
	private void SetSelectItem()
	{
		//SelectItemのTextコンポーネント参照
		GameObject SelectItemText_Obj = null;
		GameObject SelectItem = null;
		Image itemImage = null;
		Text txt = null;

		for (int i = 0; i < item_max; i++)
		{
			//初期化
			SelectItem = null;
			SelectItemText_Obj = null;
			itemImage = null;

			//生成 & 名前の設定 & 親を参照する
			SelectItem = Instantiate(SelectItem_Obj);
			SelectItem.SetActive(true);
			SelectItem.name = "SelectItem" + i;
			SelectItem.transform.SetParent(Items_Obj.transform);

			//座標 & サイズ調整
			SelectItem.transform.localPosition = Vector3.zero; 
			// Row y is (i - 2) * -90 - 45: i = 0 gives 135, i = 3 gives -135, i = 4 gives -225
			// below the view, shown later as Items_Obj moves up 90 per scroll step.
			SelectItem.transform.SetLocalPositionY((i - view_item_max / 2) * -90 - 45); //座標配置
			SelectItem.transform.localScale = Vector3.one;

			//imageコンポーネントを参照
			itemImage = SelectItem.GetComponent<Image>();

			//SelectItem_Textを参照
			SelectItemText_Obj = SelectItem.transform.FindDeep("Text").gameObject;

			//Textの設定
			if (SelectItemText_Obj != null)
			{
				txt = SelectItemText_Obj.GetComponent<Text>();
			}
			else
			{
				Debug.Log("not find");
			}

			//項目の文字を入れる
			txt.text = item_text[i];
			txt.fontSize = 60;

			//配列の追加
			Item_Obj_L.Add(SelectItem);
			Item_Img_L.Add(itemImage);
			Item_Text_L.Add(txt);
		}
	}

	private void clearTrigger()
	{
		m_isSelectItemEnterTrigger = false;

		m_isSelectItemUpTrigger = false;
		m_isSelectItemDownTrigger = false;
	}

	private bool isSelectItemEnterTrigger()
	{
		if (sysInput.Trg(GameKey.Enter)) return true;

		return m_isSelectItemEnterTrigger;
	}

	//項目一段階上に移動は上移動と、マウスホイールの上移動と、UI項目の上矢印を押した時に行う
	private bool isSelectItemUpTrigger()
	{
		if (sysInput.Rep(GameKey.Up)) return true;
		if (sysInput.isMouseWheelDeltaUp()) return true;

		return m_isSelectItemUpTrigger;
	}

	//項目一段階下に移動は下移動と、マウスホイールの下移動と、UI項目の下矢印を押した時に行う
	private bool isSelectItemDownTrigger()
	{
		if (sysInput.Rep(GameKey.Down)) return true;
		if (sysInput.isMouseWheelDeltaDown()) return true;

		return m_isSelectItemDownTrigger;
	}

	public void onSelectItemUp()
	{
		m_isSelectItemUpTrigger = true;
	}

	public void onSelectItemDown()
	{
		m_isSelectItemDownTrigger = true;
	}

	public void onSelectItemEnter()
	{
		m_isSelectItemEnterTrigger = true;
	}

	public void onSelectItemPointerIn(PointerEventData data, GameObject target)
	{
		// The item index is the number after "SelectItem" in the name.
		int targetno = int.Parse(target.name.Substring("SelectItem".Length));
		// Item index minus scroll gives the visible row, e.g. SelectItem5 with scroll_amount 2 is
		// row 3.
		if (targetno >= 0 && targetno < item_max)
		{
			pointerInMode = true;
			pointerIn_cursornum = targetno - this.scroll_amount;
			// The pointer moves the cursor in 0.02 seconds instead of 0.1.
			cursorMoveTime = 0.02f;
		}
		else
		{
			Debug.LogError("error");
		}
	}

	public void onArrowPointerIn(PointerEventData data, GameObject target)
	{
		target.transform.DOKill(false);
		target.transform.DOScale(new Vector3(1.3f, 1.3f, 1f), 0.15f).SetEase(Ease.OutBack);

		GameSound.PlaySystemSE("cursor");
	}

	public void onArrowPointerOut(PointerEventData data, GameObject target)
	{
		target.transform.DOKill(false);
		target.transform.DOScale(new Vector3(1.0f, 1.0f, 1f), 0.15f).SetEase(Ease.Linear);
	}


	//選ばれた項目ごとに動きが変わる
	private void SelectItem()
	{
		//決定しているなら抜ける
		if (is_select) return;

		//決定
		if (isSelectItemEnterTrigger())
		{
			// is_select shuts off all further input until SetVariable clears it on the next
			// Create.
			is_select = true;
			StartCoroutine(DecisionItem_IE());
			GameSound.PlaySystemSE("decide");
			return;
		}
		//上移動
		else if (isSelectItemUpTrigger())
		{
			//リスト1個移動
			if (cursor_hierarchynum != 0)
			{
				//カーソル移動
				cursor_hierarchynum--;
			}
			//スクロール
			else if (scroll_amount != 0)
			{
				//スクロール
				scroll_amount--;
			}
		}
		//下移動
		else if (isSelectItemDownTrigger())
		{
			//リストが少ないなら抜ける
			if (cursor_hierarchynum >= item_max - 1)
			{
				//動かさない
			}
			//カーソルが１番下でなければ
			else if (cursor_hierarchynum != 3)
			{
				//カーソル移動
				cursor_hierarchynum++;
			}
			//スクロールできたら
			else if (scroll_amount != item_max - view_item_max)
			{
				//スクロール
				scroll_amount++;
			}
		}
		//ポインタが来てるのなら
		else if (pointerInMode)
		{
			// Applied only when no key, wheel or button trigger fired this frame.
			cursor_hierarchynum = pointerIn_cursornum;
		}

		//カーソルの階層移動
		var bfNo = select_item_listnum;
		// Up moves the row, or scrolls once the row is 0. Down stops at row item_max - 1 with
		// fewer than four items, moves the row to 3, then scrolls up to item_max - 4. E.g. with
		// six items, down from row 3 at scroll 0 gives scroll 1 and index 4.
		select_item_listnum = cursor_hierarchynum + scroll_amount;

		//リスト変化したのなら
		if (bfNo != select_item_listnum)
		{
			change_item = true;
			// If the pointer row equals the current index, pointerInMode stays set.
			pointerInMode = false;
			GameSound.PlaySystemSE("cursor");
		}

		// Enter returns before this, but is_select then keeps SelectItem from reading triggers
		// again.
		clearTrigger();
	}

	// ☆☆☆☆☆☆☆☆☆☆ 決定 ☆☆☆☆☆☆☆☆☆☆

	//*******************************************
	//概要　：アイテム決定
	//引数　：ない
	//戻り値：ない
	//*******************************************
	private IEnumerator DecisionItem_IE()
	{
		var _cursor_CG = Cursor_Obj.GetComponent<CanvasGroup>();

		cursor_icon_rot_speed = 4.5f;

		//透明→白
		Item_Img_L[select_item_listnum].SetAlpha(0.0f);
		// Three 0.1-second fades flash the chosen row; the wait covers them.
		Item_Img_L[select_item_listnum].DOFade(endValue: 1, duration: 0.1f).SetLoops(3, LoopType.Restart);
		yield return new WaitForSeconds(0.5f);

		//カーソルアイコンを広げる
		Cursoricon1_Obj.transform.DOScale(Vector3.one * 2, duration: 0.1f);
		Cursoricon2_Obj.transform.DOScale(Vector3.one * 2, duration: 0.1f);

		//カーソルとスクロールマークを消す
		_cursor_CG.DOFade(endValue: 0, duration: 0.1f);
		ArrowU_Img.DOFade(endValue: 0, duration: 0.2f);
		ArrowD_Img.DOFade(endValue: 0, duration: 0.2f);

		yield return new WaitForSeconds(0.1f);

		//結果の設定
		SetData(select_item_listnum);
		Select_cl_trg = true;
	}

	// ☆☆☆☆☆☆☆☆☆☆ スクロール ☆☆☆☆☆☆☆☆☆☆
	//スクロールしたら、ドロップダウンメニューが移動する

	//*******************************************
	//概要　：アイテム移動
	//引数　：ない
	//戻り値：ない
	//*******************************************
	private void ScrollMoveItem()
	{
		//項目を移動
		Items_Obj.transform.DOLocalMoveY(scroll_amount * 90, duration: 0.1f);
	}

	//*******************************************
	//概要　：スクロールマークの描画
	//引数　：ない
	//戻り値：ない
	//*******************************************
	private void ScrollDrawOnOff()
	{
		//選択中の項目の画像切替
		for (int i = 0; i < item_max; i++)
		{
			// Only the selected row gets the on sprite; every other row gets the off sprite.
			if (select_item_listnum == i)
			{
				Item_Img_L[i].sprite = ItemOnImg;
			}
			else
			{
				Item_Img_L[i].sprite = ItemOffImg;
			}
		}

		//画面外の項目は半透明にする
		for (int i = 0; i < item_max; i++)
		{
			// Rows outside the visible four fade to half alpha.
			if (scroll_amount <= i && i < scroll_amount + view_item_max)
			{
				//デフォの透明度で設定
				Item_Img_L[i].DOFade(1f, duration: 0.2f);
			}
			else
			{
				//半透明で設定
				Item_Img_L[i].DOFade(0.5f, duration: 0.2f);
			}
		}
	}

	//*******************************************
	//概要　：カーソルの位置
	//引数　：ない
	//戻り値：ない
	//*******************************************
	private void CursorIconPos()
	{
		//縦座標
		Cursor_Obj.transform.DOLocalMoveY((cursor_hierarchynum - view_item_max / 2) * -90 - 45, cursorMoveTime);

		//カーソルの横位置
		if (select_item_listnum >= Item_Text_L.Count) select_item_listnum = Item_Text_L.Count - 1;
		// Uses the index clamped to the last row just above; x follows text width as in
		// SelectStart, over cursorMoveTime.
		float width = sysUtility.GetTextPreferredWidth(Item_Text_L[select_item_listnum]); //文字の長さ
		Cursor_Obj.transform.DOLocalMoveX(-width / 2 - 96, cursorMoveTime); //カーソルを横に表示

		// Only visible rows take raycasts, so the pointer cannot pick a scrolled-out row.
		for (int i = 0; i < Item_Img_L.Count; i++)
		{
			//スクロールを反映
			if (i >= scroll_amount && i < scroll_amount + view_item_max)
			{
				//イベント取得
				Item_Img_L[i].raycastTarget = true;
			}
			else
			{
				//イベント取得無し
				Item_Img_L[i].raycastTarget = false;
			}
		}
	}

	//*******************************************
	//概要　：カーソルアイコンの回転
	//引数　：ない
	//戻り値：ない
	//*******************************************
	private void CursorIconRot()
	{
		//回転
		Cursoricon1_Obj.transform.AddEulerAnglesZ(Time.deltaTime * cursor_icon_rot_speed * -100);
		// The icons spin opposite ways at 100 degrees per second times the speed, e.g. 300 at
		// speed 3.
		Cursoricon2_Obj.transform.AddEulerAnglesZ(Time.deltaTime * cursor_icon_rot_speed * 100);
	}

	//*******************************************
	//概要　：アイテム変化時に起きる矢印の動き
	//引数　：ない
	//戻り値：ない
	//*******************************************
	private void ArrowDraw()
	{
		//リストが画面に入りきるなら矢印を消す
		if (item_max <= view_item_max)
		{
			// Four choices or fewer never scroll, so both arrows hide.
			ArrowU_Img.SetAlpha(0.0f);
			ArrowD_Img.SetAlpha(0.0f);
			return;
		}

		//上矢印
		if (scroll_amount != 0)
		{
			// The up arrow shows whenever the view is scrolled down at all.
			ArrowU_Img.DOFade(1f, 0.3f);
		}
		else
		{
			ArrowU_Img.DOFade(0f, 0.3f);
		}

		//下矢印
		if (scroll_amount != item_max - view_item_max)
		{
			// The down arrow shows until the view reaches its last scroll position, item_max - 4.
			ArrowD_Img.DOFade(1f, 0.3f);
		}
		else
		{
			ArrowD_Img.DOFade(0f, 0.3f);
		}
	}

	
	public void Create()
	{
		is_run = true;

		// Choices must be added with AddSelect before this, since SelectStart builds rows from
		// item_text.
		gameObject.SetActive(true); //自分自身を再表示させる

		//Objの読み込み
		SetObject();

		//初期値
		Items_Obj.transform.SetLocalPosition(0, 0, 0);
		// The window starts flat at y scale 0 and the opening tween grows it to 1.
		BaseWindow_Obj.transform.localScale = new Vector3(1, 0, 1);
		Cursoricon1_Obj.transform.SetLocalScale(1, 1, 1);
		Cursoricon2_Obj.transform.SetLocalScale(1, 1, 1);

		clearTrigger();

		update_state = 0;
		updateFunc = SelectUpdate;
	}

	public bool isRun()
	{
		return is_run;
	}

	public void AddSelect(string text)
	{
		item_text.Add(text);
		item_max++;
	}

	public int GetSelectNo()
	{
		// One-based, so the first choice gives 1.
		return M_ans_item + 1;
	}
}
