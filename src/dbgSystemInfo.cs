using UnityEngine;
using UnityEngine.UI;

//-----------------------------------------------------------------------
// システム情報.

public class dbgSystemInfo : MonoBehaviour {
}
