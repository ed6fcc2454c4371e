using UnityEngine;

public class uiKeyConfig : MonoBehaviour
{
	public static string prefName()
	{
		return "Prefabs/common/uiKeyConfig";
	}
}
