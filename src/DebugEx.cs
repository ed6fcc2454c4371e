/*
 * Wraps Unity's console logging and a plain-text log file as string extension methods, so a
 * message is logged by calling, for example, "text".Log(). Every method carries
 * Conditional("UNITY_EDITOR"), so the compiler removes each call, including evaluation of its
 * argument, from builds where that symbol is not defined.
 */
using System.IO;
using System.Text;
using System.Diagnostics;

/// <summary>
/// ログの拡張メソッド
/// </summary>
public static class DebugEx {
    /// <summary>
    /// デバッグログ
    /// </summary>
    /// <param name="str">ログ文字列</param>
    [Conditional("UNITY_EDITOR")]
    public static void Log(this string str) {
        UnityEngine.Debug.Log(str);
    }

    /// <summary>
    /// 警告ログ
    /// </summary>
    /// <param name="str">ログ文字列</param>
    [Conditional("UNITY_EDITOR")]
    public static void LogWarning(this string str) {
        UnityEngine.Debug.LogWarning(str);
    }

    /// <summary>
    /// エラーログ
    /// </summary>
    /// <param name="str">ログ文字列</param>
    [Conditional("UNITY_EDITOR")]
    public static void LogError(this string str) {
        UnityEngine.Debug.LogError(str);
    }

    /// <summary>
    /// ログファイルの書き出し
    /// </summary>
    /// <param name="str">ログの内容</param>
    [Conditional("UNITY_EDITOR")]
    public static void WriteLogFile(this string str) {
        string filename = "log.txt"; // ファイル名
        string cr = str + "\n";
        byte[] data = Encoding.UTF8.GetBytes(cr);
        FileStream fileStream = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite);
        // Seeking to the current length makes this an append, because OpenOrCreate keeps existing
        // content. The relative file name resolves against the process working directory.
        fileStream.Seek(fileStream.Length, SeekOrigin.Begin);
        fileStream.Write(data, 0, data.Length);
        fileStream.Close();
    }
}
