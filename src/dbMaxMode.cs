/*
 * Keeps one parsed record per MAX mode id, filled from a tab table by SetData. The getters read
 * that record by id and throw for an id that was not loaded. Per-level values are indexed from 0.
 * Per-lap values go through Lap, which clamps the lap number, so laps past the end of a list reuse
 * its last entry.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// MAXモードのデータベース(モードごと). dbCore が読み込む.
/// 周回ごとの値は周回番号(0から)で引き、表に無い後の周回は最後の値を使う.
/// </summary>
public class dbMaxMode
{
	class Mode
	{
		public int belt;			// 帯の段階(0 = 帯なし)
		public int chara;			// 立ち絵の番号(ui/maxmode/ui_max_chara_000)
		public int lapMax;			// 周回数
		public int succeed;			// 正解のレベル(1から)
		public int levelMax;		// レベルの数
		public float[] percents;	// レベル1～4のゲージの割合(100で半周)
		public string[] names;		// レベル1～5の名前
		public float[] speeds;		// 周回ごとのゲージの速さ
		public int[] lapLevels;		// 周回ごとのゲージのレベル数
		public int[] level5Laps;	// レベル5だけの周回
		public string image;		// レベル文字の画像のパス(後ろに 1～5 が付く)
		public string question;
	}

	/// <summary>
	/// Replaced as a whole by SetData. Until then it is empty.
	/// </summary>
	private static Dictionary<int, Mode> modes = new Dictionary<int, Mode>();

	/// <summary>
	/// id, 帯, 立ち絵, 周回数, 正解, レベル数, 割合(4), 名前(5), 速さ, レベル数(周回ごと), レベル5の周回(- = なし), 画像, 問題. 複数の値は "," 区切り.
	/// </summary>
	public static void SetData( List<string[]> rows )
	{
		modes = new Dictionary<int, Mode>();
		foreach( string[] c in rows )
		{
			// The row is keyed by its first column, so a later row with the same id overwrites an
			// earlier one. The comma lists are split as they stand. A "-" in column 10 gives an
			// empty list of level-5 laps, so isLevel5Mode is false for every lap.
			modes[ int.Parse( c[0] ) ] = new Mode() {
				belt = int.Parse( c[1] ), chara = int.Parse( c[2] ), lapMax = int.Parse( c[3] ), succeed = int.Parse( c[4] ), levelMax = int.Parse( c[5] ),
				percents = System.Array.ConvertAll( c[6].Split( ',' ), float.Parse ), names = c[7].Split( ',' ),
				speeds = System.Array.ConvertAll( c[8].Split( ',' ), float.Parse ), lapLevels = System.Array.ConvertAll( c[9].Split( ',' ), int.Parse ),
				level5Laps = c[10] == "-" ? new int[0] : System.Array.ConvertAll( c[10].Split( ',' ), int.Parse ), image = c[11], question = c[12],
			};
		}
	}

	/// <summary>
	/// Clamps the lap into the array's range. For example, with speeds {1.0, 1.5}, lap 0 gives 1.0,
	/// and lap 1 or lap 5 gives 1.5; a negative lap gives the first value. The array needs at least
	/// one element.
	/// </summary>
	static T Lap<T>( T[] values, int lap )
	{
		return values[ Mathf.Clamp( lap, 0, values.Length - 1 ) ];
	}

	public static int GetBeltNo( int id )						{ return modes[id].belt; }
	public static int GetCharaImageNo( int id )					{ return modes[id].chara; }
	public static int GetLapMax( int id )						{ return modes[id].lapMax; }
	public static int GetSucceedLevel( int id )					{ return modes[id].succeed; }
	public static int GetLevelMax( int id )						{ return modes[id].levelMax; }
	/// <summary>
	/// The level is a 0-based index into the four percentages, so the valid levels here are 0 to 3.
	/// </summary>
	public static float GetLevelPercent( int id, int level )	{ return modes[id].percents[level]; }
	public static string GetLevelString( int id, int level )	{ return modes[id].names[level]; }
	public static string GetQuestionStr( int id )				{ return modes[id].question; }
	/// <summary>
	/// The level is 0-based, but the file suffix is 1-based: level 0 appends "1" and level 4
	/// appends "5".
	/// </summary>
	public static string GetLoadImagePath( int id, int level )	{ return modes[id].image + ( level + 1 ); }
	public static float GetLapSpeed( int id, int lap )			{ return Lap( modes[id].speeds, lap ); }
	public static int GetLapLevelMax( int id, int lap )			{ return Lap( modes[id].lapLevels, lap ); }
	/// <summary>
	/// A lap counts as level-5 only if its exact number appears in the list; this check does not
	/// clamp.
	/// </summary>
	public static bool isLevel5Mode( int id, int lap )			{ return System.Array.IndexOf( modes[id].level5Laps, lap ) >= 0; }
}
