using UnityEngine;

/// <summary>
/// 汎用処理.
/// </summary>
public class sysUtility
{
	/// <summary>
	/// 複製(名前はプレハブのまま. "(Clone)" を付けない).
	/// </summary>
	public static Object Instantiate( Object original )
	{
		Object obj = Object.Instantiate( original );
		obj.name = original.name;
		return obj;
	}

	/// <summary>
	/// アクティブ状態を反転する.
	/// </summary>
	public static void ToggleActive( GameObject obj )
	{
		obj.SetActive( !obj.activeSelf );
	}

	/// <summary>
	/// 半角(ASCII)文字か.
	/// </summary>
	public static bool isAscii( char c )
	{
		return c < 0x80;
	}

	/// <summary>
	/// テキストを1行で並べたときの幅(全角は fontSize, 半角はその半分).
	/// </summary>
	public static float GetTextPreferredWidth( UnityEngine.UI.Text text )
	{
		float width = 0f;
		foreach( char c in text.text ) width += isAscii( c ) ? text.fontSize * 0.5f : text.fontSize;
		return width;
	}

	/// <summary>
	/// テキストの高さ(行数 x fontSize).
	/// </summary>
	public static float GetTextPreferredHeightFixed( UnityEngine.UI.Text text )
	{
		return ( text.text.Split( '\n' ).Length ) * text.fontSize;
	}

	/// <summary>
	/// 表示幅(半角1, 全角2)が bytes になるまで空白を足す.
	/// </summary>
	public static string PaddingInBytes( string str, int bytes )
	{
		int width = 0;
		foreach( char c in str ) width += isAscii( c ) ? 1 : 2;
		return str + new string( ' ', Mathf.Max( bytes - width, 0 ) );
	}

	/// <summary>
	/// ヒエラルキー上のパス("Root/a/b").
	/// </summary>
	public static string GetHierarchyPath( GameObject obj )
	{
		string path = obj.name;
		for( Transform t = obj.transform.parent; t != null; t = t.parent ) path = t.name + "/" + path;
		return path;
	}
}
