/*
 * Static helpers that turn short names and ids into resource paths for ADV scripts, images, sound,
 * voice, movies and UI, plus a few system string lookups and a coroutine host. Script-related
 * paths are built under getGameBase, which caches "game/" plus the language code; that code is
 * always "ja" here, giving "game/ja". Voice paths are resolved by probing asset bundles through
 * GameFs.isVoiceFileExist in a fixed order. Several paths depend on save data such as the story
 * chapter, the clear flag and the heroine voice type. The instance found under GameCommon/GameCore
 * only runs coroutines for static callers.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.IO;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ゲームコアスクリプト
/// </summary>
public class GameCore : MonoBehaviour
{
	public const int appliVer = 102;

	public enum SystemButtonType
	{
		LR = 0,
	}

	private static GameCore __mine;
	static public int dbgFirstAreaID = 5;


	static public int getRatingAge()
	{	
		return 0;
	}

	public const int DLC_MAX = 32;

	private void Awake()
	{
	}

	static public float BASIC_SCREEN_WIDTH  = 1920;	// 想定する画面横サイズ(1.77777:1)
	static public float BASIC_SCREEN_HEIGHT = 1080;	// 想定する画面縦サイズ(1.77777:1)

	static public float PLATFORM_WIDTH  = 1920;	// 端末対応画面横サイズ
	static public float PLATFORM_HEIGHT = 1080;	// 端末対応画面縦サイズ

	/// <summary>
	/// Built on the first getGameBase call. An empty value means it has not been built yet.
	/// </summary>
	private static string gameBasecache = string.Empty;
	static public string getLangBase()
	{
		return "ja";
	}
	static public string getGameBase()
	{
		if( string.IsNullOrEmpty( gameBasecache ) ){
			gameBasecache = "game/" + getLangBase();
		}
		return gameBasecache;
	}

	private void Update()
	{
	}

	/// <summary>
	/// Transformの設定内容をタッチイベントを処理、しないように切り替え
	/// </summary>
	/// <param name="transform">Transform.</param>
	static public void IgnoreTouchSetting(Transform transform)
	{

	}

	/// <summary>
	/// システムボタン文字列
	/// </summary>
	static public string GetSystemButtonStr( SystemButtonType type )
	{
		// Only LR has a string (system string 13). Any other value, such as an out-of-range cast,
		// yields an empty string.
		switch( type )
		{
			case SystemButtonType.LR: return dbCore.GetStrSystem( 13 );
		}

		return string.Empty;
	}

	/// <summary>
	/// ADV用のパスを生成する
	/// （現状見たままの処理だけど、将来的に製品ビルトだと外部パスを作るかもしれないので、アクセスはここを経由することを推奨）
	/// </summary>
	static public string CreateAdvCharaPath(string file)
	{
		// Like the other ADV image helpers, this prepends a fixed folder with no game base folder
		// and no extension.
		return "chara/" + file;
	}
	static public string CreateAdvImagePath(string file)
	{
		return "adv/image/" + file;
	}
	static public string CreateAdvEffectPath(string file)
	{
		return "adv/effect/" + file;
	}
	static public string CreateAdvFacePath(string file)
	{
		return "adv/face/" + file;
	}
	static public string CreateAdvFaceBgPath(int num)
	{
		// num is zero-padded to two digits, so 3 gives adv/face_bg/face_bg_03.
		return "adv/face_bg/face_bg_"+num.ToString("D2");
	}
	static public string CreateAdvComaPath(string file)
	{
		return "adv/coma/" + file;
	}
	static public string CreateAdvComaBgPath(string file)
	{
		return "adv/coma_bg/" + file;
	}
	static public string CreateAdvBgPath(string file)
	{
		return "adv/bg/" + file;
	}
	static public string CreateAdvFrPath(string file)
	{
		// Uses the same adv/bg/ folder as CreateAdvBgPath.
		return "adv/bg/" + file;
	}

	/// キャラ定義のXMLは全部ここに配置する
	static public string CreateScriptCharaXmlPath()
	{
		// Script folders sit under the game base, e.g. game/ja/script/chara.
		return getGameBase() + "/script/chara";
	}

	/// 表情定義のXMLは全部ここに配置する
	static public string CreateScriptFaceXmlPath()
	{
		return getGameBase() + "/script/face";
	}

	/// スクリプトフラグは全部ここに配置する
	static public string CreateScriptFlagPath()
	{
		return getGameBase() + "/script/flag";
	}

	/// ルートの積み上げのスクリプトは全部ここに配置する
	static public string CreateScriptRoutePath()
	{
		return getGameBase() + "/script/route";
	}

	/// 演出に使用するオフセット情報
	static public string CreateComaTargetOffsetPath()
	{
		return getGameBase() + "/script/comaTargetOffset";
	}

	/// システム系のスクリプトは全部ここに配置する
	static public string CreateScriptSystemPath()
	{
		return getGameBase() + "/script/system";
	}

	/// 共通系のスクリプトは全部ここに配置する
	static public string CreateScriptCommonPath()
	{
		return getGameBase() + "/script/common";
	}

	/// エフェクト系のスクリプトは全部ここに配置する
	static public string CreateScriptEffectPath()
	{
		return getGameBase() + "/script/effect";
	}

	/// 引数のファイルを指定
	static public string CreateScriptPath( string name )
	{
		return getGameBase() + "/script/" + name;
	}

	/// スクリプトXMLファイルのパス
	static public string CreateScriptXmlPath(string name)
	{
		// Returns the name unchanged, with no base folder added.
		return name;
	}

	/// スクリプト用テキストファイルのパス
	static public string CreateScriptTextDataPath(string name)
	{
		// Only the file-name part is kept, so any folders in name are dropped. Both text/ch01/a
		// and a give game/ja/script/text/a.
		return string.Format("{0}/script/text/{1}",getGameBase(), Path.GetFileName(name) );
	}

/**
 * GetMainScriptPath:	スクリプトのファルダ名を取得してファイルの場所を返す
 * String	:	Script名
 */
	static public string GetMainScriptPath( string name )
	{
		// Main, show, hear and think script paths are plain relative names with no game base
		// folder. Only the click and guide paths add the chapter.
		return string.Format("main/{0}",name);
	}

	static public string GetClickObjectScriptPath( string name )
	{
		// Uses the current chapter from save data, padded to two digits. Chapter 3 with name x
		// gives click/03/x.
		return string.Format("click/{0}/{1}", dbSavedata.GetStoryProgressChapter().ToString("D2") ,name);
	}

	static public string GetClickObjectDefaultScriptPath( string name )
	{
		return string.Format("click/default/{0}",name);
	}

	static public string GetShowScriptPath( string name )
	{
		return string.Format("show/{0}",name);
	}

	static public string GetHearScriptPath( string name )
	{
		return string.Format("hear/{0}",name);
	}

	static public string GetThinkScriptPath( string name )
	{
		return string.Format("think/{0}",name);
	}

	static public string GetTouristScriptPath( string name )
	{
		// Same chapter rule as the click path: chapter 3 with name x gives guide/03/x.
		return string.Format("guide/{0}/{1}", dbSavedata.GetStoryProgressChapter().ToString("D2") ,name);
	}

	static public string GetTouristDefaultScriptPath( string name )
	{
		return string.Format("guide/default/{0}",name);
	}

	static public string GetScenarioSkipScriptPath()
	{
		return "scenarioSkip";
	}

