/*
 * Runs a key-binding list panel: Start caches the scroll view, canvas groups and two cursor gears,
 * then plays the opening animation. Update passes input to the scroll view only while the panel is
 * neither closing nor in a confirm state. startKeyWait and startNotChangeMsg enter that confirm
 * state, which locks the list and the other buttons, and their coroutines leave it through
 * confirmEnd. Close shrinks and fades the panel before deactivating it, and Open resets both flags
 * and replays the opening.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;

public partial class uiKeyConfig_List : MonoBehaviour
{
	Transform m_cursorGear_1;
	Transform m_cursorGear_2;
	sysUiScrollViewControl m_viewControl;
	CanvasGroup m_CanvasGroup;
	CanvasGroup m_CanvasGroupOtherButtons;
	/// <summary>
	/// True from confirmStart until confirmEnd; while set, Update stops feeding input to the scroll
	/// view.
	/// </summary>
	bool confirm;
	bool closing;

	/// <summary>
	/// Loop condition of KeyWaitCoroutine, cleared either by a successful capture or by
	/// onAttachCancel.
	/// </summary>
	bool	keyWait;
	string	targetKeyName;

	void Start()
	{
		m_viewControl			= GetComponentInChildren<sysUiScrollViewControl>();
		m_CanvasGroup			= GetComponent<CanvasGroup>();
		m_CanvasGroupOtherButtons	= transform.Find("OtherButtons").GetComponent<CanvasGroup>();

		Transform cursorFront		= transform.FindDeep("cursorFront", false).transform;
		m_cursorGear_1				= cursorFront.Find("gear/1");
		m_cursorGear_2				= cursorFront.Find("gear/2");
	
		m_CanvasGroup.alpha = 0f;

		StartCoroutine( OpenCoroutine() );
	}

	IEnumerator KeyWaitCoroutine()
	{
		// Polling starts only after allKeyNoneWait has finished.
		yield return StartCoroutine( allKeyNoneWait() );

		while ( keyWait )
		{
			bool res;
			// The input source is re-chosen every frame, so a mode change during the wait takes
			// effect on the next poll.
			if ( uiKeyConfig.isModeGamePad() ) {
				res = getGamePad();
			} else {
				res = getKeyboard();
			}
		
			// Only a successful capture clears targetKeyName; a cancel leaves it set.
			if ( res ) {
				targetKeyName = string.Empty;
				keyWait = false;
			}

			yield return null;
		}

		// Reached after a capture and after a cancel alike, so the list is unlocked either way.
		confirmEnd();
	}

	IEnumerator notChangeCoroutine()
	{
		uiMsgbox msgbox	= uiMsgbox.Create(
								dbCore.GetStrSystem(143),
								uiMsgbox.CreateFlag.KeyWait | uiMsgbox.CreateFlag.OpenSE | uiMsgbox.CreateFlag.CloseSE
							);
		// Polls once per frame until the message box stops waiting for a key.
		while( msgbox.isPushKeyWait() ) {
			yield return null;
		}
		msgbox.Close();

		// The list stays locked for 0.2 seconds after the box closes.
		yield return new WaitForSeconds(0.2f);

		confirmEnd();
	}

	public void onAttachCancel()
	{
		keyWait = false;
		GameSound.PlaySystemSE( "cancel" );
	}

	//------------------------------------------------
	void Update()
	{
		if( !closing && !confirm)
		{
			m_viewControl.ActiveControl();
		}
	}

	//------------------------------------------------
	public bool isActive()
	{
		return this.gameObject.activeSelf;
	}

	public void SetActive( bool flag )
	{
		this.gameObject.SetActive(flag);
	}
	
	//----------------------------------------------------------------
	public void startNotChangeMsg()
	{
		confirmStart();
		StartCoroutine( notChangeCoroutine() );
	}


	public void startKeyWait( string keyName )
	{
		targetKeyName	= keyName;
		keyWait			= true;

		GameSound.PlaySystemSE( "decide" );

		confirmStart();
		StartCoroutine( KeyWaitCoroutine() );
	}

	//------------------------------------------------
	IEnumerator OpenCoroutine()
	{
		// Init and the cursor setup run one frame after the coroutine starts.
		yield return null;

		m_viewControl.Init();
		// There is one row per key, GameKey.GetKeyMax() in all.
		m_viewControl.SetItemMax( GameKey.GetKeyMax() );
		m_viewControl.SetActiveControlCancelKey(false);
		m_viewControl.SetCursorPos( 0 , true , 0f );
		// Open calls this coroutine again, so the handler is taken off before it is added once.
		m_viewControl.OnCloseRequest -= Close;
		m_viewControl.OnCloseRequest += Close;

		// 展開ルーチンへ
		var time = 0.1f;

		// Running tweens are stopped without completing them, so a reopen during a close starts
		// again from 0.9 scale.
		transform.DOKill(false);
		transform.SetLocalScale(0.9f , 0.9f , 1.0f);
		transform.DOScale( new Vector3(1.0f, 1.0f , 1.0f) , time );

		m_CanvasGroup.DOKill(false);
		m_CanvasGroup.DOFade( 1f, time );

		// もりまくり歯車設定
		var endTime = 1.6f;
		m_cursorGear_1.DOKill(false);
		m_cursorGear_2.DOKill(false);
		// Both gears turn one full relative revolution every 1.6 seconds in opposite directions,
		// looping without end at a constant speed.
		m_cursorGear_1.DORotate( new Vector3(0 , 0 , -360) , endTime , RotateMode.Fast).SetRelative(true).SetLoops(-1 , LoopType.Restart).SetEase(Ease.Linear);
		m_cursorGear_2.DORotate( new Vector3(0 , 0 , 360) , endTime , RotateMode.Fast).SetRelative(true).SetLoops(-1 , LoopType.Restart).SetEase(Ease.Linear);
	}

	//------------------------------------------------
	IEnumerator CloseCoroutine()
	{
		// 縮小ルーチンへ
		var time = 0.1f;
		transform.DOScale( new Vector3(0.7f, 0.7f , 1.0f) , time );

		m_CanvasGroup.DOFade( 0f, time );

		// Waitをしているけど、transform.Scaleで0になるアニメーションは
		// 動いているので、アニメーションが終わるまでWaitをする
		yield return new WaitForSeconds(time);

		// The endless gear loops are stopped before the object is deactivated.
		m_cursorGear_1.DOKill(false);
		m_cursorGear_2.DOKill(false);

		SetActive(false);
	}

	//------------------------------------------------
	public void Open()
	{
		closing	= false;
		confirm	= false;

		StartCoroutine( OpenCoroutine() );
	}

	//------------------------------------------------
	public void Close()
	{
		// Input to the scroll view stops at once, before the closing animation ends.
		closing = true;
		StartCoroutine( CloseCoroutine() );
	}

	//------------------------------------------------
	void confirmStart()
	{
		confirm = true;
		m_viewControl.SetInteractive( false );
		m_CanvasGroupOtherButtons.blocksRaycasts = false;
	}

	void confirmEnd()
	{
		confirm = false;
		m_viewControl.SetInteractive( true );
		m_CanvasGroupOtherButtons.blocksRaycasts = true;
	}

	public bool isKeyWait()
	{
		return keyWait;
	}

	public static uiKeyConfig_List getObj()
	{
		// GameObject.Find returns null when no active object has this name, and the chained call
		// then throws.
		return GameObject.Find("uiKeyConfig").GetComponentInChildren<uiKeyConfig_List>();
	}
}
