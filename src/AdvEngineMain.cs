using UnityEngine;

/// <summary>
/// ADVエンジン本体("AdvEngine" シーン). シーン切り替えでは消えない.
/// </summary>
public class AdvEngineMain : MonoBehaviour
{
	private static AdvEngineMain mine;

	void Awake()
	{
		mine = this;
		DontDestroyOnLoad( gameObject );
	}

	public static bool isInitialized()
	{
		return mine != null;
	}
}
