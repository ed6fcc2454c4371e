/*
 * Runs the title scene: it waits for the shared game systems to initialize, caches UI objects
 * found by name, then drives a per-frame state machine that plays a logo sequence once per process
 * before showing the title. Update calls whatever updateFunc holds. During the title, UpdateTitle
 * in turn calls updateTitleFunc, and each step advances the flow by swapping these delegates. The
 * title moves from a fade-in to a pulsing "press any key" screen, then to a command menu that
 * slides in from alternating sides, with cancel paths back and an exit confirmation. Which
 * commands appear depends on M_Cmd_num (gallery only when it equals CMD_MAX) and DL_flag (download
 * only when true).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class titleMain : MonoBehaviour {
    //定数の定義
    private const int LOGO_NUM_MAX = 3;
    /// <summary>
    /// Sizes both command arrays and the name list in SetObject; M_Cmd_num equal to this value
    /// means the gallery command is shown.
    /// </summary>
    private const int CMD_MAX = 5;

    //プログラム内で使用するオブジェクト
	private GameObject Logo_Obj = null;
    private Image logoBG_Img = null;
    private Image logo_Img = null;
    private Image logo_Img2 = null;
    private GameObject TitleScreen_Obj = null;
    private GameObject TitleText_Obj = null;
    private GameObject TitleCmd_Obj = null;
    private GameObject Cursor_Obj = null;
    private GameObject CursorIcon1_Obj = null;
    private GameObject CursorIcon2_Obj = null;
    private GameObject AroundEffect_Obj = null;
    /// <summary>
    /// Indexed in the order of SetObject's name list: start, load, gallery, option, dl.
    /// </summary>
    private GameObject[] CmdItem_Obj = new GameObject[CMD_MAX];
    private CanvasGroup titleCmd_CG = null;
    private CanvasGroup Please_CG = null;
    private Image fade_Img = null;
    private GameObject banner_Img = null;
    private GameObject Fiction_Obj = null;
    public Image Fiction_Img = null;

    //プログラム内で使用する変数
    private bool DL_flag = false;
    /// <summary>
    /// Set by OnClickBanner so the click that opened the banner is not also taken as the any-key
    /// press in MainTitleScreen; it is consumed by that check or cleared when a screen change
    /// finishes.
    /// </summary>
    private bool isClickBanner = false;
    /// <summary>
    /// Either 4 or CMD_MAX after StartIEnumerator; 4 hides the gallery command.
    /// </summary>
    private int M_Cmd_num = CMD_MAX;
    public bool isDevelopMode = false;
    /// <summary>
    /// Null until StartIEnumerator finishes, so Update does nothing while the scene is still
    /// loading.
    /// </summary>
    private titleMain.UPDATE_FUNC updateFunc = null;
    /// <summary>
    /// Defaults to start, the first enum member, so the first LogoUpdate call runs LogoStart.
    /// </summary>
    private titleMain.e_FUNC_STATE Logo_state;
    /// <summary>
    /// Second-level step, used only while updateFunc is UpdateTitle.
    /// </summary>
    private titleMain.UPDATE_FUNC updateTitleFunc;
    public float title_timer = 0f;
	//Cmdを選択する由来のポインター
    private titleCmd target_cmd;
    /// <summary>
    /// Set when a direction key is read, and cleared when the move is applied or rejected, as with
    /// the hidden download command.
    /// </summary>
    private bool change_cmd;
    /// <summary>
    /// True while changeTitleScreen_IE runs; ChangeTitleScreen polls it to know when to pick the
    /// next step.
    /// </summary>
    private bool changeTitleScreen_isrun;
    /// <summary>
    /// 1 means moving to the command menu, 0 means returning to the press-any-key screen.
    /// </summary>
    private int changetitle_to;
    /// <summary>
    /// Multiplied by 90 degrees per second in CursorRot, so 3 turns each icon 270 degrees per
    /// second, in opposite directions.
    /// </summary>
    private float cursor_rot_speed;
    /// <summary>
    /// Horizontal offset for the hidden layout in InitTitle; SkipChangeTitleScreen uses cmdmove_pos
    /// minus cmdmove_interval, which is 0 with the defaults and matches the slide's end x.
    /// </summary>
    public float cmdmove_pos = 500f;
    /// <summary>
    /// Start offset for each command's slide in changeTitleScreen_IE: even rows start at -interval
    /// and odd rows at +interval.
    /// </summary>
    public float cmdmove_interval = 500f;
    public float cmdmove_time = 1f;
    public float cmdmove_intervaltime = 0.2f;
    public Ease testE = Ease.OutExpo;
    private CanvasGroup[] CmdItem_CG = new CanvasGroup[CMD_MAX];
    /// <summary>
    /// Wraps the sprite so the load callback can hand it back to playLogo through the params array.
    /// </summary>
    private class LogoObject {
        public Sprite spr = null;
    }
    /// <summary>
    /// MAX is the count for the preload loop; the play order is set in LogoProgression_IE, not by
    /// enum order.
    /// </summary>
    private enum LOGO {
        PUBLISHER,
        NO_DL,
        DRAVOFEN,
        MAX,
    }

    private delegate void UPDATE_FUNC();
    /// <summary>
    /// Logo_state goes start, opening, open, closing, end, none; LogoUpdate acts only on start and
    /// end.
    /// </summary>
    public enum e_FUNC_STATE {
        start,
        close,
        opening,
        open,
        closing,
        end,
        none,
        max,
    };
    /// <summary>
    /// Drives the OnGUI label; Init clears it and StartTitle sets it.
    /// </summary>
    public bool is_ver_disp_ = false;
    GUIStyle gui_style_ = new GUIStyle();

    /// <summary>
    /// Static, so it outlives this component and the logo plays only on the first title visit in
    /// the process.
    /// </summary>
    static bool M_FirstTitle_f = false;
    void Awake()
    {
    }

    /// <summary>
    /// StartIEnumerator runs synchronously up to its first yield before Init is called; Init only
    /// sets the GUI style and hides the label.
    /// </summary>
    void Start () {
        StartCoroutine(StartIEnumerator());
        Init();
	}

    IEnumerator StartIEnumerator()
    {
        GameCommon.CreateSceneAuto();
        // Waits one frame at a time until the common systems report ready; updateFunc stays null
        // meanwhile.
        while (!GameCommon.isInitialized())
        {
            yield return null;
        }
        //setting text from dataBase
        SetText();

        //set object from dataBase
        SetObject();


        //chack save
        M_Cmd_num = 4;
        // Four commands by default at the lower position; once the gallery is open, all five are
        // shown and the block is raised from -240 to -210.
        TitleCmd_Obj.transform.SetPositionY(-240);
        if (dbSavedata.isGalleryOpen()){
            M_Cmd_num = CMD_MAX;
            TitleCmd_Obj.transform.SetPositionY(-210);
        }
        
        // The callback puts the sprite into Fiction_Img, which SetObject has already made fully
        // transparent.
        yield return GameFs.LoadResourcesSprite(CallBackFictionLogo, GameCore.CreateTitlePartsPath("logo_fiction"));
        yield return new WaitForSeconds(0.1f);
        GameScene.ScreenFadeEnd(0f);
        GameScene.PartShiftEnd();
        
        //ロゴもしくはタイトルのどちらを起動させるか決定。初回起動時はロゴ。
        if (isDevelopMode == false  && M_FirstTitle_f == false)
        {
            // Setting the static flag here sends later returns to the title straight to
            // StartTitle.
            M_FirstTitle_f = true;
            updateFunc = LogoUpdate;
        }
        else
        {
            updateFunc = StartTitle;
        }
        yield return null;
    }

    /// <summary>
    /// Finds each named object with FindDeep and caches it or its component. Lookups under Logo,
    /// TitleScreen and Cursor search inside those objects, so each parent is assigned before its
    /// children are looked up. A failed lookup only logs.
    /// </summary>
    void SetObject()
    {
        GameObject tmp_obj = null;
        //Logo設定ここから
        tmp_obj = base.transform.FindDeep("Logo");
        if( tmp_obj != null) {
            Logo_Obj = tmp_obj;
        }else {
            Debug.Log ("not find");
        }
        
        tmp_obj = Logo_Obj.transform.FindDeep("BG");
        if (tmp_obj != null){
            logoBG_Img = tmp_obj.GetComponent<Image>();   
        }else{
            Debug.Log("not find");
        }

        tmp_obj = Logo_Obj.transform.FindDeep("Image");
        if (tmp_obj != null)
        {
            logo_Img = tmp_obj.GetComponent<Image>();
        }
        else
        {
            Debug.Log("not find");
        }

        tmp_obj = Logo_Obj.transform.FindDeep("Image2");
        if (tmp_obj != null)
        {
            logo_Img2 = tmp_obj.GetComponent<Image>();
        }
        else
        {
            Debug.Log("not find");
        }

        // Stays hidden until LogoStart shows it.
        Logo_Obj.SetActive(false);
        //Logo設定ここまで

        tmp_obj = base.transform.FindDeep("PleaseText");
        if( tmp_obj != null) {
            Please_CG = tmp_obj.GetComponent<CanvasGroup>();
        }else {
            Debug.Log ("not find");
        }

        // This order fixes the array index and the top-to-bottom layout order used by InitTitle,
        // changeTitleScreen_IE and SkipChangeTitleScreen.
        var cmdstr = new string[] { "cmd_start", "cmd_load", "cmd_gallery", "cmd_option", "cmd_dl" };
        for (int i = 0; i < CMD_MAX; i++) {
            tmp_obj = base.transform.FindDeep(cmdstr[i]);
            if(tmp_obj!=null) {
                CmdItem_Obj[i] = tmp_obj;
            }else {
                Debug.Log ("not find");
            }
            CmdItem_CG[i] = CmdItem_Obj[i].GetComponent<CanvasGroup>();
        }

        var velvotor = base.transform.FindDeep("velvotor");
        velvotor.GetComponent<Image>().SetNativeSize();

        tmp_obj = base.transform.FindDeep("TitleScreen");
        if(tmp_obj != null) {
            TitleScreen_Obj = tmp_obj;
        }else {
            Debug.Log ("not find");
        }
        tmp_obj = TitleScreen_Obj.transform.FindDeep("TitleText");
        if(tmp_obj != null) {
            TitleText_Obj = tmp_obj;
        }else {
            Debug.Log ("not find");
        }
        tmp_obj = TitleScreen_Obj.transform.FindDeep("Commands");
        if(tmp_obj != null) {
            TitleCmd_Obj = tmp_obj;
        }else {
            Debug.Log ("not find");
        }
        if(TitleCmd_Obj != null) {
            titleCmd_CG = TitleCmd_Obj.GetComponent<CanvasGroup>();
        }else {
            Debug.Log ("not find");
        }
        tmp_obj = TitleScreen_Obj.transform.FindDeep("Cursor");
        if(tmp_obj != null) {
            Cursor_Obj = tmp_obj;
        }else {
            Debug.Log ("not find");
        }
        tmp_obj = Cursor_Obj.transform.FindDeep("Icon1");
        if(tmp_obj != null) {
            CursorIcon1_Obj = tmp_obj;
        }else {
            Debug.Log ("not find");
        }
        tmp_obj = Cursor_Obj.transform.FindDeep("Icon2");
        if(tmp_obj != null) {
            CursorIcon2_Obj = tmp_obj;
        }else {
            Debug.Log ("not find");
        }

        //burnner
        tmp_obj = TitleScreen_Obj.FindDeep("Banner");
        if (tmp_obj != null)
        {
            banner_Img = tmp_obj;
        }
        else
        {
            Debug.Log("not find");
        }
        
        tmp_obj = base.transform.FindDeep("TitleScreenAroundEffect");
        if (tmp_obj != null) {
            AroundEffect_Obj = tmp_obj;
        }else {
            Debug.Log ("not find");
        }
        tmp_obj = base.transform.FindDeep("FadeImage");
        if(tmp_obj != null) {
            fade_Img = tmp_obj.GetComponent<Image>();
            tmp_obj.transform.SetLocalScale(1,1,1);
        }else {
            Debug.Log ("not find");
        }
        // The title screen, cursor and effect start hidden; StartTitle shows the screen and
        // effect, and StartCmdTitleScreen shows the cursor.
        Cursor_Obj.SetActive(false);
        TitleScreen_Obj.SetActive(false);
        AroundEffect_Obj.SetActive(false);

        tmp_obj = base.transform.FindDeep("FictionLogo");
        if ( tmp_obj != null) {
            Fiction_Obj = tmp_obj;
        }else {
            Debug.Log ("not find");
        }
        if(tmp_obj != null) {
            Fiction_Img = Fiction_Obj.GetComponent<Image>();
        }else {
            Debug.Log ("not find");
        }

        Fiction_Img.SetAlpha(0f);
        // The title screen takes no pointer input until StartMainTitleScreen, so clicks during the
        // fades cannot hit commands.
        rayCastAll(false);
        logoBG_Img.color = Color.black;

    }

    void SetText()
    {
        //none
    }

    // Update is called once per frame
    void Update () {
        if (updateFunc != null)
        {
            updateFunc();
        }
    }
    void NoUpdate() { }

    //--------------------------
    public void LogoUpdate() {
        // LogoStart starts the sequence coroutine, so it must run only once; LogoOpening_IE sets
        // the state to open before LogoStart returns, so later frames fall through until the state
        // reaches end.
        if (Logo_state == e_FUNC_STATE.start) {
            LogoStart();
        }
        if (Logo_state == e_FUNC_STATE.end) {
            LogoEnd();
        }
    }
    void LogoStart() {
        Logo_Obj.SetActive(true);
        StartCoroutine( LogoOpening_IE() );
    }
    /// <summary>
    /// Hands over to StartTitle on the next Update and hides the logo, while the fade image stays
    /// black from LogoClosing_IE.
    /// </summary>
    void LogoEnd() {
        updateFunc = StartTitle;
        Logo_state = e_FUNC_STATE.none;
        Logo_Obj.SetActive(false);
    }

    /// <summary>
    /// Runs without waiting up to its yield, so the state passes through opening to open in the
    /// same frame it starts. It clears the fade so the logos are visible.
    /// </summary>
    IEnumerator LogoOpening_IE() {
        Logo_state = e_FUNC_STATE.opening;
		fade_Img.SetAlpha(0);
        StartCoroutine(LogoProgression_IE());
        Logo_state = e_FUNC_STATE.open;
        yield return null;
    }

    /// <summary>
    /// Fades to black over 0.5 s, then sets end, which the next LogoUpdate turns into LogoEnd.
    /// </summary>
    IEnumerator LogoClosing_IE()
    {
        Logo_state = e_FUNC_STATE.closing;
        fade_Img.DOKill();
		fade_Img.DOFade(1f, 0.5f);
        yield return new WaitForSeconds(0.5f);
        Logo_state = e_FUNC_STATE.end;
        yield return null;
    }

    /// <summary>
    /// Maps a LOGO value to its resource name; MAX and any other value give an empty string.
    /// </summary>
    string GetLogoPath(titleMain.LOGO logo)
    {
        if (logo == LOGO.PUBLISHER)
        {
            return "logo_velvotor";
        }
        if (logo == LOGO.NO_DL)
        {
            return "logo_nodl";
        }
        if (logo == LOGO.DRAVOFEN)
        {
            return "logo_dravofen";
        }
        return string.Empty;
    }

    /// <summary>
    /// Alternates between two image slots so one logo can fade out while the next fades in. It
    /// picks the first fully transparent slot and falls back to logo_Img if both are visible. For
    /// example, the first call gets logo_Img; while that one fades out with alpha above 0, the next
    /// call gets logo_Img2.
    /// </summary>
    private Image searchEmptyImage()
    {
        if (logo_Img.color.a <= 0)
            return logo_Img;
        if (logo_Img2.color.a <= 0)
            return logo_Img2;

        return logo_Img;
    }

    private Image searchOtherImage(Image image)
    {
        if (logo_Img == image)
            return logo_Img2;
        
        return logo_Img;
    }

    /// <summary>
    /// Toggles whether the title screen's CanvasGroup blocks raycasts, which decides if it and its
    /// children receive pointer events.
    /// </summary>
    public void rayCastAll(bool flag)
    {

        var c = TitleScreen_Obj.GetComponent<CanvasGroup>();
        c.blocksRaycasts = flag;
    }

    /// <summary>
    /// Uses key repeat and the held-click check, so holding a key keeps skipping each logo and wait
    /// phase.
    /// </summary>
    private bool isTitleSkipKey()
    {
        if (sysInput.Rep(GameKey.Enter)) return true;
        if (sysInput.Rep(GameKey.Back)) return true;
        if (sysInput.isMouseClickDownRepL()) return true;
        return false;
    }

    /// <summary>
    /// objects[0] is the LogoObject passed last to LoadResourcesSprite; a null result leaves its
    /// sprite unset.
    /// </summary>
    private void CallBackLogo(UnityEngine.Object obj, params object[] objects)
    {
        if (obj == null)
        {
            return;
        }
        LogoObject setter = (LogoObject)objects[0];

        setter.spr = (Sprite)obj;
        setter.spr.name = obj.name;
    }

    /// <summary>
    /// Fades the logo in over 1.5 s (a skip snaps it to full alpha), clears the other slot, holds
    /// for showTime (also skippable), then sets the background and starts a 1.5 s fade-out without
    /// waiting for it. The next logo's fade-in therefore overlaps this fade-out.
    /// </summary>
    IEnumerator playLogo(LOGO logo, float showTime, Color bgColor)
    {
        float _time = 0f;
        LogoObject logoObj = new LogoObject();
        yield return GameFs.LoadResourcesSprite(CallBackLogo, GameCore.CreateTitlePartsPath(GetLogoPath(logo)), logoObj);

        var image = searchEmptyImage();

        image.sprite = logoObj.spr;
        image.SetAlpha(0);
        image.SetNativeSize();
        // Scales the native-size image to a height of 1080 units; for example, a 540-pixel-tall
        // sprite gets scale 2.
        image.transform.localScale = Vector3.one * (1080f / image.rectTransform.sizeDelta.y);
        image.DOKill();
        image.DOFade(1, 1.5f);
        _time = 0f;
        while (_time < 1.5)
        {
            _time += Time.deltaTime;
            yield return null;
            // The check comes after the yield, so each phase lasts at least one frame.
            if (isTitleSkipKey())
            {
                break;
            }
        }

        image.DOKill();
        image.SetAlpha(1);

        if (logo == LOGO.PUBLISHER)
        {
            // The voice plays only for PUBLISHER, once its fade-in has finished or been skipped.
            GameSound.PlaySystemVoice(GameSound.SystemVoice.LOGO_CALL);
        }
        var otherImage = searchOtherImage(image);

        if (otherImage != null)
        {
            otherImage.DOKill();
            // Cuts off the previous logo if its fade-out is still running.
            otherImage.SetAlpha(0);
        }

        _time = 0f;
        while (_time < showTime)
        {
            _time += Time.deltaTime;
            yield return null;
            if (isTitleSkipKey())
            {
                break;
            }
        }
        logoBG_Img.color = bgColor;
        image.DOKill();
        image.DOFade(0, 1.5f);
    }

    /// <summary>
    /// Waits for the last logo's fade-out tweens to finish, or stops early on a skip key. It then
    /// stops the voice, completes any tweens and clears both slots.
    /// </summary>
    IEnumerator waitFade()
    {
        float _time = 0f;
        while (DOTween.IsTweening(logo_Img) || DOTween.IsTweening(logo_Img2))
        {
            _time += Time.deltaTime;
            yield return null;
            if (isTitleSkipKey())
            {
                break;
            }
        }
        GameSound.StopVoice();
        logo_Img.DOComplete();
        logo_Img2.DOComplete();
        logo_Img.SetAlpha(0);
        logo_Img2.SetAlpha(0);
    }

    /// <summary>
    /// Requests every logo sprite up front without a callback, then plays NO_DL for 5 s, PUBLISHER
    /// for 2 s and the last member for 3 s, each on black.
    /// </summary>
    IEnumerator LogoProgression_IE()
    {
        for (int i = 0; i < (int)LOGO.MAX; i++)
        {
            GameFs.LoadResourcesSprite(null, GameCore.CreateTitlePartsPath(GetLogoPath((LOGO)i)));
        }
        yield return new WaitForSeconds(0.1f);
        logoBG_Img.color = Color.black;
        yield return new WaitForSeconds(0.1f);
        yield return playLogo(LOGO.NO_DL, 5.0f, Color.black);

        yield return playLogo(LOGO.PUBLISHER, 2.0f, Color.black);

        yield return playLogo(LOGO.DRAVOFEN, 3.0f, Color.black);
        yield return waitFade();
        // Completion is reported through Logo_state, not by the end of this coroutine.
        StartCoroutine(LogoClosing_IE());
        yield return null;
    }

    //------------------------------------------------

    private void CallBackFictionLogo(UnityEngine.Object obj, params object[] objects)
    {
        if (obj == null)
        {
            return;
        }
        // Only the sprite is set; the image's alpha stays at the 0 set in SetObject.
        Fiction_Img.sprite = (Sprite)obj;
    }

    /// <summary>
    /// Swaps updateFunc to UpdateTitle right away so this runs only once. The title step stays idle
    /// (NoUpdate) until StartTitle_IE finishes the fade.
    /// </summary>
    void StartTitle()
    {
        TitleScreen_Obj.SetActive(true);
        AroundEffect_Obj.SetActive(true);
		updateFunc = UpdateTitle;
		updateTitleFunc = NoUpdate;
        StartCoroutine(StartTitle_IE());
        cursor_rot_speed = 3f;
        is_ver_disp_ = true;

        InitTitle();
    }

    /// <summary>
    /// Puts the title text at y 100 and hides every command. Each visible command is placed at an x
    /// alternating between -cmdmove_pos and +cmdmove_pos, in rows 90 apart starting at y 180. With
    /// the gallery and download hidden and the default 500: start goes to (-500,180), load to
    /// (500,90) and option to (-500,0).
    /// </summary>
    void InitTitle()
    {
        TitleText_Obj.transform.SetLocalPosition(0, 100, 0);
        titleCmd_CG.alpha = 0f;
        var pp = new int[] { -1, 1, -1, 1, -1, 1, -1 };
        int cc = 0;
        for (int i = 0; i < CMD_MAX; i++)
        {
            CmdItem_CG[i].alpha = 0;
            CmdItem_CG[i].gameObject.SetActive(false);
            // Gallery only when all commands are enabled, download only when DL_flag is set;
            // skipped items do not advance cc, so the rows stay contiguous.
            if (M_Cmd_num == CMD_MAX || CmdItem_Obj[i].name != "cmd_gallery")
            {
                if (DL_flag || CmdItem_Obj[i].name != "cmd_dl")
                {
                    CmdItem_Obj[i].transform.SetLocalPosition(pp[cc] * cmdmove_pos, cc * -90 + 180, 0);
                    cc++;
                }
            }
        }

    }

    /// <summary>
    /// Outside develop mode, it holds black for up to 1.5 s (skippable), then fades out over 2 s,
    /// or 0.35 s if a skip key is active at that moment. Afterwards it enters the press-any-key
    /// step. In develop mode it clears the fade at once.
    /// </summary>
    IEnumerator StartTitle_IE()
    {
        GameSound.PlayPartBgm(19);
        if (isDevelopMode == false)
        {
            float time = 1.5f;
            fade_Img.SetAlpha(1f);
            while (time > 0f)
            {
                if (isTitleSkipKey())
                {
                    break;
                }
                time -= Time.deltaTime;
                yield return null;
            }

            // Checked again so that the press that ended the hold also shortens the fade.
            if (isTitleSkipKey())
            {
                time = 0.35f;
            }
            else
            {
                time = 2f;
            }
            fade_Img.DOKill();
            fade_Img.DOFade(0, time);
            while (time > 0f)
            {
                time -= Time.deltaTime;
                yield return null;
            }
        }
        else {
            fade_Img.SetAlpha(0f);
        }

        updateTitleFunc = StartMainTitleScreen;

    }

    void UpdateTitle()
    {
        if (updateTitleFunc != null)
        {
            updateTitleFunc();
        }
        if (uiMaxMode.isRun() == false)
        {
        }
    }

    /// <summary>
    /// One-frame setup: resets the pulse timer and prompt, enables pointer input, then hands over
    /// to MainTitleScreen.
    /// </summary>
    void StartMainTitleScreen()
    {
        title_timer = 0f;
        Please_CG.alpha = 0f;
        updateTitleFunc = MainTitleScreen;
        rayCastAll(true);
    }

    bool isAnyKeyTrg()
    {
        if (sysInput.AnyRep()) return true;
        if (sysInput.isMouseClickL()) return true;
        return false;
    }

    /// <summary>
    /// Uses trigger rather than repeat for Back, so holding it does not reopen the dialog.
    /// </summary>
    bool isTitleCancelTrg()
    {
        if (sysInput.Trg(GameKey.Back)) return true;
        if (sysInput.isMouseClickR()) return true;
        return false;
    }

    /// <summary>
    /// While the dialog is open, updateTitleFunc is MainConfirmExit, which ignores all title input.
    /// </summary>
    IEnumerator ExitFlow()
    {
        uiYesNo yesno = uiYesNo.Create(dbCore.GetStrSystem(11));
        while (yesno.isEnd() == false)
        {
            yield return null;
        }
        // YES quits the application; any other result returns to the prompt.
        if (yesno.GetResult() == YesNoResult.YES)
        {
            Application.Quit();
        }
        else
        {
            updateTitleFunc = MainTitleScreen;
        }
        yield return null;
    }

    /// <summary>
    /// Idle step that holds the title still while ExitFlow's dialog is open.
    /// </summary>
    void MainConfirmExit()
    {

    }

    /// <summary>
    /// Cancel is checked before any-key, so Back opens the exit dialog instead of advancing. A
    /// pending banner click swallows one any-key press.
    /// </summary>
    void MainTitleScreen()
    {
        //　キャンセル時の挙動
        if (isTitleCancelTrg())
        {
            StartCoroutine(ExitFlow());
            updateTitleFunc = MainConfirmExit;
            return;
        }
        //　キー入力、クリック入力時の挙動
        if ( isAnyKeyTrg() )
        {
            if (isClickBanner)
            {
                isClickBanner = false;
                return;
            }
            GameSound.PlaySystemSE("decide");
            Please_CG.DOKill();
            Please_CG.DOFade(0f, 0.3f);
            changetitle_to = 1;
            // The prompt pulse below still runs for the rest of this frame.
            updateTitleFunc = StartChangeTitleScreen;
        }

        //なんか入力待ちっぽい表示を出す
        title_timer += Time.deltaTime;
        // Wrapping at 10π keeps the pulse continuous, since cos(3t) has a period of 2π/3 and 10π
        // holds exactly 15 periods.
        if (title_timer > Mathf.PI * 10f)
        {
            title_timer -= Mathf.PI * 10f;
        }
        // Alpha is 0 at t=0 and reaches 1 at t=π/3, so the prompt fades in from invisible.
        Please_CG.alpha = Mathf.Cos(3f * title_timer) * -0.5f + 0.5f;
    }

    /// <summary>
    /// Selects load when a saved game exists, otherwise start, and puts the cursor 250 units to its
    /// left. change_cmd is set so that the first CmdTitleScreen frame re-enables raycasts even
    /// without a key press.
    /// </summary>
    void StartCmdTitleScreen()
    {
        GameObject tmp_obj = null;

        if (uiSaveLoad.isExistGame() == true)
        {
            tmp_obj = base.transform.FindDeep("cmd_load");
        }
        else
        {
            tmp_obj = base.transform.FindDeep("cmd_start");
        }
        if( tmp_obj != null) {
            target_cmd = tmp_obj.GetComponent<titleCmd>();
        }else {
            Debug.Log ("見つからない");
        }
        
        change_cmd = true;
        updateTitleFunc = CmdTitleScreen;
        target_cmd.SelectOn();
        Cursor_Obj.SetActive(true);
        Cursor_Obj.transform.localPosition = target_cmd.transform.localPosition;
        Cursor_Obj.transform.AddLocalPositionX(-250);
        
        }

    /// <summary>
    /// Freezes title input, hides the cursor and disables the banner; CancelCmd undoes each of
    /// these.
    /// </summary>
    public void onEnterCommand(titleCmd target)
    {
        updateTitleFunc = NoUpdate;
        Cursor_Obj.SetActive(false);

        target.Decision();
        GameSound.PlaySystemSE("decide");
        rayCastBanner(false);
    }

    /// <summary>
    /// The cursor sound plays only for a different target, but select-off and select-on run either
    /// way.
    /// </summary>
    public void onChangeTarget(titleCmd nextTarget)
    {
        if (target_cmd == null) return;
        if (target_cmd != nextTarget)
        {
            GameSound.PlaySystemSE("cursor");
        }
        target_cmd.SelectOff();
        target_cmd = nextTarget;
        target_cmd.SelectOn();
        Cursor_Obj.transform.localPosition = target_cmd.transform.localPosition;
        Cursor_Obj.transform.AddLocalPositionX(-250);
    }

    /// <summary>
    /// Enter confirms, and Back or right mouse returns to the press-any-key screen with
    /// changetitle_to 0. Direction keys map to GetNextCmd indices: Right 0, Left 1, Up 2, Down 3.
    /// </summary>
    void CmdTitleScreen()
    {
		
        GameObject tmp_obj = null;
        if (sysInput.Trg(GameKey.Enter))
        {
            onEnterCommand(target_cmd);
            return;
        }
        if (sysInput.Trg(GameKey.Back) || sysInput.isMouseDownR())
        {
            target_cmd.SelectOff();
            Cursor_Obj.SetActive(false);
			changetitle_to = 0;
            updateTitleFunc = StartChangeTitleScreen;
            GameSound.PlaySystemSE("cancel");
            return;
        }
        
        if (sysInput.Rep(GameKey.Up)){
			tmp_obj = target_cmd.GetNextCmd(2);
			change_cmd = true;
		}else if (sysInput.Rep(GameKey.Down)){
			tmp_obj = target_cmd.GetNextCmd(3);
			change_cmd = true;
		}else if (sysInput.Rep(GameKey.Right)){
			tmp_obj = target_cmd.GetNextCmd(0);
			change_cmd = true;
		}else if (sysInput.Rep(GameKey.Left)){
			tmp_obj = target_cmd.GetNextCmd(1);
			change_cmd = true;
		}
		

        if (tmp_obj != null && change_cmd)
        {
            // With the gallery hidden, moving up or down onto it steps one more command in the
            // same direction; left and right are not adjusted.
            if (M_Cmd_num == 4 && tmp_obj.name == "cmd_gallery")
            {
                if (sysInput.Rep(GameKey.Up))
                {
                    tmp_obj = tmp_obj.GetComponent<titleCmd>().GetNextCmd(2);
                }
                else if (sysInput.Rep(GameKey.Down))
                {
                    tmp_obj = tmp_obj.GetComponent<titleCmd>().GetNextCmd(3);
                }
            }
        }
        if (tmp_obj != null)
        {
            // Rejects a move onto the hidden download command, so the selection stays where it
            // was.
            if (DL_flag == false && tmp_obj.name == "cmd_dl")
            {
                change_cmd = false;
                tmp_obj = null;
            }
        }

        if (change_cmd)
        {
            change_cmd = false;
            rayCastAll(true);
			if (tmp_obj != null){
				onChangeTarget(tmp_obj.GetComponent<titleCmd>());
			}
        }

        // The cursor icons turn only while this step runs.
        CursorRot();
    }

    /// <summary>
    /// Uses the same 250-unit left offset as the other cursor placements.
    /// </summary>
    public void SetCursorTransform(GameObject src)
    {
        Cursor_Obj.transform.localPosition = src.transform.localPosition;
        Cursor_Obj.transform.AddLocalPositionX(-250);
    }

    /// <summary>
    /// change_cmd is set so the next CmdTitleScreen frame re-enables raycasts.
    /// </summary>
    public void CancelCmd()
    {
        updateTitleFunc = CmdTitleScreen;
        change_cmd = true;
        rayCastAll(true);
        Cursor_Obj.SetActive(true);
        rayCastBanner(true);
    }

    public void EndTitle()
    {
        TitleScreen_Obj.SetActive(false);
    }

    //-----

    void StartChangeTitleScreen()
    {
        // Started by name because ChangeTitleScreen stops it with StopCoroutine(string), which
        // only stops coroutines started by name.
        changeTitleScreen_isrun = true;
        StartCoroutine("changeTitleScreen_IE");
        updateTitleFunc = ChangeTitleScreen;
    }

    void ChangeTitleScreen()
    {
        //タイトルのフェードを飛ばして一瞬でコマンドの画面にする
        if (changetitle_to == 1 && isTitleSkipKey())
        {
            // Only the move to the menu can be skipped; SkipChangeTitleScreen snaps the layout to
            // the end state of that animation.
            StopCoroutine("changeTitleScreen_IE");
            SkipChangeTitleScreen();
            changeTitleScreen_isrun = false;
        }

        // Once the coroutine ends or is skipped, the next step is chosen; clearing isClickBanner
        // stops a leftover banner click from swallowing the next key.
        if (changeTitleScreen_isrun == false)
        {
            switch(changetitle_to){
                case 0:
                    updateTitleFunc = StartMainTitleScreen;
                    break;
                case 1:
                    updateTitleFunc = StartCmdTitleScreen;
                    break;
            }
            isClickBanner = false;
        }
    }

    /// <summary>
    /// Case 0 disables command input, slides the title text back to y 100 over 2 s, fades the
    /// commands out over 0.3 s, and after 1 s hides them through InitTitle. Case 1 slides the text
    /// up to 280 over 3 s and fades the group in over 1 s. It then slides each visible command in
    /// turn to x 0 with cmdmove_intervaltime between starts, and enables input 1 s after the last
    /// start.
    /// </summary>
    IEnumerator changeTitleScreen_IE()
    {
        Vector3 _to_pos = Vector3.zero;
        switch (changetitle_to)
        {
            case 0:
                TitleCmd_Obj.GetComponent<CanvasGroup>().blocksRaycasts = false;


                TitleText_Obj.transform.DOKill();
                TitleText_Obj.transform.DOLocalMove(new Vector3(0, 100, 0), 2f).SetEase(Ease.OutExpo);
                titleCmd_CG.alpha = 1f;
                titleCmd_CG.DOKill();
                titleCmd_CG.DOFade(0f, 0.3f); ;
                yield return new WaitForSeconds(1f);
                InitTitle();
                break;

            case 1:
                TitleText_Obj.transform.DOKill();
                TitleText_Obj.transform.DOLocalMove(new Vector3(0, 280, 0), 3f).SetEase(Ease.OutExpo);
                titleCmd_CG.alpha = 0;
                titleCmd_CG.DOKill();
                titleCmd_CG.DOFade(1f, 1f);
                var _count = 0;
                for (int i = 0; i < CMD_MAX; i++)
                {
                    if (M_Cmd_num == CMD_MAX || CmdItem_Obj[i].name != "cmd_gallery")
                    {
                        if (DL_flag || CmdItem_Obj[i].name != "cmd_dl")
                        {                        
                        _to_pos = Vector3.zero;
                        // With an interval of 500, count 0 starts at x -500 and count 1 at x +500,
                        // the same sides InitTitle uses.
                        if (_count % 2 == 0)
                        {
                            _to_pos.x += cmdmove_interval;
                        }
                        if (_count % 2 == 1)
                        {
                            _to_pos.x -= cmdmove_interval;
                        }

                        CmdItem_Obj[i].transform.SetLocalPosition((-_to_pos.x), (_count * -90)+180, 0);
                        CmdItem_Obj[i].transform.DOLocalMoveX(0, cmdmove_time).SetEase(testE);
                        CmdItem_CG[i].DOKill();
                        CmdItem_CG[i].DOFade(1f, cmdmove_time);
                        CmdItem_CG[i].gameObject.SetActive(true);

                        yield return new WaitForSeconds(cmdmove_intervaltime);
                        _count++;
                    }
}
                }
                yield return new WaitForSeconds(1f);
                TitleCmd_Obj.GetComponent<CanvasGroup>().blocksRaycasts = true;
                break;
        }
        // Tells ChangeTitleScreen that the transition has finished.
        changeTitleScreen_isrun = false;
        yield return null;
        
    }

    /// <summary>
    /// At speed 3 each icon turns 270 degrees per second, about 4.5 degrees per frame at 60 fps.
    /// </summary>
    void CursorRot()
    {
        CursorIcon1_Obj.transform.AddLocalEulerAnglesZ(Time.deltaTime * cursor_rot_speed * 90f);
        CursorIcon2_Obj.transform.AddLocalEulerAnglesZ(Time.deltaTime * cursor_rot_speed * -90f);
    }

    /// <summary>
    /// Kills the slide tweens and places every visible command at its final slot at once. Its x is
    /// pp[cc] times (cmdmove_pos - cmdmove_interval), which is 0 with the defaults.
    /// </summary>
    void SkipChangeTitleScreen()
    {
        var pp = new int[] { -1, 1, -1, 1, -1, 1, -1 };

        TitleText_Obj.transform.DOKill();
        TitleText_Obj.transform.localPosition = new Vector3(0, 280, 0);
        int cc = 0;
        for (int i = 0; i < CMD_MAX; i++)
        {
            if (M_Cmd_num == CMD_MAX || CmdItem_Obj[i].name != "cmd_gallery")
            {
                if (DL_flag || CmdItem_Obj[i].name != "cmd_dl")
                {
                    CmdItem_Obj[i].transform.DOKill();
                    CmdItem_Obj[i].transform.SetLocalPosition(pp[cc] * (cmdmove_pos - cmdmove_interval), (cc * -90) + 180, 0);
                    CmdItem_CG[i].DOKill();
                    CmdItem_CG[i].gameObject.SetActive(true);
                    CmdItem_CG[i].alpha = 1f;
                    cc++;
                }
            }
        }
        TitleCmd_Obj.GetComponent<CanvasGroup>().blocksRaycasts = true;
    }

    /// <summary>
    /// The font size is one fiftieth of the larger screen side; for example, 1920 x 1080 gives 38.
    /// </summary>
    void Init()
    {
        int dispSize = (Screen.width > Screen.height)? Screen.width: Screen.height;
        gui_style_.fontSize = dispSize / 50;
        var gui_s = new GUIStyleState();
        gui_s.textColor = Color.white;
        gui_style_.normal = gui_s;
        is_ver_disp_ = false;
    }
    /// <summary>
    /// Draws the label in the bottom-right corner, five font sizes wide and one tall, with an
    /// 8-pixel margin; at size 38 on 1920 x 1080 the box starts at (1722, 1034).
    /// </summary>
    void OnGUI()
    {
        if (is_ver_disp_)
        {
			GUI.Label(new Rect(Screen.width - gui_style_.fontSize * 5 - 8, Screen.height - gui_style_.fontSize - 8, gui_style_.fontSize * 5, gui_style_.fontSize), "ver 1.0.0", gui_style_);
        }
    }

    /// <summary>
    /// The flag is set before the link opens so that MainTitleScreen ignores the same click as an
    /// any-key press.
    /// </summary>
    public void OnClickBanner()
    {
        isClickBanner = true;
        Application.OpenURL("http://www.studio.example/r-letter");
    }

    /// <summary>
    /// Does nothing if SetObject found no banner.
    /// </summary>
    private void rayCastBanner(bool flag)
    {
        if (banner_Img == null)
        {
            return;
        }
        var c = banner_Img.GetComponent<CanvasGroup>();
        c.blocksRaycasts = flag;
    }

}
