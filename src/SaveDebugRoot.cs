using UnityEngine;
using UnityEngine.UI;

//--------------------------------------------------------------------------------------------------------
public class SaveDebugRoot : MonoBehaviour
{
}
