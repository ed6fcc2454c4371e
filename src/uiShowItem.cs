/*
 * Opens and closes the item display window, a prefab instance named ShowItem, through static entry
 * points. Create rejects a second window, unloads unused assets and starts a coroutine that loads
 * and instantiates the prefab, and the instance's Start then plays an opening flip. The shared
 * static flags drive the rest: End clears is_work_run, Update notices this and plays the closing
 * flip, and the instance's Destroy releases sprite and font assets before removing the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using UnityEngine.EventSystems;

public class uiShowItem : MonoBehaviour {
    //========================================================================
    //		public Constructor内, Reference
    //========================================================================
    static bool is_cancel = false;

    //========================================================================
    //		public 関数
    //========================================================================
    public static void Create()
    {
        GameObject obj_temp = GameObject.Find("ShowItem");

        // Both checks matter: the flag covers the time before the prefab is instantiated, and the
        // name lookup covers an instance still present while the flag is false.
        if (uiShowItem.isRun() || obj_temp != null)
        {
            Debug.LogError("old ShowItem is run");
            return;
        }
        GameResources.UnloadUnusedAssets();
        // The flag is set before the coroutine runs, so a second Create during the asynchronous
        // load is rejected.
        is_run = true;
        GameCore.createCoroutine(CreatMainObj());

    }


    //物を前読み
    public static void preLoad()
    {
    }

    //========================================================================
    //		内部 関数
    //========================================================================
    static bool is_run = false;
    /// <summary>
    /// True while the window is open and usable, and clearing it from outside triggers the closing
    /// animation.
    /// </summary>
    static bool is_work_run = false;
    static int main_item = 0;
    static CoroutineRequestManager CorMgr = new CoroutineRequestManager();

    static System.Collections.IEnumerator CreatMainObj()
    {
        // The request from CorMgr is yielded before loading, and CorMgr.End at the end supplies
        // the final wait time.
        CoroutineRequest creq = CorMgr.Get();
        yield return creq;

        GameObject prefab = null;
        GameResourceRequest req = GameResources.LoadAsync("Prefabs/ShowItem/ShowItem");
        yield return req;

        prefab = req.asset as GameObject;
        if (prefab != null)
        {
            yield return new WaitForSeconds(0);

            GameObject Obj = GameObject.Instantiate(prefab);
            // Renaming drops the (Clone) suffix so that GameObject.Find("ShowItem") in this class
            // can locate the instance.
            Obj.name = "ShowItem";

        }
        else
        {
            Debug.LogError("ShowItem prefab is not found");
        }
        yield return  new WaitForSeconds(CorMgr.End());
    }

    //========================================================================
    //		内部システム使用 関数
    //========================================================================
    // Use this for initialization
    void Start () {
        open_f = false;
        close_f = true;
        StartCoroutine("OpenWindow");
    }
	
	// Update is called once per frame
	void Update () {
        // open_f is true only between the end of OpenWindow and the start of CloseWindow, so the
        // close starts once when is_work_run turns false after opening.
        if (open_f)
        {
            if (!is_work_run)
            {
                 StartCoroutine("CloseWindow");
            }
        }
	}

    //========================================================================
    //		内部 関数
    //========================================================================
    GameObject m_ShowItem_Obj
    {
        get
        {
            if (__ShowItem_Obj == null)
            {
                __ShowItem_Obj = this.transform.FindDeep("Screen");
            }
            return __ShowItem_Obj;
        }
    }

    IEnumerator OpenWindow ()
    {
        close_f = false;

        //開始する前に90角度
        m_ShowItem_Obj.transform.SetEulerAngles(90f, 0f, 0f);

        m_ShowItem_Obj.transform.DOKill( );

        m_ShowItem_Obj.transform.DOLocalRotate( new Vector3(0f, 0f, 0f), 0.3f ).SetEase( Ease.OutCirc );
        yield return new WaitForSeconds(0.3f);
        
        // These flags are raised only after the wait, so an End call made during the opening is
        // overwritten by is_work_run being set true here.
        open_f = true;
        is_cancel = false;
        is_work_run = true;
    }

    IEnumerator CloseWindow()
    {
        // Cleared first so that Update does not start this coroutine again on the next frame.
        open_f = false;

        //開始する前に0角度
        m_ShowItem_Obj.transform.SetEulerAngles(0f, 0f, 0f);

        m_ShowItem_Obj.transform.DOKill( );

        m_ShowItem_Obj.transform.DOLocalRotate( new Vector3(90f, 0f, 0f), 0.3f ).SetEase( Ease.InCubic );
        yield return new WaitForSeconds(0.3f);
        close_f = true;
        Destroy();
    }


    //========================================================================
    //		public 関数
    //========================================================================
    public static bool isRun()
    {
        return is_run;
    }

    public static bool isWorkRun()
    {
        return is_work_run;
    }

    //チュウダン
    public static void End()
    {
        is_work_run = false;
    }

    //開放
    public static void AllEnd()
    {
        // Unlike End, this skips CloseWindow and the instance Destroy, so no closing animation
        // runs and no sprites or fonts are released.
        is_run = false;
        is_work_run = false;

        //破壊
        GameObject obj = GameObject.Find("ShowItem");
        if (obj != null)
        {
            Destroy(obj);
        }
    }

    //========================================================================
    //		全般的パラメータ
    //========================================================================

    //========================================================================
    //		内部 パラメータ
    //========================================================================
    bool open_f;
    bool close_f;

    GameObject __ShowItem_Obj;

    public void Destroy()
    {
        is_run = false;

        GameObject obj_temp = GameObject.Find("ShowItem");

        if (obj_temp == null)
        {
            return;
        }
        //sprite目録
        Image image = obj_temp.FindDeep("RightImage").GetComponent<Image>();
        // The second argument allows assets to be destroyed, so these sprites and fonts are freed
        // rather than only detached.
        Object.DestroyImmediate(image.sprite, true);

        image = obj_temp.FindDeep("LeftImage").GetComponent<Image>();
        Object.DestroyImmediate(image.sprite, true);

        image = obj_temp.FindDeep("ItemBg").GetComponent<Image>();
        Object.DestroyImmediate(image.sprite, true);

        uiItemPart item_part = obj_temp.FindDeep("ItemWindow").GetComponent<uiItemPart>();
        Object.DestroyImmediate(item_part.item_nameText.font, true);
        Object.DestroyImmediate(item_part.item_memoText.font, true);

        image = obj_temp.FindDeep("Window").GetComponent<Image>();
        Object.DestroyImmediate(image.sprite, true);

        Text text = obj_temp.FindDeep("itemtext_num").GetComponent<Text>();
        Object.DestroyImmediate(text.font, true);

        //ボタンの各状態の目
        Button button = obj_temp.FindDeep("uiCloseButton").GetComponent<Button>();
        // The close button's sprites are released across its transition modes, including the
        // pressed and highlighted sprites of its sprite swap state.
        button.transition = Selectable.Transition.ColorTint;
        Object.DestroyImmediate( (button.targetGraphic as Image).sprite, true );
        button.transition = Selectable.Transition.SpriteSwap;
        Object.DestroyImmediate( (button.targetGraphic as Image).sprite, true );
        Object.DestroyImmediate(button.spriteState.pressedSprite, true);
        Object.DestroyImmediate(button.spriteState.highlightedSprite, true);
        button.transition = Selectable.Transition.Animation;
        Object.DestroyImmediate(obj_temp.FindDeep("uiCloseButton").GetComponent<Image>().sprite, true);


        // With a GameObject argument this resolves to Object.Destroy, not the parameterless method
        // it sits in, and the removal happens at the end of the frame.
        Destroy(obj_temp);

    }
    //========================================================================
    //		int反射
    //========================================================================
    //ItemKindの反射
    public static int GetItemId()
    {
        return main_item;
    }

    public static void SetItemKind(int _main_item)
    {
        main_item = _main_item;
    }

    public static bool IsCancel()
    {
        return is_cancel;
    }

    public static void SetCancel(bool flag)
    {
        is_cancel = flag;
    }

    
}
