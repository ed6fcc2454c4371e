/*
 * Starts nine asynchronous file loads through GameFs.LoadFile. Each callback parses its bytes with
 * dbTable and passes the result to the class that owns that table. Callers poll isInitialized
 * until every callback has run. String lookups return an empty string for an unknown id or for a
 * table that is not loaded yet.
 */
using System.Collections.Generic;

/// <summary>
/// システム・メニュー文字列のデータベース.
/// Initialize() で文字列と各データベース(dbScripterText, dbArea, dbEvent)を読み込み、
/// 読み込み完了で isInitialized() が true になる.
/// </summary>
public class dbCore
{
	private static Dictionary<int, string> strSystem;
	private static Dictionary<int, string> strMenu;
	/// <summary>
	/// -1 keeps isInitialized false before Initialize is called, and zero can only be reached by
	/// counting down from Initialize.
	/// </summary>
	private static int loadCount = -1;

	public static void Initialize()
	{
		// 9 matches the number of LoadFile calls below. Each callback decrements the count once,
		// so the count reaches 0 only after all nine have run, in whatever order they finish.
		loadCount = 9;
		string dir = GameCore.getGameBase() + "/system/string/";
		GameFs.LoadFile( ( bytes, objects ) => { strSystem = dbTable.ParseStrings( bytes ); loadCount--; }, dir + "system" );
		GameFs.LoadFile( ( bytes, objects ) => { strMenu = dbTable.ParseStrings( bytes ); loadCount--; }, dir + "menu" );
		GameFs.LoadFile( ( bytes, objects ) => { dbScripterText.SetData( dbTable.ParseStrings( bytes ) ); loadCount--; }, dir + "scripter" );
		// The area and areachara tables go through Parse and keep all their columns. The string
		// tables go through ParseStrings and keep only id and text.
		GameFs.LoadFile( ( bytes, objects ) => { dbArea.SetData( dbTable.Parse( bytes ) ); loadCount--; }, GameCore.getGameBase() + "/system/area" );
		GameFs.LoadFile( ( bytes, objects ) => { dbEvent.SetData( dbTable.ParseStrings( bytes ) ); loadCount--; }, GameCore.getGameBase() + "/system/event" );
		GameFs.LoadFile( ( bytes, objects ) => { dbArea.SetCharaData( dbTable.Parse( bytes ) ); loadCount--; }, GameCore.getGameBase() + "/system/areachara" );
		GameFs.LoadFile( ( bytes, objects ) => { dbChara.SetHearData( dbTable.Parse( bytes ) ); loadCount--; }, GameCore.getGameBase() + "/system/hear" );
		GameFs.LoadFile( ( bytes, objects ) => { dbSavedata.SetItemData( dbTable.Parse( bytes ) ); loadCount--; }, GameCore.getGameBase() + "/system/item" );
		GameFs.LoadFile( ( bytes, objects ) => { dbMaxMode.SetData( dbTable.Parse( bytes ) ); loadCount--; }, GameCore.getGameBase() + "/system/maxmode" );
	}

	public static bool isInitialized()
	{
		return loadCount == 0;
	}

	static string Get( Dictionary<int, string> table, int id )
	{
		string str;
		// A null table means its file has not loaded yet. Like a missing id, it gives an empty
		// string instead of throwing.
		return ( table != null && table.TryGetValue( id, out str ) ) ? str : string.Empty;
	}

	public static string GetStrSystem( int id )
	{
		return Get( strSystem, id );
	}

	public static string GetStrMenu( int id )
	{
		return Get( strMenu, id );
	}
}

/// <summary>
/// システム文字列の名前付きID.
/// </summary>
public class DB_SYSTEM
{
	/// <summary>
	/// A named id for GetStrSystem.
	/// </summary>
	public const int SKIPCONFIRMATION = 81;	// ムービースキップ確認
}

/// <summary>
/// スクリプター用テキスト(dbCore が読み込む).
/// </summary>
public class dbScripterText
{
	/// <summary>
	/// Starts as an empty dictionary, so lookups before the scripter file arrives return an empty
	/// string. SetData swaps in the loaded dictionary as a whole.
	/// </summary>
	private static Dictionary<int, string> text = new Dictionary<int, string>();

	public static void SetData( Dictionary<int, string> data )
	{
		text = data;
	}

	public static string GetText( int id )
	{
		string str;
		return text.TryGetValue( id, out str ) ? str : string.Empty;
	}
}
