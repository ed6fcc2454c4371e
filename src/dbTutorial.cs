/// <summary>
/// チュートリアル. 見終わったものはセーブデータ(dbSavedata)に残り、二度目は出さない.
/// </summary>
public class dbTutorial
{
	public enum Type
	{
		MAXMODE_MAIN,
	}

	/// <summary>
	/// まだ見ていなければ true.
	/// </summary>
	public static bool isNeed( Type type )
	{
		return !dbSavedata.isTutorialFinish( (int)type );
	}

	public static void SetFinish( Type type )
	{
		dbSavedata.SetTutorialFinish( (int)type );
	}
}
