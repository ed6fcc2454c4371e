using UnityEngine;

/// <summary>
/// sysElementCanvasAdjustedScale・Area をCanvasに直接貼るとCanvasの内部の処理でとても重くなるので、
/// ダミーのCanvasを挟んで、ダミーのCanvasを調整用に使用するスクリプト.
/// スケールが変わると文字幅の調整がスクリプトで行われるので、通常のCanvasをController配下に置きコントロールする時にはここがあると良い.
/// </summary>
[ExecuteInEditMode]
public class sysUiAdjustCanvas : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
		// スケール調整.
		float scale = 1;
		// This runs once at start, also in the editor. Z stays 1, and later scale changes are not
		// undone.
		this.transform.localScale = new Vector3( scale, scale, 1 );
	}
}
