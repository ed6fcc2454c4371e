using UnityEngine;

/// <summary>
/// セーブ処理のコンポーネント. 保存先(ISaveGame)を毎フレーム進め、一覧画面(uiSaveLoadDefUI)とやり取りする.
/// システムセーブ・ロードは終わると完了コールバックを呼ぶ. 一覧の操作は一覧画面が閉じる(Close)ときに呼ぶ.
/// </summary>
public class sysSaveGame : MonoBehaviour
{
	private sysSaveGameFile m_File = new sysSaveGameFile();
	/// <summary>
	/// The same file object seen through ISaveGame. The list queries below use the sysSaveGameFile
	/// members directly.
	/// </summary>
	private ISaveGame m_Impl { get { return m_File; } }
	private CB_SAVEGAME_SAVE m_cbSave;
	private CB_SAVEGAME_LOAD m_cbLoad;
	private CB_SAVEGAME_FINALLY m_cbFinally;
	/// <summary>
	/// Starts at the top of the list until SetListFocusPos changes it.
	/// </summary>
	private sysSaveGameDefault.FocusPosMode m_FocusPosMode = sysSaveGameDefault.FocusPosMode.Top;
	private int m_FocusPos;
	private bool m_SystemRun;
	private bool m_Canceled;

	public void Initialize( CB_INIT_PARAMS cbInit )
	{
		SAVE_DATA_INITPARAMS param = new SAVE_DATA_INITPARAMS();
		// The caller fills the parameters through the ref argument before they are passed on.
		cbInit( ref param );
		m_Impl.InternalInitialize( param );
	}

	/// <summary>
	/// -1: 先頭, -2: 最新のセーブ, 0以上: そのスロット.
	/// </summary>
	public void SetListFocusPos( int pos )
	{
		// For example, -2 gives Latest with position 0, and 3 gives SpecificPos with position 3.
		// Any other negative value, such as -5, falls to SpecificPos with position 0.
		m_FocusPosMode = pos == -1 ? sysSaveGameDefault.FocusPosMode.Top
					   : pos == -2 ? sysSaveGameDefault.FocusPosMode.Latest
					   : sysSaveGameDefault.FocusPosMode.SpecificPos;
		m_FocusPos = Mathf.Max( pos, 0 );
		m_Impl.InternalSetListFocusPos( m_FocusPos );
	}

	public void SetSaveIconPath( string path )					{ m_Impl.InternalSetSaveIconPath( path ); }
	public void SetEmptyIconPath( string path )					{ m_Impl.InternalSetEmptyIconPath( path ); }
	public void SetSaveCallback( CB_SAVEGAME_SAVE cb )			{ m_cbSave = cb; }
	public void SetLoadCallback( CB_SAVEGAME_LOAD cb )			{ m_cbLoad = cb; }
	public void SetFinallyCallback( CB_SAVEGAME_FINALLY cb )	{ m_cbFinally = cb; }

	//-------------------------------------------------------------------------
	// 開始
	//-------------------------------------------------------------------------
	public void StartSaveGame()		{ StartList( uiSaveLoadDefUI.Mode.Save ); }
	public void StartLoadGame()		{ StartList( uiSaveLoadDefUI.Mode.Load ); }
	public void StartDeleteGame()	{ StartList( uiSaveLoadDefUI.Mode.Delete ); }

	void StartList( uiSaveLoadDefUI.Mode mode )
	{
		// Cleared for each list session, so a cancel from an earlier list does not carry over.
		m_Canceled = false;
		m_Impl.InternalListSaveSearch();
		// Searches the slot headers first, then opens the list screen; the screen can poll
		// isListSearchFinished.
		sysSaveGameDefault.Open( mode );
	}

	public void StartSystemSave()
	{
		// Update polls this flag and calls Finish once the implementation is no longer busy.
		m_SystemRun = true;
		m_Impl.InternalSystemSave( m_cbSave );
	}

