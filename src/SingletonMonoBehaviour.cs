/*
 * Base class for a component the scene holds once. Instance returns the cached object or searches
 * the scene for one, logging an error if none exists. Awake claims the slot only while it is still
 * empty.
 */
using UnityEngine;

/// <summary>
/// シーン上に1つだけ置くコンポーネントの基底.
/// Instance は最初の参照時にシーンから探す.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	protected static T instance;

	public static T Instance
	{
		get
		{
			if( instance == null )
			{
				instance = (T)FindObjectOfType( typeof(T) );
				if( instance == null )
				{
					Debug.LogError( typeof(T) + " is nothing" );
				}
			}
			return instance;
		}
	}

	protected virtual void Awake()
	{
		if( instance == null )
		{
			instance = this as T;
		}
	}
}
