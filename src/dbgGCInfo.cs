/*
 * Debug overlay that shows the generation-0 collection count and the Mono heap's used size in MB,
 * KB and bytes. Each Text is rewritten only when its value changed since the previous frame, so
 * frames with no change build no new string.
 */
using UnityEngine;
using UnityEngine.UI;

//-----------------------------------------------------------------------

public class dbgGCInfo : MonoBehaviour {
    Text m_TextGc;       // ＧＣ回数.
    int oldGCCount = 0;

    // ---------------

    Text m_TextMemMonoUsed;     // xx MB
    uint oldMemMonoUsed = 0;
    uint oldMemMonoUsedKB = 0;
    uint oldMemMonoUsedMB = 0;

    // ---------------

    void Start () {
        m_TextGc = transform.Find("GC Text").GetComponent<Text>();

        m_TextMemMonoUsed = transform.Find("MemMonoUsed/text").GetComponent<Text>();
    }

    void Update () {
        uint memMonoUsed = Profiler.GetMonoUsedSize();
        uint memMonoUsedKB = memMonoUsed / 1024;
        // Integer division truncates, so 3,500,000 bytes shows as 3417 KB and 3 MB.
        uint memMonoUsedMB = memMonoUsed / 1024 / 1024;

        if (oldGCCount != System.GC.CollectionCount(0))
        {
            oldGCCount = System.GC.CollectionCount(0);
            m_TextGc.text = System.GC.CollectionCount(0).ToString();
        }

        if (oldMemMonoUsed != memMonoUsed || 
            oldMemMonoUsedKB != memMonoUsedKB || 
            oldMemMonoUsedMB != memMonoUsedMB )
        {
            // The alignment widths right-align the numbers in fields of 4, 6 and 9 characters, so
            // the columns stay in place as values grow up to those lengths.
            m_TextMemMonoUsed.text = ": " + string.Format("{0,4} MB / {1,6} KB / {2,9} B", memMonoUsedMB, memMonoUsedKB, memMonoUsed);

            oldMemMonoUsed = memMonoUsed;
            oldMemMonoUsedKB = memMonoUsedKB;
            oldMemMonoUsedMB = memMonoUsedMB;
        }
    }
}
