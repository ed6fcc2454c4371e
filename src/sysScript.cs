using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ADVスクリプト. content の game/ja/script/&lt;パス&gt; を読み込み、1行ずつ AdvEngineMain に実行させる.
/// 1行はタブ区切りで、先頭がコマンド:
///   msg 話者 ボイス 本文 / flag 名前 値 / if 名前 値 コマンド... (フラグが値のときだけ実行) /
///   progress 進行度 / area エリアID / time 時間帯 / gallery / item アイテムID /
///   select フラグ 選択肢... / talk キャラID / show / movie 名前 / gameover / maxmode フラグ モード /
///   save / delete (セーブ画面, 閉じるまで待つ)
/// </summary>
public class sysScript
{
	private static int initializeRunning;

	private string path = string.Empty;

	/// <summary>
	/// 読み込み中のスクリプトがあれば true.
	/// </summary>
	public static bool isInitializeRunningAll()
	{
		return initializeRunning > 0;
	}

	public string GetPath()
	{
		return path;
	}

	/// <summary>
	/// 読み込んで最後の行まで実行する.
	/// </summary>
	public IEnumerator Run( string scriptPath )
	{
		path = scriptPath;
		byte[] data = null;
		bool loaded = false;
		initializeRunning++;
		GameFs.LoadFile( ( bytes, objects ) => { data = bytes; loaded = true; }, GameCore.CreateScriptPath( scriptPath ) );
		while( !loaded ) yield return null;
		initializeRunning--;

		if( data == null )
		{
			Debug.LogError( "script not found: " + scriptPath );
			yield break;
		}
		foreach( string[] line in dbTable.Parse( data ) )
		{
			IEnumerator wait = AdvEngineMain.Execute( line );
			if( wait != null ) yield return wait;
		}
	}

	/// <summary>
	/// MAXモードのチュートリアルのスクリプトを最後まで実行する(実行中のスクリプトはそのまま).
	/// </summary>
	public IEnumerator TutorialMaxModeCoroutine()
	{
		return new sysScript().Run( "tutorial/maxmode" );
	}
}
