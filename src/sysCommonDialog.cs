/*
 * Declares the message types and the two-valued result of a common dialog, reached through static
 * methods and static state.
 */
using UnityEngine;

/// <summary>
/// 共通ダイアログ.
/// </summary>
class sysCommonDialog : MonoBehaviour
{
    public enum MessageType
    {
        OK        = 0,
        YESNO     = 1,
        NONE      = 2,
        OK_CANCEL = 3,
        CANCEL    = 4,
    }

    public enum Result
    {
        OK,     // OK押下,Yes押下.
        CANCEL, // Cancel押下,No押下.
    }

    /// <summary>
    /// Static and shared by every caller; until something assigns it, it holds Result.OK, the
    /// enum's zero value.
    /// </summary>
    private static Result m_result;

	void Start ()
    {
	}

	void Update ()
    {
	}

    /// <summary>
    /// 生成中かどうか.
    /// </summary>
    public static bool IsOpen()
    {
        // Reports false in every case.
        return false;
    }

    /// <summary>
    /// エラーメッセージ表示
    /// </summary>
    public static void ShowErrorMessage(uint code)
    {
    }

    /// <summary>
    /// メッセージ表示.
    /// </summary>
    public static void ShowUserMessage(string text, MessageType type, bool infoBar = false)
    {
    }

    /// <summary>
    /// 結果取得.
    /// </summary>
    public static Result GetResult()
    {
        return m_result;
    }
}
