using UnityEngine;

/// <summary>
/// 共通で使う画像.
/// </summary>
public class GameResource
{
	/// <summary>
	/// セーブアイコン(番号は uiSaveLoad.getGameSaveIconNumber).
	/// </summary>
	public static Sprite getSaveIcon( int number )
	{
		return GameResources.Load<Sprite>( "ui/saveload/SaveIcon_" + number.ToString( "D3" ) );
	}
}
