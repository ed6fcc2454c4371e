/*
 * Keeps a progress-to-script table that SetData replaces whole, and looks it up with the current
 * story progress from save data.
 */
using System.Collections.Generic;

/// <summary>
/// イベントのデータベース: ストーリー進行度ごとに、ワールドマップに入ったとき強制で始めるスクリプト.
/// </summary>
public class dbEvent
{
	private static Dictionary<int, string> worldPartStart = new Dictionary<int, string>();

	/// <summary>
	/// progress, script
	/// </summary>
	public static void SetData( Dictionary<int, string> data )
	{
		worldPartStart = data;
	}

	/// <summary>
	/// 今の進行度で始めるスクリプト名(無ければ空).
	/// </summary>
	public static string GetWorldPartStartScript()
	{
		string script;
		// A progress with no entry yields an empty string.
		return worldPartStart.TryGetValue( dbSavedata.GetStoryProgress(), out script ) ? script : string.Empty;
	}
}
