/*
 * Slides a place-name panel in and out. Start records the placed local position as the shown spot,
 * picks a point 130 units to its left as the hidden spot, and starts the panel there fully
 * transparent. Open sets optional text and, unless the panel is already shown, moves it in and
 * fades it up. Close moves and fades it out and deactivates the object when the move ends.
 */
using UnityEngine;
using DG.Tweening;

public class qsPlaceName : MonoBehaviour
{

	private bool isRunning;

	private Vector2 firstPos;
	private Vector2 nextPos;
	[SerializeField] Ease firstEase = Ease.OutBounce;
	[SerializeField] Ease endEase = Ease.Linear;
	[SerializeField] float firstTime =  0.7f;
	[SerializeField] float endTime =  0.4f;

	CanvasGroup m_group;

	sysUiText uiText;

	// Use this for initialization
	void Start ()
	{
		firstPos = new Vector2(transform.localPosition.x , transform.localPosition.y);
		nextPos =  new Vector2 (transform.localPosition.x-130 , transform.localPosition.y);

		uiText = transform.FindChild ("UiText").gameObject.GetComponent<sysUiText> ();
		m_group = GetComponent<CanvasGroup> ();

		m_group.alpha = 0;
		transform.SetLocalPositionX (nextPos.x);

	}

	
	// Update is called once per frame

	void Update ()
	{
	
	}

	void SetItemText(string text)
	{
		uiText.SetText( AdvEngineMain.TextConvert(text) );
	}

	public void Open(string text)
	{
		if (!(gameObject.activeSelf)) {
			gameObject.SetActive (true);
		}

		if (text != null) {
			SetItemText (text);
		}  

		// While the panel is shown, calling Open again only swaps the text. The DOKill calls also
		// cancel a pending close, so its CloseEnd never runs.
		if (!isRunning) {
			//OpenTween
			gameObject.transform.DOKill ();
			gameObject.transform.DOLocalMove (new Vector3 (firstPos.x, firstPos.y) , firstTime).SetEase(firstEase);
			m_group.DOKill ();
			m_group.DOFade (1, firstTime).SetEase(firstEase);
		}
		isRunning = true;
	}

	public void Open()
	{
		Open (null);
	}

	public void Close()
	{
		//CloseTween
		gameObject.transform.DOKill ();
		gameObject.transform.DOLocalMove (new Vector3 (nextPos.x, nextPos.y) , endTime).SetEase( endEase )
			.OnComplete(CloseEnd);
		m_group.DOKill ();
		m_group.DOFade (0, endTime).SetEase ( endEase );
		// Cleared right away instead of in CloseEnd, so an Open during the slide-out tweens the
		// panel back in.
		isRunning = false;
	}

	void CloseEnd()
	{
		gameObject.SetActive (false);
	}
}
