/*
 * Stores the system data and each save slot as a file through BraraVo.Data.Binary, behind the
 * ISaveGame calls. Most public calls only store a callback and record a pending job. The next
 * InternalUpdate runs that job, turns any exception into the error flag and clears the job, which
 * is what InternalIsBusy reports. m_FocusPos picks the slot that Save and Load use. m_Headers
 * caches each slot's header for the list screen and is refreshed by ListSearch, Save and
 * DeleteSlot. Each file holds a 4-byte hash followed by the payload.
 */
using UnityEngine;
using System;

/// <summary>
/// セーブの保存先: Application.persistentDataPath の下のファイル.
/// システムデータ1つとスロット(SAVE_DATA_INITPARAMS.SlotCount 個). 処理は InternalUpdate で1フレーム後に行う.
/// ファイル = ハッシュ(4バイト) + データ. ハッシュが合わなければ壊れている.
/// </summary>
internal class sysSaveGameFile : ISaveGame
{
	private const string SYSTEM_NAME = "save/system";

	enum Job
	{
		None,
		ListSearch,
		Save,
		Load,
		SystemSave,
		SystemLoad,
		CheckCount,
	}

	private BraraVo.Data.Binary m_File = new BraraVo.Data.Binary();
	private int m_SlotCount;
	private int m_FocusPos;
	private byte[][] m_Headers;
	private int m_ExistCount;
	private bool m_Searched;
	private Job m_Job;
	private bool m_Error;
	private CB_SAVEGAME_SAVE m_cbSave;
	private CB_SAVEGAME_LOAD m_cbLoad;

	static string SlotName( int slot )	{ return "save/slot" + slot.ToString( "D2" ); }

	/// <summary>
	/// 32-bit FNV-1a over bytes[offset..end], using its standard offset basis and prime. The
	/// multiply is meant to wrap around in uint.
	/// </summary>
	static uint Hash( byte[] bytes, int offset )
	{
		uint hash = 2166136261;
		for( int i = offset; i < bytes.Length; ++i ) hash = ( hash ^ bytes[i] ) * 16777619;
		return hash;
	}

	void Write( string name, byte[] data )
	{
		// The file buffer is 4 bytes longer than the payload. For example, a 10-byte payload
		// becomes a 14-byte file. The hash covers only the payload at offset 4 and is written into
		// bytes 0-3 in BitConverter (machine) byte order.
		byte[] bytes = new byte[ data.Length + 4 ];
		data.CopyTo( bytes, 4 );
		BitConverter.GetBytes( Hash( bytes, 4 ) ).CopyTo( bytes, 0 );
		m_File.SaveBinary( name, bytes );
	}

	/// <summary>
	/// 無い・壊れているときは null.
	/// </summary>
	byte[] Read( string name )
	{
		if( !m_File.isExist( name ) ) return null;
		byte[] bytes = m_File.LoadBinary( name );
		// A file shorter than 4 bytes, or one whose stored hash differs from the hash of the rest,
		// is treated as broken. A 4-byte file with a matching hash gives an empty array, not null.
		if( bytes.Length < 4 || BitConverter.ToUInt32( bytes, 0 ) != Hash( bytes, 4 ) ) return null;
		byte[] data = new byte[ bytes.Length - 4 ];
		Array.Copy( bytes, 4, data, 0, data.Length );
		return data;
	}

	/// <summary>
	/// Only records the job. Nothing touches the files until InternalUpdate, and a second call
	/// before then replaces the pending job.
	/// </summary>
	void Start( Job job )
	{
		m_Job = job;
		m_Error = false;
	}

	//-------------------------------------------------------------------------
	// ISaveGame
	//-------------------------------------------------------------------------
	public void InternalInitialize( SAVE_DATA_INITPARAMS initParams )
	{
		m_SlotCount = initParams.SlotCount;
		// Slots are indexed 0 to SlotCount-1. Headers stay null until a list search or a save
		// fills them.
		m_Headers = new byte[ m_SlotCount ][];
	}

	public void InternalFinalize()
	{
		m_Job = Job.None;
	}

	public bool InternalUpdate()
	{
		// Returns false when there was nothing to do and true after a job ran, whether or not it
		// failed.
		if( m_Job == Job.None ) return false;
		try
		{
			Run( m_Job );
		}
		catch( Exception ex )
		{
			Debug.LogError( "save: " + ex.Message );
			m_Error = true;
		}
		// The job is cleared even after an exception, so busy always ends after one update.
		m_Job = Job.None;
		return true;
	}

