/// <summary>
/// スクリプトの読み込み管理.
/// </summary>
public class sysScript
{
	private static int initializeRunning;

	/// <summary>
	/// 初期化中の読み込みがあれば true.
	/// </summary>
	public static bool isInitializeRunningAll()
	{
		return initializeRunning > 0;
	}
}
