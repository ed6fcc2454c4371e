/*
 * Holds area rows and starting character placements parsed from string columns. SetData replaces
 * the area list, and lookups by id or locator scan it in order, returning the first match. When
 * nothing matches, a lookup returns -1 or an empty string.
 */
using System.Collections.Generic;

/// <summary>
/// エリアのデータベース: ワールドマップのロケーター(松江 1～29, 出雲 30～)とエリアIDの対応、名前、並び順.
/// </summary>
public class dbArea
{
	/// <summary>
	/// An area that isn't found gives locator -1, which also passes the &lt;= 29 test in
	/// WorldNowAreaIsMatsue.
	/// </summary>
	private const int MATSUE_LOCATOR_MAX = 29;

	class Area
	{
		public int locator;
		public int id;
		public string name;
		public string sortKey;
		public bool open;	// ゲーム開始時から開いている
		public string noTopic;	// 聞けることがないときの文言(無ければ空)
		public string noItem;	// 見せるアイテムがないときの文言(無ければ空)
	}

	private static List<Area> areas = new List<Area>();
	private static List<dbSavedata.AreaChara> areaCharas = new List<dbSavedata.AreaChara>();

	/// <summary>
	/// locator, areaID, name, sortKey, open(1/0) [, no-topic text, no-item text]
	/// </summary>
	public static void SetData( List<string[]> rows )
	{
		areas = new List<Area>();
		foreach( string[] cols in rows )
		{
			// Example: the row "3,12,Name,a,1" gives locator 3, id 12 and open true, with empty
			// texts. Fewer than five columns throws IndexOutOfRangeException, and a non-numeric id
			// throws FormatException.
			areas.Add( new Area() {
				locator = int.Parse( cols[0] ),
				id = int.Parse( cols[1] ),
				name = cols[2],
				sortKey = cols[3],
				open = cols[4] == "1",
				noTopic = cols.Length > 5 ? cols[5] : string.Empty,
				noItem = cols.Length > 6 ? cols[6] : string.Empty,
			} );
		}
	}

	static Area Find( int areaID )
	{
		// For duplicate ids, List.Find returns the first row.
		return areas.Find( a => a.id == areaID );
	}

	/// <summary>
	/// ロケーターのエリアID(無ければ -1).
	/// </summary>
	public static int SearchAreaID_ByWldLocatorID( int locator )
	{
		Area area = areas.Find( a => a.locator == locator );
		return area != null ? area.id : -1;
	}

	/// <summary>
	/// 今いるエリアのロケーター(無ければ -1).
	/// </summary>
	public static int SearchWldLocatorID_ByNowAreaID()
	{
		Area area = Find( dbSavedata.GetSaveAreaID() );
		return area != null ? area.locator : -1;
	}

	public static bool WorldNowAreaIsMatsue()
	{
		return SearchWldLocatorID_ByNowAreaID() <= MATSUE_LOCATOR_MAX;
	}

	public static string GetName( int areaID )
	{
		Area area = Find( areaID );
		return area != null ? area.name : string.Empty;
	}

	public static string GetNoTopicText( int areaID )
	{
		Area area = Find( areaID );
		return area != null ? area.noTopic : string.Empty;
	}

	public static string GetNoItemText( int areaID )
	{
		Area area = Find( areaID );
		return area != null ? area.noItem : string.Empty;
	}

	public static string GetSortKey( int areaID )
	{
		Area area = Find( areaID );
		return area != null ? area.sortKey : string.Empty;
	}

	public static List<int> GetStartOpenAreas()
	{
		// Ids come back in row order.
		return areas.FindAll( a => a.open ).ConvertAll( a => a.id );
	}

	/// <summary>
	/// エリアのキャラクター配置: areaID, charaID, name, inside image, bg image, disp(1/0)
	/// </summary>
	public static void SetCharaData( List<string[]> rows )
	{
		// Each row needs six columns; only "1" counts as displayed.
		areaCharas = rows.ConvertAll( cols => new dbSavedata.AreaChara() {
			areaID = int.Parse( cols[0] ),
			CharaID = int.Parse( cols[1] ),
			EntryName = cols[2],
			coma_inside_image = cols[3],
			coma_bg_image = cols[4],
			coma_isDisp = cols[5] == "1",
		} );
	}

	/// <summary>
	/// ゲーム開始時のキャラクター配置(セーブデータに写す).
	/// </summary>
	public static List<dbSavedata.AreaChara> GetStartAreaCharas()
	{
		// Returns the stored list itself, so a caller that changes it changes this data.
		return areaCharas;
	}
}