	void Run( Job job )
	{
		// The save callback receives the focused slot in info. Both structs are passed by ref, so
		// the callback can change them.
		SAVE_INFO info = new SAVE_INFO() { slotId = m_FocusPos };
		SAVE_DATA_PARAMS param = new SAVE_DATA_PARAMS();
		switch( job )
		{
		case Job.ListSearch:
			for( int i = 0; i < m_SlotCount; ++i )
			{
				// A null header marks an empty slot in the list.
				m_Headers[i] = m_File.isExist( SlotName( i ) ) ? m_File.LoadHeaderBinary( SlotName( i ) ) : null;
			}
			m_Searched = true;
			break;
		case Job.Save:
			Write( SlotName( m_FocusPos ), m_cbSave( ref info, ref param ) );
			// The header is read back from the file just written, so the list shows the new save
			// without another search.
			m_Headers[ m_FocusPos ] = m_File.LoadHeaderBinary( SlotName( m_FocusPos ) );
			break;
		case Job.Load:
			byte[] slot = Read( SlotName( m_FocusPos ) );
			// Load fails both when the file is missing or broken and when the callback rejects the
			// data.
			m_Error = slot == null || !m_cbLoad( slot );
			break;
		case Job.SystemSave:
			Write( SYSTEM_NAME, m_cbSave( ref info, ref param ) );
			break;
		case Job.SystemLoad:
			byte[] system = Read( SYSTEM_NAME );
			m_Error = system == null || !m_cbLoad( system );
			break;
		case Job.CheckCount:
			// Counts slot files that exist without checking their hashes, so broken files are
			// counted too.
			m_ExistCount = 0;
			for( int i = 0; i < m_SlotCount; ++i )
			{
				if( m_File.isExist( SlotName( i ) ) ) m_ExistCount++;
			}
			break;
		}
	}

	public void InternalSetSaveIconPath( string path )	{ }
	public void InternalSetEmptyIconPath( string path )	{ }
	public void InternalSetListFocusPos( int focusPos )	{ m_FocusPos = focusPos; }
	public void InternalListSaveSearch()				{ Start( Job.ListSearch ); }
	public void InternalSaveGame( CB_SAVEGAME_SAVE cbSave )	{ m_cbSave = cbSave; Start( Job.Save ); }
	public void InternalLoadGame( CB_SAVEGAME_LOAD cbLoad )	{ m_cbLoad = cbLoad; Start( Job.Load ); }
	public void InternalCheckSaveDataCount()			{ Start( Job.CheckCount ); }
	public int InternalGetExistSaveDataCount()			{ return m_ExistCount; }
	public void InternalSystemSave( CB_SAVEGAME_SAVE cbSave )	{ m_cbSave = cbSave; Start( Job.SystemSave ); }
	public void InternalSystemLoad( CB_SAVEGAME_LOAD cbLoad )	{ m_cbLoad = cbLoad; Start( Job.SystemLoad ); }
	public bool InternalSystemExist()					{ return m_File.isExist( SYSTEM_NAME ); }
	/// <summary>
	/// Reads and hashes the whole system file synchronously, outside the job queue.
	/// </summary>
	public bool InternalSystemBroken()					{ return InternalSystemExist() && Read( SYSTEM_NAME ) == null; }
	public bool InternalIsBusy()						{ return m_Job != Job.None; }
	public bool InternalIsError()						{ return m_Error; }
	public bool InternalIsCanceled()					{ return false; }

	public void InternalBlockingLoad( CB_SAVEGAME_LOAD cbLoad, CB_SAVEGAME_FINALLY cbFinally )
	{
		m_cbLoad = cbLoad;
		Start( Job.Load );
		// Runs the load on the focused slot inside this call instead of waiting for the next
		// frame, then reports false and the error flag to cbFinally.
		InternalUpdate();
		cbFinally( false, m_Error );
	}

	//-------------------------------------------------------------------------
	// 一覧画面用
	//-------------------------------------------------------------------------
	public bool isListSearched()		{ return m_Searched; }
	public int GetSlotCount()			{ return m_SlotCount; }
	public byte[] GetHeader( int slot )	{ return m_Headers[ slot ]; }

	public void DeleteSlot( int slot )
	{
		// Clears the cached header as well, so the list shows the slot as empty without a new
		// search.
		m_File.DeleteBinary( SlotName( slot ) );
		m_Headers[ slot ] = null;
	}

	public void DeleteSystem()
	{
		m_File.DeleteBinary( SYSTEM_NAME );
	}
}
