/*
 * Two MonoBehaviours drive the save, load and delete screens. uiSaveLoad is the static entry
 * point: each public static operation claims a single-run lock in create(), takes a pooled prefab,
 * adds a fresh sysSaveGame component, registers callbacks, and starts it. The Finally callbacks
 * set static flags that coroutines and static getters poll, and deleteMyself returns the prefab
 * and releases the lock. uiSaveLoadDefUI is the slot list on that prefab. SetMode must be called
 * before uiStart. OpenCoroutine waits for the sysSaveGame listing, then reads the slot headers. A
 * slot pick runs a yes/no flow and then an action coroutine, and CloseCoroutine reports back to
 * sysSaveGame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Slot-list screen. Its state is reset in uiStart, so one pooled instance can be opened again.
/// </summary>
public class uiSaveLoadDefUI : MonoBehaviour {
	/// <summary>
	/// The mode chooses the title sprite, whether the DeleteAll button is shown, and which flow
	/// CreateConfirm runs.
	/// </summary>
	public enum Mode {
		Save,
		Load,
		Delete,
	};

	/// <summary>
	/// Assigned in the inspector; getTitleSpr picks one by m_RunMode.
	/// </summary>
	[SerializeField] private Sprite sprSave;
	[SerializeField] private Sprite sprLoad;
	[SerializeField] private Sprite sprDelete;

	/// <summary>
	/// Taken from uiSaveLoad.getObj in OpenCoroutine and set to null at the end of CloseCoroutine;
	/// the static helpers below read it through getObj.
	/// </summary>
	private sysSaveGame m_saveGame;
	private sysUiScrollViewControl m_viewControl;
	private CanvasGroup m_CanvasGroup;
	private Transform listMain;
	/// <summary>
	/// Gates Update: set in uiStart, cleared as the last step of CloseCoroutine.
	/// </summary>
	private bool m_run;
    private Mode m_RunMode;
	/// <summary>
	/// One entry per slot. Empty slots get a default-constructed header, so indexing by slot number
	/// stays in range, but only slots where isHeaderExist holds carry real data.
	/// </summary>
	private dbSavedata.LocalHeader[] headerData;
	/// <summary>
	/// True while a yes/no or action flow is running; Update stops driving the list so dialog input
	/// is not also applied to it.
	/// </summary>
	private bool confirm;
	/// <summary>
	/// Set by CloseRequest and cleared only by uiStart, so the list stays inert during and after
	/// the close animation.
	/// </summary>
	private bool closing;
	/// <summary>
	/// Slot chosen in CreateConfirm, read by the ListData* coroutines and reset to 0 when they
	/// finish.
	/// </summary>
	private int m_slotNumber;
	/// <summary>
	/// Set when a save, load or delete completes; if it is still false at close, CloseCoroutine
	/// reports a cancel.
	/// </summary>
	private bool m_saveloadFinished;

	//**************************************************
	// タイトル取得
	//**************************************************
	Sprite getTitleSpr()
	{
		// Returns null for a value outside the three modes.
		switch( m_RunMode )
		{
		case Mode.Save:		return sprSave;
		case Mode.Load:		return sprLoad;
		case Mode.Delete:	return sprDelete;
		}
		return null;
	}


	/// <summary>
	/// Must run after SetMode, because the title and the DeleteAll button depend on m_RunMode.
	/// </summary>
	public void uiStart() 
	{
		listMain = transform.Find( "Canvas/List" );

		// List input is enabled on every open.
		m_viewControl = listMain.GetComponentInChildren<sysUiScrollViewControl>();
		m_viewControl.SetInteractive(true);
		m_CanvasGroup = listMain.GetComponent<CanvasGroup>();

		// Cursor
		var cursor = listMain.FindDeep( "cursor" ).transform;
		// These two gears are spun by OpenCoroutine, paused by confirmStart and killed by
		// CloseCoroutine.
		m_cursorGear_1 = cursor.Find( "gear/1" );
		m_cursorGear_2 = cursor.Find( "gear/2" );

		// Title
		listMain.Find( "Title" ).GetComponent<Image>().sprite = getTitleSpr();

		//  セーブデータ消去ボタン
		var deleteAll = transform.Find( "Canvas/DeleteAll" ).gameObject;
		// onDeleteAll is reachable only in Delete mode, since the button is hidden otherwise.
		if( m_RunMode != Mode.Delete )	{ deleteAll.SetActive(false); }
		else							{ deleteAll.SetActive(true); }

		confirm = false;
		closing = false;
		m_slotNumber = 0;
		m_saveloadFinished = false;

		// Starts fully transparent; OpenCoroutine fades it to 1 over 0.1 seconds.
		m_CanvasGroup.alpha = 0f;
		m_run = true;
		StartCoroutine(OpenCoroutine());
	}

	//--------------------------------------------------
	//	update
	//--------------------------------------------------
	private Transform m_cursorGear_1;
	private Transform m_cursorGear_2;
	
	/// <summary>
	/// Forwards per-frame list control only while the screen is open, not closing and no
	/// confirmation is active.
	/// </summary>
	void Update ()
	{
		if (m_run == false){ return; }

		if (closing == false && confirm == false)
		{
			m_viewControl.ActiveControl();
		}
	}

	public bool isActive() 
	{
		return this.gameObject.activeSelf;
	}

	public void SetActive(bool flag) 
	{
		this.gameObject.SetActive( flag );
	}

	/// <summary>
	/// Returns the index of the most recently saved existing slot, or 0 if no slot exists. It reads
	/// headerData, so it must run after OpenCoroutine has filled it. Example: slot 1 at
	/// 20230405060708 and slot 3 at 20230406000000 gives 3.
	/// </summary>
	public int getFocusPosLatest()
	{
        int index = 0;
		long latest = 0;

        for (int i = 0; i < this.headerData.Length; i++)
        {
			if (m_saveGame.isHeaderExist(i) == false){ continue; }

			// Packs the timestamp into one sortable number, two decimal digits per field below the
			// year: 2023-04-05 06:07:08 becomes 20230405060708. The year factor is a long literal,
			// as 2023 * 10000000000 overflows int.
			long total = 0;
			// year
			total += headerData[i].getSaveYear() * 10000000000;
			// month
			total += headerData[i].getSaveMonth() * 100000000;
			// day
			total += headerData[i].getSaveDay() * 1000000;
			// hour
			total += headerData[i].getSaveHour() * 10000;
			// minute
			total += headerData[i].getSaveMinute() * 100;
			// seconds
			total += headerData[i].getSaveSeconds() * 1;

			// Strict comparison: on equal timestamps the lower slot index is kept.
			if (latest < total)
            {
                index = i;
				latest = total;
            }
        }
		return index;
    }

	//**************************************************
	// 開く
	//**************************************************

	IEnumerator OpenCoroutine()
	{
		// データ読み込み完了まで待機
		m_saveGame = uiSaveLoad.getObj();
		// Polls once per frame with no time limit.
		while (m_saveGame.isListSearchFinished() == false)
		{
			yield return null;
		}

		// ヘッダー読み込み
		this.headerData = new dbSavedata.LocalHeader[ m_saveGame.getHeaderCount() ];
        for( int index = 0; index < this.headerData.Length; index++ )
        {
            headerData[index] = new dbSavedata.LocalHeader();
			if (m_saveGame.isHeaderExist(index))
			{
				headerData[index].CreateFromBinary(m_saveGame.getHeaderData(index));
			}
        }
		yield return null;
		m_viewControl.Init();
    
		// 最大数登録
		m_viewControl.SetItemMax(m_saveGame.getHeaderCount());
		// Top gives slot 0, SpecificPos gives the stored position, and any other mode falls back
		// to the latest save.
		var focusPosMode = m_saveGame.getFocusPosMode();
		int pos;
		if( focusPosMode == sysSaveGameDefault.FocusPosMode.Top )
		{
			pos = 0;
		}
		else if( focusPosMode == sysSaveGameDefault.FocusPosMode.SpecificPos )
		{
			pos = m_saveGame.getFocusPos();
		}	
		else
		{
			pos = this.getFocusPosLatest();
		}
		m_viewControl.SetCursorPos( pos, true, 0 );

		// 終了リクエスト割り当て
		m_viewControl.OnCloseRequest -= CloseRequest;
		m_viewControl.OnCloseRequest += CloseRequest;

		float time = 0.1f;

		// 描画方向
		{
			// DOKill stops any tween left over from a previous close, so the open scale really
			// starts at 0.9.
			listMain.DOKill();
			listMain.SetLocalScale( 0.90f, 0.9f, 1f );
			listMain.DOScale( new Vector3( 1f, 1f, 1f ), time );

			m_CanvasGroup.DOKill();
			m_CanvasGroup.DOFade( 1f, time );
		}

		// カーソル決定演出
		float endTime = 1.6f;
		// cursor_gear_01
		m_cursorGear_1.DOKill();
		m_cursorGear_2.DOKill();
		// A relative -360° turn every 1.6 seconds, looped without end (-1) at linear speed. The
		// second gear turns the opposite way.
		m_cursorGear_1.DORotate( new Vector3(0, 0, -360), endTime, RotateMode.Fast ).SetRelative().SetLoops(-1).SetEase( Ease.Linear ) ;
		// cursor_gear_02
		m_cursorGear_2.DORotate( new Vector3(0, 0, 360), endTime, RotateMode.Fast ).SetRelative().SetLoops(-1).SetEase( Ease.Linear ) ;
	}

	/// <summary>
	/// Shrinks to 0.7 and fades out over 0.1 seconds, then waits that long before deactivating, so
	/// the animation is seen. OnCanceled is sent before Close.
	/// </summary>
	IEnumerator CloseCoroutine() 
	{
		float time = 0.1f;

		// 描画方向
		{
			listMain.DOScale( new Vector3( 0.7f, 0.7f, 1f ), time );
			m_CanvasGroup.DOFade( 0, time );
		}

		yield return new WaitForSeconds(time);

		// カーソル決定演出
		m_cursorGear_1.DOKill();
		m_cursorGear_2.DOKill();

		this.SetActive(false);

		// 呼び出し側にキャンセルと消去終了を返す
		if (m_saveloadFinished == false) 
		{
			m_saveGame.OnCanceled();
		}
		m_saveGame.Close();
		m_saveGame = null;
		m_run = false;
	}

	//**************************************************
	// コールバック
	//**************************************************
	public void CloseRequest()
	{
		// The flag is set before the coroutine starts, so Update stops on this same frame.
		closing = true;
		StartCoroutine(CloseCoroutine());
	}

    //**************************************************
	// 確認制御
	//**************************************************
	void confirmStart()
	{
		// Every flow started after confirmStart ends with one confirmEnd call, either on a No
		// answer or at the end of its action coroutine.
		confirm = true;
		m_viewControl.SetInteractive(false);
		// カーソル演出重ならないよう停止
		m_cursorGear_1.DOPause();
		m_cursorGear_2.DOPause();
	}

	void confirmEnd()
	{
		confirm = false;
		m_viewControl.SetInteractive(true);
		// カーソル演出戻す
		m_cursorGear_1.DOPlay();
		m_cursorGear_2.DOPlay();
	}

	//**************************************************
	// 全データ削除
	//**************************************************
	IEnumerator deleteAllFlow() 
	{
		// Deletes the system save and then every slot index. It waits a fixed 0.8 seconds instead
		// of polling isSaveLoadDone, then shows a key-wait message and closes as finished.
		var msgbox = uiMsgbox.Create( dbCore.GetStrSystem(39), uiMsgbox.CreateFlag.Non ) ;
		m_saveGame.OnSystemSaveDeleted();

        // 全スロット消して回るのでいちいち本体の削除を呼ばないこと
        for( int i = 0; i < m_saveGame.getHeaderCount(); ++i) 
        {
        	m_saveGame.OnDeleted(i);
        }

		yield return new WaitForSeconds (0.8f);

		msgbox.Close () ;

		yield return new WaitForSeconds (0.2f);
		msgbox = uiMsgbox.Create( dbCore.GetStrSystem(51), uiMsgbox.CreateFlag.KeyWait ) ;
		while( msgbox.isPushKeyWait() ) { yield return null; }
		msgbox.Close();

		yield return new WaitForSeconds (0.2f);
		msgbox = null;

		m_saveloadFinished = true ;
		CloseRequest () ;
		confirmEnd () ;
	}

	/// <summary>
	/// Two yes/no prompts in a row; only two YES answers start deleteAllFlow, and any other answer
	/// ends the confirm state.
	/// </summary>
	IEnumerator deleteAllConfirm()
	{
		YesNoResult result;
		uiYesNo yesno = uiYesNo.Create( dbCore.GetStrSystem(49), uiYesNo.CreateFlag.Non ) ;
		while( yesno.isEnd() == false ) { yield return null; }

		result = yesno.GetResult();
		if( result == YesNoResult.YES )
		{
			yesno = uiYesNo.Create( dbCore.GetStrSystem(50), uiYesNo.CreateFlag.Non ) ;
			while( yesno.isEnd() == false ) { yield return null; }

			result = yesno.GetResult();
			if( result == YesNoResult.YES )
			{
				StartCoroutine( deleteAllFlow() );
				// confirmEndは処理終了後呼ぶ
			}
			else
			{
				confirmEnd();
			}
		}
		else
		{
			confirmEnd();
		}
	}

	//--------------------------------------------------
	//	全セーブデータ削除
	//--------------------------------------------------
	public void onDeleteAll()
	{
		GameSound.PlaySystemSE( "decide" ) ;
		confirmStart();
		StartCoroutine( deleteAllConfirm() );
	}

	//--------------------------------------------------
	//	ESC終了
	//--------------------------------------------------
	public void onClose()
	{
		// Does not close directly: it raises a right-click through sysInput and leaves the rest to
		// the input handling.
		sysInput.setMouseClickR();
	}

    //**************************************************
	// リスト選択肢
	//**************************************************
	IEnumerator ListDataSave()
	{
		// Shows a progress message, starts the save, and waits for it. On success it closes with
		// the finished flag set; on error it shows an error message and stays open.
		var msgbox = uiMsgbox.Create( dbCore.GetStrSystem(37), uiMsgbox.CreateFlag.Non ) ;
		m_saveGame.OnSaved(m_slotNumber);

		//hack	処理が早すぎるので、少しまつ
		float time = 0.8f;

		// Exits only when the save is done and at least 0.8 seconds have passed. Done after 0.1 s:
		// it still waits about 0.8 s. Done after 2 s: it waits about 2 s.
		while(m_saveGame.isSaveLoadDone() == false || time > 0)
		{
			time -= Time.deltaTime;
			yield return null;
		}
        		
		msgbox.Close() ;

		yield return new WaitForSeconds(0.2f);

		//	エラーが無ければセーブは成功なので、閉じる。
		if (m_saveGame.InternalIsError() == false)
		{
			m_saveloadFinished = true;
			CloseRequest();
		}
		else
		{
			var error_msgbox = uiMsgbox.Create( dbCore.GetStrSystem(46), uiMsgbox.CreateFlag.KeyWait | uiMsgbox.CreateFlag.CloseSE ) ;
			while( error_msgbox.isPushKeyWait() ) { yield return null; }
			error_msgbox.Close();
		}

		// Runs on both paths. After a successful CloseRequest, list input is re-enabled, but
		// Update still stays inert because closing is set.
		confirmEnd();
		m_slotNumber = 0;
	}

	/// <summary>
	/// Same flow as ListDataSave, using OnLoaded and a different error string.
	/// </summary>
	IEnumerator ListDataLoad() 
	{
		var msgbox = uiMsgbox.Create( dbCore.GetStrSystem(38), uiMsgbox.CreateFlag.Non );
		m_saveGame.OnLoaded(m_slotNumber);

		//hack	処理が早すぎるので、少しまつ
		float time = 0.8f;

		while(m_saveGame.isSaveLoadDone() == false || time > 0)
		{
			time -= Time.deltaTime;
			yield return null;
		}
        		
		msgbox.Close ();

		yield return new WaitForSeconds(0.2f);

		//	エラーが無ければロードは成功なので、閉じる。
		if (m_saveGame.InternalIsError() == false)
		{
			m_saveloadFinished = true;
			CloseRequest();
		}
		else
		{
			var error_msgbox = uiMsgbox.Create( dbCore.GetStrSystem(47), uiMsgbox.CreateFlag.KeyWait | uiMsgbox.CreateFlag.CloseSE ) ;
			while( error_msgbox.isPushKeyWait() ) { yield return null; }
			error_msgbox.Close();
		}
		confirmEnd();

		m_slotNumber = 0;
	}

	/// <summary>
	/// Unlike save and load, there is no error check: once the wait ends, the operation is marked
	/// finished and the screen closes.
	/// </summary>
	IEnumerator ListDataDelete()
	{
		var msgbox = uiMsgbox.Create( dbCore.GetStrSystem(39), uiMsgbox.CreateFlag.Non ) ;
		m_saveGame.OnDeleted(m_slotNumber);

		//hack	処理が早すぎるので、少しまつ
		float time = 0.8f;

		while(m_saveGame.isSaveLoadDone() == false || time > 0)
		{
			time -= Time.deltaTime;
			yield return null;
		}
        		
		msgbox.Close ();

		yield return new WaitForSeconds(0.2f);

		m_saveloadFinished = true;
		CloseRequest();
		
		confirmEnd();

		m_slotNumber = 0;
	}

	/// <summary>
	/// The prompt string is chosen by whether the slot already holds data (41 if it does, 40 if
	/// not). The slot is shown one-based, so slot 0 appears as 1.
	/// </summary>
	IEnumerator ListSaveDataFlow(int slotNumber) 
	{
		bool isDataExist = m_saveGame.isHeaderExist ( slotNumber );
		int dbStr = isDataExist ? 41 : 40 ;
		var yesno = uiYesNo.Create( string.Format( dbCore.GetStrSystem( dbStr ), slotNumber+1), uiYesNo.CreateFlag.Non ) ;
		while( yesno.isEnd() == false ) { yield return null; }

		YesNoResult result = yesno.GetResult();
		if( result == YesNoResult.YES )
		{
			StartCoroutine( ListDataSave() );
			// confirmEndは処理終了後呼ぶ
		}
		else
		{
			confirmEnd();
		}
	}

	/// <summary>
	/// Loads need a YES answer before ListDataLoad runs; the slot is shown one-based.
	/// </summary>
	IEnumerator ListLoadDataFlow(int slotNumber) 
	{
		var yesno = uiYesNo.Create( string.Format( dbCore.GetStrSystem(42), slotNumber + 1), uiYesNo.CreateFlag.Non ) ;
		while( yesno.isEnd() == false ) { yield return null; }

		YesNoResult result = yesno.GetResult();
		if( result == YesNoResult.YES )
		{
			StartCoroutine( ListDataLoad() );
			// confirmEndは処理終了後呼ぶ
		}
		else
		{
			confirmEnd();
		}
	}

	/// <summary>
	/// Deletes need a YES answer before ListDataDelete runs; the slot is shown one-based.
	/// </summary>
	IEnumerator ListDeleteDataFlow(int slotNumber) 
	{
		var yesno = uiYesNo.Create( string.Format( dbCore.GetStrSystem(43), slotNumber + 1), uiYesNo.CreateFlag.Non ) ;
		while( yesno.isEnd() == false ) { yield return null; }

		YesNoResult result = yesno.GetResult();
		if( result == YesNoResult.YES )
		{
			StartCoroutine( ListDataDelete() );
			// confirmEndは処理終了後呼ぶ
		}
		else
		{
			confirmEnd();
		}
	}

	/// <summary>
	/// Entry point when a slot is chosen. Save accepts any slot. Load and Delete need an existing
	/// header; otherwise they play "ng", clear the confirm state and reset the slot.
	/// </summary>
	public void CreateConfirm(int slotNumber)
	{
        if (m_RunMode == Mode.Save)
        {
            GameSound.PlaySystemSE( "decide" );
			confirmStart();
			m_slotNumber = slotNumber;
			StartCoroutine(ListSaveDataFlow(slotNumber));
        }
        else if (m_RunMode == Mode.Load)
        {
			if (m_saveGame.isHeaderExist(slotNumber))
			{
				GameSound.PlaySystemSE( "decide" );
				confirmStart();
				m_slotNumber = slotNumber;
				StartCoroutine(ListLoadDataFlow(slotNumber));
			}
			else
			{
				confirmEnd();
				m_slotNumber = 0;
				GameSound.PlaySystemSE( "ng" );
			}
        }
        else if (m_RunMode == Mode.Delete)
        {
			if (m_saveGame.isHeaderExist(slotNumber))
			{
				GameSound.PlaySystemSE( "decide" );
				confirmStart();
				m_slotNumber = slotNumber;
				StartCoroutine(ListDeleteDataFlow(slotNumber));
			}
			else
			{
				confirmEnd();
				m_slotNumber = 0;
				GameSound.PlaySystemSE( "ng" );
			}
        }
	}

	/// <summary>
	/// Must be called before uiStart.
	/// </summary>
	public void SetMode(Mode mode)
	{
		m_RunMode = mode;
	}

	/// <summary>
	/// Finds an active object by the name given by sysSaveGameDefault.prefName() and takes this
	/// component from it.
	/// </summary>
	public static uiSaveLoadDefUI getObj()
	{
		return GameObject.Find( sysSaveGameDefault.prefName() ).GetComponent<uiSaveLoadDefUI>();
	}

	/// <summary>
	/// Returns false when no component is found.
	/// </summary>
	public static bool IsExist(int index)
	{
		uiSaveLoadDefUI obj = getObj();
		if( obj == null ) { return false; }

		return obj.m_saveGame.isHeaderExist( index );
	}

	/// <summary>
	/// Chapter 1 is the fallback when no component is found.
	/// </summary>
	public static int GetChapter(int index)
	{
		uiSaveLoadDefUI obj = getObj();
		if( obj == null ) { return 1; }

		return obj.headerData[ index ].getChapter();
	}

	public static string GetTitleName(int index)
	{
		uiSaveLoadDefUI obj = getObj();
		if( obj == null ) { return string.Empty; }

		return obj.headerData[ index ].getTitleName();
	}

	public static string GetSubTitleName(int index)
	{
		uiSaveLoadDefUI obj = getObj();
		if( obj == null ) { return string.Empty; }

		return obj.headerData[ index ].getSubTitleName();
	}

	/// <summary>
	/// The year is not padded, and the other fields use two digits, giving for example "2023/04/05/
	/// 06:07:08".
	/// </summary>
	public static string GetSaveDateStr(int index)
	{
		uiSaveLoadDefUI obj = getObj();
		if( obj == null ) { return string.Empty; }

		return string.Format( "{0}/{1}/{2}/ {3}:{4}:{5}",
			obj.headerData[ index ].getSaveYear(),
			obj.headerData[ index ].getSaveMonth().ToString("D2"),
			obj.headerData[ index ].getSaveDay().ToString("D2"),
			obj.headerData[ index ].getSaveHour().ToString("D2"),
			obj.headerData[ index ].getSaveMinute().ToString("D2"),
			obj.headerData[ index ].getSaveSeconds().ToString("D2")
		);
	}
}

/// <summary>
/// Static front end for save operations. Its shared state lives in static fields, so at most one
/// pooled instance works at a time.
/// </summary>
public class uiSaveLoad : MonoBehaviour
{
    // ------------------------------------------------------------
    // メンバー変数
    // ------------------------------------------------------------
    private sysSaveGame m_SaveGame;	
	/// <summary>
	/// A lock taken by create() and released by deleteMyself; while it is set, every static entry
	/// point does nothing.
	/// </summary>
	private static bool m_isRun;
    private static bool m_isCompleteLoaded;
    private static bool m_isSaveDone;
    private static bool m_isSaveCancel;
    private static bool m_isSaveError;
    private static bool m_isSystemSaveDone;
    private static bool m_isSystemSaveError;
    private static bool m_isSystemLoadDone;
    private static bool m_isSystemLoadError;
    private static bool m_isSystemExist;
    private static bool m_isSystemBroken;
    /// <summary>
    /// Filled by CheckSaveCoroutine; isExistGame tests it against 0.
    /// </summary>
    private static int m_ExistSaveDataCount;

	/// <summary>
	/// The pooled prefab instance; getObj searches its children for the sysSaveGame that the
	/// current operation added.
	/// </summary>
	static GameObject m_obj = null ;

    // ------------------------------------------------------------
    // 汎用ファイルパス
    // ------------------------------------------------------------
    private bool isCrypto = true;
    private string saveIconPath = string.Empty;
    private string systemIconPath = string.Empty;
    private string emptyIconPath = string.Empty;

	/// <summary>
	/// Chapters up to 10 map to themselves. Chapters 11 to 20 go through the table (13 becomes 15,
	/// 17 becomes 11, and 19 and 20 stay the same), and any other chapter gives 1.
	/// </summary>
	public static int getGameSaveIconNumber(int chapter)
	{
		int index;
		if ( chapter <= 10 )
		{
			index = chapter;
		}
		else
		{
			switch (chapter)
			{
			case 11:
				index = 17;
				break;
			case 12:
				index = 18;
				break;
			case 13:
				index = 15;
				break;
			case 14:
				index = 16;
				break;
			case 15:
				index = 13;
				break;
			case 16:
				index = 14;
				break;
			case 17:
				index = 11;
				break;
			case 18:
				index = 12;
				break;
			case 19:
				index = 19;
				break;
			case 20:
				index = 20;
				break;
			default:
				index = 1;
				break;
			}
		}
		return index;
	}
    private string getGameSaveIconName()
    {
		int iconNumber = getGameSaveIconNumber (dbSavedata.GetStoryProgressChapter ());
        // D3 pads to three digits, so icon 7 becomes "SaveIcon_007.png".
        return string.Format("SaveIcon_{0}.png", iconNumber.ToString("D3"));
    }

    /// <summary>
    /// Receives the init parameters by reference from sysSaveGame.Initialize and clears the three
    /// icon paths on each init.
    /// </summary>
    public void InitParamsCallback(ref SAVE_DATA_INITPARAMS param)
    {
        //SlotCountの値を修正すると、セーブに使えるスロット数を増減できる
        param.SlotCount = 100;
        saveIconPath = string.Empty;
        systemIconPath = string.Empty;
        emptyIconPath = string.Empty;
		param.SlotCount = 30;
    }

    // ------------------------------------------------------------
    // Hackition
    // ------------------------------------------------------------
    void FadeBlackIn()
    {
    }

    private void FadeBlackOut()
    {
    }

	// ------------------------------------------------------------
    // List
    // ------------------------------------------------------------
    public byte[] ListSaveCallback(ref SAVE_INFO in_info, ref SAVE_DATA_PARAMS out_param)
    {
        dbSavedata.SetListSaveFocusPos(in_info.slotId);
        dbSavedata.RecalcTotalPlayTime();
        out_param.title = dbSavedata.GetChapterName();
		out_param.subtitle = string.Format( dbCore.GetStrSystem( 25 ), in_info.slotId ) ;
		out_param.detail = string.Format( dbCore.GetStrSystem( 29 ), dbSavedata.GetPlayTimeHour().ToString(), dbSavedata.GetPlayTimeMinute().ToString("D2"), dbSavedata.GetPlayTimeSecond().ToString("D2") ) ;
        return dbSavedata.GetLocalSaveDataBinary( isCrypto );
    }

    /// <summary>
    /// Returns dbSavedata's result for the loaded bytes.
    /// </summary>
    public bool ListLoadCallback(byte[] bytes)
    {
        bool isOK = dbSavedata.SetLocalSaveDataBinary(bytes, isCrypto);
        return isOK;
    }

	// ------------------------------------------------------------
    // System
    // ------------------------------------------------------------
    public byte[] SystemSaveCallback(ref SAVE_INFO in_info, ref SAVE_DATA_PARAMS out_param)
    {
		out_param.title = dbCore.GetStrSystem( 24 );
		out_param.subtitle =string.Format( dbCore.GetStrSystem( 27 ) );
		out_param.detail = dbCore.GetStrSystem( 28 );
		
        return dbSavedata.GetSystemSaveDataBinary(isCrypto);
    }

    public bool SystemLoadCallback(byte[] bytes)
    {
        bool isOK = dbSavedata.SetSystemSaveDataBinary(bytes, isCrypto);
        return isOK;
    }

    // ------------------------------------------------------------
    // Finally
    // ------------------------------------------------------------
    public void FinallySaveCallback( bool isCanceled, bool isError )
    {
        m_isSaveDone = true;
        m_isSaveCancel = isCanceled;
        m_isSaveError = isError;
        // deleteMyselfはコルーチンで実行
        FadeBlackOut();
    }
    /// <summary>
    /// On a clean load it marks completion and resets play time. There is no coroutine here, so the
    /// pooled object is returned at once; callers poll isCompleteLoaded and clear it with
    /// SetLoadFinish.
    /// </summary>
    public void FinallyLoadCallback( bool isCanceled, bool isError )
    {
        if (isCanceled == false && isError == false)
        {
            m_isCompleteLoaded = true ;
			dbSavedata.ResetPlayTime();
        }
		deleteMyself();
        if( m_isCompleteLoaded == false )
        {
            FadeBlackOut();
        }
    }
    /// <summary>
    /// Delete has no coroutine either, so the pooled object is returned here whatever the result.
    /// </summary>
    public void FinallyDeleteCallback( bool isCanceled, bool isError )
    {
        deleteMyself();
        FadeBlackOut();
    }


    /// <summary>
    /// isCanceled is ignored; only completion and error are kept for the polling coroutines and
    /// isSystemSaveError.
    /// </summary>
    public void FinallySystemSaveCallback(bool isCanceled, bool isError)
    {
        m_isSystemSaveDone = true;
        m_isSystemSaveError = isError;
    }
    public void FinallySystemLoadCallback(bool isCanceled, bool isError)
    {
        m_isSystemLoadDone = true;
        m_isSystemLoadError = isError;
    }

	// ------------------------------------------------------------
	// システムロード後デバッグ用LoadGame(仮)
	// ------------------------------------------------------------
	public void _dbgBlockingLoadGame()
	{
		m_SaveGame = null;
		m_SaveGame = gameObject.AddComponent<sysSaveGame>();
		m_SaveGame.Initialize(new CB_INIT_PARAMS(InitParamsCallback));
		m_SaveGame.dbgBlockingLoadGame(new CB_SAVEGAME_LOAD(ListLoadCallback), new CB_SAVEGAME_FINALLY(FinallyLoadCallback));
	}
    // ------------------------------------------------------------
    // List
    // ------------------------------------------------------------
    public void _SaveGame()
    {
        m_SaveGame = null;
        m_SaveGame = gameObject.AddComponent<sysSaveGame>();
        m_SaveGame.Initialize (new CB_INIT_PARAMS (InitParamsCallback));

		//hack	初期化めんどくさい
		if( dbSavedata.GetListSaveFocusPos () == 0)
		{
			m_SaveGame.SetListFocusPos(-1);
		}
		else
		{
			m_SaveGame.SetListFocusPos( dbSavedata.GetListSaveFocusPos () );
		}

        m_SaveGame.SetSaveIconPath(saveIconPath);
        m_SaveGame.SetEmptyIconPath(emptyIconPath);

        m_SaveGame.SetSaveCallback(new CB_SAVEGAME_SAVE(ListSaveCallback));
        m_SaveGame.SetFinallyCallback(new CB_SAVEGAME_FINALLY(FinallySaveCallback));
        m_SaveGame.StartSaveGame ();

        FadeBlackIn();
    }

    public void _LoadGame()
    {
        m_SaveGame = null;
        m_SaveGame = gameObject.AddComponent<sysSaveGame>();
        m_SaveGame.Initialize (new CB_INIT_PARAMS (InitParamsCallback));

		//hack	初期化めんどくさい
		if( dbSavedata.GetListSaveFocusPos () == 0)
		{
			m_SaveGame.SetListFocusPos(-2);
		}
		else
		{
			m_SaveGame.SetListFocusPos( dbSavedata.GetListSaveFocusPos () );
		}

        m_SaveGame.SetLoadCallback(new CB_SAVEGAME_LOAD(ListLoadCallback));
        m_SaveGame.SetFinallyCallback(new CB_SAVEGAME_FINALLY(FinallyLoadCallback));
        m_SaveGame.StartLoadGame ();

        FadeBlackIn();
    }

    public void _DeleteGame()
    {
        m_SaveGame = null;
        m_SaveGame = gameObject.AddComponent<sysSaveGame>();
        m_SaveGame.Initialize (new CB_INIT_PARAMS (InitParamsCallback));

        m_SaveGame.SetListFocusPos(-1);
        m_SaveGame.SetFinallyCallback(new CB_SAVEGAME_FINALLY(FinallyDeleteCallback));
        m_SaveGame.StartDeleteGame();

        FadeBlackIn();
    }

    public void _SystemSave()
    {
        m_SaveGame = null;
        m_SaveGame = gameObject.AddComponent<sysSaveGame>();
        m_SaveGame.Initialize(new CB_INIT_PARAMS(InitParamsCallback));

        m_SaveGame.SetSaveIconPath(systemIconPath);
        m_SaveGame.SetEmptyIconPath(emptyIconPath);
        m_SaveGame.SetSaveCallback(new CB_SAVEGAME_SAVE(SystemSaveCallback));
        m_SaveGame.SetFinallyCallback(new CB_SAVEGAME_FINALLY(FinallySystemSaveCallback));
        m_SaveGame.StartSystemSave();
    }

    public void _SystemLoad()
    {
        m_SaveGame = null;
        m_SaveGame = gameObject.AddComponent<sysSaveGame>();
        m_SaveGame.Initialize(new CB_INIT_PARAMS(InitParamsCallback));

        m_SaveGame.SetLoadCallback(new CB_SAVEGAME_LOAD(SystemLoadCallback));
        m_SaveGame.SetFinallyCallback(new CB_SAVEGAME_FINALLY(FinallySystemLoadCallback));
        m_SaveGame.StartSystemLoad();
    }

    /// <summary>
    /// Synchronous: the result comes straight from StartSystemExist.
    /// </summary>
    public bool _isSystemExist()
    {
        m_SaveGame = null;
        m_SaveGame = gameObject.AddComponent<sysSaveGame>();
        m_SaveGame.Initialize(new CB_INIT_PARAMS(InitParamsCallback));
        bool isOK = m_SaveGame.StartSystemExist();
        return isOK;
    }

    public bool _isSystemBroken()
    {
        m_SaveGame = null;
        m_SaveGame = gameObject.AddComponent<sysSaveGame>();
        m_SaveGame.Initialize(new CB_INIT_PARAMS(InitParamsCallback));
        bool isErr = m_SaveGame.StartSystemBroken();
        return isErr;
    }

    /// <summary>
    /// Only initializes; CheckSaveCoroutine runs the queries.
    /// </summary>
    public void _CheckSave()
    {
        m_SaveGame = null;
        m_SaveGame = gameObject.AddComponent<sysSaveGame>();
        m_SaveGame.Initialize(new CB_INIT_PARAMS(InitParamsCallback));
    }

	// uiManager用関数
	public static string prefName()
	{
		return "Prefabs/saveload/uiSaveLoad";
	}
    /// <summary>
    /// Returns null if an operation holds the lock or an object named "uiSaveLoad" is already
    /// active. Otherwise it takes the prefab from GamePool, activates it and finds the component by
    /// name.
    /// </summary>
    private static uiSaveLoad create() {
        if( m_isRun )
        {
            return null;
        }
        if( GameObject.Find ("uiSaveLoad") != null )
        {
            return null;
        }

        m_isRun = true;
        m_isCompleteLoaded = false;

		m_obj = GamePool.GetObject( prefName() ) ;
		m_obj.SetActive(true) ;

		var obj = GameObject.Find ("uiSaveLoad").transform.GetComponentInChildren<uiSaveLoad>();
		return obj;
    }


	/// <summary>
	/// Must run once per successful create(); if it does not, m_isRun stays set and later
	/// operations return null.
	/// </summary>
	static void deleteMyself() 
	{
		GamePool.ReturnObject( prefName() ) ;

        m_isRun = false;
    }
	/// <summary>
	/// After a successful list save it also runs a system save and keeps the message up for at
	/// least 1 second after that save is done. A cancel or error skips the system save.
	/// </summary>
	private IEnumerator SaveCoroutine()
    {
		while( !m_isSaveDone )
        {
            yield return null;
        }

        if( m_isSaveCancel == false && m_isSaveError == false )
        {
            float time = 1.0f;

			uiMsgbox msgbox = uiMsgbox.Create( dbCore.GetStrSystem(30), uiMsgbox.CreateFlag.Non ) ;
            m_isSystemSaveDone = false;
            m_isSystemSaveError = false;

            _SystemSave();
            while( !m_isSystemSaveDone )
            {
                yield return null;
            }

            while(time > 0)
            {
                time -= Time.deltaTime;
                yield return null;
            }

			msgbox.Close() ;
        }
        yield return null;
        deleteMyself();
    }
    /// <summary>
    /// The flags are reset before create(), so SaveCoroutine cannot see a done flag left from an
    /// earlier save.
    /// </summary>
    public static void SaveGame()
    {
		m_isSaveDone = false;
		m_isSaveError = false;
		m_isSaveCancel = false;

        uiSaveLoad obj = create();
        if (obj != null)
        {
            obj._SaveGame();
            obj.StartCoroutine(obj.SaveCoroutine());
        }
    }

    /// <summary>
    /// No coroutine: FinallyLoadCallback returns the pooled object.
    /// </summary>
    public static void LoadGame()
    {
        uiSaveLoad obj = create();
        if (obj != null)
        {
            obj._LoadGame();
        }
    }

    public static void DeleteGame()
    {
        uiSaveLoad obj = create();
        if (obj != null)
        {
            obj._DeleteGame();
        }
    }

    /// <summary>
    /// Minimum display time of 1.25 seconds overall, since both loops count down. Done after 0.5 s:
    /// it waits 0.75 s more. Done after 2 s: the second loop is skipped.
    /// </summary>
    private IEnumerator SystemSaveCoroutine()
    {
        float time = 1.25f ;

		uiMsgbox msgbox = uiMsgbox.Create( dbCore.GetStrSystem(30), uiMsgbox.CreateFlag.Non ) ;

        while( !m_isSystemSaveDone )
        {
            time -= Time.deltaTime;
            yield return null;
        }
        while(time > 0)
        {
            time -= Time.deltaTime;
            yield return null;
        }

		msgbox.Close() ;
        
        yield return null;
        deleteMyself();
    }
    public static void SystemSave()
    {
        m_isSystemSaveDone = false;
        m_isSystemSaveError = false;
		uiSaveLoad obj = create();
        if (obj != null)
        {
            obj._SystemSave();
            obj.StartCoroutine(obj.SystemSaveCoroutine());
        }
    }

    /// <summary>
    /// Same timing as SystemSaveCoroutine. Config and key config are then applied whatever the
    /// error flag says.
    /// </summary>
    private IEnumerator SystemLoadCoroutine()
    {
        float time = 1.25f ;

		uiMsgbox msgbox = uiMsgbox.Create( dbCore.GetStrSystem(31), uiMsgbox.CreateFlag.Non ) ;

        while( !m_isSystemLoadDone )
        {
            time -= Time.deltaTime;
            yield return null;
        }
        while(time > 0)
        {
            time -= Time.deltaTime;
            yield return null;
        }
        
        // 適応処理
        dbSavedata.ApplyConfig();
        dbSavedata.ApplyKeyConfig();
        // 適応処理終了

		msgbox.Close() ;
        
        yield return null;
        deleteMyself();
    }
    public static void SystemLoad()
    {
        m_isSystemLoadDone = false;
        m_isSystemLoadError = false;
        uiSaveLoad obj = create();
        if (obj != null)
        {
            obj._SystemLoad();
            obj.StartCoroutine(obj.SystemLoadCoroutine());
        }
    }

    /// <summary>
    /// Runs the exist, broken and count checks one frame apart, waiting on isBusy for the count,
    /// and stores the results in statics for the getters below.
    /// </summary>
    private IEnumerator CheckSaveCoroutine()
    {
        m_isSystemExist = m_SaveGame.StartSystemExist();
        yield return null;
        m_isSystemBroken = m_SaveGame.StartSystemBroken();
        yield return null;
        m_SaveGame.StartCheckSaveDataCount();
        while( m_SaveGame.isBusy() )
        {
            yield return null;
        }
        m_ExistSaveDataCount = m_SaveGame.GetExistSaveDataCount();
        yield return null;
        deleteMyself();
    }
    public static void CheckSave()
    {
        uiSaveLoad obj = create();
        if (obj != null)
        {
            obj._CheckSave();
            obj.StartCoroutine(obj.CheckSaveCoroutine());
        }
    }
    /// <summary>
    /// Reflects the last CheckSave; it is false before any check has run.
    /// </summary>
    public static bool isExistGame()
    {
        return (0 < m_ExistSaveDataCount) ? true : false;
    }
    public static bool isSystemExist()
    {
        return m_isSystemExist;
    }
    public static bool isSystemBroken()
    {
        return m_isSystemBroken;
    }
    public static bool isSystemSaveError()
    {
        return m_isSystemSaveError;
    }
    public static bool isSystemLoadError()
    {
        return m_isSystemLoadError;
    }
    public static bool isRun()
    {
        return m_isRun;
    }
    public static bool isCompleteLoaded()
    {
        return m_isCompleteLoaded;
    }
    /// <summary>
    /// Clears the completion flag set by FinallyLoadCallback.
    /// </summary>
    public static void SetLoadFinish()
    {
        m_isCompleteLoaded = false;
    }

	public static void dbgBlockingLoadGame()
	{
		uiSaveLoad obj = create();
		if (obj != null)
		{
			obj._dbgBlockingLoadGame();
		}
	}
	
	/// <summary>
	/// Used by uiSaveLoadDefUI.OpenCoroutine to reach the sysSaveGame of the current operation.
	/// </summary>
	public static sysSaveGame getObj()
	{
		return m_obj.GetComponentInChildren<sysSaveGame>() ;
	}

	/// <summary>
	/// Registers the prefab path that create() later fetches and deleteMyself returns.
	/// </summary>
	public static void CreatePool()
	{
		GamePool.EntryObject( GamePool.Type.UI, prefName() ) ;
	}
}
