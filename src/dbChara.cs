/*
 * Keeps every topic row in one flat list and answers each per-character query by filtering that
 * list again. The index given to the title and return-value getters is a position in that
 * character's filtered rows, in file order. Callers count from 0 up to HearListEnum.
 */
using System.Collections.Generic;

/// <summary>
/// キャラクターのデータベース: キャラクターごとの話題(聞ける話)の一覧.
/// 話題を選ぶと返り値の番号の聞くスクリプト(GameCore.GetHearScriptPath)が実行される.
/// </summary>
public class dbChara
{
	class Hear
	{
		public int charaID;
		public int returnData;
		public string title;
	}

	private static List<Hear> hears = new List<Hear>();

	/// <summary>
	/// charaID, 返り値(聞くスクリプトの番号), 話題名
	/// </summary>
	public static void SetHearData( List<string[]> rows )
	{
		// Each load replaces the whole list, so rows from an earlier load don't stay behind.
		hears = new List<Hear>();
		foreach( string[] cols in rows )
		{
			// Every row needs at least three columns, and the first two must be integers, or the
			// parse throws.
			hears.Add( new Hear() { charaID = int.Parse( cols[0] ), returnData = int.Parse( cols[1] ), title = cols[2] } );
		}
	}

	static List<Hear> HearList( int charaID )
	{
		return hears.FindAll( h => h.charaID == charaID );
	}

	/// <summary>
	/// キャラクターの話題の数.
	/// </summary>
	public static int HearListEnum( int charaID )
	{
		return HearList( charaID ).Count;
	}

	public static string HearListEnumGetTitleName( int charaID, int index )
	{
		return HearList( charaID )[ index ].title;
	}

	public static int HearListEnumGetReturnData( int charaID, int index )
	{
		return HearList( charaID )[ index ].returnData;
	}
}