/**
 * Gallery
 */
	static public string CreateGalleryStillPath(string file)
	{
		return "gallery/still/" + file;
	}

	static public string CreateGalleryMakingVoiceTextPath( int index )
	{
		switch( index )
		{
			// Index 0 and any unlisted index share the default path.
			default:
			case 0: return getGameBase() + "/system/string/gallery/gal_talk_aya";
			case 1: return getGameBase() + "/system/string/gallery/gal_talk_shiori";
			case 2: return getGameBase() + "/system/string/gallery/gal_talk_yukari";
		}
	}

/**
 * CreateTitlePartsPath		:	タイトルパーツ画像のパスを返す
 *	（現状見たままの処理だけど、将来的に製品ビルトだと外部パスを作るかもしれないので、アクセスはここを経由することを推奨）
 * String	:	名称
 */
	static public string CreateTitlePartsPath( string file )
	{
		return "ui/title/" + file;
	}

/**
 * CreateShowItemPartsPath		:	ショーアイテムパーツ画像のパスを返す
 *	（現状見たままの処理だけど、将来的に製品ビルトだと外部パスを作るかもしれないので、アクセスはここを経由することを推奨）
 * String	:	名称
 */
	static public string CreateShowItemPartsPath( string file )
	{
		return "ui/showItem/" + file;
	}

/**
 * CreateBgmPath		:	BGMファイルのパスを返す
 *	（現状見たままの処理だけど、将来的に製品ビルトだと外部パスを作るかもしれないので、アクセスはここを経由することを推奨）
 * id	:	BGM番号
 */
	static public string CreateBgmPath( int id )
	{
		// The id is padded to three digits: 12 gives bgm/012.
		return "bgm/"+id.ToString("D3");
	}

	/**
	 * CreateSePath		:	SEファイルのパスを返す
	 *	（現状見たままの処理だけど、将来的に製品ビルトだと外部パスを作るかもしれないので、アクセスはここを経由することを推奨）
	 * id	:	SE番号
	 */
	static public string CreateSePath( int id )
	{
		// The id is padded to four digits: 12 gives 00/00_0012.
		return "00/00_"+id.ToString("D4");
	}

