/*
 * Gives the config prefab path and registers that prefab in the UI object pool.
 */
using UnityEngine;

public class uiConfig : MonoBehaviour
{
	public static string prefName()
	{
		return "Prefabs/config/uiConfig";
	}

	public static void CreatePool()
	{
		GamePool.EntryObject( GamePool.Type.UI, prefName() );
	}
}
