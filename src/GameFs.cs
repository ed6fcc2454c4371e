/*
 * Loads files and Unity assets as coroutines hosted on the GameFs singleton, reports results
 * through callbacks, and offers an operation that checks whether a resource path loads to an
 * asset. Each public static method starts a private coroutine on GameFs.Instance, so the singleton
 * must exist first (see isReady). Paths are tested with GameResources.CheckPath before loading,
 * and a missing or non-text file reaches the callback as null bytes. Some coroutines first wait
 * for sysFs to finish binding. Voice checks instead look straight inside the bundle that sysFs
 * maps the path to.
 */
using System.Collections;
using UnityEngine;
using CielaSpike;

/// <summary>
/// Lets an operation be yielded from a coroutine. Unity calls MoveNext each frame and resumes the
/// caller once IsDone returns true. Current is always null and Reset does nothing.
/// </summary>
public abstract class GameFsLoadOperation : IEnumerator
{
	public abstract bool Update();
	public abstract bool IsDone();


	public object Current
	{
		get { return null; }
	}
	
	public bool MoveNext()
	{
		return !IsDone();
	}   
	
	
	public void Reset()
	{
	}
}

public class GameFsCheckExistOperation : GameFsLoadOperation
{
	private GameResourceRequest m_Operation;

	/// <summary>
	/// When the path is unknown no load is started, so the operation is done at once and reports
	/// the file as absent.
	/// </summary>
	public GameFsCheckExistOperation( string path ) {
		if( GameResources.CheckPath(path) ) {
			m_Operation = GameResources.LoadAsync( path );
		} else {
			m_Operation = null;
		}
	}

	public override bool Update() { return false; }

	public override bool IsDone()
	{
		return ( m_Operation == null || m_Operation.isDone );
	}

	public bool isFileExist
	{ 
		get {
			if( m_Operation == null ) {
				return false;
			}
			// True only when the load produced a non-null asset.
			return m_Operation.asset ? true : false;
		}
	}
}

//-------------------------------------------------------------------------------------
/// <summary>
/// ファイルアクセス管理
/// </summary>
public class GameFs : SingletonMonoBehaviour<GameFs>
{
	/// <summary>
	/// ファイルのOpenチェックと終了を待つ処理
	/// </summary>
	public delegate IEnumerator CheckCallback();

	/// <summary>
	/// ファイルのOpenチェックと可変引数を飛ばす処理
	/// </summary>
	public delegate IEnumerator CheckCallbackOption(object[] objects);


	/// <summary>
	/// AssetBundleロード用コールバック
	/// </summary>
	public delegate void LoadAssetBundleCallback(Object asset, object[] objects);

	/// <summary>
	/// ファイルロード用コールバック
	/// </summary>
	/// <param name="bytes">Bytes.</param>
	/// <param name="objects">Objects.</param>
	public delegate void LoadCallback(byte[] bytes, object[] objects);

	/// <summary>
	/// ファイルロード用コールバック(Coroutine用)
	/// </summary>
	/// <param name="bytes">Bytes.</param>
	/// <param name="objects">Objects.</param>
	public delegate IEnumerator LoadCallbackEnumerator(byte[] bytes, object[] objects);

	/// <summary>
	/// リソースロード用コールバック
	/// </summary>
	public delegate void ResourcesLoadCallback(Object obj, object[] objects);

	/// <summary>
	/// 初期化用コールバック
	/// </summary>
	/// <param name="objects">Objects.</param>
	public delegate void SetupCallback(object[] objects);

	public static bool isReady()
	{
		return ( GameFs.Instance != null ) ? true : false;
	}

	private IEnumerator CheckBind()
	{
		// Polls once per frame until sysFs reports that binding is complete.
		while( !sysFs.CompleteBind() ){ yield return null; }
	}

	private IEnumerator LoadFileCoroutine(LoadCallback callback, string path, params object[] objects)
	{
		// An unknown path skips loading and calls back with null bytes immediately.
		if( GameResources.CheckPath(path) == false ) {
			callback(null, objects);
			yield break;
		}

		GameResourceRequest request = GameResources.LoadAsync(path);
		yield return request;

		// The asset must be a TextAsset. Any other type, or a failed load, reaches the callback as
		// null.
		TextAsset asset = request.asset as TextAsset;
		if( asset != null ) {
			callback(asset.bytes, objects);
		} else {
			callback(null, objects);
		}
	}

	private IEnumerator LoadFileCoroutine(CheckCallback check, LoadCallback callback, string path, params object[] objects)
	{
		if( GameResources.CheckPath(path) == false ) {
			callback(null, objects);
			yield break;
		}

		GameResourceRequest request = GameResources.LoadAsync(path);
		yield return request;

		// The check coroutine runs after the load and before the callback, so it can hold back
		// delivery until something else is ready.
		if( check != null ){
			yield return StartCoroutine(check());
		}

		TextAsset asset = request.asset as TextAsset;
		if( asset != null ) {
			callback(asset.bytes, objects);
		} else {
			callback(null, objects);
		}
	}

