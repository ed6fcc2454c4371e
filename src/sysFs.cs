/*
 * Loads sound asset bundles from the local path and serves them by name. Initialize keeps the
 * caller's binder groups, then starts a BindSoundFiles coroutine on the singleton for each
 * non-empty sound bind path and counts it in sound.cntLoad. Each coroutine loads
 * <dir>/Sound/<name>.bin asynchronously, stores the bundle under its name and decrements the
 * counter whether or not the load worked. CompleteBind becomes true when both counters are zero.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;


/// <summary>
/// AssetBudlesグループ.
/// </summary>
public class sysFsBinderGroup
{
    public string[] bindPath;   // 割り当て
    public string basicDir;     // 割り当て
    /// <summary>
    /// Loads still pending; Initialize zeroes the sound counter and each BindSoundFiles run
    /// decrements it.
    /// </summary>
    public int cntLoad;             // 利用者は参照禁止.
}

/// <summary>
/// セットアップパラメータ.
/// </summary>
public class sysFsSetupParam
{
    public sysFsBinderGroup sound = new sysFsBinderGroup();
    public sysFsBinderGroup movie = new sysFsBinderGroup();

    public string debugBindSoundPath { get; set; }
    public string debugBindMoviePath { get; set; }
}


public class sysFs : SingletonMonoBehaviour<sysFs>
{
    #region member

    /// <summary>
    /// Reused for every Split call instead of building a new array each time.
    /// </summary>
    private static readonly char[] dSlash = new char[] { '/' };

    /// <summary>
    /// アセット管理オブジェクト.
    /// </summary>
    private static sysFsBinderGroup sound;
    /// <summary>
    /// These hold the caller's own parameter objects, so counter changes are also visible through
    /// sysFsSetupParam.
    /// </summary>
    private static sysFsBinderGroup movie;

    /// <summary>
    /// アセットバンドルのルートパス.
    /// </summary>
    private static string streamingAssetsPath { get; set; }

    /// <summary>
    /// アセットバンドルの格納連想配列.
    /// </summary>
    private static Dictionary<string, AssetBundle> assetBundleGroup;

    #endregion

    /// <summary>
    /// 特定のAssetBundle名
    /// </summary>
    static private string GetPlatformForAssetBundles()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.Android:       return "Android";
            case RuntimePlatform.IPhonePlayer:  return "iOS";
            case RuntimePlatform.WebGLPlayer:   return "WebGL";
            case RuntimePlatform.OSXWebPlayer:
            case RuntimePlatform.WindowsWebPlayer:    return "WebPlayer";
            case RuntimePlatform.WindowsPlayer:       return (is64bit() == true) ? "StandaloneWindows64" : "StandaloneWindows";
            case RuntimePlatform.OSXPlayer:           return "OSX";
            case RuntimePlatform.PSP2:          return "PSP2";	// 仮登録
            case RuntimePlatform.PS4:           return "PS4";	// 仮登録
        }
        // Platforms not listed, the editor among them, get null.
        return null;
    }


    static bool is64bit()
    {
        // True only when the operating system description contains the text 64bit.
        return SystemInfo.operatingSystem.Contains("64bit") ? true : false;
    }

    /// <summary>
    /// バインドが完了したかどうか.
    /// </summary>
    public static bool CompleteBind()
    {
        return ((sound.cntLoad == 0) && (movie.cntLoad == 0));
    }

    /// <summary>
    /// path を名前で分割する
    /// 分割後のpathの名前が無かった場合は
    /// bingName = "" 
    /// name = ""
    /// が返る
    /// </summary>
    public static void GetAssetBundleDivideName(string path, out string bindName, out string name)
    {
        // For example, "bgm/title" gives bindName "bgm" and name "title"; "a/b/c" keeps only a and
        // b; "title" gives two empty strings.
        string[] p = path.Split(dSlash);
        if(p.Length >= 2)
        {
            bindName = p[0];
            name = p[1];
        }
        else 
        {
            bindName = string.Empty;
            name = string.Empty;
        }
    }

    /// <summary>
    /// アセットのクエリを実行.
    /// </summary>
    public static AssetBundle GetAssetBundle(string bindName)
    {
        AssetBundle b;
        return assetBundleGroup.TryGetValue(bindName, out b) ? b : null;
    }

    /// <summary>
    /// [コルーチン] サウンドバンドルのロード.
    /// </summary>
    IEnumerator BindSoundFiles(string dir, string name)
    {
        string path = dir + "/Sound/" + name + ".bin";

        AssetBundleCreateRequest req = AssetBundle.LoadFromFileAsync(path);
        yield return req;
        if (req.assetBundle == null)
        {
            Debug.LogErrorFormat("BindSound Failed [{0}]", path);
            // Decremented on failure too, so CompleteBind can still become true; the name gets no
            // entry and GetAssetBundle returns null for it.
            sound.cntLoad--;
            yield break;
        }

        // A duplicate name overwrites the earlier bundle, and both loads still decrement the
        // counter.
        assetBundleGroup[name] = req.assetBundle;
        sound.cntLoad--;
    }

    /// <summary>
    /// Fs初期化(Singleton する前に必ず行う)
    /// </summary>
    public static void Initialize(sysFsSetupParam param)
    {
        streamingAssetsPath = Define.LOCAL_PATH;
        sound = param.sound;
        movie = param.movie;

        try
        {
            assetBundleGroup = new Dictionary<string, AssetBundle>();
            string dir = streamingAssetsPath;

            sound.cntLoad = 0;
            for (int i = 0; i < sound.bindPath.Length; ++i)
            {
                if (sound.bindPath[i] != string.Empty)
                {
                    // StartCoroutine runs only up to the first yield, the async load, so this
                    // increment lands before any decrement.
                    Instance.StartCoroutine(Instance.BindSoundFiles(dir, sound.bindPath[i]));
                    sound.cntLoad++;
                }
            }
        }
        catch
        {
            // A null bindPath or any other exception is only logged; coroutines that were already
            // started keep running.
            Debug.LogError(" !!!ERRROR!!! [sysFs Initialize error] !!!ERRROR!!!");
        }
    }
}
