/*
 * Holds two static save states. sys is shared by every slot. local is the game state of the
 * current slot. An item table loaded by dbCore sits alongside them. Game code reads and changes
 * both states through the static accessors. Saving serializes them with BraraVo.Data.Binary, and a
 * slot save also appends a small header that a slot list can read without the body. Loading
 * replaces a whole state object, and only when deserializing succeeds. Play time adds up in
 * local.playTime from a realtime mark, which ResetPlayTime sets and RecalcTotalPlayTime advances.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// セーブデータ(ゲームの状態と設定).
/// システムデータ(設定・キー設定・クリア状況)と、スロットに保存するローカルデータを持つ.
/// </summary>
public class dbSavedata
{
	public enum AdvRoute
	{
		Horror,
		Hime,
		Sf,
		Siori,
		True,
	}

	/// <summary>
	/// 時間帯.
	/// </summary>
	public enum TimeZone
	{
		Noon,
		Evening,
		Night,
	}

	/// <summary>
	/// システムデータ(全スロット共通).
	/// </summary>
	[Serializable]
	public class SystemData
	{
		/// <summary>
		/// These field initializers are the default settings, because SetDefaultSettings simply
		/// constructs a new SystemData.
		/// </summary>
		public float bgmVolume = 0.8f;
		public float seVolume = 0.8f;
		public float voiceVolume = 1.0f;
		public bool heroineVoiceAya = true;
		public bool gameClear;
		public bool galleryOpen;
		public int listSaveFocusPos;
		/// <summary>
		/// Stays null until GetSystemSaveDataBinary exports the current key mapping into it.
		/// ApplyKeyConfig treats null as "use default keys".
		/// </summary>
		public sysInputSaveKey keyConfig;
	}

	/// <summary>
	/// ローカルデータ(スロットごと).
	/// </summary>
	[Serializable]
	public class LocalData
	{
		public int storyProgress;
		public AdvRoute route;
		public double playTime;
		/// <summary>
		/// A name that was never set reads as 0 through GetFlag, so absent and zero look the same.
		/// </summary>
		public Dictionary<string, int> flags = new Dictionary<string, int>();
		public int saveAreaID;
		public TimeZone timeZone;
		public List<int> openAreas = new List<int>();
		public List<int> newAreas = new List<int>();
		/// <summary>
		/// -1 is the starting value for a new game.
		/// </summary>
		public int nowAdvBgm = -1;
		public bool advBgmCompelContinue;
		public List<AreaChara> areaCharas = new List<AreaChara>();
		public List<int> haveItems = new List<int>();	// 持っているアイテム(手に入れた順)
		public List<int> tutorialFinish = new List<int>();	// 見終わったチュートリアル(dbTutorial.Type)
	}

	/// <summary>
	/// エリアに配置されているキャラクター(コマ).
	/// </summary>
	[Serializable]
	public class AreaChara
	{
		public int areaID;
		public int CharaID;
		public string EntryName;
		public string coma_inside_image;
		public string coma_bg_image;
		public bool coma_isDisp;
	}

	/// <summary>
	/// スロットのヘッダー(本体を読まずに一覧表示に使う).
	/// </summary>
	public class LocalHeader
	{
		/// <summary>
		/// These four fields are written and read in a fixed order by ToBinary and
		/// CreateFromBinary.
		/// </summary>
		int chapter;
		string titleName = string.Empty;
		string subTitleName = string.Empty;
		DateTime saveDate;

		public void CreateFromBinary( byte[] bytes )
		{
			using( BinaryReader reader = new BinaryReader( new MemoryStream( bytes ) ) )
			{
				// The read order must match ToBinary exactly: int32 chapter, then two
				// length-prefixed strings, then int64 ticks.
				chapter = reader.ReadInt32();
				titleName = reader.ReadString();
				subTitleName = reader.ReadString();
				// The date is stored as ticks, so it comes back with full precision.
				saveDate = new DateTime( reader.ReadInt64() );
			}
		}

		public byte[] ToBinary()
		{
			using( MemoryStream ms = new MemoryStream() )
			using( BinaryWriter writer = new BinaryWriter( ms ) )
			{
				writer.Write( chapter );
				writer.Write( titleName );
				writer.Write( subTitleName );
				writer.Write( saveDate.Ticks );
				// Flush pushes the writer's buffered bytes into the stream before ToArray copies
				// them out.
				writer.Flush();
				return ms.ToArray();
			}
		}

		public static LocalHeader CreateNow()
		{
			// Built from the current local state, so play time added since the last
			// RecalcTotalPlayTime is not included. For example, a playTime of 3725 seconds passes
			// "1", "02" and "05" into the system-29 format string.
			return new LocalHeader() {
				chapter = GetStoryProgressChapter(),
				titleName = GetChapterName(),
				subTitleName = string.Format( dbCore.GetStrSystem( 29 ), GetPlayTimeHour().ToString(), GetPlayTimeMinute().ToString( "D2" ), GetPlayTimeSecond().ToString( "D2" ) ),
				saveDate = DateTime.Now,
			};
		}

		public int getChapter()			{ return chapter; }
		public string getTitleName()	{ return titleName; }
		public string getSubTitleName()	{ return subTitleName; }
		public int getSaveYear()		{ return saveDate.Year; }
		public int getSaveMonth()		{ return saveDate.Month; }
		public int getSaveDay()			{ return saveDate.Day; }
		public int getSaveHour()		{ return saveDate.Hour; }
		public int getSaveMinute()		{ return saveDate.Minute; }
		public int getSaveSeconds()		{ return saveDate.Second; }
	}

	private static SystemData sys = new SystemData();
	private static LocalData local = new LocalData();
	/// <summary>
	/// Realtime of the last play-time checkpoint. It is static and not serialized, so it belongs to
	/// the running session, not to any slot.
	/// </summary>
	private static float playTimeMark;

	//-------------------------------------------------------------------------
	// 初期化
	//-------------------------------------------------------------------------
	public static void SetDefaultSettings()
	{
		// Replacing sys resets every setting, including keyConfig back to null. Then the default
		// keys are mapped, and ApplyConfig pushes the default volumes to the sound system.
		sys = new SystemData();
		GameKey.setDefaultKeyboard();
		GameKey.setDefaultPad();
		ApplyConfig();
	}

	public static void SetGameStartParameter()
	{
		// A fresh LocalData clears flags, items, tutorials and play time. It is then given the
		// start area and the start open areas and characters from dbArea, and the play-time mark
		// is restarted.
		local = new LocalData();
		local.saveAreaID = GameCore.dbgFirstAreaID;
		local.openAreas.AddRange( dbArea.GetStartOpenAreas() );
		local.areaCharas.AddRange( dbArea.GetStartAreaCharas() );
		ResetPlayTime();
	}

	//-------------------------------------------------------------------------
	// 設定
	//-------------------------------------------------------------------------
	public static void ApplyConfig()
	{
		sysSound.SetVolume( sys.bgmVolume, sys.seVolume, sys.voiceVolume );
	}

	public static void ApplyKeyConfig()
	{
		// Null means no key mapping was saved, which is the case after SetDefaultSettings or with
		// data saved without one.
		if( sys.keyConfig == null )
		{
			GameKey.setDefaultKeyboard();
			GameKey.setDefaultPad();
		}
		else
		{
			sysInput.ImportKeyConfig( sys.keyConfig );
		}
	}

	public static bool isHeroineVoiceTypeAya()	{ return sys.heroineVoiceAya; }
	public static bool isGameClear()			{ return sys.gameClear; }
	public static bool isGalleryOpen()			{ return sys.galleryOpen; }
	public static void SetGalleryOpen( bool open )	{ sys.galleryOpen = open; }

	public static void SetListSaveFocusPos( int pos )	{ sys.listSaveFocusPos = pos; }
	public static int GetListSaveFocusPos()				{ return sys.listSaveFocusPos; }

	//-------------------------------------------------------------------------
	// ゲーム進行
	//-------------------------------------------------------------------------
	public static int GetStoryProgress()			{ return local.storyProgress; }
	public static void SetStoryProgress( int no )	{ local.storyProgress = no; }
	/// <summary>
	/// 章 = 進行度の100の位.
	/// </summary>
	public static int GetStoryProgressChapter()		{ return local.storyProgress / 100; }
	/// <summary>
	/// Chapter names are menu strings at 100 plus the chapter; chapter 12 reads menu id 112.
	/// </summary>
	public static string GetChapterName()			{ return dbCore.GetStrMenu( 100 + GetStoryProgressChapter() ); }
	public static AdvRoute GetRoute()				{ return local.route; }

	public static int GetFlag( string name )
	{
		int value;
		return local.flags.TryGetValue( name, out value ) ? value : 0;
	}
	public static void SetFlag( string name, int value )
	{
		// Adds the flag or overwrites it. No value is rejected.
		local.flags[name] = value;
	}

	//-------------------------------------------------------------------------
	// ワールドマップ
	//-------------------------------------------------------------------------
	public static int GetSaveAreaID()					{ return local.saveAreaID; }
	public static void SetSaveAreaID( int areaID )		{ local.saveAreaID = areaID; }
	public static TimeZone GetNowTimeZone()				{ return local.timeZone; }
	public static void SetNowTimeZone( TimeZone zone )	{ local.timeZone = zone; }
	public static bool WorldAreaIsOpen( int areaID )	{ return local.openAreas.Contains( areaID ); }
	public static bool WorldIsNew( int areaID )			{ return local.newAreas.Contains( areaID ); }

	public static void WorldSetNew( int areaID, bool isNew )
	{
		// Removing first keeps at most one entry per area. Marking it again moves that entry to
		// the end of the list.
		local.newAreas.Remove( areaID );
		if( isNew ) local.newAreas.Add( areaID );
	}

	public static string GetTimeZoneStr( TimeZone zone )	{ return zone.ToString(); }

	/// <summary>
	/// エリアにいるキャラクターの数.
	/// </summary>
	public static int QuestAreaComaEnum( int areaID )
	{
		// Filters the list on every call. An index used with QuestAreaComaEnumGetInfo counts only
		// that area's characters, in list order.
		return local.areaCharas.FindAll( c => c.areaID == areaID ).Count;
	}

	public static AreaChara QuestAreaComaEnumGetInfo( int areaID, int index )
	{
		return local.areaCharas.FindAll( c => c.areaID == areaID )[ index ];
	}

	//-------------------------------------------------------------------------
	// ADVのBGM
	//-------------------------------------------------------------------------
	public static int GetNowAdvBGM()							{ return local.nowAdvBgm; }
	public static void SetNowAdvBGM( int id )					{ local.nowAdvBgm = id; }
	/// <summary>
	/// スクリプトが終わってもADVのBGMを鳴らし続けるか.
	/// </summary>
	public static bool isAdvBgmCompelContinueMode()				{ return local.advBgmCompelContinue; }
	public static void SetAdvBgmCompelContinueMode( bool flag )	{ local.advBgmCompelContinue = flag; }

	/// <summary>
	/// エリアを開く(新しく開いたエリアには NEW が付く).
	/// </summary>
	public static void WorldOpenArea( int areaID )
	{
		// An area that is already open returns here, so opening it again does not bring back its
		// NEW mark.
		if( WorldAreaIsOpen( areaID ) ) return;
		local.openAreas.Add( areaID );
		WorldSetNew( areaID, true );
	}

	//-------------------------------------------------------------------------
	// アイテム(アイテム表は dbCore が読み込む: id, 名前, 説明, 画像)
	//-------------------------------------------------------------------------
	private static Dictionary<int, string[]> itemTable = new Dictionary<int, string[]>();

	public static void SetItemData( List<string[]> rows )
	{
		itemTable = new Dictionary<int, string[]>();
		// Each full row is stored under its first column, with name, description and image in
		// columns 1 to 3. A duplicate id keeps the later row.
		foreach( string[] cols in rows ) itemTable[ int.Parse( cols[0] ) ] = cols;
	}

	/// <summary>
	/// アイテムを手に入れる(持っていれば何もしない).
	/// </summary>
	public static void AddHaveItem( int id )
	{
		// Duplicates are ignored, so the list keeps the order of first acquisition.
		if( !local.haveItems.Contains( id ) ) local.haveItems.Add( id );
	}

	/// <summary>
	/// 持っているアイテムの数. 以下の index は手に入れた順の番号.
	/// </summary>
	public static int EnumHaveItem()							{ return local.haveItems.Count; }
	public static int EnumHaveItemGetID( int index )			{ return local.haveItems[ index ]; }
	/// <summary>
	/// The item id must exist in itemTable, or the dictionary lookup throws.
	/// </summary>
	public static string EnumHaveItemGetName( int index )		{ return itemTable[ local.haveItems[ index ] ][1]; }
	public static string EnumHaveItemGetExplain( int index )	{ return itemTable[ local.haveItems[ index ] ][2]; }
	public static string EnumHaveItemGetImagePath( int index )	{ return GameCore.CreateShowItemPartsPath( itemTable[ local.haveItems[ index ] ][3] ); }

	/// <summary>
	/// 今いるエリアの「聞けることがない」「見せるアイテムがない」文言. 無い(空)ときは画面が共通の文言を出す.
	/// </summary>
	public static string GetQuestHearNoTopicText()	{ return dbArea.GetNoTopicText( GetSaveAreaID() ); }
	public static string GetQuestShowNoItemText()	{ return dbArea.GetNoItemText( GetSaveAreaID() ); }

	//-------------------------------------------------------------------------
	// チュートリアル(dbTutorial)
	//-------------------------------------------------------------------------
	public static bool isTutorialFinish( int type )		{ return local.tutorialFinish.Contains( type ); }
	public static void SetTutorialFinish( int type )	{ if( !isTutorialFinish( type ) ) local.tutorialFinish.Add( type ); }

	//-------------------------------------------------------------------------
	// プレイ時間
	//-------------------------------------------------------------------------
	public static void ResetPlayTime()
	{
		// Only moves the mark. The playTime already accumulated is left as it is.
		playTimeMark = Time.realtimeSinceStartup;
	}

	public static void RecalcTotalPlayTime()
	{
		float now = Time.realtimeSinceStartup;
		// Adds the realtime that passed since the mark, then moves the mark to now, so the next
		// call counts only new time. GetLocalSaveDataBinary does not call this itself.
		local.playTime += now - playTimeMark;
		playTimeMark = now;
	}

	/// <summary>
	/// For 3725 seconds: hour 3725/3600 = 1, minute (3725/60)%60 = 62%60 = 2, second 3725%60 = 5.
	/// </summary>
	public static int GetPlayTimeHour()		{ return (int)( local.playTime / 3600 ); }
	public static int GetPlayTimeMinute()	{ return (int)( local.playTime / 60 ) % 60; }
	/// <summary>
	/// The cast to int happens before % 60, so any fraction of a second is dropped.
	/// </summary>
	public static int GetPlayTimeSecond()	{ return (int)local.playTime % 60; }

	//-------------------------------------------------------------------------
	// セーブデータ変換
	//-------------------------------------------------------------------------
	/// <summary>
	/// 読めなければ null.
	/// </summary>
	static T FromBinary<T>( byte[] bytes, bool crypto ) where T : class
	{
		// Any exception from deserializing is logged with the type name and turned into null, so
		// the Set methods can leave the current state untouched.
		try
		{
			return new BraraVo.Data.Binary().BinaryToObject<T>( bytes, crypto );
		}
		catch( Exception ex )
		{
			Debug.LogError( typeof(T).Name + ": " + ex.Message );
			return null;
		}
	}

	public static byte[] GetSystemSaveDataBinary( bool crypto )
	{
		// The live key mapping is copied into sys just before serializing, so the saved settings
		// carry the current keys.
		sys.keyConfig = sysInput.ExportKeyConfig();
		return new BraraVo.Data.Binary().ObjectToBinary( sys, crypto );
	}

	public static bool SetSystemSaveDataBinary( byte[] bytes, bool crypto )
	{
		SystemData data = FromBinary<SystemData>( bytes, crypto );
		if( data == null ) return false;
		// sys is replaced only after a successful read. On failure the previous settings stay
		// active.
		sys = data;
		return true;
	}

	/// <summary>
	/// 本体 + ヘッダー + ヘッダーサイズ(int). ヘッダーは末尾から読める(BraraVo.Data.Crypto.LoadHeaderBinary).
	/// </summary>
	public static byte[] GetLocalSaveDataBinary( bool crypto )
	{
		// Layout: serialized body, then the header, then the header length as 4 bytes from
		// BitConverter. For a 500-byte body and a 40-byte header, the array is 544 bytes and the
		// length sits at offset 540.
		byte[] body = new BraraVo.Data.Binary().ObjectToBinary( local, crypto );
		byte[] header = LocalHeader.CreateNow().ToBinary();
		byte[] bytes = new byte[ body.Length + header.Length + sizeof(int) ];
		body.CopyTo( bytes, 0 );
		header.CopyTo( bytes, body.Length );
		BitConverter.GetBytes( header.Length ).CopyTo( bytes, body.Length + header.Length );
		return bytes;
	}

	public static bool SetLocalSaveDataBinary( byte[] bytes, bool crypto )
	{
		LocalData data = FromBinary<LocalData>( bytes, crypto );
		if( data == null ) return false;
		// The whole LocalData is replaced. Nothing from the previous slot state is merged in.
		local = data;
		return true;
	}
}
