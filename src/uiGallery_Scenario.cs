/*
 * Runs a panel that lists scenario entries by wrapping a child sysUiScrollViewControl, showing a
 * "current / total" counter, and tweening its own open and close. Start caches components, sets
 * the two cursor images spinning forever in opposite directions, and hides the panel. Open takes
 * the item count from uiGallery's scenario data, resets the list to its first item and subscribes
 * to the list's close request. CloseRequest shrinks and fades the panel, then deactivates it once
 * the fade ends. ActiveControl is meant to be called each frame while open; it passes input to the
 * list and refreshes the counter.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class uiGallery_Scenario : MonoBehaviour
{
	sysUiScrollViewControl m_viewControl;
	CanvasGroup m_CanvasGroup;

	/// <summary>
	/// The child text is looked up on first access and cached; if the cached component is
	/// destroyed, Unity's null test fails and the lookup runs again.
	/// </summary>
	Text m_CounterLeft { get { return __m_CounterLeft ? __m_CounterLeft : (__m_CounterLeft = transform.Find("Counter/Left").GetComponent<Text>()); } } Text __m_CounterLeft;
	Text m_CounterRight { get { return __m_CounterRight ? __m_CounterRight : (__m_CounterRight = transform.Find("Counter/Right").GetComponent<Text>()); } } Text __m_CounterRight;

	Transform m_MainCursor { get { return __m_MainCursor ? __m_MainCursor : (__m_MainCursor = transform.FindDeep("cursor").transform); } } Transform __m_MainCursor;
	Transform m_MainCursor1 { get { return __m_MainCursor1 ? __m_MainCursor1 : (__m_MainCursor1 = m_MainCursor.Find("1")); } } Transform __m_MainCursor1;
	Transform m_MainCursor2 { get { return __m_MainCursor2 ? __m_MainCursor2 : (__m_MainCursor2 = m_MainCursor.Find("2")); } } Transform __m_MainCursor2;

	void
	Start()
	{
		m_viewControl = transform.GetComponentInChildren<sysUiScrollViewControl>();
		m_CanvasGroup = transform.GetComponent<CanvasGroup>();

		GameCore.IgnoreTouchSetting(transform);

		m_MainCursor1.GetComponent<Image>().sprite = GameResource.getCommonWindow_Cursor1();
		m_MainCursor2.GetComponent<Image>().sprite = GameResource.getCommonWindow_Cursor2();

		float time = 1.6f;
		// A relative -360 degree turn over 1.6 s with linear ease and endless restart loops gives
		// a constant spin, and the second cursor turns the opposite way.
		m_MainCursor1.DORotate(new Vector3(0, 0, -360), time, RotateMode.Fast).SetRelative(true).SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);
		m_MainCursor2.DORotate(new Vector3(0, 0, 360), time, RotateMode.Fast).SetRelative(true).SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);

		SetActive(false);
	}

	/// <summary>
	/// These hold the last values written to the counter texts, so a text is reassigned only on
	/// change; -1 forces both writes on the first ActiveControl after Open.
	/// </summary>
	int oldLeft=-1;
	int oldRight=-1;

	public sysUiScrollViewControlResult
	ActiveControl()
	{
		sysUiScrollViewControlResult result = m_viewControl.ActiveControl();

		// The cursor position is zero-based, so the counter is one-based: cursor 0 shows "1".
		int l = m_viewControl.GetCursorPos() + 1;
		if (oldLeft != l) { m_CounterLeft.text = l.ToString(); oldLeft = l; }
		int r = uiGallery.getObj().scenarioData.GetMax();
		if (oldRight != r) { m_CounterRight.text = r.ToString(); oldRight = r; }

		return result;
	}

	public bool
	isActive()
	{
		return gameObject.activeSelf;
	}

	public void
	SetActive(bool flag)
	{
		gameObject.SetActive(flag);
	}

	void
	CloseEnd()
	{
		SetActive(false);
	}

	public void
	Open()
	{
		m_viewControl.SetItemMax(uiGallery.getObj().scenarioData.GetMax());
		oldLeft = -1;
		oldRight = -1;
		SetActive(true);
		m_viewControl.Init();
		m_viewControl.SetCursorPos(0, true);
		m_viewControl.SetEnableCursorSE(false);
		m_viewControl.SetActiveControlCancelKey(false);
		// Taken off before it is added, so repeated opens call CloseRequest once per request.
		m_viewControl.OnCloseRequest -= CloseRequest;
		m_viewControl.OnCloseRequest += CloseRequest;

		float duration=0.1f;
		// Killing tweens drops a scale-down still running from CloseRequest before snapping to 0.9
		// and growing to full size over 0.1 s.
		transform.DOKill();
		transform.SetLocalScale(0.9f, 0.9f, 1);
		transform.DOScale(new Vector3(1, 1, 1), duration);

		// DOKill without completion also drops the pending fade's OnComplete, so reopening
		// mid-close does not hide the panel; the zero-duration fade then sets alpha straight to 1.
		m_CanvasGroup.DOKill();
		m_CanvasGroup.DOFade(1, 0);
	}

	public bool
	isRun()
	{
		return isActive();
	}

	public void 
	CloseRequest()
	{
		float duration=0.1f;
		transform.DOScale(new Vector3(0.7f, 0.7f, 1), duration);
		// The object is deactivated only after the 0.1 s fade ends, through CloseEnd.
		m_CanvasGroup.DOFade(0.0f, duration).OnComplete(CloseEnd);
	}
}
