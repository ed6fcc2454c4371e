/*
 * Drives an item-picker screen. Start finds sibling UI objects under the parent and then takes one
 * of two paths: it shows a no-items message, or it starts loading the item base and window
 * asynchronously. Each frame, Update runs the current handler (SelectItem) while
 * uiShowItem.isWorkRun holds, then clears the pointer-set trigger flags. SelectItem maps keys,
 * flicks and pointer clicks to decide, cancel or wrap-around page moves, and ignores input while
 * loading or while m_ItemInf.finish_f is false. Deciding flashes the window, reports the chosen
 * item ID to uiShowItem and ends the screen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using DG.Tweening;


public class uiShowItemMain : MonoBehaviour
{
    private delegate void UPDATE_FUNC();

    /// <summary>
    /// Per-frame handler; it is set to null after decide or cancel, which stops all further input
    /// handling.
    /// </summary>
    private UPDATE_FUNC updateFunc;

    public Ease move_ease = Ease.OutQuart;//移動時のイージング

    /// <summary>
    /// Set by the pointer callbacks between frames, read through the isTrigger methods, and reset
    /// at the end of every Update, so a click counts for one frame only.
    /// </summary>
    private bool m_isTriggerLeftArrow;
    private bool m_isTriggerRightArrow;
    private bool m_isTriggerEnter;
    private bool m_isTriggerCancel;

    private Image RightButtonImage;
    private Image LeftButtonImage;
    private Text Item_txt;

    /// <summary>
    /// Zero-based index into the owned items; SelectItem keeps it within 0 to EnumHaveItem()-1.
    /// </summary>
    private int m_item_num;

    private uiItemInformation __ItemInf;
    /// <summary>
    /// Fetched lazily from the same GameObject and cached after the first access.
    /// </summary>
    private uiItemInformation m_ItemInf
    {
        get {
            if (__ItemInf == null)
            {
                __ItemInf = GetComponent<uiItemInformation>();
            }

            return __ItemInf;
        }
    }

    private GameObject __ItemBox_Obj;
    /// <summary>
    /// Searched for lazily under the parent as "Items"; every created ItemBase is parented here.
    /// </summary>
    private GameObject m_ItemBox_Obj
    {
        get
        {
            if (__ItemBox_Obj == null)
            {
                __ItemBox_Obj = transform.parent.transform.FindDeep("Items").gameObject;
            }

            return __ItemBox_Obj;
        }
    }

    /// <summary>
    /// True while ItemBaseCreate runs; SelectItem rejects input until it is cleared.
    /// </summary>
    private bool m_IsBaseLoading = false;

    /// <summary>
    /// Static, so all instances share one request manager; ItemBaseCreate waits on Get before
    /// loading and waits End() seconds after instantiating.
    /// </summary>
    private static CoroutineRequestManager CorMgr = new CoroutineRequestManager();

    // ----------------------------------------

    private bool is_item_have;

    /// <summary>
    /// The is_disp flags feed ArrowIcon, ItemNum and CloseButton, which turn each flag into visible
    /// or hidden.
    /// </summary>
    private bool is_disp_arrow_;

    private CanvasGroup item_num_canvas_;
    private bool is_disp_page_;

    private bool is_disp_close_;
    private Image close_button_image_;

    void Start()
    {

        //最初から中身を作成
        updateFunc = new UPDATE_FUNC(SelectItem);

        GameObject tmp;
        
        Text no_item_attention_txt;

        tmp = transform.parent.transform.FindDeep("AttentionText");
        no_item_attention_txt = tmp.transform.FindDeep("NoItems").GetComponent<Text>();

        // With no items, the message, arrows, page counter and close button are all shown at once,
        // and only cancel is accepted later.
        if (dbSavedata.EnumHaveItem() <= 0)
        {
            if (tmp != null)
            {
                is_item_have = false;
                tmp.SetActive(true);

                //アイテム持ってない文章
                string show_item_not_attention = dbSavedata.GetQuestShowNoItemText();
                if (string.IsNullOrEmpty(show_item_not_attention))
                {
                    // Falls back to a menu string when the save data supplies no custom text.
                    show_item_not_attention = dbCore.GetStrMenu(19);
                }
                no_item_attention_txt.text = show_item_not_attention;

                is_disp_arrow_ = true;

                is_disp_page_ = true;
                item_num_canvas_ = transform.parent.transform.FindDeep("ItemNum").GetComponent<CanvasGroup>();
            }

            is_disp_close_ = true;
        }
        else
        {
            // With items, the arrows, page counter and close button stay hidden until
            // ItemBaseCreate finishes and turns them on.
            StartCoroutine(ItemBaseCreate(0));

            if (tmp != null)
            {
                is_item_have = true;
                tmp.SetActive(false);

                is_disp_arrow_ = false;
            }

            tmp = transform.parent.transform.FindDeep("ItemNum");
            if (tmp != null)
            {
                item_num_canvas_ = tmp.GetComponent<CanvasGroup>();
                item_num_canvas_.alpha = 0;

                is_disp_page_ = false;
            }

            is_disp_close_ = false;
        }


        tmp = transform.parent.transform.FindDeep("RightImage");
        if (tmp != null)
        {
            RightButtonImage = tmp.GetComponent<Image>();
        }
        
        tmp = transform.parent.transform.FindDeep("LeftImage");
        if (tmp != null)
        {
            LeftButtonImage = tmp.GetComponent<Image>();
        }

        tmp = transform.parent.transform.FindDeep("itemtext_num");
        if (tmp != null)
        {
            Item_txt = tmp.GetComponent<Text>();
        }

        tmp = transform.parent.transform.FindDeep("uiCloseButton");
        if(tmp != null)
        {
            close_button_image_ = tmp.GetComponent<Image>();
        }


        // These calls must come after the lookups above, because they write to the images and text
        // found there.
        ArrowIcon();

        ItemNum();

        CloseButton();
    }

    void Update()
    {
        if (updateFunc != null && uiShowItem.isWorkRun())
        {
            updateFunc();
        }

        // Cleared after the handler, so a flag set by a pointer callback is seen in exactly one
        // handler run.
        m_isTriggerLeftArrow = false;
        m_isTriggerRightArrow = false;
        m_isTriggerEnter = false;
        m_isTriggerCancel = false;
    }

    private bool isTriggerLeftArrow()
    {
        if (sysInput.Rep(GameKey.Left))
        {
            return true;
        }
        if (sysInput.Rep(GameKey.PageLeft))
        {
            return true;
        }
        // A rightward flick counts as "left", meaning the previous item, just like the Left and
        // PageLeft keys.
        if (sysInput.isMouseLeft_FlickRight())
        {
            return true;
        }
        return m_isTriggerLeftArrow;
    }

    private bool isTriggerRightArrow()
    {
        if (sysInput.Rep(GameKey.Right))
        {
            return true;
        }
        if (sysInput.Rep(GameKey.PageRight))
        {
            return true;
        }
        if (sysInput.isMouseLeft_FlickLeft())
        {
            return true;
        }
        return m_isTriggerRightArrow;
    }

    private bool isTriggerEnter()
    {
        if (sysInput.Rep(GameKey.Enter))
        {
            return true;
        }
        return m_isTriggerEnter;
    }

    private bool isTriggerCancel()
    {
        if (sysInput.Rep(GameKey.Back))
        {
            return true;
        }
        if (sysInput.isMouseClickR())
        {
            return true;
        }
        return m_isTriggerCancel;
    }

    public void arrowPointerClickLeft(PointerEventData data, GameObject target)
    {
        m_isTriggerLeftArrow = true;
    }

    public void arrowPointerClickRight(PointerEventData data, GameObject target)
    {
        m_isTriggerRightArrow = true;
    }

    public void arrowPointerIn(PointerEventData data, GameObject target)
    {
        // Scales the first Image under the target's parent; DOKill stops any running scale tween
        // so pointer-in and pointer-out do not fight.
        GameObject obj = target.transform.parent.GetComponentInChildren<Image>().gameObject;

        obj.transform.DOKill();
        obj.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.15f).SetEase(Ease.OutBack);

        GameSound.PlaySystemSE("cursor");
    }

    public void arrowPointerOut(PointerEventData data, GameObject target)
    {
        GameObject obj = target.transform.parent.GetComponentInChildren<Image>().gameObject;

        obj.transform.DOKill();
        obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.15f).SetEase(Ease.Linear);
    }

    public void onTriggerEnter(PointerEventData data, GameObject target)
    {
        m_isTriggerEnter = true;
    }

    public void onTriggerCancel()
    {
        m_isTriggerCancel = true;
    }

    private void raycastEnd()
    {
        // Disabling the raycaster stops further pointer events once the screen is decided or
        // cancelled.
        transform.parent.GetComponentInChildren<Physics2DRaycaster>().enabled = false;
    }

    public bool isRaycast()
    {
        return transform.parent.GetComponentInChildren<Physics2DRaycaster>().enabled;
    }

    private void SelectItem()
    {
        
        int item_num_add = 0;
        int move_sign = 0;

        // Input counts only when items exist, no slide animation runs, the item info has finished
        // and the base is not loading.
        if (is_item_have == true && is_move_in_f == false && is_move_out_f == false && m_ItemInf.finish_f == true && m_IsBaseLoading == false)
        {
            if (isTriggerEnter())
            {
                updateFunc = null;
                raycastEnd();

                StartCoroutine(decidItem());

                GameSound.PlaySystemSE("decide");

                return;
            }
            else if (isTriggerCancel())
            {
                uiShowItem.SetCancel(true);

                updateFunc = null;
                raycastEnd();

                uiShowItem.End();

                GameSound.PlaySystemSE("cancel");

                return;
            }
            else if (isTriggerLeftArrow() && m_item_num == 0)
            {
                item_num_add = dbSavedata.EnumHaveItem() - 1;
                move_sign = -1;
            }
            else if (isTriggerRightArrow() && m_item_num == dbSavedata.EnumHaveItem() - 1)
            {
                item_num_add = -m_item_num;
                move_sign = 1;
            }
            else if (isTriggerLeftArrow())
            {
                item_num_add = -1;
                move_sign = -1;
            }
            else if (isTriggerRightArrow())
            {
                item_num_add = 1;
                move_sign = 1;
            }

            ArrowIcon();

            // The bounds check also rejects a zero step, so the sound and redraw happen only on a
            // real index change.
            if (item_num_add != 0 && 0 <= m_item_num + item_num_add && m_item_num + item_num_add < dbSavedata.EnumHaveItem())
            {
                m_item_num += item_num_add;

                // コルーチンで該当アイテムの画像をロードきて貼る
                StartCoroutine(ShowItemChange(m_item_num));

                GameSound.PlaySystemSE("cursor");

                ItemNum();
            }
        }
        else if (is_item_have == false)
        {
            if (isTriggerCancel())
            {
                uiShowItem.SetCancel(true);

                updateFunc = null;
                raycastEnd();

                uiShowItem.End();

                GameSound.PlaySystemSE("cancel");

                return;
            }
        }

    }

    //アイテムベースを同期で作る
    private GameObject ShowItemBaseCreate(int item_num)
    {
        GameObject base_Obj = (GameObject)GameResources.Load("Prefabs/ShowItem/ItemBase");

        GameObject CloneB = null;
        if (base_Obj != null)
        {
            CloneB = Instantiate(base_Obj);
            CloneB.name = "ItemBase";
            CloneB.transform.SetParent(m_ItemBox_Obj.transform);

            RectTransform CloneB_recttrans = CloneB.transform as RectTransform;
            CloneB_recttrans.SetLocalPosition(0, 0, 0);
            CloneB_recttrans.SetLocalEulerAngles(0, 0, 0);
            CloneB_recttrans.SetLocalScale(1, 1, 1);
        }

        StartCoroutine(ShowItemCreate(CloneB, item_num));

        return CloneB;
    }

    /// <summary>
    /// Waits for the shared manager, loads ItemBase asynchronously, instantiates it, waits the
    /// delay from CorMgr.End, and builds the window before enabling the arrows, page counter and
    /// close button.
    /// </summary>
    IEnumerator ItemBaseCreate(int item_num)
    {
        m_IsBaseLoading = true;

        CoroutineRequest creq = CorMgr.Get();
        yield return creq;

        //アイテムベース作る
        GameResourceRequest res = GameResources.LoadAsync("Prefabs/ShowItem/ItemBase");
        yield return res;
        GameObject base_Obj = res.asset as GameObject;

        GameObject CloneB = null;
        if (base_Obj != null)
        {
            // Yields once before instantiating the loaded prefab.
            yield return new WaitForSeconds(0f);

            CloneB = Instantiate(base_Obj);
            CloneB.name = "ItemBase";
            CloneB.transform.SetParent(m_ItemBox_Obj.transform);

            RectTransform CloneB_recttrans = CloneB.transform as RectTransform;
            CloneB_recttrans.SetLocalPosition(0, 0, 0);
            CloneB_recttrans.SetLocalEulerAngles(0, 0, 0);
            CloneB_recttrans.SetLocalScale(1, 1, 1);
        }

        yield return new WaitForSeconds(CorMgr.End());

        //アイテムのウィンドウ作る
        yield return StartCoroutine(ShowItemCreate(CloneB, item_num));

        //アローを表示する準備
        is_disp_arrow_ = true;

        //ページ表示準備
        is_disp_page_ = true;

        //閉じるボタン表示準備
        is_disp_close_ = true;

        m_IsBaseLoading = false;

        // Refreshes the counter and close button now that their flags are true; the arrows are not
        // refreshed here but by the next ArrowIcon call in SelectItem.
        ItemNum();

        CloseButton();

        yield break;
    }

    //アイテム表示の部品を作る
    private IEnumerator ShowItemCreate(GameObject Base, int item_num)
    {
        // Loads ItemWindow, parents it under Base, hides it at alpha 0, requests the info for
        // item_num, waits for finish_f, then fades it in over 0.2 seconds.
        GameResourceRequest res = GameResources.LoadAsync("Prefabs/ShowItem/ItemWindow");
        yield return res;

        //パーツのプレハブを読み込む
        GameObject Item_Obj = res.asset as GameObject;

        GameObject Clone = null;
        CanvasGroup _Clone_cg = null;

        if (Item_Obj != null)
        {
            yield return new WaitForSeconds(0f);

            //表示するパーツを作る
            Clone = Instantiate(Item_Obj);
            Clone.name = "ItemWindow";
            Clone.transform.SetParent(Base.transform);

            //大きさ、入れ物の場所等々の大元の設定
            RectTransform Clone_recttrans = Clone.transform as RectTransform;
            uiItemPart Clone_itempart = Clone.GetComponent<uiItemPart>();

            Clone_recttrans.SetLocalPosition(0, 0, 0);
            Clone_recttrans.SetLocalEulerAngles(0, 0, 0);
            Clone_recttrans.SetLocalScale(1, 1, 1);

            //透明度の設定 最初は見えないように見えたようにする
            _Clone_cg = Clone.GetComponent<CanvasGroup>();
            _Clone_cg.alpha = 0f;

            //アイテムの種類を指定
            Clone_itempart.item_kind = item_num;
            m_ItemInf.SetItemInf(item_num);

            while (m_ItemInf.finish_f == false)
            {
                yield return null;
            }

            //文字を表示
            _Clone_cg.DOFade(1, 0.2f);
        }

        yield return 0;
    }

    //アイテム変更時の表示変化
    private IEnumerator ShowItemChange(int item_num)
    {

        // Reuses the window already under the Items box instead of creating a new one.
        GameObject item_window = m_ItemBox_Obj.FindDeep("ItemWindow");
        uiItemPart item_part = item_window.GetComponent<uiItemPart>();


        //アイテムの種類を更新、アイコンを描画
        item_part.item_kind = item_num;
        m_ItemInf.SetItemInf(item_num);

        // The icon must be ready (icon_f) before item_part.SetItemInf draws the info; the
        // coroutine then waits for finish_f, which also holds SelectItem off until the change is
        // complete.
        while (m_ItemInf.icon_f == false)
        {
            yield return null;
        }

        //アイテム情報を描画
        item_part.SetItemInf();

        while (m_ItemInf.finish_f == false)
        {
            yield return null;
        }

        yield return 0;
    }

    private bool is_move_in_f = false;
    // _movetyp 1:右側から出現 -1:左側から出現
    // 移動方向 pos2000 --> pos0
    private IEnumerator MoveInItemWindow(GameObject _Obj, int _movetyp)
    {
        //矢印を元に戻す
        if (_movetyp > 0)
        {
            RightButtonImage.SetAlpha(1.0f);
        }
        if (_movetyp < 0)
        {
            LeftButtonImage.SetAlpha(1.0f);
        }

        is_move_in_f = true;

        float start_pos = 2000f * _movetyp;

        _Obj.transform.SetLocalPositionX(start_pos);
        _Obj.transform.DOKill();
        _Obj.transform.DOLocalMoveX(0f, 0.3f).SetEase(move_ease);
                
        yield return new WaitForSeconds(0.2f);

        is_move_in_f = false;
        
        ArrowIcon();
        
        yield break;
    }


    private bool is_move_out_f = false;
    // _movetyp 1:右側に退場 -1:左側に退場
    // 移動方向 pos0 --> pos2000
    private IEnumerator MoveOutItemWindow(GameObject _Obj, int _movetyp)
    {
        if (_movetyp < 0)
        {
            RightButtonImage.SetAlpha(1.0f);
        }
        if (_movetyp > 0)
        {
            LeftButtonImage.SetAlpha(1.0f);
        }

        is_move_out_f = true;

        float goal_pos = 2000f * _movetyp;

        _Obj.transform.SetLocalPositionX(0);
        _Obj.transform.DOKill();
        _Obj.transform.DOLocalMoveX(goal_pos, 0.3f).SetEase(move_ease);
        Destroy(_Obj, 0.2f);

        yield return new WaitForSeconds(0.2f);
        m_ItemInf.free_Icon();

        is_move_out_f = false;

        ArrowIcon();

        yield break;
    }

    /// <summary>
    /// Sets the window to alpha 0.5 and runs a 0.13-second fade to 1 three times, about 0.39
    /// seconds in all. After 0.3 seconds it reports the ID of the selected item, frees the icon and
    /// ends the screen.
    /// </summary>
    private IEnumerator decidItem()
    {
        GameObject Window_Obj = transform.parent.transform.FindDeep("ItemWindow");
        CanvasGroup Window_cg = Window_Obj.GetComponent<CanvasGroup>();

        Window_cg.alpha = 0.5f;
        Window_cg.DOFade(1.0f, 0.13f).SetLoops(3, LoopType.Restart);

        yield return new WaitForSeconds(0.3f);

        uiShowItem.SetItemKind(dbSavedata.EnumHaveItemGetID(m_item_num));

        m_ItemInf.free_Icon();

        uiShowItem.End();

        yield break;
    }
    
    /// <summary>
    /// Shows both arrows when is_disp_arrow_ is set and hides both otherwise.
    /// </summary>
    private void ArrowIcon()
    {
        if (is_disp_arrow_)
        {
            LeftButtonImage.SetAlpha(1);
            RightButtonImage.SetAlpha(1);
        }
        else
        {
            LeftButtonImage.SetAlpha(0);
            RightButtonImage.SetAlpha(0);
        }
    }
    
    /// <summary>
    /// Writes a one-based, two-digit page counter; for example, index 2 of 5 items gives "03/05",
    /// and counts above 99 print three digits.
    /// </summary>
    private void ItemNum()
    {
        if (is_disp_page_)
        {
            item_num_canvas_.alpha = 1.0f;
            int kind = dbSavedata.EnumHaveItem();
            int num = m_item_num + 1;
            Item_txt.text = num.ToString("D2") + "/" + kind.ToString("D2");
        }
        else
        {
            item_num_canvas_.alpha = 0.0f;
        }
    }
     
    /// <summary>
    /// Shows or hides the close button image from is_disp_close_.
    /// </summary>
    private void CloseButton()
    {
        if (is_disp_close_)
        {
            close_button_image_.SetAlpha(1);
        }
        else
        {
            close_button_image_.SetAlpha(0);
        }
    }
	

}
