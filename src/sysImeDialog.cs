/*
 * Supplies the prefab path used to create the IME dialog.
 */
using UnityEngine;

public class sysImeDialog : MonoBehaviour
{
	public static string prefName()
	{
		return "Prefabs/common/sysImeDialog";
	}
}
