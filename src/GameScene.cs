/*
 * Switches between game parts behind a black fade, using the single instance stored by Initialize,
 * which must run before any fade or shift. A shift sets partShifting, fades to black over fadeTime
 * and then loads the target scene as the only scene. The flag stays set until the new part calls
 * PartShiftEnd. LoadLevelAdditive records scene names in a static set, so each scene is added at
 * most once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// シーン(パート)の切り替えと画面フェード. GameCommon の下に置く.
/// </summary>
public class GameScene : MonoBehaviour
{
	private static GameScene mine;
	private static HashSet<string> loadedScenes = new HashSet<string>();
	private static bool partShifting;
	private CanvasGroup fade;

	public void Initialize()
	{
		mine = this;

		// 画面全体を覆う黒. 起動時は黒から始まる
		Transform fadeObj = transform.Find( "Fade" );
		fadeObj.GetComponent<UnityEngine.UI.Image>().color = Color.black;
		fade = fadeObj.GetComponent<CanvasGroup>();
		// Starts fully opaque, so the screen stays black until ScreenFadeEnd is called.
		fade.alpha = 1f;
	}

	/// <summary>
	/// シーンを追加で読み込む(1シーンにつき1回だけ).
	/// </summary>
	public static void LoadLevelAdditive( string sceneName )
	{
		// Add returns false for a name already in the set, and the shown code never removes names.
		if( loadedScenes.Add( sceneName ) )
		{
			SceneManager.LoadScene( sceneName, LoadSceneMode.Additive );
		}
	}

	/// <summary>
	/// 黒へフェードアウト.
	/// </summary>
	public static void ScreenFadeStart( float time )
	{
		// Kills any unfinished fade first, so two tweens do not fight over the same alpha.
		mine.fade.DOKill();
		mine.fade.DOFade( 1f, time );
	}

	/// <summary>
	/// 黒からフェードイン.
	/// </summary>
	public static void ScreenFadeEnd( float time )
	{
		mine.fade.DOKill();
		mine.fade.DOFade( 0f, time );
	}

	public static void shiftTitle( float fadeTime )
	{
		Shift( "title", fadeTime );
	}

	/// <summary>
	/// ワールドマップへ.
	/// </summary>
	public static void shiftWorld( float fadeTime )
	{
		Shift( "world", fadeTime );
	}

	/// <summary>
	/// エリア(クエスト)へ. 今いるエリアとして保存する.
	/// </summary>
	public static void shiftQuest( int areaID, float fadeTime )
	{
		// The area is saved before the fade starts.
		dbSavedata.SetSaveAreaID( areaID );
		Shift( "quest", fadeTime );
	}

	/// <summary>
	/// 移動先のパートが PartShiftEnd() を呼ぶまで切り替え中.
	/// </summary>
	public static bool isPartShifting()
	{
		return partShifting;
	}

	public static void PartShiftEnd()
	{
		partShifting = false;
	}

	static void Shift( string sceneName, float fadeTime )
	{
		partShifting = true;
		mine.StartCoroutine( mine.ShiftCoroutine( sceneName, fadeTime ) );
	}

	IEnumerator ShiftCoroutine( string sceneName, float fadeTime )
	{
		ScreenFadeStart( fadeTime );
		// The scene loads only after the fade time has passed, so the new scene appears behind a
		// black screen.
		yield return new WaitForSeconds( fadeTime );
		SceneManager.LoadScene( sceneName );
	}
}
