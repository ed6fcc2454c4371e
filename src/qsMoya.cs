/*
 * Animates one short-lived sprite puff. SetAction randomizes its starting scale, extra growth and
 * spin, sets its starting angle and starts the Action coroutine. Action grows and turns the object
 * with relative linear tweens, fades its Image in and out, and then destroys the object. The
 * spawner calls SetSprite and then SetAction on each new clone.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;		
using DG.Tweening;

public class qsMoya : MonoBehaviour
{

	Image __ImageObj;	
	/// <summary>
	/// Looks up the Image on this transform the first time it is needed and reuses it after that.
	/// </summary>
	Image m_ImageObj{
		get{
			if (__ImageObj == null) {
				__ImageObj = transform.GetComponent<Image> ();
			} 
			return __ImageObj;}
	}

	public float scaling;
	public float rot;

	public float time = 0.5f;

	public void OnEnd()
	{
		Destroy (gameObject);
	}

	public void SetSprite(Sprite spr)
	{
		m_ImageObj.sprite = spr;
	}

	IEnumerator Action()
	{
		
		transform.DOKill ();
		// SetRelative adds the tween values to the current ones: with a start scale of 0.6 and
		// scaling of 2, x and y end at 2.6, and rot is added to the Z angle.
		transform.DOScale (new Vector3 (scaling, scaling, 1)
			, time
		).SetRelative ().SetEase (Ease.Linear);
		transform.DORotate ( new Vector3 (0, 0, rot), time
			, RotateMode.Fast
		).SetRelative ().SetEase (Ease.Linear);

		// Alpha starts at 0, fades up to 0.4 over the first 20% of time, holds for 60% and fades
		// back to 0 over the last 20%; with time 0.5 that is 0.1 s, 0.3 s and 0.1 s.
		m_ImageObj.color = new Color (1f, 1f, 1f, 0f);
		float target = 0.4f;

		m_ImageObj.DOFade (target, (time * 0.2f)).SetEase(Ease.Linear);
		yield return new WaitForSeconds (time * 0.2f);
		yield return new WaitForSeconds (time * 0.6f);
		m_ImageObj.DOFade (0f, (time * 0.2f)).SetEase(Ease.Linear);
		yield return new WaitForSeconds (time * 0.2f);

		Destroy (gameObject);
	}

	public void SetAction(float angle)
	{
		float scale = Random.Range (0.4f, 0.8f);
		transform.SetLocalScale (scale, scale, 1.0f);
		scaling = Random.Range (0.3f, 3.5f);

		transform.SetEulerAnglesZ (angle);
		rot = Random.Range (45f, 105.0f);
		// The integer form of Random.Range excludes its upper bound, so this gives 0 or 1, an even
		// chance for either spin direction.
		if(Random.Range (0, 2)<=0)
		{
			rot *= -1;
		}
		StartCoroutine (Action ());
	}

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
