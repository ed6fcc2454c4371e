/*
 * Boots the shared game systems once, when the persistent GameCommon object wakes. It sets up the
 * file, sound, tween, scene and database layers, preloads a few UI prefabs into a small fixed-size
 * cache, and keeps the object alive across scene loads. Static flags and the cached instance let
 * other code poll readiness. isInitialized reports true only when the ADV engine and database are
 * ready, scripts are not initializing and the pool is not loading, and its first true call runs
 * the one-time key and save-data setup.
 */
using UnityEngine;
using System.Collections;
using CielaSpike;

public class GameCommon : MonoBehaviour
{
	/// <summary>
	/// One cache slot. A null or empty name marks the slot as free, and obj stays null until the
	/// asynchronous load finishes.
	/// </summary>
	public struct ResourcesCache
	{
		public string name;
		public Object obj;
	}

	// 各端末ごとに指定すればいい
	public string[] BindSoundFiles;

	public string DebugBindSoundPath = string.Empty;

	/// <summary>
	/// initialized is set only at the end of Initialize, and firstInitialize guards the one-time
	/// setup in isInitialized. Both are static, so every instance shares them.
	/// </summary>
	static bool initialized = false;
	static bool firstInitialize = false;
	ResourcesCache[] resCache;

	private static GameCommon __mine = null;
	/// <summary>
	/// Returns the cached instance, or finds the object named GameCommon and caches its component.
	/// Unity's bool test treats a destroyed object as false, so a stale reference triggers a fresh
	/// lookup.
	/// </summary>
	private static GameCommon mine  // getter only
	{
		get
		{
			GameCommon Result;
			if( __mine )
			{
				Result = __mine;
			}else{
				Result = GameObject.Find("GameCommon").GetComponent<GameCommon>();
				__mine = Result;
			}
			return Result;
		}
	}


	public static bool isInitialized()
	{
		if( AdvEngineMain.isInitialized() == false ){
			return false;
		}

		if( sysScript.isInitializeRunningAll() == true ){
			return false;
		}

		bool result = isOnlyInitialized();
		if( result == false ){
			return false;
		}

		if( GamePool.IsLoading() ){
			return false;
		}

		// Runs once, on the first call where every check above passes. GameKey.init reads strings
		// through dbCore, which isOnlyInitialized has already confirmed is ready.
		if( firstInitialize == false ){
			GameKey.init();						// キー初期化
			dbSavedata.SetDefaultSettings();	// 設定をデフォルトにする(dbSaveGame.DeviceDataDecode()で端末別データ読み込み)
			dbSavedata.SetGameStartParameter();	// ゲームスタート後に必要なデータを初期化
			firstInitialize = true;
		}

		return true;
	}

	public static bool isOnlyInitialized(){
		if( dbCore.isInitialized() == false ){
			return false;
		}

		if( initialized == false ){
			return false;
		}

		return true;
	}

	/// <summary>
	/// Allocates 1024 byte arrays of MB*1024 bytes each, MB MiB in total (28 gives 28 MiB), then
	/// drops the only reference so all of them become garbage.
	/// </summary>
	void expandMonoHeap(int MB)
	{
		object[] tmp=new object[1024];
		for(int i=0;i<1024;++i)
		{
			tmp[i]=new byte[MB*1024];
		}
		tmp=null;
	}

	void startResCache(int cnt)
	{
		resCache = new ResourcesCache[cnt];
	}

	/// <summary>
	/// StartCoroutine runs this body synchronously up to the first yield. The slot's name is
	/// therefore claimed before addResCache returns, and a repeat call with the same path sees it
	/// as already cached.
	/// </summary>
	IEnumerator entryResCacheCoroutine(string path){
		int idx = -1;
		for( int i = 0; i < resCache.Length; ++i )
		{
			if( string.IsNullOrEmpty( resCache[i].name ) ) {
				resCache[i].name = path;
				idx = i;
				break;
			}
		}
		GameResourceRequest req = GameResources.LoadAsync( path );
		yield return req;
		resCache[idx].obj = req.asset;
	}

	/// <summary>
	/// Starts a load only if no slot already holds this path name.
	/// </summary>
	void addResCache( string path )
	{
		bool ok = false;
		for( int i = 0; i < resCache.Length; ++i )
		{
			if( resCache[i].name == path ) {
				ok = true;
				break;
			}
		}
		if( !ok ) {
			StartCoroutine(entryResCacheCoroutine(path));
		}
	}

	/// getObjectはResources.Load()と同じ戻り値
	public static Object getResCacheObject( string path )
	{
		// Linear search by exact name. It returns null for an unknown path, and also for a known
		// one whose load has not finished yet.
		for( int i = 0; i < mine.resCache.Length; ++i )
		{
			if( mine.resCache[i].name == path ) {
				return mine.resCache[i].obj;
			}
		}
		return null;
	}

	public static void CreateSceneAuto()
	{
		GameScene.LoadLevelAdditive( "GameCommon" );	// ゲームのコアとなるシーンをロードする
		GameScene.LoadLevelAdditive( "AdvEngine" );		// AdvEngineのコアとなるシーンをロードする
	}

	/// 追加終了後一度だけ実行する初期化
	private void Initialize()
	{
		//テキストの文字列比較を、カルチャ情報を無視した上で実行する
		System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
		sysFs.Initialize( new sysFsSetupParam(){
			debugBindSoundPath = DebugBindSoundPath,
			sound = { basicDir = "SOUND", bindPath = BindSoundFiles },
		});

		sysSoundSetupParam soundParam = new sysSoundSetupParam();
		soundParam.SetDefaultSetting();
		soundParam.BgmCh    = 4;	// BGMチャンネル数
		soundParam.SystemSeCh = 64;	// システムSE用（あまりストップしないものとして）
		soundParam.SeCh     = 5;	// 一般SEチャンネル数(各チャンネルはシステムSEチャンネルの前に並びます)
		soundParam.LoopSeCh = 3;	// ループSEチャンネル数
		soundParam.VoiceCh  = 3;	// ボイスチャンネル数
		sysSound.Initialize( soundParam );
		sysSound.SetVoiceHighlightPower( 0.7f );		// ボイスを変更すれば高揚具合を変更
		sysSound.SetVoiceHighlightSpeedSec( 0.8f );  // ボイスを変更すれば変動早さ変更

		// DOTween初期化
		DG.Tweening.DOTween.Init();

		// ゲームシーン生成 -> 初期化
		GameScene gameScene = this.transform.GetComponentInChildren<GameScene>();
		gameScene.Initialize();

		dbCore.Initialize();

		// リソースキャッシュ
		startResCache( 10 );
		addResCache( NameInputPS.prefName() );
		addResCache( uiYesNo.prefabName() );
		addResCache( uiMsgbox.prefabName() );
		addResCache( uiKeyConfig.prefName() );
		addResCache( sysImeDialog.prefName() );

		// 以下記載のコンポーネントもここで初期化しておく
		uiConfig.CreatePool();
		uiSaveLoad.CreatePool();
		uiMobilePhone.CreatePool();
		sysSaveGameDefault.CreatePool();

		// ヒープ用メモリを確保
		expandMonoHeap(28);

		// Set last, so isOnlyInitialized stays false until every step above has returned.
		initialized = true;
	}

	private void Awake() {
		initialized = false;

		// GameResources must be ready before Initialize, because its resource cache calls
		// GameResources.LoadAsync.
		GameResources.Init();
		Initialize();
		Object.DontDestroyOnLoad(this.gameObject);
	}

	void Start() {}

	private void Update(){}
}
