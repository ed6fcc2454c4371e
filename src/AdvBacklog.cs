/*
 * Keeps a rolling history of spoken lines and shows it in a scroll view that the engine opens and
 * closes. Each line stores a speaker, a voice and its text, plus a rich-text display copy. Setup
 * runs one frame after init, through a coroutine that finds the scroll view, canvas group and
 * cursor gears and then hides the object. Static Open disables the engine's skip and backlog icon
 * raycasts and then shows the panel with tweens. Closing fades the panel out and turns those
 * raycasts back on. Rows read lines by index through the static getters and record which voice
 * line was clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System;

public class AdvBacklog : SingletonMonoBehaviour<AdvBacklog>
{
	#region 変数
	/// <summary>
	/// Cap on stored lines: once it is reached, AddItem drops the oldest entry so the list never
	/// grows past 100.
	/// </summary>
	private const int BACKLOG_MAX = 100;
    public class LineData
    {
		public string speaker;
		public string voice;
		public string text;
        public string dispText;

		public LineData(string speaker, string voice, string text)
        {
			this.speaker = speaker;
			this.voice = voice;
			this.text = text;
			// The rich-text conversion runs once here, so rows can read dispText on every update
			// without converting again.
			this.dispText = sysUiText.EscapeStrToRichText(text);
        }
    }
    private List<LineData> m_List = new List<LineData>();
    private Transform m_cursorGear_1 = null;
    private Transform m_cursorGear_2 = null;
    /// <summary>
    /// Index of the backlog line whose voice was last clicked; rows compare their own index with it
    /// to decide which voice icon animates.
    /// </summary>
    private int lastClickIndex = 0;
    /// <summary>
    /// Set only when a voice is played from the backlog, so CloseRequest stops the voice then and
    /// otherwise leaves a running voice alone.
    /// </summary>
    private bool voicePlayInBacklog = false;
    /// <summary>
    /// True when the panel opened with an empty log and a placeholder line was added; the close
    /// coroutine then clears the log so the placeholder does not remain.
    /// </summary>
    private bool isLogNone = false;
	#endregion
		
	#region 内部依存メソッド
    private sysUiScrollViewControl m_viewControl;
    private CanvasGroup m_CanvasGroup;
    private bool initialize = false;
	IEnumerator startLater()
	{
		// Waits one frame before looking up child components.
		yield return null;

		// ビューコントロール取得
        m_viewControl = GetComponentInChildren<sysUiScrollViewControl>();
		
		// CanvasGroup取得
        m_CanvasGroup = GetComponent<CanvasGroup>();

		// カーソル回転
        Transform cursorTrans = transform.FindDeep("cursor").transform;
        m_cursorGear_1 = cursorTrans.Find("gear/1");
        m_cursorGear_2 = cursorTrans.Find("gear/2");

        //SystemUI自身を非表示
        SetActive(false);
		initialize = true;
		// Clearing the enumerator keeps OnEnable from starting setup again once it has finished.
		coroutine = null;
	}
	#endregion

    private IEnumerator coroutine;
    public void init()
    {
        // The object must be active for StartCoroutine to run.
        gameObject.SetActive(true);

        coroutine = startLater();
        StartCoroutine(coroutine);
    }

    private void OnEnable()
    {
        // If the object was disabled before setup finished, restarting the same enumerator resumes
        // setup where it stopped.
        if (coroutine != null)
        {
            StartCoroutine(coroutine);
        }
    }

    void Update()
    {
        // m_viewControl is unset until setup has finished.
        if (!initialize)
            return;

        m_viewControl.ActiveControl();
    }
    
    public bool isActive() { return gameObject.activeSelf; }
    public void SetActive(bool flag)
    {
        gameObject.SetActive(flag);
    }
    public void _Open()
    {
        AdvEngineMain.SkipMenuClose();
        GameSound.PlaySystemSE("decide");

        //SystemUI自身を表示
        SetActive(true);

        voicePlayInBacklog = false;
        // ビューコントロール初期化(※内部でカーソル初期化)
        m_viewControl.Init();
        // Puts the cursor on the newest entry; with an empty log this is -1, because the
        // placeholder is added only further down.
        m_viewControl.SetCursorPos(GetMax() - 1, true, 0f);

        // コールバック登録
        m_viewControl.OnCloseRequest -= new sysUiScrollViewControl.CLOSE_REQUEST(CloseRequest);
        m_viewControl.OnCloseRequest += new sysUiScrollViewControl.CLOSE_REQUEST(CloseRequest);
        
        // TransformをScaleでフェード表示
        float duration_in = 0.1f;
        transform.DOKill();
        transform.SetLocalScale(0.9f, 0.9f, 1f);
        transform.DOScale(new Vector3(1f, 1f, 1f), duration_in);

        // 本体をフェード表示
        m_CanvasGroup.DOKill();
        // A duration of 0 makes the canvas opaque at once, undoing the fade left by the last
        // close.
        m_CanvasGroup.DOFade(1f, 0f);
        
        // カーソルをくるくる回す
        float duration_loop = 1.6f;
        m_cursorGear_1.DOKill();
        m_cursorGear_2.DOKill();
        // Relative 360-degree turns with infinite linear loops spin each gear once every 1.6 s,
        // the two gears in opposite directions, until the close coroutine kills the tweens.
        m_cursorGear_1.DORotate(new Vector3(0f, 0f, -360f), duration_loop, RotateMode.Fast).SetRelative().SetLoops(-1).SetEase(Ease.Linear);
        m_cursorGear_2.DORotate(new Vector3(0f, 0f, 360f), duration_loop, RotateMode.Fast).SetRelative().SetLoops(-1).SetEase(Ease.Linear);

        // ログ0件の特別処理
        if (GetMax() <= 0)
        {
            // The placeholder has an empty voice, so its row shows no voice icon.
            isLogNone = true;
            // 名前と声は無し
            AddItem(string.Empty, string.Empty, dbCore.GetStrSystem(80));
        }
        else
        {
            isLogNone = false;
        }

        uiPushButton btn = GetComponentInChildren<uiPushButton>();
        btn.Reset();
    }
    IEnumerator CloseCoroutine()
    {
        float time = 0.1f;

        // TransformをScaleでフェード閉じる
        transform.DOScale(new Vector3(0.7f, 0.7f, 1f), time);

        // 本体をフェード閉じる
        m_CanvasGroup.DOFade(0f, time);

        // ちょっと待つ
        yield return new WaitForSeconds(time);

        // ログ0件だったらログを削除
        if (isLogNone)
        {
			// ログ削除
			ClearLog();
        }

        // カーソルの処理も止めとく
        m_cursorGear_1.DOKill();
        m_cursorGear_2.DOKill();

        // SetActiveもしとく
        SetActive(false);
        
        // Restores the icon raycasts that Open turned off, after the panel is hidden.
        AdvEngineMain.SetDoSkipIconRaycast(true);
        AdvEngineMain.SetBacklogIconRaycast(true);
        AdvEngineMain.SetSkipMenuIconRaycast(true);
    }
    public void CloseRequest()
    {
        if (voicePlayInBacklog)
        {
            GameSound.StopVoice();
        }

        StartCoroutine(CloseCoroutine());
    }
    public void onClose()
    {
        GameSound.PlaySystemSE("cancel");
        CloseRequest();
    }

    //------------------------------------------------------------------------------------
    // 追加削除系
    //------------------------------------------------------------------------------------
    public static void AddItem(string speaker, string voice, string text)
    {
		// Every static member here returns early or returns a default when no instance exists.
		if (instance == null) return;

        // For example, with 100 entries stored, a 101st removes index 0, so the newest line sits
        // at index 99.
        if (instance.m_List.Count >= BACKLOG_MAX)
        {
            instance.m_List.RemoveAt(0);
        }

		instance.m_List.Add(new LineData(speaker, voice, text));

		// Tells the scroll view how many rows to show.
		instance.m_viewControl.SetItemMax(instance.m_List.Count);
	}

	//------------------------------------------------------------------------------------
	// ゲッター系
	//------------------------------------------------------------------------------------
	public static int GetMax()
    {
		if (instance == null) return 0;

		return instance.m_List.Count;
    }
    public static string GetItemSpeaker(int index)
    {
		if (instance == null) return string.Empty;

        return instance.m_List[index].speaker;
    }
    public static string GetItemVoice(int index)
    {
		if (instance == null) return string.Empty;

        return instance.m_List[index].voice;
    }
    public static void SetLastClickIndex(int index)
    {
		if (instance == null) return;

        instance.lastClickIndex = index;
    }
    public static void SetVoicePlayInBacklog()
    {
		if (instance == null) return;

        instance.voicePlayInBacklog = true;
    }
    /// <summary>
    /// The argument is unused; -1 matches no valid row index.
    /// </summary>
    public static int GetLastClickIndex(int index)
    {
		if (instance == null) return -1;

        return instance.lastClickIndex;
    }

    public static string GetItemLogText(int index)
    {
		if (instance == null) return string.Empty;

        return instance.m_List[index].dispText;
    }

    //------------------------------------------------------------------------------------
    // その他
    //------------------------------------------------------------------------------------
    public static void ClearLog()
    {
		if (instance == null) return;

		instance.m_List.Clear();

        instance.m_viewControl.SetItemMax(instance.m_List.Count);
    }

    public static void Open()
    {
		if (instance == null) return;
		// isRun is true while the panel is active, so a second Open while it is shown does
		// nothing.
		if (isRun()) return;

        // Any running skip is cancelled before the backlog opens.
        AdvEngineMain.doSkipCancel();
        AdvEngineMain.SetDoSkipIconRaycast(false);
        AdvEngineMain.SetBacklogIconRaycast(false);
        AdvEngineMain.SetSkipMenuIconRaycast(false);
        instance._Open();
    }
    public static bool isRun()
	{
		if (instance == null) return false;
		return instance.isActive();
	}
}
