using UnityEngine;

/// <summary>
/// GameObject / Transform の拡張メソッド.
/// </summary>
public static class GameObjectExtensions
{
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
