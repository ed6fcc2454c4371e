/*
 * Runs a single game-over sequence. Create loads and instantiates the prefab, keeps it across
 * scene loads and starts a coroutine. That coroutine stops the BGM, starts a 2 s screen fade,
 * waits four seconds, shifts to the title, waits for the shift to finish, then destroys the
 * object. A static flag blocks a second Create until deleteMyself clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class uiGameover : MonoBehaviour
{
	static bool m_isRun = false;
	static GameObject m_obj = null;

	static void deleteMyself()
	{
		if(m_obj != null) {
			Destroy(m_obj);
			m_obj = null;
		}
		m_isRun = false;
	}

	IEnumerator 
	UpdateCoroutine(float fadeTime)
	{
		GameSound.StopBgm();
		GameScene.ScreenFadeStart(2.0f);
		yield return new WaitForSeconds(2.0f);
		yield return new WaitForSeconds(2.0f);

		GameScene.shiftTitle(0.25f);
		while (GameScene.isPartShifting()) {
			yield return null;
		}
		deleteMyself();
	}

	public static void
	Create()
	{
		if(m_isRun == true) {
			Debug.LogError("duplicate create1");
			return;
		}
		if(GameObject.Find("uiGameover") != null) {
			Debug.LogError("duplicate create2");
			return;
		}
		m_isRun = true;

		GameObject prefab = (GameObject)GameResources.Load("uiGameover");
		m_obj = sysUtility.Instantiate(prefab) as GameObject;
		// Keeping the object across scene loads lets its coroutine keep running through the shift
		// to the title.
		DontDestroyOnLoad(m_obj);
		uiGameover uiObj = GameObject.Find("uiGameover").transform.GetComponentInChildren<uiGameover>();
		if(uiObj != null)
			uiObj.StartCoroutine(uiObj.UpdateCoroutine(0));
	}

	public static bool
	isRun()
	{
		return m_isRun;
	}
}
