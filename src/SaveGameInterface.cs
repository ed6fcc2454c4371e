/*
 * Declares the callback delegates, parameter structs and the internal ISaveGame contract through
 * which game code drives saving and loading of slots and system data. A save callback receives the
 * slot in SAVE_INFO, fills SAVE_DATA_PARAMS with the save screen's texts and icon paths, and
 * returns a byte array. A load callback receives the loaded bytes and returns a bool. A finally
 * callback reports cancellation and error flags.
 */
using UnityEngine;

/// <summary>
/// コールバック型：初期化パラメータ
/// </summary>
/// <param name="param">パラメータ化.</param>
public delegate void CB_INIT_PARAMS(ref SAVE_DATA_INITPARAMS param);

/// <summary>
/// コールバック型：収めてセーブ
/// </summary>
/// <param name="isCanceled">キャンセルによるものだった場合：true.</param>
/// <param name="isError">もしセーブ処理でエラーが発生した場合：true (この状態では、エラー原稿が自動でだされている。).</param>
public delegate void CB_SAVEGAME_FINALLY(bool isCanceled, bool isError);

/// <summary>
/// コールバック型：ロードする
/// </summary>
/// <param name="loadBytes">ロードしたバイナリデータ.</param>
public delegate bool CB_SAVEGAME_LOAD(byte[] loadBytes);

/// <summary>
/// コールバック型：セーブする
/// </summary>
/// <param name="in_info">与える情報: データ.</param>
/// <param name="out_param">セーブ画面視覚化.</param>
/// <return>セーブ処理に伴うイメージスクリーンショット -> null では無し.</return>
public delegate byte[] CB_SAVEGAME_SAVE(ref SAVE_INFO in_info, ref SAVE_DATA_PARAMS out_param);

//-------------------------------------------------------------------------------------
// ファイル内の位置情報.
public struct FilePosInfo
{
    /// <summary>
    /// Byte offset and length of a region within a file. As uint, each can reach at most
    /// 4,294,967,295.
    /// </summary>
    public uint Pos;
    public uint Size;
}

//-------------------------------------------------------------------------------------
// セーブ用の実装クラスインターフェイス.
internal interface ISaveGame
{
    // 初期化.
    void InternalInitialize( SAVE_DATA_INITPARAMS initParams );

    // 終了処理.
    void InternalFinalize();

    // 通常更新.
    bool InternalUpdate();

    // システム保存系.
    //      ２つ目のシグネチャのパラメータは、Ｚｅｒｏまたは０オリジン値でリストフォーカス位置を指定
    void InternalSetSaveIconPath( string path );
    void InternalSetEmptyIconPath( string path );
    void InternalSetListFocusPos( int focusPos );
    void InternalListSaveSearch();
    void InternalSaveGame( CB_SAVEGAME_SAVE cbSave );
    void InternalLoadGame( CB_SAVEGAME_LOAD cbLoad );
    void InternalCheckSaveDataCount();
    int  InternalGetExistSaveDataCount();
    void InternalSystemSave( CB_SAVEGAME_SAVE cbSave );
    void InternalSystemLoad( CB_SAVEGAME_LOAD cbLoad );
    bool InternalSystemExist();
    bool InternalSystemBroken();

    // 状態系.
    bool InternalIsBusy();
    /// <summary>
    /// Together with InternalIsBusy and InternalIsCanceled, these let a caller start an operation
    /// and then check its outcome through polling.
    /// </summary>
    bool InternalIsError();
    bool InternalIsCanceled();
    void InternalBlockingLoad( CB_SAVEGAME_LOAD cbLoad, CB_SAVEGAME_FINALLY cbFinally );
}

//-------------------------------------------------------------------------------------
// 初期化パラメータ.
public struct SAVE_DATA_INITPARAMS
{
    public int    SlotCount;
    public string EmptyIconPath;
}

//-------------------------------------------------------------------------------------
// セーブ画面表示パラメータ.
public struct SAVE_DATA_PARAMS
{
    /// <summary>
    /// A CB_SAVEGAME_SAVE callback fills this through its ref parameter, so the values it sets
    /// reach the caller without a return value.
    /// </summary>
    public string title;
    public string subtitle;
    public string detail;
    public string iconPath;
    public string emptyIconPath;
}

//-------------------------------------------------------------------------------------
// セーブ情報.
public struct SAVE_INFO
{
    /// <summary>
    /// Passed by ref into CB_SAVEGAME_SAVE as in_info.
    /// </summary>
    public int slotId;
}
