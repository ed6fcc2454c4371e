/*
 * Each frame, scales the object to 0.9 in X and Y while the left mouse button is down, wherever
 * the pointer is, and back to 1 otherwise.
 */
using UnityEngine;

/// <summary>
/// 押すと縮むボタン. Reset() で元の大きさに戻す.
/// </summary>
public class uiPushButton : MonoBehaviour
{
	private const float PUSH_SCALE = 0.9f;

	void Update()
	{
		if( sysInput.isMouseDownL() )
		{
			transform.localScale = new Vector3( PUSH_SCALE, PUSH_SCALE, 1f );
		}
		else
		{
			Reset();
		}
	}

	public void Reset()
	{
		transform.localScale = Vector3.one;
	}
}
