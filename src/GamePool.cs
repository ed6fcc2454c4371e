/*
 * Keeps one instance per prefab path. EntryObject starts a single async load per path, and
 * IsLoading reports whether any of those loads is unfinished. GetObject instantiates on first
 * request, using the loaded asset or a synchronous load if it is still loading, under folder
 * objects named after the path's directories. It returns that same inactive instance every time
 * after that. ReturnObject only deactivates it. GetObject throws KeyNotFoundException for a path
 * never entered.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 名前(プレハブのパス)で管理するUIオブジェクトのプール.
/// インスタンスはパスと同じ階層("Prefabs/saveload/uiSaveLoad")に置くので、名前でもパスでも探せる.
/// </summary>
public class GamePool
{
	public enum Type
	{
		UI,
	}

	class Entry
	{
		public Type type;
		public GameResourceRequest request;
		public GameObject obj;
	}

	private static Dictionary<string, Entry> entries = new Dictionary<string, Entry>();
	private static Dictionary<string, Transform> folders = new Dictionary<string, Transform>();

	/// <summary>
	/// 登録(非同期で読み込む).
	/// </summary>
	public static void EntryObject( Type type, string path )
	{
		// A repeated path is ignored, and the first type is kept.
		if( entries.ContainsKey( path ) ) return;
		entries[path] = new Entry() { type = type, request = GameResources.LoadAsync( path ) };
	}

	public static bool IsLoading()
	{
		foreach( Entry entry in entries.Values )
		{
			if( !entry.request.isDone ) return true;
		}
		return false;
	}

	/// <summary>
	/// インスタンスを取り出す(非アクティブのまま返す).
	/// </summary>
	public static GameObject GetObject( string path )
	{
		Entry entry = entries[path];
		if( entry.obj == null )
		{
			Object asset = entry.request.isDone ? entry.request.asset : GameResources.Load( path );
			int slash = path.LastIndexOf( '/' );
			// Example: "Prefabs/saveload/uiSaveLoad" goes under folder "Prefabs/saveload" and is
			// named "uiSaveLoad".
			entry.obj = (GameObject)Object.Instantiate( asset, Folder( slash < 0 ? string.Empty : path.Substring( 0, slash ) ) );
			entry.obj.name = path.Substring( slash + 1 );
			entry.obj.SetActive( false );
		}
		return entry.obj;
	}

	/// <summary>
	/// プールへ戻す.
	/// </summary>
	public static void ReturnObject( string path )
	{
		Entry entry;
		if( entries.TryGetValue( path, out entry ) && entry.obj != null )
		{
			entry.obj.SetActive( false );
		}
	}

	static Transform Folder( string path )
	{
		// A path without a slash gives an empty folder, so the instance sits at the scene root.
		if( path.Length == 0 ) return null;
		Transform folder;
		// The null check also catches a cached folder that has been destroyed, so it gets rebuilt.
		if( folders.TryGetValue( path, out folder ) && folder != null ) return folder;

		int slash = path.LastIndexOf( '/' );
		Transform parent = slash < 0 ? null : Folder( path.Substring( 0, slash ) );
		folder = new GameObject( path.Substring( slash + 1 ) ).transform;
		folder.SetParent( parent, false );
		// Only top folders are kept across loads; the child folders come along with them.
		if( parent == null ) Object.DontDestroyOnLoad( folder.gameObject );
		folders[path] = folder;
		return folder;
	}
}
