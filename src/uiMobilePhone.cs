/*
 * Names the phone UI prefab and registers that path in GamePool's UI pool.
 */
using UnityEngine;

public class uiMobilePhone : MonoBehaviour
{
	public static string prefName()
	{
		return "Prefabs/phone/uiMobilePhone";
	}

	public static void CreatePool()
	{
		GamePool.EntryObject( GamePool.Type.UI, prefName() );
	}
}
