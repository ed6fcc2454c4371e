/*
 * Start runs as a coroutine and first waits for the common systems. The ready flag makes Update
 * ignore Back until setup has finished and while a script runs. Clearing the flag on the first
 * press makes the exit happen only once.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// クエスト(エリア)画面. 共通システムを待ってフェードインし、エリア名の帯と背景の六角形を出し、エリアのスクリプト(quest/エリアID)があれば始め、
/// キャンセルで帯と六角形を閉じてワールドマップに戻る.
/// </summary>
public class qsMain : MonoBehaviour
{
	private static string lookPointName = string.Empty;
	private bool ready;
	private qsPlaceName placeName;
	private qsUgoBackGroup ugo;

	/// <summary>
	/// クリックで選ばれた地点の名前.
	/// </summary>
	public static string getLookPointName()
	{
		return lookPointName;
	}

	IEnumerator Start()
	{
		GameCommon.CreateSceneAuto();
		while( !GameCommon.isInitialized() ) yield return null;
		GameScene.ScreenFadeEnd( 0.5f );
		GameScene.PartShiftEnd();

		// エリア名の帯と背景の六角形(帯の Start の後で)
		yield return null;
		placeName = FindObjectOfType<qsPlaceName>();
		if( placeName != null ) placeName.Open( dbArea.GetName( dbSavedata.GetSaveAreaID() ) );
		ugo = FindObjectOfType<qsUgoBackGroup>();
		if( ugo != null ) ugo.OpenEffect();

		// エリアのスクリプトがあれば始める
		string script = "quest/" + dbSavedata.GetSaveAreaID();
		// The script starts only if a resource exists at that path, so areas without a quest
		// script open with nothing running.
		if( GameResources.CheckPath( GameCore.CreateScriptPath( script ) ) )
		{
			AdvEngineMain.StartScript( script );
		}
		ready = true;
	}

	void Update()
	{
		if( ready && !AdvEngineMain.isScriptRun() && sysInput.Trg( GameKey.Back ) )
		{
			// Cleared first, so later frames don't repeat the cancel sound or the shift to the
			// world map.
			ready = false;
			GameSound.PlaySystemSE( "cancel" );
			if( placeName != null ) placeName.Close();
			if( ugo != null ) ugo.CloseEffect();
			GameScene.shiftWorld( 0.25f );
		}
	}

	/// <summary>
	/// 画面まわりの演出(ScreenAroundEffect)を止める/動かす. 無ければ何もしない.
	/// </summary>
	public static void PauseScreenAroundEffect( bool pause )
	{
		// Finds the first active effect in the scene, if there is one.
		ScreenAroundEffect effect = FindObjectOfType<ScreenAroundEffect>();
		if( effect != null ) effect.Pause( pause );
	}
}
