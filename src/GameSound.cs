/// <summary>
/// ゲームで使うサウンドの窓口(パスは GameCore が作る).
/// </summary>
public class GameSound
{
	/// <summary>
	/// システムSE("decide", "cancel", "cursor", "ng" など)
	/// </summary>
	public static void PlaySystemSE( string name )
	{
		sysSound.PlaySystemSe( "00/" + name );
	}
}