/**
 * CreateVoicePath		:	ボイスファイルのパスを返す
 *	（現状見たままの処理だけど、将来的に製品ビルトだと外部パスを作るかもしれないので、アクセスはここを経由することを推奨）
 */
	static public string CreateVoicePath(string file)
	{
		// Splits on underscores. The first part must parse as an int (int.Parse throws otherwise)
		// and is the speaker id. The rest is rejoined with underscores as the voice name, so
		// 03_a_b gives id 3 and name a_b. The raw text 03 is still used in the paths.
		string[] spl = file.Split( new char[]{ '_' } );
		// Without at least one underscore there is no id/name pair, so a marker string containing
		// the input is returned instead of a path.
		if( spl.Length < 2 ) {
			return "notFoundVoiceFile-->"+file;
		}

		int voiceID = int.Parse( spl[0] );
		string voiceName;
		if( spl.Length == 2 ) {
			voiceName = spl[1];
		} else {
			voiceName = string.Empty;
			for( int i = 1; i < spl.Length; ++i )
			{
				voiceName += spl[i];
				if( i != spl.Length-1 ) voiceName += "_";
			}
		}

		string path;
		// For ids 1, 3 and 4, the hida and mina folders are probed in an order chosen by the
		// heroine voice type. With the Aya type, 03_x tries hida/03_x, then mina/03_x.
		if( voiceID == 1 || voiceID == 3 || voiceID == 4 ) { // 客
			if( dbSavedata.isHeroineVoiceTypeAya() ) {
				path = "hida/"+spl[0]+"_"+voiceName;
				if( GameFs.isVoiceFileExist(path) ) {
					return path;
				}

				path = "mina/"+spl[0]+"_"+voiceName;
				if( GameFs.isVoiceFileExist(path) ) {
					return path;
				}
			} else {
				path = "mina/"+spl[0]+"_"+voiceName;
				if( GameFs.isVoiceFileExist(path) ) {
					return path;
				}

				path = "hida/"+spl[0]+"_"+voiceName;
				if( GameFs.isVoiceFileExist(path) ) {
					return path;
				}
			}
		} else {
			// Other ids try a folder named after the raw id text, then mob1, then mob2. For
			// example, 05_x tries 05/05_x, mob1/05_x and mob2/05_x.
			path = spl[0]+"/"+spl[0]+"_"+voiceName;
			if( GameFs.isVoiceFileExist(path) ) {
				return path;
			}

			path = "mob1/"+spl[0]+"_"+voiceName;
			if( GameFs.isVoiceFileExist(path) ) {
				return path;
			}

			path = "mob2/"+spl[0]+"_"+voiceName;
			if( GameFs.isVoiceFileExist(path) ) {
				return path;
			}
		}

		// Reached when no probe found the file. Callers get the same marker as for malformed
		// input.
		return "notFoundVoiceFile-->"+file;
	}

/**
 * CreateLetterVoicePath		:	文化祭手紙ボイスファイルのパスを返す
 *	（現状見たままの処理だけど、将来的に製品ビルトだと外部パスを作るかもしれないので、アクセスはここを経由することを推奨）
 */
	static public string CreateLetterVoicePath(int chapter, int part)
	{
		string file;
		if( dbSavedata.isHeroineVoiceTypeAya() ){
			file = "aya";
		}else{
			file = "shiori";
		}

		// Chapter and part are padded to two digits. The Aya type with chapter 2, part 1 gives
		// 00/aya_letter_02_01.
		return string.Format("00/{0}_letter_{1}_{2}",file,chapter.ToString("D2"),part.ToString("D2"));
	}

/**
 * CreateFictionVoicePath		:	架空相談ボイスファイルのパスを返す
 *	（現状見たままの処理だけど、将来的に製品ビルトだと外部パスを作るかもしれないので、アクセスはここを経由することを推奨）
 */
	static public string CreateFictionVoicePath()
	{
		if( dbSavedata.isHeroineVoiceTypeAya() ){
			return string.Format("hida/03_980004");
		}else{
			return string.Format("mina/01_980004");
		}
	}

/**
 * CreateEndingHintVoicePath		:	エンディングヒントボイスファイルのパスを返す
 *	（現状見たままの処理だけど、将来的に製品ビルトだと外部パスを作るかもしれないので、アクセスはここを経由することを推奨）
 */
	static public string CreateEndingHintVoicePath()
	{
		return string.Format("00/ending_hint");
	}

