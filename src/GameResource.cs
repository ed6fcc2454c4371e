/*
 * Loads shared UI sprites from paths built from a prefix and a number padded to three digits, and
 * counts shake-line frames by probing those paths upward from zero.
 */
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

	/// <summary>
	/// 集中線(番号は 0 から getShakeLineMax 未満).
	/// </summary>
	public static Sprite getShakeLine( int number )
	{
		return GameResources.Load<Sprite>( "ui/effect/ShakeLine_" + number.ToString( "D3" ) );
	}

	/// <summary>
	/// 集中線のコマ数(データにある分だけ).
	/// </summary>
	public static int getShakeLineMax()
	{
		int count = 0;
		// Counting stops at the first missing frame: with 000 and 001 present and 002 absent the
		// result is 2, and any later frames go uncounted.
		while( GameResources.CheckPath( "ui/effect/ShakeLine_" + count.ToString( "D3" ) ) )
		{
			count++;
		}
		return count;
	}

	/// <summary>
	/// 共通ウィンドウのカーソル(2枚重ねで回す).
	/// </summary>
	public static Sprite getCommonWindow_Cursor1()
	{
		return GameResources.Load<Sprite>( "ui/common/cursor_1" );
	}

	public static Sprite getCommonWindow_Cursor2()
	{
		return GameResources.Load<Sprite>( "ui/common/cursor_2" );
	}
}
