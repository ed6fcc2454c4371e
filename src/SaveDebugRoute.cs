using UnityEngine;
using UnityEngine.UI;

//--------------------------------------------------------------------------------------------------------
public class SaveDebugRoute : MonoBehaviour
{
}
