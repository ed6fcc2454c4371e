/*
 * Handles one title-menu command, identified by its GameObject name. Up and down neighbours follow
 * cmdOrder among sibling objects. Decision starts the matching flow. Each flow opens its screen
 * and waits until its isRun turns false. A finished load or a new game ends the title and moves to
 * the world scene, and the other cases hand control back to the menu through CancelCmd.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

/// <summary>
/// タイトルのコマンド1つ(cmd_start, cmd_load, cmd_gallery, cmd_option, cmd_dl).
/// 上下の隣はメニューの並び順. 決定でそれぞれの画面へ進み、閉じたらメニューに戻る.
/// </summary>
public class titleCmd : MonoBehaviour
{
	private static readonly string[] cmdOrder = { "cmd_start", "cmd_load", "cmd_gallery", "cmd_option", "cmd_dl" };

	private titleMain m_Title
	{
		// Searches the scene on every access.
		get { return FindObjectOfType<titleMain>(); }
	}

	public void SelectOn()
	{
		// Kills the running scale tween first, so fast select and deselect don't fight each other.
		transform.DOKill();
		transform.DOScale( new Vector3( 1.1f, 1.1f, 1f ), 0.1f );
	}

	public void SelectOff()
	{
		transform.DOKill();
		transform.DOScale( Vector3.one, 0.1f );
	}

	/// <summary>
	/// 隣のコマンド. dir: 0 右, 1 左, 2 上, 3 下. 左右と端は無し(null).
	/// </summary>
	public GameObject GetNextCmd( int dir )
	{
		int index = System.Array.IndexOf( cmdOrder, name );
		// For example, cmd_gallery (index 2) gives cmd_load for up and cmd_option for down. Up
		// from cmd_start gives -1, which becomes null.
		int next = dir == 2 ? index - 1 : dir == 3 ? index + 1 : -1;
		if( index < 0 || next < 0 || next >= cmdOrder.Length || dir < 2 ) return null;
		Transform cmd = transform.parent.Find( cmdOrder[ next ] );
		return cmd != null ? cmd.gameObject : null;
	}

	public void Decision()
	{
		switch( name )
		{
		case "cmd_start":	StartGame();						break;
		case "cmd_load":	StartCoroutine( LoadFlow() );		break;
		case "cmd_gallery":	StartCoroutine( GalleryFlow() );	break;
		case "cmd_option":	StartCoroutine( OptionFlow() );		break;
		}
	}

	/// <summary>
	/// 新しく始める: 開始時のデータでワールドマップへ(最初のスクリプトが始まる).
	/// </summary>
	void StartGame()
	{
		dbSavedata.SetGameStartParameter();
		m_Title.EndTitle();
		GameScene.shiftWorld( 0.5f );
	}

	IEnumerator LoadFlow()
	{
		uiSaveLoad.LoadGame();
		while( uiSaveLoad.isRun() ) yield return null;

		// Only a completed load leaves the title; a cancelled or failed load returns to the menu.
		if( uiSaveLoad.isCompleteLoaded() )
		{
			uiSaveLoad.SetLoadFinish();
			m_Title.EndTitle();
			GameScene.shiftWorld( 0.5f );
		}
		else
		{
			m_Title.CancelCmd();
		}
	}

	IEnumerator GalleryFlow()
	{
		uiGallery.Open();
		while( uiGallery.isRun() ) yield return null;
		m_Title.CancelCmd();
	}

	IEnumerator OptionFlow()
	{
		uiKeyConfig.Open();
		while( uiKeyConfig.isRun() ) yield return null;
		m_Title.CancelCmd();
	}
}
