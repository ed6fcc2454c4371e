/*
 * Shifts the first UV set of every vertex of a UI graphic by AddU and AddV as its mesh is built,
 * so the texture appears scrolled; SetOffsetUV sets the offset and makes the graphic rebuild its
 * vertices.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class sysUvScroll : BaseMeshEffect {
	public float	AddU = 0.0f;//プロパティ
	public float	AddV = 0.0f;//プロパティ

	List<UIVertex>	list = new List<UIVertex>();

	public override void ModifyMesh (VertexHelper vh)
	{
		if (!IsActive()) {
			return;
		}

		// The helper's triangles are copied into the reused list, offset in place, and written
		// back as a fresh triangle stream.
		vh.GetUIVertexStream (list);

		// 本処理
		ModifyMesh (list);

		vh.Clear ();
		vh.AddUIVertexTriangleStream (list);
	}

	void ModifyMesh (List<UIVertex> verts)
	{
		if (!IsActive()) {
			return;
		}

		int neededCapacity = verts.Count * 2;
		if (verts.Capacity < neededCapacity) {
			verts.Capacity = neededCapacity;
		}

		for (int i=0 ; i<verts.Count ; i++) {
			UIVertex	vert = list[i];			// 書き込み用更新者

			UIVertex	_vert = verts[i];		// 控え
			vert.uv0 = new Vector2 (_vert.uv0.x + AddU, _vert.uv0.y + AddV);
			list[i] = vert;

		}

		return;
	}


	/*
	 * @brief UVを指定したオフセットに直接書き換え
	 * @param u	UのOffset
	 * @param v	VのOffset
	 */
	public void	SetOffsetUV(float u, float v){
		AddU = u;
		AddV = v;
		// 頂点を作り直させてUVを反映する
		if (graphic != null) graphic.SetVerticesDirty();
	}

}
