/*
 * Static front end for loading resources from the packed data file. Init, guarded by active_,
 * builds the name cache and reader pool and creates a persistent GameObject. That object's Awake
 * makes the reader for blocking loads, its Update drives every async request each frame, and
 * OnDestroy closes all readers. Load reads the bytes, opens them as an in-memory bundle, takes the
 * bundle's first asset and unloads the bundle while keeping the asset.
 */
using UnityEngine;
using System.Collections.Generic;

//*************************************
//リソースマネージャクラス
//*************************************

public class GameResources : MonoBehaviour
{
	private static bool active_;

	static DataReader reader_ = null;

	public static void Init()
	{
		if (!active_)
		{
			// Setting the flag first makes any later Init call a no-op.
			active_ = true;

			// The name cache must exist before CheckPath or any read, as every lookup goes through
			// DataReader.dic_.
			DataReader.Init();
			GameResourceRequest.Init();

			GameObject go = new GameObject("GameResources");
			DontDestroyOnLoad(go);
			// AddComponent runs Awake at once, so reader_ exists by the time Init returns.
			go.AddComponent<GameResources>();
		}
	}

	//-----------------------------------------
	//概要　:読み込み
	//引数　:リソースへのパス
	//戻り値:読み込んだオブジェクト
	//-----------------------------------------
	public static UnityEngine.Object Load(string path)
	{
		// reader_ is set only in Awake, so Load needs Init to have run; an unknown name gives
		// null.
		byte[] bytes = reader_.Read(path);
		if (bytes == null) return null;
		AssetBundle ab = AssetBundle.LoadFromMemory(bytes);
		// Null too when the bundle can't be opened, e.g. while an async request holds it open.
		if (ab == null) return null;

		// Only the bundle's first asset is taken; Unload(false) frees the bundle but leaves obj
		// loaded.
		UnityEngine.Object obj = ab.LoadAsset(ab.GetAllAssetNames()[0]);
		ab.Unload(false);
		return obj;
	}

	public static Type Load<Type>(string path) where Type : UnityEngine.Object
	{
		byte[] bytes = reader_.Read(path);
		if (bytes == null) return null;
		AssetBundle ab = AssetBundle.LoadFromMemory(bytes);
		if (ab == null) return null;

		Type obj = ab.LoadAsset<Type>(ab.GetAllAssetNames()[0]);
		ab.Unload(false);
		return obj;
	}

	//-----------------------------------------
	//概要　:非同期読み込み
	//引数　:リソースへのパス
	//戻り値:リソースの非同期読み込みのステータスを取得する
	//-----------------------------------------
	public static GameResourceRequest LoadAsync(string path)
	{
		// The request starts in START and advances only through Update here; callers may yield on
		// it.
		return new GameResourceRequest(path);
	}

	public static GameResourceRequest LoadAsync<Type>(string path) where Type : UnityEngine.Object
	{
		return new GameResourceRequest.Generic<Type>(path);
	}

	//-----------------------------------------
	//概要　:アンロード
	//引数　:メモリから削除するオブジェクト
	//		 もう使われないリソースをメモリから削除
	//戻り値:なし
	//-----------------------------------------
	public static void UnloadAsset(UnityEngine.Object obj)
	{
	}

	public static AsyncOperation UnloadUnusedAssets()
	{
		return Resources.UnloadUnusedAssets();
	}

	//-----------------------------------------
	//概要　:パスの確認
	//引数　:リソースへのパス
	//戻り値:正しくはtrue, 間違っていればfalse
	//-----------------------------------------
	public static bool CheckPath(string path)
	{
		// Lowercased as DataReader.Read does, so this agrees with whether Read would find the
		// name.
		path = path.ToLower();
		return DataReader.dic_.ContainsKey(path);
	}

	//-----------------------------------------
	//概要　:初期化
	//引数　:シーンのロード時に0にしたクラス変数に対する処理
	//戻り値:なし
	//-----------------------------------------
	private void Awake()
	{
		reader_ = new DataReader();
		ListData.Binary = null;
		ListSound.List = null;
		ListMovie.List = null;
	}

	//-----------------------------------------
	//概要　:更新
	//引数　:なし
	//戻り値:なし
	//-----------------------------------------
	private void Update()
	{
		GameResourceRequest.UpdateAll();
	}

	//-----------------------------------------
	//概要　:遷移時処理
	//引数　:なし
	//戻り値:なし
	//-----------------------------------------
	private void OnDestroy()
	{
		if (reader_ != null)
		{
			reader_.Delete();
			reader_ = null;
		}

		// Readers held by pending requests and the pooled readers are closed after the blocking
		// reader.
		GameResourceRequest.DeleteAll();
	}
}
