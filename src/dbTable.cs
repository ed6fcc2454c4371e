/*
 * Decodes a UTF-8 byte array into rows of tab-separated columns, skipping empty lines and lines
 * starting with #. ParseStrings builds on Parse to map each row's integer first column to its
 * second column.
 */
using System.Collections.Generic;
using System.Text;

/// <summary>
/// データテーブル(タブ区切りテキスト, 1行1レコード)の読み込み.
/// 空行と # で始まる行は読み飛ばす. "\n" は改行になる.
/// </summary>
public class dbTable
{
	public static List<string[]> Parse( byte[] bytes )
	{
		List<string[]> rows = new List<string[]>();
		// Null bytes give an empty list, so a missing file yields no rows.
		if( bytes == null ) return rows;

		foreach( string line in Encoding.UTF8.GetString( bytes ).Split( '\n' ) )
		{
			// Trimming \r lets files with CRLF line ends parse the same as LF files.
			string l = line.TrimEnd( '\r' );
			if( l.Length == 0 || l[0] == '#' ) continue;
			string[] cols = l.Split( '\t' );
			for( int i = 0; i < cols.Length; ++i ) cols[i] = cols[i].Replace( "\\n", "\n" );
			rows.Add( cols );
		}
		return rows;
	}

	/// <summary>
	/// id(1列目) -> 文字列(2列目) の表にする.
	/// </summary>
	public static Dictionary<int, string> ParseStrings( byte[] bytes )
	{
		Dictionary<int, string> table = new Dictionary<int, string>();
		foreach( string[] cols in Parse( bytes ) )
		{
			// A row with one column maps to an empty string. A duplicate id keeps the later row,
			// and a non-integer first column throws.
			table[ int.Parse( cols[0] ) ] = cols.Length > 1 ? cols[1] : string.Empty;
		}
		return table;
	}
}
