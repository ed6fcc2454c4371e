/*
 * Moves the line image sideways by advancing the U offset of sysUvScroll each frame while not
 * paused, keeping V as it is. At the default speed of 0.25, one full cycle takes 4 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 画面の枠の線. 線の画像のUVを横に流し続け, Pause の間は止める.
/// </summary>
[RequireComponent(typeof(Image))]
[RequireComponent(typeof(sysUvScroll))]
public class qsFrameLine : MonoBehaviour
{
	public float speed = 0.25f;		// 1秒あたりに流れるUの量

	bool isPause;

	sysUvScroll __UvScroll;
	/// <summary>
	/// Finds sysUvScroll on first use and caches it. RequireComponent ensures it is there.
	/// </summary>
	sysUvScroll m_UvScroll { get { if(__UvScroll==null){ __UvScroll = this.transform.GetComponent<sysUvScroll>(); } return __UvScroll; } }

	void Update ()
	{
		if (isPause) {
			return;
		}
		// 1周(1.0)で戻す. 見た目は変わらない
		m_UvScroll.SetOffsetUV (Mathf.Repeat (m_UvScroll.AddU + speed * Time.deltaTime, 1.0f), m_UvScroll.AddV);
	}

	public void Pause(bool flag)
	{
		isPause = flag;
	}
}
