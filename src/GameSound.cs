/// <summary>
/// ゲームで使うサウンドの窓口(パスは GameCore が作る).
/// </summary>
public class GameSound
{
	/// <summary>
	/// システムボイス(00 グループの名前).
	/// </summary>
	public enum SystemVoice
	{
		LOGO_CALL,
	}

	private static int playingBgmNo = -1;

	/// <summary>
	/// システムSE("decide", "cancel", "cursor", "ng" など)
	/// </summary>
	public static void PlaySystemSE( string name )
	{
		sysSound.PlaySystemSe( "00/" + name );
	}

	/// <summary>
	/// パートのBGM(番号は GameCore.CreateBgmPath).
	/// </summary>
	public static void PlayPartBgm( int id )
	{
		playingBgmNo = id;
		sysSound.PlayBgm( GameCore.CreateBgmPath( id ) );
	}

	/// <summary>
	/// ADV(スクリプト・演出)のBGM.
	/// </summary>
	public static void PlayAdvBgm( int id )
	{
		dbSavedata.SetNowAdvBGM( id );
		PlayPartBgm( id );
	}

	public static void StopBgm()
	{
		playingBgmNo = -1;
		sysSound.StopBgm();
	}

	/// <summary>
	/// 鳴っているBGMの番号(鳴っていなければ -1).
	/// </summary>
	public static int GetPlayingBgmNo()
	{
		return playingBgmNo;
	}

	public static void PlaySystemVoice( SystemVoice voice )
	{
		sysSound.PlayVoice( "00/" + voice.ToString().ToLower() );
	}

	public static void PauseSE( bool pause )	{ sysSound.PauseSe( pause ); }
	public static void StopSE()					{ sysSound.StopSe(); }
	public static void PauseVoice( bool pause )	{ sysSound.PauseVoice( pause ); }

	/// <summary>
	/// ボイス(パスは GameCore.CreateVoicePath).
	/// </summary>
	public static void PlayVoice( string path )	{ sysSound.PlayVoice( path ); }
	public static void StopVoice()				{ sysSound.StopVoice(); }
	public static bool isPlayingVoice()			{ return sysSound.isPlayingVoice(); }
}
