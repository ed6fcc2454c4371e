using UnityEngine;

/// <summary>
/// テキスト表示の補助.
/// </summary>
public class sysUiText : MonoBehaviour
{
	/// <summary>
	/// リッチテキストのタグとして読まれないように "&lt;" を区切る.
	/// </summary>
	public static string EscapeStrToRichText( string text )
	{
		return text.Replace( "<", "<\u200B" );
	}

	/// <summary>
	/// 同じオブジェクトの Text に表示する.
	/// </summary>
	public void SetText( string text )
	{
		GetComponent<UnityEngine.UI.Text>().text = text;
	}
}
