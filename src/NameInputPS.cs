/*
 * Gives the name input prefab's resource path through prefName.
 */
using UnityEngine;

public class NameInputPS : MonoBehaviour
{
	public static string prefName()
	{
		return "Prefabs/common/NameInputPS";
	}
}