	public void StartSystemLoad()
	{
		m_SystemRun = true;
		m_Impl.InternalSystemLoad( m_cbLoad );
	}

	public bool StartSystemExist()			{ return m_Impl.InternalSystemExist(); }
	public bool StartSystemBroken()			{ return m_Impl.InternalSystemBroken(); }
	public void StartCheckSaveDataCount()	{ m_Impl.InternalCheckSaveDataCount(); }
	public int GetExistSaveDataCount()		{ return m_Impl.InternalGetExistSaveDataCount(); }
	public bool isBusy()					{ return m_Impl.InternalIsBusy(); }

	public void dbgBlockingLoadGame( CB_SAVEGAME_LOAD cbLoad, CB_SAVEGAME_FINALLY cbFinally )
	{
		m_Impl.InternalBlockingLoad( cbLoad, cbFinally );
	}

	//-------------------------------------------------------------------------
	// 一覧画面から
	//-------------------------------------------------------------------------
	public bool isListSearchFinished()		{ return m_File.isListSearched() && !m_Impl.InternalIsBusy(); }
	public int getHeaderCount()				{ return m_File.GetSlotCount(); }
	/// <summary>
	/// A slot with no header, or null header bytes, counts as empty.
	/// </summary>
	public bool isHeaderExist( int slot )	{ return m_File.GetHeader( slot ) != null; }
	public byte[] getHeaderData( int slot )	{ return m_File.GetHeader( slot ); }
	public sysSaveGameDefault.FocusPosMode getFocusPosMode()	{ return m_FocusPosMode; }
	public int getFocusPos()				{ return m_FocusPos; }

	public void OnSaved( int slot )
	{
		// The chosen slot goes to the implementation as the list focus position before the save
		// starts. InternalSaveGame itself takes no slot.
		m_Impl.InternalSetListFocusPos( slot );
		m_Impl.InternalSaveGame( m_cbSave );
	}

	public void OnLoaded( int slot )
	{
		m_Impl.InternalSetListFocusPos( slot );
		m_Impl.InternalLoadGame( m_cbLoad );
	}

	public void OnDeleted( int slot )		{ m_File.DeleteSlot( slot ); }
	public void OnSystemSaveDeleted()		{ m_File.DeleteSystem(); }
	public void OnCanceled()				{ m_Canceled = true; }
	/// <summary>
	/// These done and error checks report on the operation that the last OnSaved or OnLoaded
	/// started.
	/// </summary>
	public bool isSaveLoadDone()			{ return !m_Impl.InternalIsBusy(); }
	public bool InternalIsError()			{ return m_Impl.InternalIsError(); }

	/// <summary>
	/// 一覧画面を閉じた.
	/// </summary>
	public void Close()
	{
		// A cancel counts whether the list screen reported it through OnCanceled or the
		// implementation reports it.
		Finish( m_Canceled || m_Impl.InternalIsCanceled() );
	}

	void Finish( bool canceled )
	{
		m_Impl.InternalFinalize();
		// The callback runs after InternalFinalize, with the cancel flag and the implementation's
		// error state at that point.
		if( m_cbFinally != null ) m_cbFinally( canceled, m_Impl.InternalIsError() );
		// The component removes itself after one operation, so each save or load session needs a
		// new sysSaveGame.
		Destroy( this );
	}

	void Update()
	{
		// Advances the implementation every frame, both for system operations and for operations
		// started from the list.
		m_Impl.InternalUpdate();
		if( m_SystemRun && !m_Impl.InternalIsBusy() )
		{
			m_SystemRun = false;
			// A system save or load ends here by itself, never as a cancel. List sessions end only
			// through Close.
			Finish( false );
		}
	}

	/// <summary>
	/// 使い終わったプールのオブジェクトに残らない.
	/// </summary>
	void OnDisable()
	{
		Destroy( this );
	}
}
