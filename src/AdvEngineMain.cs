/*
 * Runs script-driven adventure scenes from one persistent object whose Awake stores itself in a
 * static field, finds the message window parts and hides them. The static methods reach that
 * instance, so they need Awake to have run. StartScript stops any script coroutine still running
 * and starts a fresh sysScript. Execute handles one command line: some commands change save data
 * at once, while the rest return a coroutine (message, choice, talk, item, movie and so on) for
 * the caller to run. A message waits until the backlog is closed and Enter, a left click or skip
 * is seen. Update ends a skip cancel once the skip key is released.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// ADVエンジン本体("AdvEngine" シーン). シーン切り替えでは消えない.
/// スクリプト(sysScript)を実行し、メッセージをメッセージウィンドウに出してバックログに残す.
/// メッセージ待ちでは決定・クリックで進み、バックログキーでバックログを開き、スキップキーを押している間は飛ばす.
/// </summary>
public class AdvEngineMain : MonoBehaviour
{
	/// <summary>
	/// Set in Awake. Every static method except isInitialized and isScriptRun dereferences it
	/// without a null check, so calling them before Awake throws NullReferenceException.
	/// </summary>
	private static AdvEngineMain mine;

	/// <summary>
	/// Replaced by a new sysScript on each StartScript, so getScript and GetAdvFileName report the
	/// latest script started.
	/// </summary>
	private sysScript script = new sysScript();
	/// <summary>
	/// Handle of the RunScript coroutine, kept so that a later StartScript can stop it; RunScript
	/// sets it back to null when the script ends.
	/// </summary>
	private Coroutine running;
	/// <summary>
	/// True from StartScript until RunScript reaches its end.
	/// </summary>
	private bool scriptRun;
	/// <summary>
	/// Set by doSkipCancel and cleared only by Update, so skipping does not resume while the skip
	/// key stays held after a cancel.
	/// </summary>
	private bool skipCanceled;

	private GameObject messageWindow;
	private Text txtName;
	private Text txtMessage;
	private Image iconDoSkip;
	private Image iconBacklog;
	private Image iconSkipMenu;
	private GameObject skipMenu;

	void Awake()
	{
		mine = this;
		DontDestroyOnLoad( gameObject );

		Transform root = transform.Find( "UI/Root" );
		messageWindow = root.Find( "MessageWindow" ).gameObject;
		txtName = messageWindow.transform.Find( "txtName" ).GetComponent<Text>();
		txtMessage = messageWindow.transform.Find( "txtMessage" ).GetComponent<Text>();
		iconDoSkip = messageWindow.transform.Find( "Icons/DoSkip" ).GetComponent<Image>();
		iconBacklog = messageWindow.transform.Find( "Icons/Backlog" ).GetComponent<Image>();
		iconSkipMenu = messageWindow.transform.Find( "Icons/SkipMenu" ).GetComponent<Image>();
		skipMenu = root.Find( "SkipMenu" ).gameObject;
		skipMenu.SetActive( false );
		messageWindow.SetActive( false );
		root.Find( "Backlog" ).GetComponent<AdvBacklog>().init();
	}

	void Update()
	{
		// スキップキーを離すまでスキップの取り消しが続く
		if( !sysInput.Now( GameKey.AdvSkipStart ) ) skipCanceled = false;
	}

	public static bool isInitialized()
	{
		return mine != null;
	}

	//-------------------------------------------------------------------------
	// スクリプト
	//-------------------------------------------------------------------------
	public static void StartScript( string path )
	{
		// The stopped coroutine never reaches its tail in RunScript, so the new state is set here
		// instead.
		if( mine.running != null ) mine.StopCoroutine( mine.running );
		mine.scriptRun = true;
		mine.script = new sysScript();
		mine.running = mine.StartCoroutine( mine.RunScript( path ) );
	}

	IEnumerator RunScript( string path )
	{
		// Only after the whole script has finished are the window hidden and scriptRun cleared,
		// which turns isScriptRun false.
		yield return StartCoroutine( script.Run( path ) );
		messageWindow.SetActive( false );
		scriptRun = false;
		running = null;
	}

	public static bool isScriptRun()
	{
		return mine != null && mine.scriptRun;
	}

	public static sysScript getScript()
	{
		return mine.script;
	}

	/// <summary>
	/// 実行中のスクリプトのパス.
	/// </summary>
	public static string GetAdvFileName()
	{
		return mine.script.GetPath();
	}

	/// <summary>
	/// 1行(コマンドと引数)を実行する.
	/// </summary>
	public static IEnumerator Execute( string[] line )
	{
		// Commands that finish at once break out and return null; commands that take frames return
		// an IEnumerator that the caller must run. A missing argument throws
		// IndexOutOfRangeException, and a non-numeric one throws FormatException from int.Parse.
		switch( line[0] )
		{
		case "msg":			return mine.Message( line[1], line[2], line[3] );
		case "flag":		dbSavedata.SetFlag( line[1], int.Parse( line[2] ) ); break;
		case "progress":	dbSavedata.SetStoryProgress( int.Parse( line[1] ) ); break;
		case "area":		dbSavedata.WorldOpenArea( int.Parse( line[1] ) ); break;
		// The argument must be a member name of dbSavedata.TimeZone; any other string makes
		// Enum.Parse throw ArgumentException.
		case "time":		dbSavedata.SetNowTimeZone( (dbSavedata.TimeZone)System.Enum.Parse( typeof(dbSavedata.TimeZone), line[1] ) ); break;
		case "gallery":		dbSavedata.SetGalleryOpen( true ); break;
		// Example: "if met 1 msg A v hi" runs "msg A v hi" through a recursive Execute only when
		// flag met equals 1; otherwise it returns null.
		case "if":			return dbSavedata.GetFlag( line[1] ) == int.Parse( line[2] ) ? Execute( line.Skip( 3 ).ToArray() ) : null;
		case "select":		return mine.Select( line );
		case "talk":		return mine.Talk( int.Parse( line[1] ) );
		case "item":		dbSavedata.AddHaveItem( int.Parse( line[1] ) ); break;
		case "show":		return mine.ShowItem();
		case "movie":		uiMovie.Create( line[1] ); return mine.WaitWhile( uiMovie.isRun );
		case "gameover":	uiGameover.Create(); return mine.WaitWhile( uiGameover.isRun );
		case "maxmode":		return mine.MaxMode( line[1], int.Parse( line[2] ) );
		case "save":		uiSaveLoad.SaveGame(); return mine.WaitWhile( uiSaveLoad.isRun );
		case "delete":		uiSaveLoad.DeleteGame(); return mine.WaitWhile( uiSaveLoad.isRun );
		default:			Debug.LogError( "unknown script command: " + line[0] ); break;
		}
		return null;
	}

	/// <summary>
	/// メッセージを出し、ボイスを鳴らし、バックログに残して、進めるまで待つ.
	/// </summary>
	IEnumerator Message( string speaker, string voice, string text )
	{
		messageWindow.SetActive( true );
		txtName.text = speaker;
		// The ruby-stripped text is what is shown and also what goes to the backlog.
		txtMessage.text = TextConvert( text );

		// An empty voice leaves this path empty: no voice plays and the backlog gets an empty
		// path.
		string voicePath = string.Empty;
		if( voice.Length > 0 )
		{
			voicePath = GameCore.CreateVoicePath( voice );
			GameSound.PlayVoice( voicePath );
		}
		AdvBacklog.AddItem( speaker, voicePath, txtMessage.text );

		do
		{
			// The yield comes before any check, so no input is read in the frame the message
			// appears.
			yield return null;
			// While the backlog is open, the loop condition keeps waiting, so Enter and clicks do
			// not advance the message.
			if( !AdvBacklog.isRun() && sysInput.Trg( GameKey.AdvBacklog ) ) AdvBacklog.Open();
		}
		while( AdvBacklog.isRun() || !( isSkip() || sysInput.Trg( GameKey.Enter ) || sysInput.isMouseClickL() ) );

		// Runs on every advance, so skipping or clicking cuts off a voice that is still playing.
		StopVoiceEx();
	}

	bool isSkip()
	{
		return !skipCanceled && sysInput.Now( GameKey.AdvSkipStart );
	}

	/// <summary>
	/// スクリプトの文字列を表示用にする: ルビ(｜漢字《かんじ》, 漢字《かんじ》)は本文だけ残す.
	/// </summary>
	public static string TextConvert( string text )
	{
		// Example: "｜東京《とうきょう》へ" becomes "東京へ". The second pattern then drops a bare reading, so
		// "漢字《かんじ》" becomes "漢字". Run in the other order, the bar in the first example would be
		// left behind.
		text = Regex.Replace( text, "｜([^《]*)《[^》]*》", "$1" );
		return Regex.Replace( text, "《[^》]*》", string.Empty );
	}

	/// <summary>
	/// エンジンが鳴らしたボイスを止める.
	/// </summary>
	public static void StopVoiceEx()
	{
		GameSound.StopVoice();
	}

	//-------------------------------------------------------------------------
	// スキップ・アイコン
	//-------------------------------------------------------------------------
	public static void doSkipCancel()
	{
		mine.skipCanceled = true;
	}

	public static void SkipMenuClose()
	{
		mine.skipMenu.SetActive( false );
	}

	public static void SetDoSkipIconRaycast( bool flag )	{ mine.iconDoSkip.raycastTarget = flag; }
	public static void SetBacklogIconRaycast( bool flag )	{ mine.iconBacklog.raycastTarget = flag; }
	public static void SetSkipMenuIconRaycast( bool flag )	{ mine.iconSkipMenu.raycastTarget = flag; }

	//-------------------------------------------------------------------------
	// 選択肢・話題・アイテムを見せる・ムービー・ゲームオーバー
	//-------------------------------------------------------------------------
	/// <summary>
	/// 選択肢(select フラグ名 選択肢1 選択肢2 ...). 選んだ番号(1から)をフラグに入れる.
	/// </summary>
	IEnumerator Select( string[] line )
	{
		// line[1] is the flag name and the choices start at line[2]. For "select route A B" the
		// choices are A and B, and GetSelectNo's result is stored in flag route.
		uiAdvSelect select = transform.Find( "UI/Root/SelectWindow" ).GetComponent<uiAdvSelect>();
		for( int i = 2; i < line.Length; ++i ) select.AddSelect( line[i] );
		select.Create();
		while( select.isRun() ) yield return null;
		dbSavedata.SetFlag( line[1], select.GetSelectNo() );
	}

	/// <summary>
	/// キャラクターの話題を選ばせ、選んだ話題の聞くスクリプトを実行する.
	/// </summary>
	IEnumerator Talk( int charaID )
	{
		uiTalk.Create( charaID );
		yield return WaitWhile( uiTalk.isRun );
		// The hear script runs nested inside this coroutine on a new sysScript, so GetAdvFileName
		// still gives the outer script's path while it runs.
		if( !uiTalk.IsCancel() ) yield return new sysScript().Run( GameCore.GetHearScriptPath( uiTalk.ReturnData().ToString() ) );
	}

	/// <summary>
	/// 持っているアイテムを選ばせ、選んだアイテムの見せるスクリプトを実行する.
	/// </summary>
	IEnumerator ShowItem()
	{
		uiShowItem.Create();
		yield return WaitWhile( uiShowItem.isRun );
		if( !uiShowItem.IsCancel() ) yield return new sysScript().Run( GameCore.GetShowScriptPath( uiShowItem.GetItemId().ToString() ) );
	}

	/// <summary>
	/// Checks once per frame; if run is already false at the first check, it ends without waiting a
	/// frame.
	/// </summary>
	IEnumerator WaitWhile( System.Func<bool> run )
	{
		while( run() ) yield return null;
	}

	/// <summary>
	/// MAXモード(maxmode フラグ名 モード番号). 決めたレベル(1から, 見送りは0)をフラグに入れる.
	/// </summary>
	IEnumerator MaxMode( string flag, int modeId )
	{
		uiMaxMode.Create( modeId );
		yield return WaitWhile( uiMaxMode.isRun );
		dbSavedata.SetFlag( flag, uiMaxMode.GetResultLevel() );
	}
}
