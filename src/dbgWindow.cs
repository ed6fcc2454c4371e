/*
 * Wraps one GameObject found by name under a given Transform. It provides activation, toggling,
 * typed component lookup and focusing of a descendant by name. If the name is not found, obj stays
 * null, and SetActive, isActive and ToggleActive then throw NullReferenceException.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

//----------------------------------------------------------
// デバックウインドウ機能 ver 0.0.1.

public class dbgWindow {
    public dbgWindow( Transform trans, string inName )
    {
        name = inName;

        GameObject go = trans.FindDeep( inName, true );
        if ( go != null ) {
            obj = go.gameObject;
        }
    }

    public string       name;           // ウインドウの名前.  編集中にプロパティや階層で変更したら再度ＩｎＦｏで叩くように！
    public GameObject   obj;            // ウインドウの元になるＧｏ.

    // 有効/無効セット.
    public void SetActive( bool flag )
    {
        obj.SetActive( flag );
    }

    // アクティブ状態取得.
    public bool isActive()
    {
        return obj.activeSelf;
    }

    // アクティブのトグル.
    public void ToggleActive()
    {
        bool flag = true;
        // XOR with true flips the current state, so an active object becomes inactive and the
        // reverse.
        obj.SetActive( obj.activeSelf ^ flag );
    }

    // コンポーネント検索.
    public T Find< T >( string compoName ) where T : UnityEngine.Object
    {
        GameObject go = obj.transform.FindDeep( compoName, true );

        // Returns null when no descendant has that name, and GetComponent's result when the
        // descendant lacks the component.
        return ( go != null ) ? go.GetComponent<T>() : null;
    }

    // フォーカスを合わせる.
    public void Focused( string name )
    {
        GameObject go = obj.FindDeep( name, false );
        if ( go != null ) {
            // Making it the EventSystem's selected object gives it navigation focus. A name that
            // is not found leaves the current selection unchanged.
            EventSystem.current.SetSelectedGameObject( go );
        }
    }
}
