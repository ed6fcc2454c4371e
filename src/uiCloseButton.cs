using UnityEngine;

/// <summary>
/// 画面の閉じるボタン. 通常時の画像を持つ(画面を閉じるときに破棄される).
/// </summary>
public class uiCloseButton : MonoBehaviour
{
	public Sprite imageNormal;
}
