/*
 * Plays a video from persistentDataPath with a VideoPlayer added in Awake and fades the
 * CanvasGroup in and out with DOTween. Subtitle files load asynchronously into a dictionary keyed
 * by number, and a counter tracks loads still running. Each frame PlaySubtitle writes the entry
 * that covers the current play time into the text object for each number.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// ムービー再生部品. インストール先の Movie フォルダの動画(GameCore.CreateMoviePath)を VideoPlayer で再生し、
/// 字幕を再生位置に合わせて番号ごとのテキスト(subTitle_00, subTitle_01)に出す.
/// 字幕ファイルは1行に 開始ms, 終了ms, 文字列.
/// </summary>
public class sysuGuiMovie : MonoBehaviour
{
	class Subtitle
	{
		public int startMs;
		public int endMs;
		public string text;
	}

	private VideoPlayer player;
	private CanvasGroup screen;
	private Dictionary<int, List<Subtitle>> subtitles = new Dictionary<int, List<Subtitle>>();
	/// <summary>
	/// Incremented by each AddSubtitle call and decremented in its load callback.
	/// </summary>
	private int loadingSubtitles;
	private int audioTrack = -1;

	void Awake()
	{
		player = gameObject.AddComponent<VideoPlayer>();
		screen = GetComponent<CanvasGroup>();
	}

	public bool isReady()
	{
		return player != null;
	}

	/// <summary>
	/// 字幕を読み込んで no 番に登録する(ファイルが無ければ字幕なし).
	/// </summary>
	public void AddSubtitle( string path, int no )
	{
		loadingSubtitles++;
		GameFs.LoadFile( ( bytes, objects ) =>
		{
			List<Subtitle> list = new List<Subtitle>();
			foreach( string[] cols in dbTable.Parse( bytes ) )
			{
				// Columns 0 and 1 are parsed with int.Parse as milliseconds, and column 2 is the
				// text shown.
				list.Add( new Subtitle() { startMs = int.Parse( cols[0] ), endMs = int.Parse( cols[1] ), text = cols[2] } );
			}
			// Registering the same number again replaces the earlier list.
			subtitles[no] = list;
			loadingSubtitles--;
		}, path );
	}

	public bool isLoadingSubtitles()
	{
		return loadingSubtitles > 0;
	}

	/// <summary>
	/// 音声トラック(-1 は動画のまま). 再生前に設定する.
	/// </summary>
	public void SetAudioTrack( int track )
	{
		audioTrack = track;
	}

	public void SetSize( float width, float height )
	{
		( transform as RectTransform ).sizeDelta = new Vector2( width, height );
	}

	/// <summary>
	/// path(persistentDataPath からの相対パス)を再生する. fadeTime 秒でフェードイン.
	/// </summary>
	public void Play( string path, float fadeTime )
	{
		// A negative track leaves the video's own audio setting. The track is enabled before the
		// url is set and playback starts.
		if( audioTrack >= 0 ) player.EnableAudioTrack( (ushort)audioTrack, true );
		player.url = Application.persistentDataPath + "/" + path;
		player.Play();
		screen.alpha = 0f;
		// Alpha drops to 0 first, so every play fades in from black over fadeTime.
		screen.DOFade( 1f, fadeTime );
	}

	/// <summary>
	/// fadeTime 秒でフェードアウトして止める.
	/// </summary>
	public void Stop( float fadeTime )
	{
		// The player stops only after the fade ends, so isPlaying stays true during the fade-out.
		screen.DOFade( 0f, fadeTime ).OnComplete( () => player.Stop() );
	}

	/// <summary>
	/// 再生中(一時停止中も含む)か.
	/// </summary>
	public bool isPlaying()
	{
		return player.isPlaying || player.isPaused;
	}

	public void Pause( bool flag )
	{
		if( flag ) player.Pause();
		else if( player.isPaused ) player.Play();
	}

	public bool isPause()
	{
		return player.isPaused;
	}

	public bool getPlayMs( ref int ms )
	{
		if( !isPlaying() ) return false;
		// Seconds are truncated to milliseconds. For example, 12.3456 s gives 12345.
		ms = (int)( player.time * 1000 );
		return true;
	}

	/// <summary>
	/// 再生位置の字幕を出す(毎フレーム呼ぶ).
	/// </summary>
	public void PlaySubtitle()
	{
		int ms = 0;
		// When not playing, ms stays 0, so entries that start at 0 are still shown.
		getPlayMs( ref ms );
		foreach( KeyValuePair<int, List<Subtitle>> pair in subtitles )
		{
			// The start is inclusive and the end exclusive. An entry from 1000 to 2500 shows at
			// 1000 but not at 2500, and the first match wins.
			Subtitle sub = pair.Value.Find( s => s.startMs <= ms && ms < s.endMs );
			// The number is formatted to two digits, so subtitle 1 goes to "subTitle_01".
			gameObject.FindDeep( "subTitle_" + pair.Key.ToString( "D2" ) ).GetComponent<Text>().text = ( sub != null ) ? sub.text : string.Empty;
		}
	}
}