/**
 * CreateGalleryMakingVoicePath		:	ギャラリーメイキングボイスファイルのパスを返す
 *	（現状見たままの処理だけど、将来的に製品ビルトだと外部パスを作るかもしれないので、アクセスはここを経由することを推奨）
 */
	static public string CreateGalleryMakingVoicePath(string file)
	{
		return string.Format("00/{0}",file);
	}

	/**
	 * 携帯背景のパス生成
	 */
	static public string CreatePhoneBgPath()
	{
		string name;
		// After the game is cleared the phone background switches from phone_bg00 to phone_bg01.
		if( dbSavedata.isGameClear() ){
			name = "phone_bg01";
		}else{
			name = "phone_bg00";
		}
		return "ui/Phone/"+name;
	}

	/**
	 * 動画ファイルのパス
	 */
	static public string CreateMoviePath( string path )
	{
		// Movie paths carry the .mp4 extension and sit under data/Movie, outside the game base
		// folder.
		return "data/Movie/"+path+".mp4";
	}

	/**
	 * 動画字幕ファイルのパス
	 */
	static public string CreateMovieSubtitlesPath( string path )
	{
		return GameCore.getGameBase()+"/system/string/movieSubtitles/"+path;
	}

	/**
	 * 動画字幕A/Bボタンファイルのパス
	 */
	 static public string CreateMovieSubtitlesSubPath( string path )
	 {
	 	// Same folder as CreateMovieSubtitlesPath, with _02 appended to the name.
	 	return GameCore.getGameBase()+"/system/string/movieSubtitles/"+path+"_02";
	 }

	/// <summary>
	/// フォーカスを初期位置に移動
	/// </summary>
	static public void SetDefaultFocus(){
		// Selects NextTrigger only if an active object with that name exists. Otherwise the
		// current selection is left unchanged.
		GameObject obj = GameObject.Find( "NextTrigger" );
		if( obj ){
			EventSystem.current.SetSelectedGameObject( obj );
		}
	}

	/// <summary>
	/// 文化祭手紙選択肢テキスト取得
	/// </summary>
	static public string uiLetterGetSelectionStr( int chapter, int route, int selection, int index ){

		// Builds a numeric text id from the prefix 02, two-digit chapter and route, then
		// selection*10+index+1. Chapter 1, route 2, selection 0, index 1 gives 02010202, which is
		// parsed to 2010202.
		int lb = (selection*10) + index+1;

		string sStr = String.Format("02{0}{1}{2}",
									chapter.ToString("D2"),
									route.ToString("D2"),
									lb.ToString("D2"));
		return dbScripterText.GetText( int.Parse( sStr ) );
	}

	
	/// ここから
	/// シングルトンパターン
	private static GameCore mine  // getter only
	{
		// Finds the component on the GameCore child of the GameCommon object and caches it. A
		// destroyed instance tests false and is looked up again.
		get
		{
			GameCore Result;
			if( __mine )
			{
				Result = __mine;
			}else{
				Result = GameObject.Find("GameCommon/GameCore").GetComponent<GameCore>();
				__mine = Result;
			}
			return Result;
		}
	}

	/// <summary>
	/// コルーチン作成
	/// </summary>
	public static Coroutine createCoroutine( IEnumerator routine )
	{
		// Lets static code run coroutines on this component. They stop if its object is disabled
		// or destroyed.
		return mine.StartCoroutine( routine );
	}
	/// ここまで

	public static void dlcListupStart()
	{
	}
	
	/// <summary>
	/// Together with the methods around it, reports DLC listing as already finished and every DLC
	/// number as found, with empty names and explanations.
	/// </summary>
	public static bool dlcListupIsEnd()
	{
		return true;
	}
	
	public static string dlcGetName( int no )
	{
		return string.Empty;
	}
	
	public static string dlcGetExplain( int no )
	{
		return string.Empty;
	}
	
	public static bool dlcIsFound( int no ){
		return true;
	}

	/// <summary>
	///  ルート名称取得
	/// </summary>
	static public string GetRouteName( dbSavedata.AdvRoute route )
	{
		switch( route )
		{
		// Horror and any unlisted route share system string 53.
		default:
		case dbSavedata.AdvRoute.Horror:	return dbCore.GetStrSystem(53); 
		case dbSavedata.AdvRoute.Hime:		return dbCore.GetStrSystem(54);
		case dbSavedata.AdvRoute.Sf:		return dbCore.GetStrSystem(55);
		case dbSavedata.AdvRoute.Siori:		return dbCore.GetStrSystem(56);
		case dbSavedata.AdvRoute.True:		return dbCore.GetStrSystem(57);
		}
	}
}
