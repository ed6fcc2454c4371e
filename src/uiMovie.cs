/*
 * Plays one movie with subtitles as an overlay that deletes itself. Create records the flags,
 * clears any stop request and starts CreateCoroutine. That coroutine loads and instantiates the
 * prefab asynchronously, then starts UpdateCoroutine on the uiMovie inside. UpdateCoroutine waits
 * for the player, registers two subtitle tracks and configures it. During playback it polls each
 * frame for Stop or a skip input, which pauses and asks for yes/no confirmation. When playback
 * ends the object is destroyed and the running flag cleared. The static Pause, isPause and
 * GetCurrentTimeMs reach the player through m_obj and return neutral values when it is absent.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class uiMovie : MonoBehaviour
{

	static bool m_isRun = false;
	static bool m_stopRequest=false;
	static GameObject m_obj = null;
	static uiMovie.CreateFlag m_flag;

	public UnityEngine.UI.Image m_BlackImageObj { get { return __BlackImageObj ? __BlackImageObj : (__BlackImageObj = transform.Find("movie/Canvas/black").GetComponent<Image>()); } } UnityEngine.UI.Image __BlackImageObj;

	static void deleteMyself()
	{
		if(m_obj != null) {
			//なぜかFontが破棄されないので手動で破棄
			DestroyImmediate(m_obj.gameObject.FindDeep("subTitle_01").GetComponent<Text>().font, true);
			DestroyImmediate(m_obj.gameObject.FindDeep("subTitle_00").GetComponent<Text>().font, true);
			Destroy(m_obj);
			m_obj = null;
		}
		m_isRun = false;
	}

	static string
	prefName()
	{

		return "uiMovie";
	}


	public enum SubTitle_List : int
	{
		Non = -1,
		Chinese,
	}

	[System.FlagsAttribute]
	public enum CreateFlag : int
	{
		Non = 0,
		ButtonSkipNone = 1,
	};

	bool
	movieSkipTrigger()
	{
		// When ButtonSkipNone is set, no input opens the skip prompt; otherwise Enter, Back or a
		// left mouse click does.
		if ((m_flag & CreateFlag.ButtonSkipNone) == 0)
		{
			if (sysInput.Trg(GameKey.Enter, 0)) { return true; }
			if (sysInput.Trg(GameKey.Back, 0)) { return true; }
			if (sysInput.isMouseClickL()) { return true; }
		}
		return false;
	}

	void
	BlackPlate(bool flag)
	{
		m_BlackImageObj.gameObject.SetActive(flag);
	}

	IEnumerator
	UpdateCoroutine(string moviePath, float fadeTime, int audioTrack)
	{
		sysuGuiMovie movie = GetComponentInChildren<sysuGuiMovie>();

		//WebMの再生準備ができるまで待ちます。
		while (movie.isReady() == false) {
			yield return null;
		}

		{
			//本編字幕を追加。本編字幕は0番に登録。
			string path = GameCore.CreateMovieSubtitlesPath(moviePath);
			movie.AddSubtitle(path, 0);
		}
		{
			//表示字幕(CG集で表示する用)の登録。１番に登録。
			string path = GameCore.CreateMovieSubtitlesSubPath(moviePath);
			movie.AddSubtitle(path, 1);
		}

		// Both subtitle loads must finish before the player is configured and started.
		while (movie.isLoadingSubtitles()) {
			yield return null;
		}
		Canvas canvas = GetComponentInChildren<Canvas>();
		RectTransform rectTrans = ((canvas.transform as RectTransform));

		//動画再生の前に設定を行ってください
		movie.SetAudioTrack(audioTrack);
		movie.SetSize(rectTrans.sizeDelta.x, rectTrans.sizeDelta.y);
		movie.Play(GameCore.CreateMoviePath(moviePath), fadeTime);

		// movieが再生終了するまで待つ
		while (movie.isPlaying()) 
		{
			// Stop() only sets this flag, so a stop takes effect on the next loop pass, and the
			// loop ends without the skip prompt.
			if (m_stopRequest) {
				movie.Stop(0);
				break;
			}

			if (movieSkipTrigger()) {

				// While the prompt is open the movie, SE and voice are all paused and the black
				// plate is faded to half opacity.
				movie.Pause(true);
				GameSound.PauseSE(true);
				GameSound.PauseVoice(true);

				float blackTime=0.15f;
				// Completing the pending fade fires its OnComplete, which may deactivate the
				// plate, before the plate is turned back on. Without this, that callback could
				// hide the plate during the prompt.
				m_BlackImageObj.DOComplete();
				m_BlackImageObj.gameObject.SetActive(true);
				m_BlackImageObj.DOFade(0.5f, blackTime);
				uiYesNo yesno = uiYesNo.Create(dbCore.GetStrSystem(DB_SYSTEM.SKIPCONFIRMATION), uiYesNo.CreateFlag.Non);
				while (yesno.isEnd() == false) {
					yield return null;
				}

				if (yesno.GetResult() == YesNoResult.YES)
				{
					// On YES the plate reaches full black over 0.15 s before the voice, SE and
					// movie are stopped.
					m_BlackImageObj.DOFade(1, blackTime);
					yield return new WaitForSeconds(blackTime);
					
					AdvEngineMain.StopVoiceEx();
					GameSound.StopSE();
					movie.Stop(0);
					break;
				}
				else
				{
					// On NO the plate fades out over 0.2 s and is deactivated when done, while
					// movie, SE and voice resume at once.
					m_BlackImageObj.DOFade(0.0f, 0.2f).OnComplete(() => { m_BlackImageObj.gameObject.SetActive(false); });
					movie.Pause(false);
					GameSound.PauseSE(false);
					GameSound.PauseVoice(false);
				}
			}
			movie.PlaySubtitle();
			
			yield return null;
		}

		// After leaving the first loop through a stop or a skip, this waits until the player no
		// longer reports playing before deleting.
		while (movie.isPlaying()) 
		{
			yield return null;
		}

		yield return null;

		deleteMyself();
	}

	static public IEnumerator
	CreateCoroutine(string moviePath, int audioTrack)
	{
		GameResourceRequest res = GameResources.LoadAsync(prefName());
		yield return res;
		GameObject prefab = res.asset as GameObject;
		
		// m_obj is set only here, so between Create and the end of the load the static Pause,
		// isPause and GetCurrentTimeMs see no new object.
		m_obj = sysUtility.Instantiate(prefab) as GameObject;

		// If no uiMovie is found, no coroutine starts and m_isRun stays true.
		uiMovie uiObj = GameObject.Find(prefName()).transform.GetComponentInChildren<uiMovie>();
		if(uiObj != null) {
			uiObj.BlackPlate(false);
			uiObj.StartCoroutine(uiObj.UpdateCoroutine(moviePath, 0f, audioTrack));
		}
	}

	public static void
	Create(string moviePath, int audioTrack = -1, CreateFlag flag = CreateFlag.Non)
	{
		// A duplicate does not abort here: the error is logged, any object named by prefName is
		// destroyed, and the flags are reset for the new movie.
		if (m_isRun == true) {
			Debug.LogError("duplicate create1");
		}
		if (GameObject.Find(prefName()) != null) {
			Debug.LogError("duplicate create2");
			Destroy(GameObject.Find(prefName()));
		}
		m_isRun = true;
		m_stopRequest = false;
		m_flag = flag;

		GameCore.createCoroutine(CreateCoroutine(moviePath, audioTrack));
	}

	public static bool
	isRun()
	{
		return m_isRun;
	}

	public static void
	Stop()
	{
		// Create resets this flag, so a Stop before Create is lost.
		m_stopRequest = true;
	}
	public static void
	Pause(bool flag)
	{
		if (m_obj == null)
		{
			return;
		}
		sysuGuiMovie movie = m_obj.GetComponentInChildren<sysuGuiMovie>();
		if (movie == null) {
			return;
		}
		movie.Pause(flag);
		// Only the voice is paused along with the movie; SE keeps playing, unlike the skip prompt.
		GameSound.PauseVoice(flag);
	}

	public static bool
	isPause()
	{
		if (m_obj == null)
		{
			return false;
		}
		sysuGuiMovie movie = m_obj.GetComponentInChildren<sysuGuiMovie>();
		if (movie == null) {
			return false;
		}
		return movie.isPause();
	}


	public static int 
	GetCurrentTimeMs()
	{
		if (m_obj == null)
		{
			return 0;
		}
		sysuGuiMovie movie = m_obj.GetComponentInChildren<sysuGuiMovie>();
		if (movie == null)
		{
			return 0;
		}
		int ms = 0;
		// getPlayMs writes the time through the ref argument; when it returns false the result is
		// 0.
		return movie.getPlayMs(ref ms) ? ms : 0;
	}
}
