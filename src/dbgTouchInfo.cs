/*
 * Debug overlay that raycasts the UI at the mouse position every frame, lists the hierarchy path
 * of each object hit, and resizes its own RectTransform to fit the text. A middle click toggles a
 * lock that freezes the display. Holding Right Control adds the full description of each
 * RaycastResult.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

//--------------------------------------------------------------------------------
// タッチイベント.

public class dbgTouchInfo : MonoBehaviour {
    /// <summary>
    /// While this is true, Update returns before raycasting, so the text keeps its last value.
    /// </summary>
    bool  m_lock;   // ロック.

    Text  m_RaycastText;    // Raycast先.

    void Start () {
        m_RaycastText = transform.Find("text").GetComponent<Text>();
    }

    void Update () {
        if (!Application.isPlaying) return;

        // Mouse button index 2 is the middle button.
        if (Input.GetMouseButtonDown(2)) {
            m_lock = !m_lock;
        }

        // ロックされていたら固定.
        if (m_lock) return;

        // Ｕｉ.
        {
            // まずタッチ座標をとる.
            PointerEventData ped = new PointerEventData( EventSystem.current );
            // Input here resolves to UnityEngine.Input, so the mouse position serves as the
            // pointer.
            ped.position = Input.mousePosition;

            // Raycastしたオブジェクトを記憶するリスト.
            List< RaycastResult > listRayCast = new List< RaycastResult >();
           
            // レイキャストして、結果をリストに格納する.
            EventSystem.current.RaycastAll( ped, listRayCast );

            int   hitCount = 0;
            string hitStr = string.Empty;

            foreach ( RaycastResult result in listRayCast ) {
                // hitCount counts the entries appended. It puts a newline between entries and
                // triggers the "---" text when nothing was hit.
                if ( hitCount > 0 ) {
                    hitStr += "\n";
                }

                string path = sysUtility.GetHierarchyPath( result.gameObject );

                hitStr += path;

                // 右コントロールキーで詳細表示.
                if ( Input.GetKey( KeyCode.RightControl ) ) {
                    // With Right Control held, the result's description follows its path directly,
                    // then a separator line.
                    hitStr += result.ToString();
                    hitStr += "\n" +
                              "---------------------------------------------------------------------------" +
                              "\n";
                }

                hitCount++;
            }

            // リストに結果が格納されている.
            RectTransform rtf = transform as RectTransform;

            if ( hitCount == 0 ) {
                hitStr = "---";
            }

            // The text must be set before the height below is measured from it.
            m_RaycastText.text = hitStr;

            // いったんサイズ確定.
            rtf.sizeDelta = new Vector2( rtf.sizeDelta.x, sysUtility.GetTextPreferredHeightFixed( m_RaycastText ) + 16 );
        }
    }
}
