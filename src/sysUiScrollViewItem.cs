using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


// スクロール連携のデータ構造を保持するクラス.
public class sysUiScrollViewItem {

	// 構築時に渡される、Transform.
	public RectTransform rt;

	// itemInterface（即紐づけない時はnull）
	public sysUiScrollViewItemInterface itemInterface;		// データIFを継承したクラスの実体.

	// GameObject参照.
	public GameObject obj{ get {return rt.gameObject;}}

	// これが表示されている位置（パネルの元の番号）.
	public int index{get;set;}

	// これがさすデータのインデックス.
	public int realIndex{get;set;}
}