	private IEnumerator LoadFileCoroutineThreadCallback(CheckCallback check, LoadCallbackEnumerator callback, string path, params object[] objects)
	{
		if( GameResources.CheckPath(path) == false ) {
			// The callback is an enumerator, so it only runs when it is started.
			yield return this.StartCoroutineAsync(callback(null, objects));
			yield break;
		}

		GameResourceRequest request = GameResources.LoadAsync(path);
		yield return request;

		if( check != null ){
			yield return StartCoroutine(check());
		}

		TextAsset asset = request.asset as TextAsset;
		if( asset != null ) {
			// The callback enumerator is started with StartCoroutineAsync from the CielaSpike
			// namespace and awaited before this coroutine ends.
			yield return this.StartCoroutineAsync(callback(asset.bytes, objects));
		} else {
			yield return this.StartCoroutineAsync(callback(null, objects));
		}
	}

	private IEnumerator LoadAssetBundleCoroutine(LoadAssetBundleCallback callback, string path, params object[] objects)
	{
		if( !sysFs.CompleteBind() ){
			yield return StartCoroutine(CheckBind());
		}
	}

	private IEnumerator LoadResourcesCoroutine(ResourcesLoadCallback callback, string path, params object[] objects)
	{
		if( !sysFs.CompleteBind() ){
			yield return StartCoroutine(CheckBind());
		}

		// Checks the path first and allows a null callback. An unknown path delivers null.
		if( GameResources.CheckPath(path) ) {
			GameResourceRequest request = GameResources.LoadAsync(path);
			yield return request;

			if( callback != null) { callback(request.asset, objects); }
		} else {
			if( callback != null) { callback(null, objects); }
		}
	}

	private IEnumerator LoadResourcesSpriteCoroutine(ResourcesLoadCallback callback, string path, params object[] objects)
	{
		if( !sysFs.CompleteBind() ){
			yield return StartCoroutine(CheckBind());
		}

		// Requests the asset typed as Sprite and, unlike LoadResourcesCoroutine, skips the
		// CheckPath test.
		GameResourceRequest request = GameResources.LoadAsync<Sprite>(path);
		yield return request;

		if( callback != null) { callback(request.asset, objects); }
	}

	private IEnumerator SetupCoroutine(CheckCallbackOption check, SetupCallback callback, params object[] objects)
	{
		// check gets the same objects array before callback, so it can change entries that
		// callback then reads.
		yield return StartCoroutine(check(objects));
		callback(objects);
	}

	public static Coroutine LoadFile(LoadCallback callback, string path, params object[] objects)
	{
		// Returns the Coroutine so callers can yield on it and wait until the callback has run.
		return GameFs.Instance.StartCoroutine(GameFs.Instance.LoadFileCoroutine(callback, path, objects));
	}

	public static Coroutine LoadFile(CheckCallback check, LoadCallback callback, string path, params object[] objects)
	{
		return GameFs.Instance.StartCoroutine(GameFs.Instance.LoadFileCoroutine(check, callback, path, objects));
	}

	public static Coroutine LoadFileThreadCallback(CheckCallback check, LoadCallbackEnumerator callback, string path, params object[] objects)
	{
		return GameFs.Instance.StartCoroutine(GameFs.Instance.LoadFileCoroutineThreadCallback(check, callback, path, objects));
	}

	/// <summary>
	/// AssetBundleロード
	/// </summary>
	public static Coroutine LoadAssetBundle(LoadAssetBundleCallback callback, string path, params object[] objects)
	{
		return GameFs.Instance.StartCoroutine(GameFs.Instance.LoadAssetBundleCoroutine(callback, path, objects));
	}

	public static Coroutine LoadResources(ResourcesLoadCallback callback, string path, params object[] objects)
	{
		return GameFs.Instance.StartCoroutine(GameFs.Instance.LoadResourcesCoroutine(callback, path, objects));
	}

	public static Coroutine LoadResourcesSprite( ResourcesLoadCallback callback, string path, params object[] objects)
	{
		return GameFs.Instance.StartCoroutine(GameFs.Instance.LoadResourcesSpriteCoroutine(callback, path, objects));
	}

	/// <summary>
	/// チェック＋引数セッティング
	/// </summary>
	public static Coroutine Setup(CheckCallbackOption check, SetupCallback callback, params object[] objects)
	{
		return GameFs.Instance.StartCoroutine(GameFs.Instance.SetupCoroutine(check, callback, objects));
	}

	/// <summary>
	/// ファイルの存在チェック
	/// </summary>
	public static GameFsCheckExistOperation checkFileExistOperation( string path ) {
		// The returned operation has already started its load. Yield on it, then read isFileExist.
		return new GameFsCheckExistOperation( path );
	}

	/// <summary>
	/// ボイスファイルの存在チェック
	/// </summary>
	public static bool isVoiceFileExist( string path ){
		// AssetBundle用の分割名取得
		string strBdName;
		string strFileName;
		// sysFs splits the path into a bundle name and an asset name. The check runs synchronously
		// and gives false when sysFs returns no bundle for that name.
		sysFs.GetAssetBundleDivideName(path, out strBdName, out strFileName);

		// パック先のアセットバンドルを取得
		AssetBundle pAssetBundle = sysFs.GetAssetBundle(strBdName);
		if( pAssetBundle == null ) {
			return false;
		}

		return pAssetBundle.Contains( strFileName );
	}
}
