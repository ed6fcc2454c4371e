using UnityEngine;

/// <summary>
/// GameObject / Transform の拡張メソッド.
/// </summary>
public static class GameObjectExtensions
{
	/// <summary>
	/// 子孫から名前で探す(見つからなければ null).
	/// </summary>
	public static GameObject FindDeep( this GameObject self, string name, bool includeInactive = false )
	{
		Transform found = Search( self.transform, name, includeInactive );
		if( found == null )
		{
			// シーン・プレハブの空の置き換えには直下に作られる
			found = self.transform.Find( name );
		}
		return found != null ? found.gameObject : null;
	}

	static Transform Search( Transform parent, string name, bool includeInactive )
	{
		foreach( Transform child in parent )
		{
			if( !includeInactive && !child.gameObject.activeSelf ) continue;
			if( child.name == name ) return child;
			Transform found = Search( child, name, includeInactive );
			if( found != null ) return found;
		}
		return null;
	}

	public static GameObject FindDeep( this Transform self, string name, bool includeInactive = false )
	{
		return self.gameObject.FindDeep( name, includeInactive );
	}

	public static void SetLocalScale( this Transform transform, float x, float y, float z )
	{
		transform.localScale = new Vector3( x, y, z );
	}

	/// <summary>
	/// ローカル回転Zに加算.
	/// </summary>
	public static void AddLocalEulerAnglesZ( this Transform transform, float z )
	{
		Vector3 angles = transform.localEulerAngles;
		angles.z += z;
		transform.localEulerAngles = angles;
	}
}
