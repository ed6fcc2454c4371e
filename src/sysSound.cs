/*
 * Plays sound through one persistent object that holds arrays of AudioSource channels per
 * category, sized by sysSoundSetupParam. Initialize builds that object. The play, stop and pause
 * methods return early while it does not exist. Clips come from asset bundles already bound in
 * sysFs. Volumes are static, so values set before Initialize take effect when Initialize applies
 * them. Every frame, Update lowers BGM toward highlightPower while any voice channel is playing
 * and raises it back to full otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// サウンド初期化パラメータ(各チャンネル数).
/// </summary>
public class sysSoundSetupParam
{
	public int BgmCh;
	public int SystemSeCh;
	public int SeCh;
	public int LoopSeCh;
	public int VoiceCh;

	public void SetDefaultSetting()
	{
		BgmCh = 2;
		SystemSeCh = 8;
		SeCh = 4;
		LoopSeCh = 2;
		VoiceCh = 2;
	}
}

/// <summary>
/// サウンド管理. 種類ごとのチャンネル(AudioSource)で sysFs がバインドしたバンドルのクリップを鳴らす.
/// パスは "バインド名/ファイル名" (GameCore.CreateBgmPath などで作る).
/// ボイス再生中はBGMを SetVoiceHighlightPower の音量まで下げる.
/// </summary>
public class sysSound : MonoBehaviour
{
	private static sysSound mine;
	private AudioSource[] bgm;
	private AudioSource[] systemSe;
	private AudioSource[] se;
	private AudioSource[] loopSe;
	private AudioSource[] voice;

	private static float volumeBgm = 1f;
	private static float volumeSe = 1f;
	private static float volumeVoice = 1f;
	private static float highlightPower = 1f;
	private static float highlightSpeedSec = 0f;
	/// <summary>
	/// BGM volume factor, from 1 (full) down to highlightPower while a voice plays.
	/// </summary>
	private float highlight = 1f;

	public static void Initialize( sysSoundSetupParam param )
	{
		GameObject go = new GameObject( "sysSound" );
		// Kept across scene loads, so channels and playing sounds survive scene changes.
		DontDestroyOnLoad( go );
		mine = go.AddComponent<sysSound>();
		mine.bgm		= CreateChannels( go, "Bgm", param.BgmCh );
		mine.systemSe	= CreateChannels( go, "SystemSe", param.SystemSeCh );
		mine.se			= CreateChannels( go, "Se", param.SeCh );
		mine.loopSe		= CreateChannels( go, "LoopSe", param.LoopSeCh );
		mine.voice		= CreateChannels( go, "Voice", param.VoiceCh );
		// Loop is set once here. The loop SE channels always repeat whatever clip they are given.
		foreach( AudioSource src in mine.loopSe ) src.loop = true;
		ApplyVolume();
	}

	static AudioSource[] CreateChannels( GameObject parent, string name, int count )
	{
		AudioSource[] channels = new AudioSource[ count ];
		for( int i = 0; i < count; ++i )
		{
			GameObject ch = new GameObject( name + i );
			ch.transform.SetParent( parent.transform, false );
			channels[i] = ch.AddComponent<AudioSource>();
		}
		return channels;
	}

	public static void SetVoiceHighlightPower( float power )	{ highlightPower = power; }
	public static void SetVoiceHighlightSpeedSec( float sec )	{ highlightSpeedSec = sec; }

	public static void SetVolume( float bgm, float se, float voice )
	{
		volumeBgm = bgm;
		volumeSe = se;
		volumeVoice = voice;
		ApplyVolume();
	}

	static void ApplyVolume()
	{
		if( mine == null ) return;
		// BGM volume includes the current ducking factor, so a volume change during a voice keeps
		// BGM lowered.
		foreach( AudioSource src in mine.bgm ) src.volume = volumeBgm * mine.highlight;
		foreach( AudioSource src in mine.systemSe ) src.volume = volumeSe;
		foreach( AudioSource src in mine.se ) src.volume = volumeSe;
		foreach( AudioSource src in mine.loopSe ) src.volume = volumeSe;
		foreach( AudioSource src in mine.voice ) src.volume = volumeVoice;
	}

	/// <summary>
	/// バインド済みのバンドルからクリップを取り出す. 見つからなければ null.
	/// </summary>
	static AudioClip LoadClip( string path )
	{
		string bindName, name;
		// sysFs splits the path into the bundle bind name and the asset name inside that bundle.
		sysFs.GetAssetBundleDivideName( path, out bindName, out name );
		AssetBundle bundle = sysFs.GetAssetBundle( bindName );
		AudioClip clip = bundle != null ? bundle.LoadAsset<AudioClip>( name ) : null;
		if( clip == null ) Debug.LogWarning( "sound not found: " + path );
		return clip;
	}

	/// <summary>
	/// 空いているチャンネル(なければ先頭)で鳴らす.
	/// </summary>
	static AudioSource Play( AudioSource[] channels, string path )
	{
		AudioClip clip = LoadClip( path );
		// Returns null when no clip was found, when there is no instance or when the category has
		// zero channels.
		if( mine == null || clip == null || channels.Length == 0 ) return null;
		// Uses the first idle channel and otherwise restarts channel 0. For example, with all 4 SE
		// channels busy, the sound on channel 0 is cut off.
		AudioSource src = System.Array.Find( channels, c => !c.isPlaying ) ?? channels[0];
		src.clip = clip;
		src.Play();
		return src;
	}

	public static void PlaySystemSe( string path )	{ if( mine != null ) Play( mine.systemSe, path ); }

	/// <summary>
	/// BGM(ループ). 同じ曲が鳴っていれば何もしない.
	/// </summary>
	public static void PlayBgm( string path )
	{
		if( mine == null ) return;
		AudioSource now = mine.bgm[0];
		// The check compares the end of the path with "/" plus the clip name. For example,
		// "bgm/title" matches a clip named "title". A stopped channel always restarts the song.
		if( now.isPlaying && now.clip != null && path.EndsWith( "/" + now.clip.name ) ) return;
		now.Stop();
		now.loop = true;
		// Only bgm[0] is ever played, by wrapping it in a one-element array. Loop is set before
		// Play.
		Play( new AudioSource[]{ now }, path );
	}

	public static void StopBgm()
	{
		if( mine == null ) return;
		foreach( AudioSource src in mine.bgm ) src.Stop();
	}

	static void Pause( AudioSource[] channels, bool pause )
	{
		foreach( AudioSource src in channels )
		{
			if( pause ) src.Pause(); else src.UnPause();
		}
	}

	public static void PauseSe( bool pause )	{ if( mine != null ) { Pause( mine.se, pause ); Pause( mine.loopSe, pause ); } }
	public static void PauseVoice( bool pause )	{ if( mine != null ) Pause( mine.voice, pause ); }

	public static void StopSe()
	{
		if( mine == null ) return;
		foreach( AudioSource src in mine.se ) src.Stop();
		foreach( AudioSource src in mine.loopSe ) src.Stop();
	}

	public static void PlayVoice( string path )
	{
		if( mine == null ) return;
		// Stops every voice first, so the new voice gets channel 0 and only one voice plays at a
		// time.
		StopVoice();
		Play( mine.voice, path );
	}

	public static void StopVoice()
	{
		if( mine == null ) return;
		foreach( AudioSource src in mine.voice ) src.Stop();
	}

	public static bool isPlayingVoice()
	{
		return mine != null && System.Array.Exists( mine.voice, c => c.isPlaying );
	}

	void Update()
	{
		// ボイス再生中はBGMを下げる
		bool voicePlaying = System.Array.Exists( voice, c => c.isPlaying );
		float target = voicePlaying ? highlightPower : 1f;
		// highlightSpeedSec is the time for the factor to move by 1.0. A value of 0 gives a step
		// of 1, which jumps straight to the target.
		float step = highlightSpeedSec > 0f ? Time.deltaTime / highlightSpeedSec : 1f;
		// Snaps to the target once it is within one step, so the factor never overshoots. Example:
		// power 0.3, speed 0.5 s at 60 fps gives a step of about 0.033, so going from 1 to 0.3
		// takes about 21 frames.
		highlight = Mathf.Abs( target - highlight ) <= step ? target : highlight + Mathf.Sign( target - highlight ) * step;
		// Rewritten every frame, so this overrides the BGM volume set by ApplyVolume.
		foreach( AudioSource src in bgm ) src.volume = volumeBgm * highlight;
	}
}
