using UnityEngine;

/// <summary>
/// 共通定義
/// </summary>
public class Define
{
	/// <summary>
	/// インストール先(data.bin, Sound/, Movie/, inst.bin)
	/// </summary>
	public static string LOCAL_PATH
	{
		get { return Application.persistentDataPath + "/data"; }
	}
}
