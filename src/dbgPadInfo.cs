using UnityEngine;
using UnityEngine.UI;

//-----------------------------------------------------------------------
// ＰＳミニ　コントローラの情報.

public class dbgPadInfo : MonoBehaviour {
}
