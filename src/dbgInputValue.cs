using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

//--------------------------------------------------------------------------------------------------------
// フラグ編集・セーブデータ機能 Ver 0.0.0.

public class dbgInputValue : MonoBehaviour
{
}
