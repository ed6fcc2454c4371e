/*
 * Loops an Image through the frames from GameResource, showing the next one every changeTime
 * seconds. Start loads every frame and shows frame 0. Update adds up time and steps the index
 * modulo the frame count. With no frames, Update only resets the timer.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShakeLine : MonoBehaviour
{
	public float changeTime = 0.1f;

	private Sprite[] spr;
	private float current;
	private int sprCnt;
	private int index = 0;

	private Image __ImageObj = null;
	private Image m_ImageObj { get { if(__ImageObj==null){ __ImageObj = this.transform.GetComponent<Image>(); } return __ImageObj; } }

	void Start ()
	{
		sprCnt = GameResource.getShakeLineMax();
		if(sprCnt>0)
		{
			spr = new Sprite[sprCnt];
			for(int i=0;i<sprCnt;i++){ spr[i] = GameResource.getShakeLine(i); }
			m_ImageObj.sprite = spr[0];
		}
		// The large start value makes the first Update swap the frame at once.
		current = 9999.0f;
		index = 0;
	}

	void Update ()
	{
		current += Time.deltaTime;
		if (current >= changeTime)
		{
			if(sprCnt>0)
			{
				m_ImageObj.sprite = spr[index];
				index = (index+1)%sprCnt;
			}
			current = 0;
		}
	}
}
