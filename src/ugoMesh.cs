/*
 * Draws one wobbling blob as a seven-vertex mesh, with six rim vertices fanned around a centre
 * vertex at the origin. Awake places six targetCircle points about 60° apart on an ellipse, gives
 * each one a random orbit speed and builds the triangles and UVs. Each Update advances the points,
 * swaps neighbours that have crossed so the rim order holds, and writes new vertex positions.
 * DOAlpha, DOScale and DOSpeed tween the material alpha and the scale and speed factors that all
 * points share.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

// UGODEGUMIを表現するクラス。
// 腑に落ちないが基本的に色々と手動計算で。

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class ugoMesh : MonoBehaviour
{
	// 頂点の最大数
	const int VertMax = 7;

	// メッシュ作成と描画のために必要なMeshクラス。
	Mesh mesh;
	// 描画に使用する中心点と外周頂点。
	public List<indexData>	m_indexData;
	public Vector3[]    vertices;
	public Vector3[]    workVertices;
	public int[]        triangles;
	public Vector2[] 	uvs;
	MeshFilter  meshFilter;
	MeshRenderer m_renderer;

	public bool isReverse;
	public bool isBlack;

	public Texture2D texture;

	[System.Serializable]
	public class vertData {
		public Vector3 v;
		public vertData(float x,float y,float z){v.Set (x, y, z);}
	}
	[System.Serializable]
	public class indexData {
		public indexData(int w1,int w2,int w3){v1 = w1; v2 = w2;v3=w3;}
		public int v1{get; set;}
		public int v2{get; set;}
		public int v3{get; set;}
	}
	[System.Serializable]
	public class uvData {
		public uvData(float w1,float w2){v1 = w1; v2 = w2;}
		public float v1{get; set;}
		public float v2{get; set;}
	}

	// ぽよんぽよんしてるターゲットの格納
	[System.Serializable]
	public class targetCircle {
		public int m_index;
		public targetCircle m_nextPoint;

		float nowX;
		float nowY;

		public float m_rot;
		float m_radiusX;
		float m_radiusY;
		public bool m_isLast;
		public float m_baseSpeed;

		float radAddX;
		float radAddY;

		public float m_scaleFactor;
		public float m_speedFactor;

		public float x { get { return nowX; } }
		public float y { get { return nowY; } }

		public void SetNextPoint(targetCircle next , bool isLast){
			m_nextPoint = next;
			m_isLast = isLast;
		}

		/// <summary>
		/// Angles are in degrees measured from +Y. With the radii from Awake and scale 1, m_rot 0
		/// gives (0, 0.89) and m_rot 90 gives (3.36, 0).
		/// </summary>
		public float calcX(){return Mathf.Sin ((Mathf.PI * 2f) * (m_rot / 360f)) * m_radiusX * radAddX * m_scaleFactor * 1;}
		public float calcY(){return Mathf.Cos ((Mathf.PI * 2f) * (m_rot / 360f)) * m_radiusY * radAddY * m_scaleFactor * 1;}

		public void Init(int index,float rot , float speed , float radiusX , float radiusY){
			m_index = index;

			nowX = nowY = 0 ;
			m_rot = rot;
			m_baseSpeed = speed;

			m_speedFactor = 1;
			m_scaleFactor = 1;

			m_radiusX = radiusX;
			m_radiusY = radiusY;

			radAddX = 1;
			radAddY = 1;
		}

		public void update(){
			// The step is scaled by deltaTime × 60, so m_baseSpeed is degrees per 60 Hz frame; 0.2
			// at speed factor 1 gives 12° per second.
			m_rot += m_baseSpeed * m_speedFactor * (Time.deltaTime * 60);
		}

	}
	/// <summary>
	/// Only slots 0-5 are filled; slot 6 matches the centre vertex, and every loop stops before it.
	/// </summary>
	targetCircle[] target;

	// 1枚のポリゴンを構成するぶんの描画座標を更新する。
	void SetDrawData()
	{
		// 頂点は初期点+現在の座標の保管。
		for (int i = 0; i < workVertices.Length-1; ++i) {
			float x = vertices [i].x + target [i].calcX ();
			float y = vertices [i].y + target [i].calcY ();
			workVertices [i].Set (x, y, vertices [i].z);
		}
		// 中心点は動かさない。
		workVertices [workVertices.Length-1].Set (0, 0, 0);

		mesh.vertices = workVertices;
	}

	// Use this for initialization
	void Awake ()
	{
		//ポヨンポヨンのランダム座標スターティングポイント
		target = new targetCircle[VertMax];
		float startRot = Random.Range (0, 360f);
		float speed;

		//楕円体の長さ指定
		float ex = 3.36f;
		float ey = 0.89f;

		// Six points share 360°, so each start angle is 60° past the previous one, plus a jitter
		// of up to ±5°.
		float interval = 360f / (target.Length - 1);

		float baseSpeed = Random.Range (0.1f, 0.3f);

		for (int i = 0; i < target.Length - 1; ++i) {
			target [i] = new targetCircle ();
			// Points 0, 2 and 4 get 1.3 to 2.4 times the base speed; points 1, 3 and 5 get exactly
			// the base speed, because a range with equal ends returns that value.
			if(i == 0 || i ==2 || i==4) {
				speed = Random.Range (baseSpeed * 1.3f, baseSpeed*2.4f);
			}
			else{
				speed = Random.Range (baseSpeed , baseSpeed);
			}
			// Even points are negated, so they orbit against the odd ones; isReverse ends up false
			// because the last index, 5, is odd.
			isReverse = i % 2 == 0 ? true : false;
			if (isReverse) speed *= -1; // 反転

			target [i].Init (i, startRot, speed, ex, ey);
			startRot += interval+Random.Range(-5f,5f);
		}

		for (int i = 0; i < target.Length - 1; ++i) {
			bool isLast = i == target.Length - 2 ? true : false;
			// Links the points in a ring, with point 5 marked last and pointing back to point 0.
			target [i].SetNextPoint (target [(i + 1) % (target.Length - 1)] , isLast );
		}

		mesh = new Mesh ();
		meshFilter = this.GetComponent<MeshFilter> ();
		m_renderer = this.GetComponent<MeshRenderer> ();
		// Reading material gives this renderer its own material instance, so the texture and later
		// alpha changes apply to this mesh only.
		m_renderer.material.mainTexture = texture;

		vertices = new Vector3[VertMax];
		workVertices = new Vector3[VertMax];

		int incIndex = 0;
		// Six triangles of three indices each, all fanning out from centre vertex 6 and all wound
		// clockwise (corner i, corner i+1, centre), so none is culled as a back face.
		triangles = new int[21];

		//ポリゴンの頂点位置指定
		m_indexData = new List<indexData> ();
		m_indexData.Add (new indexData (0,1, 6));
		m_indexData.Add (new indexData (6,1, 2));
		m_indexData.Add (new indexData (2,3, 6));
		m_indexData.Add (new indexData (3,4, 6));
		m_indexData.Add (new indexData (6,4, 5));
		m_indexData.Add (new indexData (5,0, 6));
		for (int i = 0; i < m_indexData.Count; ++i) {
			triangles [incIndex++] = m_indexData [i].v1;
			triangles [incIndex++] = m_indexData [i].v2;
			triangles [incIndex++] = m_indexData [i].v3;
		}

		incIndex = 0;
		uvs = new Vector2[VertMax];


		//UVデータ
		if (isBlack) {
			// isBlack is read only here, so it must be set before Awake runs. The rim UVs
			// alternate between two points on one horizontal band, and the centre UV is the
			// texture middle.
			uvs [incIndex++] = new Vector2(0.2f,0.7f);
			uvs [incIndex++] = new Vector2(0.8f,0.7f);
			uvs [incIndex++] = new Vector2(0.2f,0.7f);
			uvs [incIndex++] = new Vector2(0.8f,0.7f);
			uvs [incIndex++] = new Vector2(0.2f,0.7f);
			uvs [incIndex++] = new Vector2(0.8f,0.7f);
			uvs [incIndex++] = new Vector2(0.5f,0.5f);
		}
		else {
			float hoge = 0.9f;
			float fuga = 0.9f;
			uvs [incIndex++] = new Vector2(0f,hoge);
			uvs [incIndex++] = new Vector2(1f,hoge);
			uvs [incIndex++] = new Vector2(0f,hoge);
			uvs [incIndex++] = new Vector2(1f,fuga);
			uvs [incIndex++] = new Vector2(0f,fuga);
			uvs [incIndex++] = new Vector2(1f,fuga);
			uvs [incIndex++] = new Vector2(0.5f,0.5f);
		}
		meshFilter.sharedMesh = mesh;
		meshFilter.sharedMesh.name = "ugoMesh";

		mesh.Clear ();
		// Vertices are set before triangles because Unity rejects indices beyond the current
		// vertex count; every vertex stays at zero until the first Update.
		mesh.vertices = workVertices;
		mesh.triangles = triangles;
		mesh.uv = uvs;
	}


	// Update is called once per frame
	void Update ()
	{
		// All points advance before any order check, so every comparison uses the same frame.
		for (int i = 0; i < target.Length - 1; ++i) {
			target [i].update ();
		}

		for (int i = 0; i < target.Length - 1; ++i) {
			targetCircle t1 = target [i];
			targetCircle t2 = target [target [i].m_nextPoint.m_index];

			float rot1 = t1.m_rot;
			// The last point is compared with point 0 one lap later, which is why 360 is added.
			float rot2 = target [i].m_isLast ? t2.m_rot + 360f : t2.m_rot;

			// Crossed neighbours swap angles and speeds, like a bounce. For example, if t1 is at
			// 70 and t2 at 69, t2 takes 70 and t1 takes 69, and the 1° nudge then moves t1 to 68.
			// For the wrap pair, t1 at 400 against point 0 at 39 compares as 400 ≥ 399, so point 0
			// becomes 40 and t1 becomes 399 and then 398.
			if(rot1 >= rot2){
				if(target [i].m_isLast)
				{
					float temp = t2.m_rot;
					t2.m_rot = t1.m_rot - 360;
					t1.m_rot = temp + 360;
				}
				else
				{
					float temp = t2.m_rot;
					t2.m_rot = t1.m_rot;
					t1.m_rot = temp;
				}

				t1.m_rot -= 1f;

				float s = t2.m_baseSpeed;
				t2.m_baseSpeed = t1.m_baseSpeed;
				t1.m_baseSpeed = s;
			}
		}
		SetDrawData ();
	}

	public void SetSpeedFactor(float speed){
		for (int i = 0; i < target.Length - 1; ++i) {	
			target [i].m_speedFactor = speed;
		}
	}

	public void SetScaleFactor(float scale){
		for (int i = 0; i < target.Length - 1; ++i) {	
			target [i].m_scaleFactor = scale;
		}
	}

	public void SetAlpha(float alpha){
		m_renderer.material.color = new Color (m_renderer.material.color.r,m_renderer.material.color.g,m_renderer.material.color.b,alpha);
	}

	/// <summary>
	/// Kill(false) stops the running fade where it is, without jumping to its end value.
	/// </summary>
	public void DOAlpha(float end, float time ,float delay){
		if (twAlpha != null) {
			twAlpha.Kill(false);
		}
		twAlpha = m_renderer.material.DOFade (end,time).SetDelay(delay);
	}
	public void DOScale(float first,float end, float time , float delay){
		if (twScale != null) {
			twScale.Kill(false);
		}
		// The tween writes allScale, and its OnUpdate copies that value into every point's scale
		// factor; DOSpeed works the same way for the speed factor.
		twScale = DOTween.To(
			(float val)=>{
				allScale = val;
			},
			first,end,time
		).SetDelay(delay).SetEase(Ease.OutExpo).OnUpdate(callbackScale);
	}
	public void DOSpeed(float first,float end, float time, float delay){
		if (twSpeed != null) {
			twSpeed.Kill(false);
		}
		twSpeed = DOTween.To (
			(float val)=>{
				allSpeed = val;
			},
			first,
			end,
			time
		).SetDelay(delay).SetEase(Ease.OutExpo).OnUpdate(callbackSpeed);
	}

	Tweener twAlpha;
	Tweener twScale;
	Tweener twSpeed;

	float allScale;
	float allSpeed;

	void callbackScale(){
		SetScaleFactor (allScale);
	}
	void callbackSpeed(){
		SetSpeedFactor (allSpeed);
	}

}
