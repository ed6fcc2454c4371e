/*
 * Runs a full-screen level-lottery overlay: the static Create loads prefabs and starts one
 * instance, which loads text and character images, plays an opening, lets a gauge fill lap by lap
 * until the player presses Enter or clicks or the laps run out, then closes and tears itself down.
 * Two state fields drive it: maxmode_state holds the overlay phases checked in Update, and
 * main_state holds the lottery phases checked in MaxModeUpdate, whose per-frame step is swapped
 * through MaxModeFunc. Coroutines and DOTween tweens carry all timing, and maxModeEnd tells the
 * belt coroutine when to retract. The chosen level stays in the static result after the object is
 * gone, and is_run blocks a second overlay until End or Deleta clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

//program コルーチン処理に、DOTweenがちらほら入っていて、
//MonoBehaviorを止められても終了しないかもしれない。
//問題が起きたら、DOTweenのキャンセル処理を調べてください。

//
// MaxModeの演出
//
// 呼び出すときは Create(modeId) をしましょう
//
// ●マックスモード演出（大）
// 114
// ●マックスモード演出（小）
// 139
//
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class uiMaxMode : MonoBehaviour
{
    /// <summary>
    /// Belt sprites, picked by belt stage minus one through getBeltSprite; End destroys every entry
    /// with asset destruction allowed.
    /// </summary>
    public Sprite[] maxModeSprite;

    /// <summary>
    /// Phase values shared by maxmode_state, which Opening_IE and Closing_IE advance, and
    /// main_state, which the lottery coroutines advance. start is the first member, so a fresh
    /// main_state already reads start.
    /// </summary>
    public enum e_FUNC_STATE
    {
        start			,
        close           ,
        opening			,
        open            ,
        closing         ,
        end				,
        none			,
        max				,
    }
    e_FUNC_STATE maxmode_state;

    delegate void UPDATE_FUNC();	//返値：void	入力:void
    /// <summary>
    /// Stays null until maxmode_state first reaches open; from then on Update sets it to
    /// MaxModeUpdate every frame.
    /// </summary>
    UPDATE_FUNC updateFunc;
    
    /// <summary>
    /// Set by Closing_IE so PlayBeltCoroutine leaves its wait loop and fades the belt out;
    /// PlayBeltCoroutine clears it when it starts.
    /// </summary>
    bool maxModeEnd = false;
    /// <summary>
    /// One-shot switch set through BeltBgmChangeDisable; the next BeltBgm run clears it and skips
    /// its music change. Being static, it carries over from one overlay to the next.
    /// </summary>
    private static bool m_BeltBgmChangeDisable = false;

    GameObject MainMax_Obj;
    CanvasGroup MainMax_CG;
    GameObject SubMax_Obj;

    Canvas BackCanvas_Cvs;
    Canvas BaseCanvas_Cvs;
    Canvas CoverCanvas_Cvs;
    Canvas SubCanvas_Cvs;

    Image BlackBg_Img;
    Image WhiteBg_Img;

    GameObject CharaWindow_obj;
    Image SilhouetteChara_Img;

    GameObject MeshRingL_obj;
    GameObject MeshRingR_obj;
    
    Image  MainText_Img;
    GameObject SubText_obj;
    GameObject _Ripple_Pre;
    GameObject SubTextParent_obj;

    Text Question_Text;
    CanvasGroup Question_CG;

    /// <summary>
    /// First index is the side (0 left, 1 right), second runs 0..2 for the down, middle and up
    /// markers; SetRing turns marker i to the running total of the first i + 1 level percents.
    /// </summary>
    GameObject[,] Lain_obj = new GameObject[2,3];
    GameObject SmokeBox_Obj;
    GameObject Smoke_Obj;
    CanvasGroup Intensiveline_CG;

    GameObject BaseDecoration_Obj;

    /// <summary>
    /// One sprite per level 0..4, filled by CallBack_Image from the five loaded images; a failed
    /// load leaves whatever the slot already held.
    /// </summary>
    [SerializeField] Sprite[] MainText_Spr = new Sprite[5];
    Sprite Silhouette_Spr;
    int Silhouette_num;

    /// <summary>
    /// True while TextImageLoad runs; Opening_IE waits on it before showing anything.
    /// </summary>
    bool image_load_run;    //false = 終了
    /// <summary>
    /// True between issuing one GameFs load and receiving its callback; TextImageLoad polls it so
    /// loads happen one at a time.
    /// </summary>
    bool callback_run;

    GameObject  BeltRoot;
    Transform   __upRoot;
    Transform   __downRoot;
    GameObject __upImageRoot;
    Image __upImage;
    GameObject __downImageRoot;
    Image __downImage;

    public int max_lap;
    public float energy_amount;
    int M_TrueAnswer;
    int lap_count;
    /// <summary>
    /// lap_count as it stood at the start of this frame's EnergyWork, letting DrowMessage notice a
    /// lap that wrapped during this frame.
    /// </summary>
    int lap_count_old;

    Mesh RingMesh_L;
    Mesh RingMesh_R;
    MeshFilter RingMeshFilter_L;
    MeshFilter RingMeshFilter_R;

    public e_FUNC_STATE main_state;
    /// <summary>
    /// Per-frame lottery step, replaced as the lottery advances: WhitLottery, then null during the
    /// countdown, LotteryLevel, then DecideLevel_1 and DecideLevel, or ShelveLevel_1 and
    /// ShelveLevel.
    /// </summary>
    UPDATE_FUNC MaxModeFunc;

    Vector3[] vertices_L;
    Vector3[] vertices_R;
    int[] triangles_L;
    int[] triangles_R;
    Vector2[] uvs_L;
    Vector2[] uvs_R;
    Color[] colors_L;
    Color[] colors_R;

    float time_Shake;

    /// <summary>
    /// Level currently shown, 0..4; -1 means none yet, which forces the first DrowMessage call to
    /// refresh the display.
    /// </summary>
    int sub_result = -1;
    int level_max = 4;
    public string[] level_name = new string[5];
    /// <summary>
    /// Width of each level band in gauge units out of 100; the running total is both the marker
    /// angle in SetRing and the threshold DrowMessage compares energy_amount with.
    /// </summary>
    public float[] level_percent = new float[4];
    public float energy_speed = 1f;
    /// <summary>
    /// Point where the gauge wraps in the current lap; LapSetting sets it to 100 in level-5 laps or
    /// to the sum of that lap's level percents.
    /// </summary>
    public float energy_max = 100f;
    int lap_Max = 10;
    string M_messagetext = string.Empty;
    Color M_Ene_Color = Color.white;

    Transform upRoot
    {
        // Each belt accessor caches its FindChild result and repeats the lookup only while the
        // cached reference tests false, which a Unity object does when null or destroyed.
        get { return __upRoot?__upRoot:(__upRoot = BeltRoot.transform.FindChild("Up")); }
    }
    Transform downRoot
    {
        get { return __downRoot?__downRoot:(__downRoot = BeltRoot.transform.FindChild("Down")); }
    }

    GameObject upImageRoot
    {
        get { return __upImageRoot?__upImageRoot:(__upImageRoot = BeltRoot.transform.FindChild("Up/imageRoot").gameObject); }
    }
    Image upImage
    {
        get { return __upImage?__upImage:(__upImage = BeltRoot.transform.FindChild("Up/imageRoot/image").GetComponent<Image>()); }
    }
    GameObject downImageRoot
    {
        get { return __downImageRoot ? __downImageRoot : (__downImageRoot = BeltRoot.transform.FindChild("Down/imageRoot").gameObject); }
    }
    Image downImage
    {
        get { return __downImage ? __downImage : (__downImage = BeltRoot.transform.FindChild("Down/imageRoot/image").GetComponent<Image>()); }
    }

    //*************************************************マネージャー
    static CoroutineRequestManager  CorMgr = new CoroutineRequestManager();

    /// <summary>
    /// Set by Create before loading starts and cleared only by End or Deleta, so overlays cannot
    /// overlap.
    /// </summary>
    static bool is_run = false;
    static int mode_id;
    /// <summary>
    /// Zero-based chosen level, or -1 for no decision; static so GetResultLevel and IsSuccess still
    /// work after the instance is destroyed, and Preparation resets it for each new overlay.
    /// </summary>
    static int result = -1;


    //***************************************************呼び出し
    public static void Create(int _ID)
    {
        //古いのが動いているならやめる
        GameObject oldMaxMode = GameObject.Find("uiMaxMode");
        // Refuses to start while a previous overlay is flagged as running or while any object
        // named uiMaxMode, the name CreatMainObj gives its instance, still exists.
        if(isRun() || oldMaxMode!=null)
        {
            Debug.LogError("old uiMaxMode is run");
            return;
        }
        Garrimex.Memory.Clear();

        // is_run is set here, before the asynchronous loads, so a second Create during loading is
        // already refused.
        is_run = true;
        mode_id = _ID;

        //オブジェクト生成する
        GameCore.createCoroutine(CreatMainObj());
    }

    static IEnumerator CreatMainObj()
    {
        // Takes a request from the shared manager and waits on it before loading; the final wait
        // uses the value CorMgr.End returns.
        CoroutineRequest    creq = CorMgr.Get();
        yield return creq;
        GameObject prefab = null;
        GameObject Obj = null;

        GameResourceRequest req = GameResources.LoadAsync("Prefabs/MaxMode/uiMaxMode");
        yield return req;
        // Each load is awaited in turn; a failed load leaves its asset null, and only a missing
        // main prefab stops initialization.
        prefab = req.asset as GameObject;

        // サブテキストウインドウをロード
        GameResourceRequest res = GameResources.LoadAsync("Prefabs/MaxMode/SubText");
        yield return res;
        GameObject subtext = res.asset as GameObject;

        // 波紋をロード
        GameResourceRequest res1 = GameResources.LoadAsync("Prefabs/MaxMode/Ripple_spr");
        yield return res1;
        GameObject ripple = res1.asset as GameObject;

        // 煙をロード
        GameResourceRequest res2 = GameResources.LoadAsync("Prefabs/MaxMode/SmokeImg_spr");
        yield return res2;
        GameObject smoke = res2.asset as GameObject;

        // マックスモード生成
        if (prefab != null)
        {
            Obj = Instantiate(prefab);
            // Create searches for this name to detect an overlay that is still alive.
            Obj.name = "uiMaxMode";
        }
        else
        {
            Debug.LogError("uiMaxMode is not found");
        }

        // 初期化
        if (Obj != null)
        {
            Obj.SetActive(true);

            // 各リソースのロードが終了しているかのチェックしている
            // DBMessageと同じように
            uiMaxMode   maxmode_Scr = Obj.GetComponent<uiMaxMode>();

            // The sub-text, ripple and smoke prefabs must be handed over before Init, since the
            // effects and pools created later instantiate from these fields.
            maxmode_Scr.SetObject(subtext, ripple, smoke);

            // 初期化
            maxmode_Scr.Init();
        }

        yield return new WaitForSeconds(CorMgr.End());
    }



    public uiMaxMode()
    {

    }

    /// <summary>
    /// Tears the overlay down without the asset destruction End performs: kills the endlessly
    /// looping belt scroll tweens, which Scroll registers with each sysUvScroll as target, destroys
    /// the object and clears is_run.
    /// </summary>
    public void Deleta()
    {
        upImage.GetComponent<sysUvScroll>().DOKill();
        downImage.GetComponent<sysUvScroll>().DOKill();
        Destroy(this.gameObject);
        is_run = false;
    }

    public static bool isRun()
    {
        return is_run;
    }

    /// <summary>
    /// Runs once on the new instance: finds the child objects, puts them in their pre-opening
    /// state, then starts image loading and the opening.
    /// </summary>
    void Init()
    {
        GameResources.UnloadUnusedAssets();

        // オブジェクトのセット
        SetObject();

        // TextImageLoad must start before Opening_IE: it sets image_load_run on its first
        // synchronous step, so the opening sees the flag and waits for the images instead of
        // running ahead.
        Preparation();
        
        //コールバック形式で、画像をもらってくる
        StartCoroutine(TextImageLoad());

        //オープニングを呼び出し
        StartCoroutine(Opening_IE());
    }

    /// <summary>
    /// Drives the overlay phases: once maxmode_state reaches open, MaxModeUpdate becomes the
    /// per-frame step and stays so through closing, since nothing resets updateFunc, until the end
    /// phase triggers teardown.
    /// </summary>
    void Update()
    {
        if (maxmode_state == e_FUNC_STATE.open)
        {
            updateFunc = MaxModeUpdate;
        }

        if (updateFunc != null)
        {
            updateFunc();
        }

        // end状態にMaxModeがなっったらとまる。
        if (maxmode_state == e_FUNC_STATE.end)
        {
            End();
        }
    }

    /// <summary>
    /// Releases the overlay's graphics before destroying it: each listed child's sprite, texture or
    /// font is destroyed with asset destruction allowed, which removes the asset itself rather than
    /// just the reference; then the looping belt tweens are killed and is_run is cleared so Create
    /// can run again.
    /// </summary>
    void End()
    {
        // CharaWindowのスプライトデータの削除
        DestroyImmediate(gameObject.FindDeep("CharaWindow").GetComponent<Image>().sprite, true);

        // decring1のスプライトデータの削除
        DestroyImmediate(gameObject.FindDeep("decring1").GetComponent<Image>().sprite, true);

        // decring2のスプライトデータの削除
        DestroyImmediate(gameObject.FindDeep("decring2").GetComponent<Image>().sprite, true);

        // decring3のスプライトデータの削除
        DestroyImmediate(gameObject.FindDeep("decring3").GetComponent<Image>().sprite, true);

        // beasImageのスプライトデータの削除
        DestroyImmediate(gameObject.FindDeep("beasImage").GetComponent<Image>().sprite, true);

        // MeshRingL_objのスプライトデータの削除
        DestroyImmediate(gameObject.FindDeep("MeshRingL").GetComponent<MeshRenderer>().material.mainTexture, true);

        // MeshRingR_objのスプライトデータの削除
        DestroyImmediate(gameObject.FindDeep("MeshRingR").GetComponent<MeshRenderer>().material.mainTexture, true);

        // Lainのスプライトデータの削除
        DestroyImmediate(gameObject.FindDeep("Lain").GetComponent<Image>().sprite, true);

        // BoundaryLainのスプライトデータの削除
        DestroyImmediate(gameObject.FindDeep("BoundaryLain").GetComponent<Image>().sprite, true);

        // Lain_objのスプライトデータの削除
        DestroyImmediate(gameObject.FindDeep("L_Lain_up").GetComponent<Image>().sprite, true);

        // Lain_objのスプライトデータの削除
        DestroyImmediate(gameObject.FindDeep("L_Lain_middle").GetComponent<Image>().sprite, true);

        // Lain_objのスプライトデータの削除
        DestroyImmediate(gameObject.FindDeep("L_Lain_down").GetComponent<Image>().sprite, true);

        // Lain_objのスプライトデータの削除
        DestroyImmediate(gameObject.FindDeep("R_Lain_up").GetComponent<Image>().sprite, true);

        // Lain_objのスプライトデータの削除
        DestroyImmediate(gameObject.FindDeep("R_Lain_middle").GetComponent<Image>().sprite, true);

        // Lain_objのスプライトデータの削除
        DestroyImmediate(gameObject.FindDeep("R_Lain_down").GetComponent<Image>().sprite, true);

        // QuestionBgのスプライトデータの削除
        DestroyImmediate(gameObject.FindDeep("QuestionBg").GetComponent<Image>().sprite, true);

        // QuestionTextのフォントの削除
        DestroyImmediate(gameObject.FindDeep("QuestionText").GetComponent<Text>().font, true);

        // lainsのスプライトデータの削除
        DestroyImmediate(gameObject.FindDeep("LainsL").GetComponent<Image>().sprite, true);
        DestroyImmediate(gameObject.FindDeep("LainsR").GetComponent<Image>().sprite, true);

        // BgのSpriteとMessageTextのフォント
        DestroyImmediate(SubText_obj.transform.Find("Bg").GetComponent<Image>().sprite, true);
        DestroyImmediate(SubText_obj.transform.Find("MessageText").GetComponent<Text>().font, true);

        // Ripple_Preのスプライトデータを消しちゃダメ

        for (int i = 0; i < maxModeSprite.Length; i++)
        {
            // Every belt sprite is destroyed, including those this run never showed.
            DestroyImmediate(maxModeSprite[i], true);
        }

        // ベルトのUVスクロール(無限ループ)を止める
        upImage.GetComponent<sysUvScroll>().DOKill();
        downImage.GetComponent<sysUvScroll>().DOKill();

        Destroy(this.gameObject);
        is_run = false;
    }

    Sprite getBeltSprite(int stage)
    {
        // Turns a one-based stage into an index and clamps it: with four sprites, stage 1 gives 0,
        // stage 0 also gives 0, and stage 9 gives 3.
        int no = Mathf.Clamp(stage - 1, 0, maxModeSprite.Length - 1);
        return maxModeSprite[no];
    }

    /// <summary>
    /// Flies one belt strip in: after delay it fades in over 0.3 s while shrinking from scale (2,
    /// 4) to 1 and sliding from x = 4000 * ud to 0, both eased InCubic, then shakes for 0.3 s with
    /// strength 16 * 2.8 = 44.8 on x and y. ud = 1 enters from the right, -1 from the left.
    /// </summary>
    IEnumerator MoveImage(Image image, int ud, float delay)
    {
        image.SetAlpha(0);
        yield return new WaitForSeconds(delay);
        float time = 0.3f;
        image.DOFade(1.0f, time);

        Sequence seq = DOTween.Sequence();

        float scaleX = 2.0f;
        float scaleY = 4.0f;

        image.transform.SetLocalScale(scaleX, scaleY, 1.0f);
        seq.Insert(0, image.transform.DOScale(Vector3.one,time).SetEase(Ease.InCubic));
        image.transform.SetLocalPositionX(4000f * ud);
        seq.Insert(0, image.transform.DOLocalMoveX(0.0f, time).SetEase(Ease.InCubic));
        float power = 2.8f;
        Vector3 vecShake = new Vector3(16 * power, 16 * power, 0);
        seq.Insert(time, image.transform.DOShakePosition(0.3f, vecShake, 80, 90f, false));
    }

    /// <summary>
    /// Forces each visible belt Image to rebuild its geometry every frame so its look follows the
    /// tweened sysUvScroll values; the loop ends once PlayBeltCoroutine deactivates BeltRoot.
    /// </summary>
    IEnumerator updateUVScroll()
    {
        yield return null;
        while (BeltRoot.activeSelf)
        {
            if (upImage.gameObject.activeInHierarchy)
            {
                upImage.SetVerticesDirty();
            }
            if (downImage.gameObject.activeInHierarchy)
            {
                downImage.SetVerticesDirty();
            }
            yield return null;
        }
    }

    /// <summary>
    /// Starts the rebuild loop and one endless scroll per strip in opposite directions: the upper
    /// strip with ud = 1, the lower with -1.
    /// </summary>
    void ScrollStart()
    {
        StartCoroutine(updateUVScroll());
        StartCoroutine(Scroll(upImage, upImage.GetComponent<sysUvScroll>(), 1));
        StartCoroutine(Scroll(downImage, downImage.GetComponent<sysUvScroll>(), -1));
    }
    IEnumerator Scroll(Image image, sysUvScroll uvs, int ud)
    {
        float time = 1;
        int beltNo = dbMaxMode.GetBeltNo(mode_id);

        // Cycle time by belt number: 1 gives 4.5 s, 2 gives 3 s, 3 gives 2.4 s, and 4 or any other
        // value 1.3 s.
        switch (beltNo)
        {
        case 1:
            time = 4.5f;
            break;

        case 2:
            time = 3f;
            break;

        case 3:
            time = 2.4f;
            break;

        case 4:
            time = 1.3f;
            break;

        default:
            time = 1.3f;
            break;
        }

        // This scrolls AddU by -ud per cycle of `time` seconds and loops until the overlay ends,
        // which kills it by its target. A higher belt number gives a shorter cycle.
        DOTween.To(
            delegate (float x)
            {
            uvs.AddU = x;
            },
            0f, -1 * ud, time)
            .SetTarget(uvs)
            .SetRelative()
            .SetEase(Ease.Linear)
            .SetLoops(-1);

        yield return null;
    }

    /// <summary>
    /// Changes background music for a belt stage after 0.3 s. The disable flag is consumed here, so
    /// it suppresses the change for one overlay only. Stage 0 or below and stages above 4 change
    /// nothing; stages 3 and 4 request the same track number.
    /// </summary>
    IEnumerator BeltBgm(int stage)
    {
        if (m_BeltBgmChangeDisable)
        {
            m_BeltBgmChangeDisable = false;
            yield break;
        }

        if (stage <= 0)
        {
            yield break;
        }
        yield return new WaitForSeconds(0.3f);
        if (stage == 1)
        {
            GameSound.PlayAdvBgm(12);
            // Every stage from 1 to 4 also sets the save data's compel-continue flag in the same
            // way.
            dbSavedata.SetAdvBgmCompelContinueMode(true);
        }
        else if(stage == 2)
        {
            GameSound.PlayAdvBgm(13);
            dbSavedata.SetAdvBgmCompelContinueMode(true);
        }
        else if (stage == 3)
        {
            GameSound.PlayAdvBgm(14);
            dbSavedata.SetAdvBgmCompelContinueMode(true);
        }
        else if (stage == 4)
        {
            GameSound.PlayAdvBgm(14);
            dbSavedata.SetAdvBgmCompelContinueMode(true);
        }
    }

    /// <summary>
    /// Shows the belt for the whole overlay: gives both strips the stage's sprite, flies them in
    /// and starts the music, then idles until Closing_IE sets maxModeEnd, fades both strips out
    /// over 0.8 s and hides BeltRoot, which also ends updateUVScroll.
    /// </summary>
    IEnumerator PlayBeltCoroutine(int stage)
    {
        BeltRoot.SetActive(true);
        maxModeEnd = false;
        upImage.sprite = getBeltSprite(stage);
        downImage.sprite = getBeltSprite(stage);
        StartCoroutine(MoveImage(upImage, 1, 0));
        StartCoroutine(MoveImage(downImage, -1, 0));
        StartCoroutine(BeltBgm(stage));

        while (!maxModeEnd)
        {
            yield return null;
        }

        //逆の事をやって帯を引っ込める
        upImage.DOFade(0, 0.8f).SetEase(Ease.Linear);
        downImage.DOFade(0, 0.8f).SetEase(Ease.Linear);

        yield return new WaitForSeconds(0.8f);

        BeltRoot.SetActive(false);
    }

    /// <summary>
    /// Plays the opening once images are loaded: the main panel grows and fades in over 0.5 s, then
    /// the silhouette fades in and the background dims to 0.4 alpha. With a belt an extra 0.8 s
    /// passes, so maxmode_state becomes open 0.5 s after loading without a belt and 1.3 s with one.
    /// </summary>
    IEnumerator Opening_IE()
    {
        //リソースの読み込みが終わってなかったら、読み込みが終わるまで、待機する
        while (image_load_run) { yield return null; }

        // Belt number 0 means no belt.
        int beltNo = dbMaxMode.GetBeltNo(mode_id);
        // 帯の演出
        if (beltNo != 0)
        {
            StartCoroutine(PlayBeltCoroutine(beltNo));
        }

        // マックスモード開幕
        maxmode_state = e_FUNC_STATE.opening;

        MainMax_Obj.transform.localScale = Vector3.zero;
        MainMax_CG.alpha = 0;
        MainMax_Obj.transform.DOScale(Vector3.one,0.5f).SetEase(Ease.OutBack);
        MainMax_CG.DOFade(1, 0.5f);

        SubMax_Obj.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
        
        yield return new WaitForSeconds(0.5f);

        // The silhouette sprite comes from CallBack_s_Image during loading; a failed load leaves
        // it null here.
        SilhouetteChara_Img.sprite = Silhouette_Spr;
        SilhouetteChara_Img.DOFade(1, 0.5f);

        // 画面のアイコンを白黒にする
        qsMain.PauseScreenAroundEffect( true );
        BlackBg_Img.DOFade(0.4f, 0.3f);

        if (beltNo != 0)
        {
            yield return new WaitForSeconds(0.8f);
        }

        maxmode_state = e_FUNC_STATE.open;

    }

    /// <summary>
    /// Closes the overlay by comparing the static result with M_TrueAnswer: on a match the panels
    /// vanish at once and the belt is released, taking 0.5 s; otherwise the belt is released and
    /// the panels shrink and fade over 0.2 + 0.5 s. Both paths lift the screen effect and set
    /// maxmode_state to end, which makes Update call End.
    /// </summary>
    IEnumerator Closing_IE()
    {
        maxmode_state = e_FUNC_STATE.closing;

        // 当たりだったら
        if ( M_TrueAnswer == result )
        {
            BlackBg_Img.DOFade(0, 0.2f);

            MainMax_CG.DOKill();  // 演出吹き飛ばす
            MainMax_Obj.transform.localScale = Vector3.zero;
            SubMax_Obj.transform.localScale = Vector3.zero;
            MainMax_CG.alpha = 0;
            SilhouetteChara_Img.SetAlpha(0);

            maxModeEnd = true;

            yield return new WaitForSeconds( 0.5f );
        }
        // ハズレだったら
        else
        {
            BlackBg_Img.DOFade(0, 0.2f);
            
            MainMax_CG.alpha = 1;
            maxModeEnd = true;
            yield return new WaitForSeconds( 0.2f );

            SilhouetteChara_Img.DOFade(0, 0.5f);
            MainMax_Obj.transform.DOScale(Vector3.zero,0.5f).SetEase(Ease.InExpo);
            MainMax_CG.DOFade(0, 0.5f);
            SubMax_Obj.transform.DOScale(Vector3.zero, 0.5f).SetEase( Ease.InExpo );

            yield return new WaitForSeconds( 0.5f );


        }
            
        qsMain.PauseScreenAroundEffect( false );
        maxmode_state = e_FUNC_STATE.end;
    }

    /// <summary>
    /// Puts the overlay in its pre-opening state and resets the static result to -1, so a result
    /// left by an earlier overlay is not read as this one's. The canvases render through whatever
    /// Camera.main is at this moment.
    /// </summary>
    void Preparation()
    {
        MainMax_CG.alpha = 0;
        BackCanvas_Cvs.worldCamera = Camera.main;
        BaseCanvas_Cvs.worldCamera = Camera.main;
        CoverCanvas_Cvs.worldCamera = Camera.main;
        SubCanvas_Cvs.worldCamera = Camera.main;

        MainText_Img.transform.localScale = Vector3.zero;

        result = -1;
    }

    // 親オブジェクトからオブジェクトを探す
    void SetObject(GameObject subtext, GameObject ripple, GameObject smoke)
    {
        SubText_obj = subtext;
        _Ripple_Pre = ripple;
        Smoke_Obj = smoke;
    }

    /// <summary>
    /// Looks up every child this overlay drives by name, deep in the hierarchy; a missing child
    /// only logs and leaves its field null. Belt is looked up without that check and hidden at
    /// once, since PlayBeltCoroutine shows it only when a belt is wanted.
    /// </summary>
    void SetObject()
    {
        GameObject work = null;

        work = transform.FindDeep("MainMaxObj");
        if (work != null)
        {
            MainMax_Obj = work;
        }
        else
        {
            Debug.Log("not find");
        }

        // Reuses the MainMaxObj lookup, so the canvas group comes from that same object.
        if (work != null)
        {
            MainMax_CG = work.GetComponent<CanvasGroup>();
        }
        else
        {
            Debug.Log("not find");
        }

        work = transform.FindDeep("SubMaxObj");
        if (work != null)
        {
            SubMax_Obj = work;
        }
        else
        {
            Debug.Log("not find");
        }

        work = transform.FindDeep("BackCanvas");
        if (work != null)
        {
            BackCanvas_Cvs = work.GetComponent<Canvas>();
        }
        else
        {
            Debug.Log("not find");
        }

        work = transform.FindDeep("BaseCanvas");
        if (work != null)
        {
            BaseCanvas_Cvs = work.GetComponent<Canvas>();
        }
        else
        {
            Debug.Log("not find");
        }

        work = transform.FindDeep("CoverCanvas");
        if (work != null)
        {
            CoverCanvas_Cvs = work.GetComponent<Canvas>();
        }
        else
        {
            Debug.Log("not find");
        }

        work = transform.FindDeep("SubCanvas");
        if (work != null)
        {
            SubCanvas_Cvs = work.GetComponent<Canvas>();
        }
        else
        {
            Debug.Log("not find");
        }

        work = transform.FindDeep("BlackBg");
        if (work != null)
        {
            BlackBg_Img = work.GetComponent<Image>();
        }
        else
        {
            Debug.Log("not find");
        }

        work = transform.FindDeep("WhiteBg");
        if (work != null)
        {
            WhiteBg_Img = work.GetComponent<Image>();
        }
        else
        {
            Debug.Log("not find");
        }

        work = transform.FindDeep("CharaWindow");
        if (work != null)
        {
            CharaWindow_obj = work;
        }
        else
        {
            Debug.Log("not find");
        }

        work = transform.FindDeep("SilhouetteChara");
        if (work != null)
        {
            SilhouetteChara_Img = work.GetComponent<Image>();
        }
        else
        {
            Debug.Log("not find");
        }

        //主線ゲージに関するオブジェクトを探す
        work = transform.FindDeep("MeshRingL");
        if (work != null)
        {
            MeshRingL_obj = work;
        }
        else
        {
            Debug.Log("not find");
        }

        work = transform.FindDeep("MeshRingR");
        if (work != null)
        {
            MeshRingR_obj = work;
        }
        else
        {
            Debug.Log("not find");
        }

        work = transform.FindDeep("TextImage");
        if (work != null)
        {
            MainText_Img = work.GetComponent<Image>();
        }
        else
        {
            Debug.Log("not find");
        }

        // 問題関連
        work = transform.FindDeep("Question");
        if (work != null)
        {
            Question_CG = work.GetComponent<CanvasGroup>();
        }
        else
        {
            Debug.Log("not find");
        }
        work = transform.FindDeep("QuestionText");
        if (work != null)
        {
            Question_Text = work.GetComponent<Text>();
        }
        else
        {
            Debug.Log("not find");
        }

        work = transform.FindDeep("SubTextBox");
        if (work != null)
        {
            SubTextParent_obj = work;
        }
        else
        {
            Debug.Log("not find");
        }

        // Index order per side is down, middle, up, the order in which SetRing places the level
        // markers.
        work = transform.FindDeep("L_Lain_down");
        if (work != null)
        {
            Lain_obj[0, 0] = work;
        }
        else
        {
            Debug.Log("not find");
        }

        work = transform.FindDeep("L_Lain_middle");
        if (work != null)
        {
            Lain_obj[0, 1] = work;
        }
        else
        {
            Debug.Log("not find");
        }

        work = transform.FindDeep("L_Lain_up");
        if (work != null)
        {
            Lain_obj[0, 2] = work;
        }
        else
        {
            Debug.Log("not find");
        }

        work = transform.FindDeep("R_Lain_down");
        if (work != null)
        {
            Lain_obj[1, 0] = work;
        }
        else
        {
            Debug.Log("not find");
        }

        work = transform.FindDeep("R_Lain_middle");
        if (work != null)
        {
            Lain_obj[1, 1] = work;
        }
        else
        {
            Debug.Log("not find");
        }

        work = transform.FindDeep("R_Lain_up");
        if (work != null)
        {
            Lain_obj[1, 2] = work;
        }
        else
        {
            Debug.Log("not find");
        }

        work = transform.FindDeep("SmokeBox");
        if (work != null)
        {
            SmokeBox_Obj = work;
        }
        else
        {
            Debug.Log("not find");
        }

        work = transform.FindDeep("Intensiveline");
        if (work != null)
        {
            Intensiveline_CG = work.GetComponent<CanvasGroup>();
        }
        else
        {
            Debug.Log("not find");
        }

        work = transform.FindDeep("basedecoration");
        if (work != null)
        {
            BaseDecoration_Obj = work;
        }
        else
        {
            Debug.Log("not find");
        }

        work = transform.FindDeep("EffectCamera");

        BeltRoot = transform.FindDeep("Belt");
        BeltRoot.SetActive(false);
    }

    /// <summary>
    /// Loads the five level text images one after another, then the character silhouette, waiting
    /// on callback_run after each request so only one load is outstanding. If a callback never
    /// arrives, this loop and Opening_IE both keep waiting.
    /// </summary>
    IEnumerator TextImageLoad()
    {
        image_load_run = true;

        //テキストの読み込み
        for (int i = 0; i < 5; i++)
        {
            callback_run = true;
            // The loop index travels with the request and comes back as the callback's first extra
            // argument, selecting the sprite slot.
            GameFs.LoadResources(CallBack_Image, dbMaxMode.GetLoadImagePath(mode_id, i), i);
            while (callback_run) { yield return null; }
        }

        //立ち絵の読み込み
        callback_run = true;
        Silhouette_num = dbMaxMode.GetCharaImageNo(mode_id);
        // The character number is zero-padded to three digits, so 7 gives a path ending in _007.
        GameFs.LoadResources(CallBack_s_Image, "ui/maxmode/ui_max_chara_" + Silhouette_num.ToString("D3"));
        while (callback_run) { yield return null; }

        image_load_run = false;
    }

    /// <summary>
    /// Wraps the loaded texture in a sprite covering the whole texture, with a centred pivot and
    /// 100 pixels per unit, and stores it in the slot named by the passed index. A null result
    /// still clears callback_run so loading moves on, leaving the slot unchanged.
    /// </summary>
    void CallBack_Image(Object obj, params object[] objects)
    {
        if (obj == null)
        {
            callback_run = false;
            return;
        }

        int index = (int)objects[0];

        Texture2D tex = (Texture2D)obj;
        MainText_Spr[index] = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f), 100.0f);

        callback_run = false;
    }

    /// <summary>
    /// Same as CallBack_Image but for the silhouette; a null result leaves Silhouette_Spr as it
    /// was.
    /// </summary>
    void CallBack_s_Image(Object obj, params object[] objects)
    {
        if (obj == null)
        {
            callback_run = false;
            return;
        }

        Texture2D tex = (Texture2D)obj;
        Silhouette_Spr = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f), 100.0f);

        callback_run = false;
    }


    void Invocation()
    {
        main_state = e_FUNC_STATE.start;
    }

    //0
    void MaxModeUpdate()
    {
        // Because main_state starts as start, the first open frame launches MaxMode_start, which
        // sets main_state to opening before its first yield, so it is launched only once.
        if (main_state == e_FUNC_STATE.start)
        {
            StartCoroutine(MaxMode_start());
        }

        if (main_state == e_FUNC_STATE.open)
        {
            MaxMode_main();
        }

        // end is set by DecideLevel_IE or ShelveLevel_IE; MaxMode_end moves main_state to none at
        // once, so Closing_IE starts only once.
        if (main_state == e_FUNC_STATE.end)
        {
            MaxMode_end();
        }
    }

    void MotionBlurSettingOn()
    {

    }

    void MotionBlurSettingOff()
    {
    }

    //****************************************0
    IEnumerator MaxMode_start()
    {
        main_state = e_FUNC_STATE.opening;

        // Reads this mode's lap speed, lap count, level count, question and winning level, then
        // builds the ring meshes and markers. The countdown's LapSetting later prepares the first
        // lap's speed and wrap point.
        energy_amount = 1;
        lap_count = 0;
        lap_count_old = 0;
        energy_speed = dbMaxMode.GetLapSpeed(mode_id,lap_count);
        lap_Max = dbMaxMode.GetLapMax(mode_id);
        level_max = dbMaxMode.GetLevelMax(mode_id);

        Question_Text.text = dbMaxMode.GetQuestionStr(mode_id);

        // The table's winning level is one-based; it is stored zero-based to match sub_result and
        // result, so a succeed level of 3 becomes 2.
        M_TrueAnswer = dbMaxMode.GetSucceedLevel(mode_id) - 1;

        RingMesh_L = new Mesh();
        RingMesh_R = new Mesh();

        RingMeshFilter_L = MeshRingL_obj.GetComponent<MeshFilter>();
        RingMeshFilter_R = MeshRingR_obj.GetComponent<MeshFilter>();

        //レベル名と抽選確率の配列化
        for (int i = 0; i < level_name.Length; i++)
        {
            level_name[i] = dbMaxMode.GetLevelString(mode_id, i);
            // Five level names are read but only four percents, since level_percent holds four
            // entries.
            if (i < 4)
            {
                level_percent[i] = dbMaxMode.GetLevelPercent(mode_id, i);
            }
        }

        // Markers are placed once from these percents; LapSetting rereads percents each lap but
        // does not call SetRing again.
        SetRing();

        // チュートリアル制御
        if (dbTutorial.isNeed(dbTutorial.Type.MAXMODE_MAIN))
        {
            //演出中はモンスターを攻撃しない（マックスモード演出が始まるまで）
            yield return new WaitForSeconds(1f);

            //チュートリアル表示
            //チュートリアルが終わったターンの同じタイミングで次の戦闘に移れるようにしている
            yield return StartCoroutine(AdvEngineMain.getScript().TutorialMaxModeCoroutine());

            dbTutorial.SetFinish(dbTutorial.Type.MAXMODE_MAIN);
        }

        // The pools are created after any tutorial and before LotteryLevel, the first step that
        // uses them, ever runs.
        main_state = e_FUNC_STATE.open;
        MaxModeFunc = WhitLottery;
        RipplePoolCreate();
        SmokePoolCreate();
    }

    //****************************************1 main
    void MaxMode_main()
    {
        if (MaxModeFunc != null)
        {
            MaxModeFunc();

            // CharaWindow follows the main panel's scale while the silhouette gets the inverse, so
            // the silhouette keeps its size as the window pops: at panel scale 1.4 it is set to
            // about 0.714.
            CharaWindow_obj.transform.localScale = MainMax_Obj.transform.localScale;
            SilhouetteChara_Img.transform.SetLocalScale(1.0f / CharaWindow_obj.transform.localScale.x, 1.0f / CharaWindow_obj.transform.localScale.y, 1.0f / CharaWindow_obj.transform.localScale.z);
        }
    }

    //****************************************1 end
    void MaxMode_end()
    {
        main_state = e_FUNC_STATE.none;

        //--------------計算------------
        StartCoroutine( Closing_IE() );
    }

    //*********************************************Onjump関数
    //****************************************//1レベル抽選
    void WhitLottery()
    {
        // Cleared first so this runs once; MaxModeFunc stays null during the countdown, which also
        // idles the scale copying in MaxMode_main.
        MaxModeFunc = null;
        StartCoroutine(CountDown_IE());
    }

    IEnumerator CountDown_IE()
    {
        // Shows the question, then waits one second before the gauge starts.
        Question_CG.DOFade(1, 0.5f);
        yield return new WaitForSeconds(1);

        can_smoke_creat = true;
        // Set to -1 so LapSetting's increment lands on lap 0 and loads that lap's speed and wrap
        // point.
        lap_count = -1;
        lap_count_old = lap_count;
        LapSetting();
        MaxModeFunc = LotteryLevel;

        // The belt scroll starts only if the opening showed a belt.
        if (BeltRoot.activeSelf)
        {
            ScrollStart();
        }
    }

    void SetRing()
    {
        float nowAngle = 0;

        for (int i = 0; i < 3; i++)
        {
            // The running total of level percents maps onto half a turn: percents 40, 30 and 20
            // give 72, 126 and 162 degrees. Left markers turn by +angle and right ones by -angle,
            // each offset by 90, mirroring the two ring halves.
            nowAngle += level_percent[i] / 100f * 180f;

            Lain_obj[0,i].transform.localScale = Vector3.one;
            Lain_obj[1,i].transform.localScale = Vector3.one;

            Lain_obj[0,i].transform.SetLocalEulerAnglesZ(nowAngle + 90);
            Lain_obj[1,i].transform.SetLocalEulerAnglesZ(-nowAngle + 90);
        }

    }

    void LotteryLevel()
    {
        // Order matters: EnergyWork may wrap the gauge and change lap before BarWork redraws it,
        // and DrowMessage sets sub_result before SmokeWork uses it to place new smoke.
        EnergyWork();
        BarWork();
        DrowMessage();
        SmokeWork();

        // 決定キー処理へ
        if (sysInput.Trg(GameKey.Enter) || sysInput.isMouseDownL())
        {
            // The switch takes effect next frame, and from then on EnergyWork is no longer called,
            // so the gauge freezes at the chosen level.
            MaxModeFunc = DecideLevel_1;
        }
    }

    void DecideLevel_1()
    {
        // MaxModeFunc is replaced first so the decision coroutine starts once; DecideLevel keeps
        // only the smoke running.
        MaxModeFunc = DecideLevel;
        StartCoroutine(DecideLevel_IE());
    }

    void DecideLevel()
    {
        SmokeWork();
    }

    /// <summary>
    /// Plays the decision effect for the shown level, then reports it. Higher levels pop larger: at
    /// level 2 the text shrinks from 3.5 to 1, six ripples spawn about 0.133 s apart and the panel
    /// drops from 1.4 to 1.0. The result is published after about 2.1 s on a winning level and 3.0
    /// s otherwise.
    /// </summary>
    IEnumerator DecideLevel_IE()
    {
        MainText_Img.transform.localScale = Vector3.one * (sub_result + 1.5f);
        MainText_Img.transform.DOScale(Vector3.one, 1f).SetEase(Ease.OutQuint);
        EffectRipple(2 + 2 * sub_result, 0.4f / (sub_result + 1));
        // One sub-text copy, growing toward 3 times (level + 1) as it fades.
        EffectSubText(M_messagetext, 3 * (sub_result + 1), 1, 0.5f);
        MainMax_Obj.transform.DOKill();
        MainMax_Obj.transform.localScale = Vector3.one * (0.8f + (sub_result + 1) * 0.2f);    // 一段目の時すごく大きく出すと白い光が増えて見にくい
        MainMax_Obj.transform.DOScale(Vector3.one * (0.8f + sub_result * 0.1f), 0.5f).SetEase(Ease.OutBounce);

        // Levels 3 and 4 add the flickering lines.
        if (sub_result >= 3)
        {
            StartCoroutine(Intensiveline_IE(2.5f));
        }

        switch (sub_result)
        {
            case 0:
                GameSound.PlaySystemSE("maxmode_decide1");	// ects
                break;
            case 1:
                GameSound.PlaySystemSE("maxmode_decide2");	// ects
                break;
            case 2:
                GameSound.PlaySystemSE("maxmode_decide3");	// ects
                break;
            case 3:
            case 4:
                GameSound.PlaySystemSE("maxmode_decide4");	// ects
                break;
        }
        if (M_TrueAnswer == sub_result)
        {
            yield return new WaitForSeconds(0.8f);
            WhiteBg_Img.DOFade(1, 0.5f);
        }

        yield return new WaitForSeconds(1.3f);

        if (M_TrueAnswer == sub_result)
        {
            MotionBlurSettingOff();
            WhiteBg_Img.DOFade(0, 0.3f);
        }
        else
        {
            yield return new WaitForSeconds(1.7f);
        }

        // Both are set in the same frame, so MaxModeUpdate sees end with the final result already
        // stored.
        main_state = e_FUNC_STATE.end;
        result = sub_result;
    }

    /// <summary>
    /// Fades the lines out over _time while flipping them 180 degrees about Y every 0.05 s of
    /// accumulated frame time; 2.5 s gives about 50 flips. Keeping the remainder past 0.05 stops
    /// the rate drifting with frame length.
    /// </summary>
    IEnumerator Intensiveline_IE(float _time)
    {
        float _delta_time = 0;
        float _anime_time = 0;

        Intensiveline_CG.alpha = 1f;
        Intensiveline_CG.DOFade(0f, _time);

        while (_delta_time < _time)
        {
            if (_anime_time > 0.05f)
            {
                _anime_time -= 0.05f;
                Intensiveline_CG.transform.AddEulerAnglesY(180);
            }

            _anime_time += Time.deltaTime;
            _delta_time += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Reached when the laps run out without a decision: swaps to an idle step, hides the level
    /// text and starts the cancel sequence once.
    /// </summary>
    void ShelveLevel_1()
    {
        MaxModeFunc = ShelveLevel;
        StartCoroutine(ShelveLevel_IE());
        MainText_Img.transform.localScale = Vector3.zero;
    }

    void ShelveLevel()
    {

    }

    /// <summary>
    /// Removes the smoke instances, blacks out and empties the gauge, eases the panel back to scale
    /// 1, plays the cancel sound and after 1.5 s ends with result -1, which GetResultLevel reports
    /// as 0.
    /// </summary>
    IEnumerator ShelveLevel_IE()
    {
        foreach(Transform tra in SmokeBox_Obj.transform)
        {
            tra.DOKill();
            Destroy(tra.gameObject);
        }

        MotionBlurSettingOff();
        M_Ene_Color = Color.black;
        energy_amount = 0;
        BarWork();
        MainMax_Obj.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutQuint);
        GameSound.PlaySystemSE("cancel");	// ects

        yield return new WaitForSeconds(1.5f);

        main_state = e_FUNC_STATE.end;
        result = -1;
    }

    //******************ゲージ増量
    void EnergyWork()
    {
        // Fills at ten times energy_speed per second: speed 5 adds 50 units a second, so 100 units
        // take 2 s. lap_count_old is sampled before any wrap so DrowMessage can tell a lap ended
        // this frame.
        energy_amount += energy_speed * Time.deltaTime * 10;
        lap_count_old = lap_count;

        if (energy_amount >= energy_max)
        {
            // Repeat keeps the overshoot: 92 against a wrap point of 90 becomes 2, and the next
            // lap begins.
            energy_amount = Mathf.Repeat(energy_amount, energy_max);
            LapSetting();
        }
    }

    // ゲージが最大になったら周回数を加算し、演出を終わるかどうかの判定もしている
    void LapSetting()
    {
        // Advances one lap. Past the last lap it clears the smoke and hands over to ShelveLevel_1.
        // Otherwise it loads the lap's speed and wrap point: 100 in a level-5 lap, else the sum of
        // the percents of the levels that lap allows, so 40, 30 and 20 with three levels give 90,
        // and the band above 90 can then never be entered.
        lap_count++;
        if (lap_count >= lap_Max)
        {
            SmokeDeleta();
            MaxModeFunc = ShelveLevel_1;
        }
        else
        {
            energy_speed = dbMaxMode.GetLapSpeed(mode_id, lap_count);
            energy_max = 0;

            if (dbMaxMode.isLevel5Mode(mode_id, lap_count))
            {
                energy_max = 100;
            }
            else
            {
                for (int i = 0; i < dbMaxMode.GetLapLevelMax(mode_id, lap_count); i++)
                {
                    // Percents are reread into the array whose running totals DrowMessage uses as
                    // thresholds.
                    level_percent[i] = dbMaxMode.GetLevelPercent(mode_id, i);
                    energy_max += level_percent[i];
                }
            }
        }
    }

    //******************ゲージイメージ関数
    void BarWork()
    {
        // Maps energy 0..100 onto three colour bands, blending neighbouring colours within each
        // third. At energy 50 the value is 0.5 and its place in the band is Repeat(0.5, 1/3) * 3 =
        // 0.5, so the colour lies halfway between col2 and col3.
        float _green_data = energy_amount / 100;    // 0～1を指しているゲージの値
        float _boundary_data = Mathf.Repeat(_green_data, 1.0f / 3.0f) * 3;  // 切り替えている値、一周期に一回0～1の値が入る

        // Components are written on a 0..255 scale; Color keeps them unclamped, and each is
        // divided by 255 after blending.
        Color col1 = new Color(68, 136, 221);   // 低いレベルのゲージの色
        Color col2 = new Color(103, 102, 196);  // 中間のゲージの色
        Color col3 = new Color(186, 87, 167);   // 少し高いゲージの色
        Color col4 = new Color(255, 83, 83);    // 高いレベルのゲージの色

        if (_green_data < 1.0f / 3.0f)
        {
            M_Ene_Color = new Color(Mathf.Lerp(col1.r, col2.r, _boundary_data) / 255, Mathf.Lerp(col1.g, col2.g, _boundary_data) / 255, Mathf.Lerp(col1.b, col2.b, _boundary_data) / 255, 1);
        }
        else if (_green_data < 2f / 3f)
        {
            M_Ene_Color = new Color(Mathf.Lerp(col2.r, col3.r, _boundary_data) / 255, Mathf.Lerp(col2.g, col3.g, _boundary_data) / 255, Mathf.Lerp(col2.b, col3.b, _boundary_data) / 255, 1);
        }
        else
        {
            M_Ene_Color = new Color(Mathf.Lerp(col3.r, col4.r, _boundary_data) / 255, Mathf.Lerp(col3.g, col4.g, _boundary_data) / 255, Mathf.Lerp(col3.b, col4.b, _boundary_data) / 255, 1);
        }

        // The gauge spans half a turn per side: energy 50 draws 90 degrees.
        float _amount = energy_amount / 100 * 180f;
        CreatRingMesh(_amount);
    }

    /// <summary>
    /// Rebuilds both ring halves as strips of quads between radius 312 and 369, in 6-degree steps
    /// from straight down, the left half mirrored in x. Vertices come in inner/outer pairs, one per
    /// whole step from 0 to _y plus a last pair at exactly _amount: at 45 degrees _y is 7, giving
    /// pairs at 0, 6, ... 42 and 45, 18 vertices, 8 quads and 48 indices. At 0 both pairs coincide
    /// and the strip has no area.
    /// </summary>
    void CreatRingMesh(float _amount)
    {
        RingMesh_L.Clear();
        RingMesh_R.Clear();

        int _divide = 30;
        float _div = 180f / _divide;
        int _y = Mathf.FloorToInt(_amount / _div);

        vertices_L = new Vector3[(_y + 1) * 2 + 2];
        vertices_R = new Vector3[(_y + 1) * 2 + 2];
        uvs_L = new Vector2[(_y + 1) * 2 + 2];
        uvs_R = new Vector2[(_y + 1) * 2 + 2];
        colors_L = new Color[(_y + 1) * 2 + 2];
        colors_R = new Color[(_y + 1) * 2 + 2];

        int _window_size = 312;
        int _bottom_length = 369;

        for (int i = 0; i < _y + 1 + 1; i++)    // intは-1しないで小さくなるので「_y + 1」にしている
        {
            if (i < _y + 1)
            {
                vertices_L[i * 2] = new Vector3(-Mathf.Sin(i * _div * Mathf.PI / 180) * _window_size, -Mathf.Cos(i * _div * Mathf.PI / 180) * _window_size, 0);
                vertices_L[i * 2 + 1] = new Vector3(-Mathf.Sin(i * _div * Mathf.PI / 180) * _bottom_length, -Mathf.Cos(i * _div * Mathf.PI / 180) * _bottom_length, 0);
                vertices_R[i * 2] = new Vector3(Mathf.Sin(i * _div * Mathf.PI / 180) * _window_size, -Mathf.Cos(i * _div * Mathf.PI / 180) * _window_size, 0);
                vertices_R[i * 2 + 1] = new Vector3(Mathf.Sin(i * _div * Mathf.PI / 180) * _bottom_length, -Mathf.Cos(i * _div * Mathf.PI / 180) * _bottom_length, 0);
            }
            else
            {
                vertices_L[i * 2] = new Vector3(-Mathf.Sin(_amount * Mathf.PI / 180) * _window_size, -Mathf.Cos(_amount * Mathf.PI / 180) * _window_size, 0);
                vertices_L[i * 2 + 1] = new Vector3(-Mathf.Sin(_amount * Mathf.PI / 180) * _bottom_length, -Mathf.Cos(_amount * Mathf.PI / 180) * _bottom_length, 0);
                vertices_R[i * 2] = new Vector3(Mathf.Sin(_amount * Mathf.PI / 180) * _window_size, -Mathf.Cos(_amount * Mathf.PI / 180) * _window_size, 0);
                vertices_R[i * 2 + 1] = new Vector3(Mathf.Sin(_amount * Mathf.PI / 180) * _bottom_length, -Mathf.Cos(_amount * Mathf.PI / 180) * _bottom_length, 0);
            }

            // The strip's v coordinate runs i / (_y + 2) along its length.
            uvs_L[i * 2] = new Vector2(0, 1f / (_y + 2) * i);
            uvs_L[i * 2 + 1] = new Vector2(1, 1f / (_y + 2) * i);
            uvs_R[i * 2] = new Vector2(0, 1f / (_y + 2) * i);
            uvs_R[i * 2 + 1] = new Vector2(1, 1f / (_y + 2) * i);

            colors_L[i * 2] = M_Ene_Color;
            colors_L[i * 2 + 1] = M_Ene_Color;
            colors_R[i * 2] = M_Ene_Color;
            colors_R[i * 2 + 1] = M_Ene_Color;
        }

        triangles_L = new int[(_y + 1) * 6];    // 一ポリゴン → 1*6 : 2ポリゴン → 2*6
        triangles_R = new int[(_y + 1) * 6];

        // Quad i joins pair i and pair i + 1 with triangles (2i, 2i+2, 2i+1) and (2i+2, 2i+3,
        // 2i+1).
        for (int i = 0; i < _y + 1; i++)
        {
            triangles_L[i * 6] = i * 2;
            triangles_L[i * 6 + 1] = i * 2 + 2;
            triangles_L[i * 6 + 2] = i * 2 + 1;
            triangles_L[i * 6 + 3] = i * 2 + 2;
            triangles_L[i * 6 + 4] = i * 2 + 3;
            triangles_L[i * 6 + 5] = i * 2 + 1;

            triangles_R[i * 6] = i * 2;
            triangles_R[i * 6 + 1] = i * 2 + 2;
            triangles_R[i * 6 + 2] = i * 2 + 1;
            triangles_R[i * 6 + 3] = i * 2 + 2;
            triangles_R[i * 6 + 4] = i * 2 + 3;
            triangles_R[i * 6 + 5] = i * 2 + 1;
        }

        // 左
        RingMesh_L.vertices = vertices_L;
        RingMesh_L.triangles = triangles_L;
        RingMesh_L.uv = uvs_L;
        RingMesh_L.colors = colors_L;
        RingMesh_L.RecalculateNormals();
        RingMesh_L.RecalculateBounds();
        RingMeshFilter_L.sharedMesh = RingMesh_L;
        RingMeshFilter_L.sharedMesh.name = "RingMesh_L";

        // 右
        RingMesh_R.vertices = vertices_R;
        RingMesh_R.triangles = triangles_R;
        RingMesh_R.uv = uvs_R;
        RingMesh_R.colors = colors_R;
        RingMesh_R.RecalculateNormals();
        RingMesh_R.RecalculateBounds();
        RingMeshFilter_R.sharedMesh = RingMesh_R;
        RingMeshFilter_R.sharedMesh.name = "RingMesh_R";
    }

    //******************テキストイメージ関数
    void DrowMessage()
    {
        // Finds the level band the gauge is in, shakes the text in level-5 laps, and refreshes the
        // level display only when the level or the lap changes. After the last lap it returns at
        // once, since LapSetting has already switched to ShelveLevel_1.
        if (lap_count >= lap_Max)
        {
            return;
        }

        // This local shadows the field: the field keeps the level shown so far, so the comparison
        // below can detect a change.
        int sub_result = 0;
        float percent = 0;

        if (dbMaxMode.isLevel5Mode(mode_id, lap_count))
        {
            sub_result = 4;
        }
        else if (level_max - 1 > 0)
        {
            // Counts thresholds below energy_amount: with percents 40, 30, 20 and four levels,
            // energy 75 passes 40 and 70 but not 90, giving level 2. Energy exactly 40 stays at
            // level 0, since the test is strict.
            for (int i = 0; i < level_max - 1; i++)
            {
                percent += level_percent[i];

                if (energy_amount > percent)
                {
                    sub_result = i + 1;
                }
            }
        }

        // MainText_Imgのシェイク
        if (dbMaxMode.isLevel5Mode(mode_id, lap_count))
        {
            time_Shake += Time.deltaTime;
            // Moves the text to a new random offset of up to 20 units around its base position (0,
            // -300) roughly every 0.05 s.
            if (time_Shake < 0 || 0.05f < time_Shake)
            {
                time_Shake = 0;
                MainText_Img.transform.localPosition = new Vector3(0, -300, 0) + new Vector3(Random.Range(-20, 20), Random.Range(-20, 20), 0);
            }
        }
        else
        {
            MainText_Img.transform.localPosition = new Vector3(0, -300, 0);
        }

        // シェイクで揺れないようにする
        SmokeBox_Obj.transform.localPosition = MainText_Img.transform.localPosition;

        // On a change: level + 1 ripples, the level's text sprite at 3.4 times native size, a
        // panel and question pop from 0.8 + (level + 1) * 0.2 down to 0.8 + level * 0.1, a
        // 78-degree turn of the decoration and a sound; existing smoke is cleared.
        if (this.sub_result != sub_result || lap_count != lap_count_old)
        {
            MotionBlurSettingOn();

            //配列の決定
            M_messagetext = level_name[sub_result];

            //マックスモードレベル表記

            this.sub_result = sub_result;
            EffectRipple(this.sub_result + 1, 0.3f / (this.sub_result + 1));
            MainText_Img.sprite = MainText_Spr[sub_result];
            MainText_Img.transform.localScale = Vector3.zero;
            MainText_Img.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
            MainText_Img.SetNativeSize();

            RectTransform Rect = null;
            Rect = (RectTransform)MainText_Img.transform;

            float TextSize = 1;
            
                TextSize = 3.4f;

            Rect.sizeDelta = new Vector2(MainText_Img.rectTransform.sizeDelta.x * TextSize, MainText_Img.rectTransform.sizeDelta.y * TextSize);

            MainMax_Obj.transform.localScale = Vector3.one * (0.8f + (this.sub_result + 1) * 0.2f);    // 一段目の時すごく大きく出すと白い光が増えて見にくい;
            Question_CG.transform.localScale = Vector3.one * (0.8f + (this.sub_result + 1) * 0.2f);    //問題部分は動かないようにする
            if (this.sub_result == 0)
            {
                // Level 0 settles smoothly; higher levels bounce.
                MainMax_Obj.transform.DOScale(Vector3.one * (0.8f + this.sub_result * 0.1f), 0.5f).SetEase(Ease.OutQuint);
                Question_CG.transform.DOScale(Vector3.one * (0.8f + this.sub_result * 0.1f), 0.5f).SetEase(Ease.OutQuint);
            }
            else
            {
                MainMax_Obj.transform.DOScale(Vector3.one * (0.8f + this.sub_result * 0.1f), 0.5f).SetEase(Ease.OutBounce);
                Question_CG.transform.DOScale(Vector3.one * (0.8f + this.sub_result * 0.1f), 0.5f).SetEase(Ease.OutBounce);
            }

            BaseDecoration_Obj.transform.AddLocalEulerAnglesZ(78);
            GameSound.PlaySystemSE("maxmode_selchange");	// ects

            // 煙が壊れるので
            SmokeDeleta();
        }
    }

    //******************サブテキストの移送
    void EffectSubText(string _text, float _scale_speed, int count = 1, float interval = 0.1f)
    {
        StartCoroutine(EffectSubText_IE(_text, _scale_speed, count, interval));
    }

    /// <summary>
    /// Spawns _count copies of the sub-text prefab, _interval apart, each growing to _scale_speed
    /// times its size while fading from 0.75 alpha over 1.5 s and destroying itself when the fade
    /// completes.
    /// </summary>
    IEnumerator EffectSubText_IE(string _text, float _scale_speed, int _count = 1, float _interval = 0.1f)
    {
        for (int j = 0; j < _count; j++)
        {
            GameObject _obj = Instantiate(SubText_obj);
            _obj.transform.SetParent(SubTextParent_obj.transform);
            _obj.transform.localPosition = Vector3.zero;
            _obj.transform.localScale = Vector3.one;
            GameObject _obj_t = _obj.FindDeep("MessageText");
            _obj_t.transform.localScale = new Vector3(1, 1, 1);

            Text _sub_text = _obj_t.GetComponent<Text>();
            CanvasGroup _sub_CG = _obj.GetComponent<CanvasGroup>();

            _sub_text.text = _text;

            _obj.transform.DOScale(Vector3.one * _scale_speed, 1.5f);
            _sub_CG.alpha = 0.75f;
            _sub_CG.DOFade(0, 1.5f).OnComplete(() => Destroy(_obj));

            yield return new WaitForSeconds(_interval);
        }
    }
    

    //***************リップル
    class RipplePool
    {
        /// <summary>
        /// One pooled ripple: use marks it taken, and onRippleEnd, run when its scale tween
        /// completes, frees and hides it.
        /// </summary>
        public bool use = false;
        public GameObject obj;
        public SpriteRenderer spr;

        public RipplePool() { }
        public void onRippleEnd()
        {
            use = false;
            obj.SetActive(false);
        }
    }
    /// <summary>
    /// Ten ripples at most can play at once.
    /// </summary>
    RipplePool[] ripplePool = new RipplePool[10];

    // オブジェクトプールの作製
    void RipplePoolCreate()
    {
        // Needs _Ripple_Pre from SetObject(subtext, ripple, smoke) and a child named Ripples; each
        // copy starts hidden and transparent.
        GameObject parent = gameObject.FindDeep("Ripples");
        for (int i = 0; i < ripplePool.Length; i++)
        {
            ripplePool[i] = new RipplePool();
            ripplePool[i].obj = Instantiate(_Ripple_Pre);
            ripplePool[i].obj.transform.SetParent(parent.transform);
            ripplePool[i].obj.transform.localPosition = Vector3.zero;
            ripplePool[i].spr = ripplePool[i].obj.GetComponentInChildren<SpriteRenderer>();
            ripplePool[i].spr.color = new Color(1, 1, 1, 0);
            ripplePool[i].obj.SetActive(false);
            ripplePool[i].use = false;
        }
    }

    //プールから使っていないオブジェクトを取得
    RipplePool getRipple()
    {
        // Returns the first free entry in index order, or null when all ten are in use.
        for (int i = 0; i < ripplePool.Length; i++)
        {
            if (!ripplePool[i].use)
            {
                return ripplePool[i];
            }
        }

        //使ってないの無い！
        return null;
    }

    void EffectRipple(int _count = 1, float _interval = 0)
    {
        StartCoroutine(EffectRipple_IE(_count, _interval));
    }

    IEnumerator EffectRipple_IE(int _count, float _interval)
    {
        //指定度数ループ
        for (int i = 0; i < _count; i++)
        {
            RipplePool obj = getRipple();

            //戻り値：Nullはないはずだけどしっかりチェック
            if (obj == null)
            {
                // A full pool ends the whole burst, not just this ripple.
                yield break;
            }

            // Each ripple fades from 0.5 alpha over 1 s while growing from 0.75 to 3.5 over 1.5 s,
            // so it is invisible for its last half second before being freed.
            obj.use = true;
            obj.obj.SetActive(true);
            obj.spr.color = new Color(1f, 1f, 1f, 0.5f);
            obj.spr.DOFade(0, 1f);
            obj.obj.transform.localScale = Vector3.one * 0.75f;
            obj.obj.transform.DOScale(Vector3.one * 3.5f, 1.5f).SetEase(Ease.OutCirc).OnComplete(obj.onRippleEnd);
            yield return new WaitForSeconds(_interval);
        }
    }

    //****************************************煙
    //作った煙のデータ
    class SmokePool
    {
        public bool use = false;
        public GameObject obj;
        public SpriteRenderer spr;
        /// <summary>
        /// The sequence animating this smoke; SmokeUpdate frees the entry once it stops playing.
        /// </summary>
        public Sequence seq;

        public SmokePool(){}
    }

    /// <summary>
    /// A fixed pool of 100; SmokeCreat does nothing while all are in use.
    /// </summary>
    SmokePool[] smokePool = new SmokePool[100];
    /// <summary>
    /// Off until the countdown ends.
    /// </summary>
    bool can_smoke_creat;
    float smoke_time;

    void SmokeWork()
    {
        SmokeUpdate();

        if (!can_smoke_creat)
        {
            // Held at 1 while creation is off, so the first call after enabling spawns at once.
            smoke_time = 1;
            return;
        }

        smoke_time += Time.deltaTime;

        //一定間隔で実行
        if (smoke_time > 0.01f)
        {
            // At most one spawn per call; the subtraction keeps any excess time.
            smoke_time -= 0.01f;
            SmokeCreat();
        }

        SmokeColor();
    }

    //初期化
    void SmokePoolCreate()
    {
        // Instantiates all 100 under SmokeBox at zero scale so they stay invisible until used;
        // needs Smoke_Obj from SetObject(subtext, ripple, smoke).
        for (int i = 0; i < smokePool.Length; i++)
        {
            smokePool[i] = new SmokePool();
            smokePool[i].obj = Instantiate(Smoke_Obj);
            smokePool[i].obj.transform.SetParent(SmokeBox_Obj.transform);
            smokePool[i].obj.transform.localScale = Vector3.zero;
            smokePool[i].spr = smokePool[i].obj.GetComponentInChildren<SpriteRenderer>();
            smokePool[i].use = false;
        }
    }

    //プールから使っていないオブジェクトを取得
    SmokePool getSmokePool()
    {
        for (int i = 0; i < smokePool.Length; i++)
        {
            if (!smokePool[i].use)
            {
                return smokePool[i];
            }
        }

        //使ってないの無い！
        return null;
    }

    //アクティブなオブジェクトの動きを管理しています
    void SmokeUpdate()
    {
        if (smokePool == null)
        {
            return;
        }

        // Only entries in use and with a sequence are checked.
        for (int i = 0; i < smokePool.Length; i++)
        {
            if (smokePool[i] == null)
            {
                continue;
            }

            if (!smokePool[i].use)
            {
                continue;
            }

            if (smokePool[i].seq == null)
            {
                continue;
            }

            //タイマーが終了してたらリリース
            if (!smokePool[i].seq.IsPlaying())
            {
                smokePool[i].use = false;
            }
        }
    }

    //取得してきたものを生成
    void SmokeCreat()
    {
        SmokePool obj = getSmokePool();

        if (obj == null)
        {
            return;
        }

        float scale = 0.8f;
        float pos_scale = 1;
        // Spread grows with the shown level: level 0 places smoke within x ±300, level 4 within
        // ±800; y is always 0.
        float[] pos_x_scale = { 300, 400, 500, 600, 800 };
        Vector3 pos = new Vector3(Random.Range(-pos_x_scale[sub_result] * pos_scale, pos_x_scale[sub_result] * pos_scale), Random.Range(0, 0), 0);

        //***位置の指定***//
        obj.obj.transform.localPosition = pos;
        obj.obj.transform.localScale = Vector3.zero;

        // Pops to 0.8 in 0.01 s, holds 0.5 s, shrinks to zero in 0.01 s; the rotation is inserted
        // at 1 s with the 0.52 s length the sequence has at that point, so it plays about 1.52 s
        // and the slot stays taken that long.
        obj.seq = DOTween.Sequence();
        //***動きの指定***//
        obj.seq.Append(obj.obj.transform.DOScale(Vector3.one * scale, 0.01f).SetEase(Ease.OutQuad)).AppendInterval(0.5f).Append(obj.obj.transform.DOScale(Vector3.zero, 0.01f).SetEase(Ease.InQuad)).Insert(1f, obj.obj.transform.DORotate(new Vector3(0, 0, 180), obj.seq.Duration()));
        //オブジェクトが使われてる判定
        obj.use = true;
    }

    //砂の削除
    void SmokeDeleta()
    {
        // Releases every active smoke: completes the tweens on its sprite's transform, makes it
        // fully transparent and marks it free for the next SmokeCreat.
        for (int i = 0; i < smokePool.Length; i++)
        {
            if (!smokePool[i].use)
            {
                continue;
            }

            //ゲージカウントがMAXになったら、砂の動作を狂わせてしまう為の処理
            smokePool[i].spr.transform.DOComplete();

            smokePool[i].spr.color = new Color(0, 0, 0, 0);
            smokePool[i].use = false;
        }
    }

    /// <summary>
    /// Tints every active smoke with this frame's gauge colour from BarWork at half alpha.
    /// </summary>
    void SmokeColor()
    {
        for (int i = 0; i < smokePool.Length; i++)
        {
            if (!smokePool[i].use)
            {
                continue;
            }

            //カラーの渡し
            smokePool[i].spr.color = new Color(M_Ene_Color.r, M_Ene_Color.g, M_Ene_Color.b, 0.5f);
        }
    }


    //***************************************** 抽選結果を外部の参照できるようにする
    public static int GetResultLevel()
    {
        // Converts to one-based: 0 means no level was chosen, since result is -1 then.
        return result + 1;
    }

    public static void ResetResult()
    {
        result = -1;
    }

    public static bool IsSuccess()
    {
        //正解した判定、間違った判定する
        if((result +1) == dbMaxMode.GetSucceedLevel(mode_id))
        {
            return true;
        }
        return false;
    }

    // achievementにある団員がMAXMODE失敗する操作を指定できるようにする専用
    public static void BeltBgmChangeDisable()
    {
        // Affects only the next overlay that plays a belt, since only BeltBgm reads the flag and
        // it clears it there.
        m_BeltBgmChangeDisable = true;
    }
}
