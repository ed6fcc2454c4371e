/*
 * Spawns a clone of m_Moya under this transform about once a second and gives it spr and a start
 * angle; the angle moves on by 225° with each spawn.
 */
using UnityEngine;

public class qsMoyaControl : MonoBehaviour
{

	public GameObject m_Moya;
	float currentTime;
	public Sprite spr;
	float angle;

	// Use this for initialization
	void Start ()
	{
		// Starting far above the 1 s threshold makes the first Update spawn at once.
		currentTime = 9999;
	}
	
	// Update is called once per frame
	void Update ()
	{
		currentTime += Time.deltaTime;
		if(currentTime >=1.0f)
		{
			var x = sysUtility.Instantiate (m_Moya) as GameObject;
			// The clone is activated before SetAction because Unity cannot start a coroutine on an
			// inactive object; SetParent with false keeps the zero local position.
			x.SetActive (true);
			x.transform.localPosition = Vector3.zero;
			x.transform.SetParent (transform, false);
			var item = x.GetComponent<qsMoya> ();
			item.SetSprite (spr);
			item.SetAction (angle);
			currentTime = 0;
			angle += 225.0f;
		}
	}
}
