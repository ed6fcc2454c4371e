/*
 * Extension helpers for GameObject, Transform and Graphic. FindDeep searches a tree depth-first by
 * name, skips inactive children and their subtrees unless asked not to, and then falls back to
 * Transform.Find on the object itself. Most of the other helpers read a Vector3 property, change
 * one component and write the whole value back, because the fields of a struct returned by a
 * property can't be assigned in place. The world helpers use position or eulerAngles; the local
 * ones use localPosition, localEulerAngles or localScale.
 */
using UnityEngine;
using UnityEngine.UI;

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
		// The recursive search runs first; the direct lookup below is only a fallback.
		Transform found = Search( self.transform, name, includeInactive );
		if( found == null )
		{
			// シーン・プレハブの空の置き換えには直下に作られる
			found = self.transform.Find( name );
		}
		// Returns null when neither lookup finds the name.
		return found != null ? found.gameObject : null;
	}

	static Transform Search( Transform parent, string name, bool includeInactive )
	{
		foreach( Transform child in parent )
		{
			// An inactive child is skipped with its whole subtree, so an active grandchild under
			// it is not found either. The test is activeSelf, not activeInHierarchy.
			if( !includeInactive && !child.gameObject.activeSelf ) continue;
			// Depth-first in child order: a child's entire subtree is searched before its next
			// sibling, and the first match is returned. With A/B/X and A/X, where B comes first,
			// the X under B is returned.
			if( child.name == name ) return child;
			Transform found = Search( child, name, includeInactive );
			if( found != null ) return found;
		}
		return null;
	}

	/// <summary>
	/// Same search, starting from the transform's GameObject.
	/// </summary>
	public static GameObject FindDeep( this Transform self, string name, bool includeInactive = false )
	{
		return self.gameObject.FindDeep( name, includeInactive );
	}

	/// <summary>
	/// 直下の子の一覧.
	/// </summary>
	public static GameObject[] GetChildrens( this Transform transform )
	{
		// Sized to childCount, so a transform with no children gives an empty array.
		GameObject[] children = new GameObject[ transform.childCount ];
		for( int i = 0; i < children.Length; ++i ) children[i] = transform.GetChild( i ).gameObject;
		return children;
	}

	public static void AddEulerAnglesZ( this Transform transform, float z )
	{
		// Works on world angles. Adding 30 to a z of 350 sets 380, which is the same rotation as
		// 20.
		Vector3 angles = transform.eulerAngles;
		angles.z += z;
		transform.eulerAngles = angles;
	}

	public static void SetPositionX( this Transform transform, float x )
	{
		Vector3 pos = transform.position;
		pos.x = x;
		transform.position = pos;
	}

	public static void SetPositionY( this Transform transform, float y )
	{
		Vector3 pos = transform.position;
		pos.y = y;
		transform.position = pos;
	}

	public static void SetPosition( this Transform transform, float x, float y, float z )
	{
		transform.position = new Vector3( x, y, z );
	}

	/// <summary>
	/// 回転Z(ワールド)だけ変える.
	/// </summary>
	public static void SetEulerAnglesZ( this Transform transform, float z )
	{
		// The world counterpart of SetLocalEulerAnglesZ; the two differ when the parent is
		// rotated.
		Vector3 angles = transform.eulerAngles;
		angles.z = z;
		transform.eulerAngles = angles;
	}

	public static void SetEulerAngles( this Transform transform, float x, float y, float z )
	{
		transform.eulerAngles = new Vector3( x, y, z );
	}

	public static void AddEulerAnglesY( this Transform transform, float y )
	{
		Vector3 angles = transform.eulerAngles;
		angles.y += y;
		transform.eulerAngles = angles;
	}

	public static void SetLocalPosition( this Transform transform, float x, float y, float z )
	{
		transform.localPosition = new Vector3( x, y, z );
	}

	public static void SetLocalPositionXY( this Transform transform, float x, float y )
	{
		// Keeps the current local z.
		transform.localPosition = new Vector3( x, y, transform.localPosition.z );
	}

	public static void AddLocalPositionX( this Transform transform, float x )
	{
		Vector3 pos = transform.localPosition;
		pos.x += x;
		transform.localPosition = pos;
	}

	public static void SetLocalEulerAngles( this Transform transform, float x, float y, float z )
	{
		transform.localEulerAngles = new Vector3( x, y, z );
	}

	public static void SetLocalEulerAnglesZ( this Transform transform, float z )
	{
		Vector3 angles = transform.localEulerAngles;
		angles.z = z;
		transform.localEulerAngles = angles;
	}

	public static void SetLocalScale( this Transform transform, float x, float y, float z )
	{
		transform.localScale = new Vector3( x, y, z );
	}

	public static void SetLocalScaleX( this Transform transform, float x )
	{
		Vector3 scale = transform.localScale;
		scale.x = x;
		transform.localScale = scale;
	}

	public static void SetLocalPositionX( this Transform transform, float x )
	{
		Vector3 pos = transform.localPosition;
		pos.x = x;
		transform.localPosition = pos;
	}

	public static void SetLocalPositionY( this Transform transform, float y )
	{
		Vector3 pos = transform.localPosition;
		pos.y = y;
		transform.localPosition = pos;
	}

	/// <summary>
	/// 色のアルファだけ変える.
	/// </summary>
	public static void SetAlpha( this Graphic graphic, float alpha )
	{
		// Color is a struct, so the copy is changed and then assigned back.
		Color color = graphic.color;
		color.a = alpha;
		graphic.color = color;
	}

	/// <summary>
	/// ローカル回転Zに加算.
	/// </summary>
	public static void AddLocalEulerAnglesZ( this Transform transform, float z )
	{
		// Local counterpart of AddEulerAnglesZ; the angle is relative to the parent.
		Vector3 angles = transform.localEulerAngles;
		angles.z += z;
		transform.localEulerAngles = angles;
	}
}
