/*
 * Runs the startup scene: Update calls whichever step updateFunc holds, and PartFirst waits for
 * GameCommon to initialize, fades in and starts a chain of coroutines in which each one starts the
 * next and then ends. CheckSave leads to SystemDataFlow, which either loads existing system data
 * or asks whether to create or reinitialize it through SystemDataSave. A refusal or a save error
 * restarts CheckSave. A good load or save sets PartEnd, which moves to the title.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Startupのプログラム.
/// ゲーム全体の初期処理設定を特定の条件設定で挿入する場合はこのスクリプトで行う.
/// ゲームのTOPシーンの名前は必ず、[StartupScene]とする.
/// </summary>
public class startup : MonoBehaviour
{
    private delegate void UPDATE_FUNC();
    /// <summary>
    /// Step that Update runs once per frame; null means idle, and the coroutines set it to PartEnd
    /// when the save flow succeeds.
    /// </summary>
    private UPDATE_FUNC updateFunc;

    [SerializeField]
    string firstSceneName = string.Empty; // ゲーム起動後に開くシーンの名前.

    /// <summary>
    /// [SetUp]イベント. 自動的にgameObjectのスクリプトにアタッチされる.
    /// </summary>
    void Awake()
    {
        GameCommon.CreateSceneAuto();
    }
    void Start()
    {
        // Awake has already begun scene setup, so PartFirst only has to poll for its completion.
        updateFunc = PartFirst;
    }

    /// <summary>
    /// Saves system data and polls isRun each frame; on error it shows message 36, waits for a key
    /// and restarts the whole check.
    /// </summary>
    IEnumerator SystemDataSave()
    {
        // セーブ
        uiSaveLoad.SystemSave();
        while (uiSaveLoad.isRun())
        {
            yield return null;
        }
        
        yield return new WaitForSeconds(0.3f);

        // エラー
        if (uiSaveLoad.isSystemSaveError())
        {
            uiMsgbox mg = uiMsgbox.Create(dbCore.GetStrSystem( 36 ), uiMsgbox.CreateFlag.KeyWait);
            while (mg.isPushKeyWait())
            {
                yield return null;
            }
            mg.Close();
            yield return new WaitForSeconds(1f);

            // yield break ends this coroutine so that only the newly started chain continues.
            StartCoroutine(CheckSave());
            yield break;
        }

        updateFunc = PartEnd;
    }

    IEnumerator SystemDataFlow()
    {
        // Gives up one frame before reading the save state.
        yield return null;

        // データあり
        if (uiSaveLoad.isSystemExist())
        {
            // 壊れている
            if (uiSaveLoad.isSystemBroken())
            {
                // For broken data, yes overwrites it with a fresh save and any other answer reruns
                // the check.
                uiYesNo yn = uiYesNo.Create(dbCore.GetStrSystem( 34 ), uiYesNo.CreateFlag.Non);
                while (!yn.isEnd())
                {
                    yield return null;
                }
                
                // データを初期化し再保存する.
                if (yn.GetResult() == YesNoResult.YES)
                {
                    StartCoroutine(SystemDataSave());
                    yield break;
                }
                else
                {
                    StartCoroutine(CheckSave());
                    yield break;
                }
            }

            // ロードチェック
            {
                uiSaveLoad.SystemLoad();
                while (uiSaveLoad.isRun())
                {
                    yield return null;
                }

                // エラー
                if (uiSaveLoad.isSystemLoadError())
                {
                    uiYesNo yn = uiYesNo.Create(dbCore.GetStrSystem( 35 ), uiYesNo.CreateFlag.Non);
                    while (!yn.isEnd())
                    {
                        yield return null;
                    }

                    // データを初期化し再保存する.
                    if (yn.GetResult() == YesNoResult.YES)
                    {
                        StartCoroutine(SystemDataSave());
                        yield break;
                    }
                    else
                    {
                        StartCoroutine(CheckSave());
                        yield break;
                    }
                }
            }

            // Reached only when data exists, is not broken and loaded without error.
            updateFunc = PartEnd;
        }
        // データなし
        else
        {
            uiYesNo yn = uiYesNo.Create(dbCore.GetStrSystem( 32 ), uiYesNo.CreateFlag.Non);
            while (!yn.isEnd())
            {
                yield return null;
            }
            
            // 作成して起動.
            if (yn.GetResult() == YesNoResult.YES)
            {
                StartCoroutine(SystemDataSave());
                yield break;
            }
            // データなしで起動.
            else
            {
                // Declining creation shows message 33 and then reruns the check, which leads back
                // into this flow.
                uiMsgbox mg = uiMsgbox.Create(dbCore.GetStrSystem( 33 ), uiMsgbox.CreateFlag.KeyWait);
                while (mg.isPushKeyWait())
                {
                    yield return null;
                }
                mg.Close();
                yield return new WaitForSeconds(1f);

                StartCoroutine(CheckSave());
                yield break;
            }

        }
    }

    IEnumerator CheckSave()
    {
        uiSaveLoad.CheckSave();
        // At least one frame passes before isRun is polled.
        yield return null;

        while (uiSaveLoad.isRun())
        {
            yield return null;
        }

        StartCoroutine(SystemDataFlow());
    }

    void PartFirst()
    {
        if (!GameCommon.isInitialized())
        {
            return;
        }

        // Cleared before CheckSave starts so the next Update does not start a second chain.
        updateFunc = null;

		GameScene.ScreenFadeEnd( 0.3f ) ;

        StartCoroutine(CheckSave());
    }

    void PartEnd()
    {
        GameScene.shiftTitle(0.25f);

        // Cleared so that shiftTitle is called only once.
        updateFunc = null;
    }
    void Update()
    {
        if (updateFunc == null)
        {
            return;
        }

        updateFunc();
    }
}
