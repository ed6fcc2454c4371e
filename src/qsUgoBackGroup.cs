/*
 * Builds and drives a stack of seven animated blob layers, each with a white and a black ugoMesh.
 * Awake clones the ugoBase template for each layer, steps each copy down from the last and parents
 * it here, then destroys the template. OpenEffect and CloseEffect run staggered alpha, scale and
 * speed tweens over every layer and can treat layer 0 differently. SetCursorActive hides the
 * chosen layer and restores the one hidden before it.
 */
using UnityEngine;

public class qsUgoBackGroup : MonoBehaviour
{
	public GameObject ugoBase;

	/// <summary>
	/// Holds one layer: the clone, its two meshes and its local position after parenting.
	/// </summary>
	class ugoData
	{
		public GameObject gameObj;
		public ugoMesh	ugoWhite;
		public ugoMesh ugoBlack;
		public Vector3 fixedPos;
		public Vector3 selectedAddPos;
		public float speedRate;
		public float scaleRate;
		public float alphaRate;
	}

	public float normalScale = 1.0f;
	public float normalSpeed = 1.0f;
	public float normalAlpha = 1.0f;
	public float whiteAlpha = 0.5f;
	public float blackAlpha = 1.0f;

	/// <summary>
	/// Index of the layer that SetCursorActive is hiding; it starts at 0.
	/// </summary>
	int m_activeCursor;
	ugoData[] m_ugo;

	// Use this for initialization
	void Awake()
	{
		GameObject baseUgo = ugoBase;

		// Each layer's offset from the template shrinks by 0.002 and 0.056, so layer 0 gets
		// (+0.012, +0.26) and layer 6 gets (0, -0.076).
		float baseX = 0.012f;
		float baseY = 0.26f;

		m_ugo = new ugoData[7];
		for (int i = 0; i < m_ugo.Length; ++i) {
			m_ugo [i] = new ugoData ();
			m_ugo [i].gameObj = GameObject.Instantiate (baseUgo);
			m_ugo [i].gameObj.name = i.ToString();
			m_ugo [i].gameObj.transform.SetPosition (baseUgo.transform.localPosition.x + baseX, baseUgo.transform.localPosition.y + baseY,baseUgo.transform.localPosition.z);
			m_ugo [i].gameObj.transform.SetParent (gameObject.transform);
			m_ugo [i].ugoWhite = m_ugo [i].gameObj.transform.FindDeep ("ugoMesh_white",false).GetComponent<ugoMesh> ();
			m_ugo [i].ugoBlack = m_ugo [i].gameObj.transform.FindDeep ("ugoMesh_black",false).GetComponent<ugoMesh> ();

			m_ugo [i].alphaRate = 0;
			m_ugo [i].speedRate = 1;
			m_ugo [i].scaleRate = 1;

			m_ugo [i].fixedPos = m_ugo [i].gameObj.transform.localPosition;

			baseX -= 0.002f;
			baseY -= 0.056f;

		}

		m_ugo [0].selectedAddPos = new Vector3 (0f, 0f, 0f);
		m_ugo [1].selectedAddPos = new Vector3 (0f, 0f, 0f);
		m_ugo [2].selectedAddPos = new Vector3 (0f, 0f, 0f);
		m_ugo [3].selectedAddPos = new Vector3 (0f, 0f, 0f);
		m_ugo [4].selectedAddPos = new Vector3 (0f, 0f, 0f);
		m_ugo [5].selectedAddPos = new Vector3 (0f, 0f, 0f);
		m_ugo [6].selectedAddPos = new Vector3 (0f, 0f, 0f);

		// The template is removed after cloning, so only the seven copies remain.
		Destroy( baseUgo );


	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// Layer i starts after i × 0.08 s, so layer 6 starts at 0.48 s. Each layer snaps to alpha 0,
	/// fades to its white or black alpha and shrinks from 1.5 to 1 over 0.4 s, and its speed eases
	/// from 10 down to 1 over 2 s. With isMoveSelect, layer 0 instead fades out in 0.1 s while
	/// shrinking from 1.3.
	/// </summary>
	public void OpenEffect(bool isMoveSelect = false)
	{
		float speedTime = 0.4f;
		float intervalTime = 0.08f;

		for (int i = 0; i < m_ugo.Length; ++i) {
			if(i==0 && isMoveSelect == true)
			{
				m_ugo [0].ugoWhite.DOAlpha (0.0f, 0.1f, i * intervalTime);
				m_ugo [0].ugoBlack.DOAlpha (0.0f, 0.1f, i * intervalTime);
				m_ugo [0].ugoWhite.DOScale (1.3f, 1f, 0.1f, i * intervalTime);
				m_ugo [0].ugoBlack.DOScale (1.3f, 1f, 0.1f, i * intervalTime);
			}
			else
			{
				m_ugo [i].ugoWhite.SetAlpha (0f);
				m_ugo [i].ugoBlack.SetAlpha (0f);
				m_ugo [i].ugoWhite.DOAlpha (whiteAlpha, speedTime, i * intervalTime);
				m_ugo [i].ugoBlack.DOAlpha (blackAlpha, speedTime, i * intervalTime);
				m_ugo [i].ugoWhite.DOScale (1.5f, 1f, speedTime, i * intervalTime);
				m_ugo [i].ugoBlack.DOScale (1.5f, 1f, speedTime, i * intervalTime);
				m_ugo [i].ugoWhite.DOSpeed (10f, 1f, 2f, i * intervalTime);
				m_ugo [i].ugoBlack.DOSpeed (10f, 1f, 2f, i * intervalTime);
			}

		}

	}
	/// <summary>
	/// Uses a 0.02 s stagger and 0.05 s tweens down to alpha 0, with scale and speed at 1. With
	/// isMoveSelect, layer 0 snaps to alpha 0 and then fades to 1 while growing from 1 to 1.3 and
	/// speeding up from 1 to 2 over 0.5 s.
	/// </summary>
	public void CloseEffect(bool isMoveSelect = false)
	{
		float speedTime = 0.05f;
		float intervalTime = 0.02f;


		for (int i = 0; i < m_ugo.Length; ++i) {
			if(i == 0 && isMoveSelect == true)
			{
				float t = 0.5f;
				m_ugo [0].ugoWhite.SetAlpha (0f);
				m_ugo [0].ugoBlack.SetAlpha (0f);
				m_ugo [0].ugoWhite.DOAlpha (1.0f, t, i * intervalTime);
				m_ugo [0].ugoBlack.DOAlpha (1.0f, t, i * intervalTime);
				m_ugo [0].ugoWhite.DOScale (1f, 1.3f, t, i * intervalTime);
				m_ugo [0].ugoBlack.DOScale (1f, 1.3f, t, i * intervalTime);

				m_ugo [0].ugoWhite.DOSpeed (1.0f,2f,t,i*intervalTime);
				m_ugo [0].ugoBlack.DOSpeed (1.0f,2f,t,i*intervalTime);
			}
			else
			{
				m_ugo [i].ugoWhite.DOAlpha (0.0f, speedTime, i * intervalTime);
				m_ugo [i].ugoBlack.DOAlpha (0.0f, speedTime, i * intervalTime);
				m_ugo [i].ugoWhite.DOScale (1f, 1f, speedTime, i * intervalTime);
				m_ugo [i].ugoBlack.DOScale (1f, 1f, speedTime, i * intervalTime);
				m_ugo [i].ugoWhite.DOSpeed (1f, 1f, speedTime, i * intervalTime);
				m_ugo [i].ugoBlack.DOSpeed (1f, 1f, speedTime, i * intervalTime);
			}
		}
	}

	/// <summary>
	/// Only the new and the previous layers change, through zero-length tweens. If index equals the
	/// old one, the first branch wins and that layer stays hidden; an index outside 0-6 hides
	/// nothing.
	/// </summary>
	public void SetCursorActive(int index)
	{
		int oldIndex = m_activeCursor;
		m_activeCursor = index;
		for (int i = 0; i < m_ugo.Length; ++i) {
			if (i == m_activeCursor) {
				m_ugo [i].ugoWhite.DOAlpha (0f, 0, 0);
				m_ugo [i].ugoBlack.DOAlpha (0f, 0, 0);
			}
			else if (i == oldIndex) {
				m_ugo [i].ugoWhite.DOAlpha (whiteAlpha, 0, 0);
				m_ugo [i].ugoBlack.DOAlpha (blackAlpha, 0, 0);
				// The returning layer also gets a speed burst that eases from 6 to 1 over 1 s.
				m_ugo [i].ugoWhite.DOSpeed (6f, 1f, 1f, 0f);
				m_ugo [i].ugoBlack.DOSpeed (6f, 1f, 1f, 0f);
			}
		}
	}

	public void ToggleActive()
	{
		for (int i = 0; i < m_ugo.Length; ++i) {
			// The null checks skip meshes that are missing or already destroyed.
			if (m_ugo [i].ugoWhite != null)
				sysUtility.ToggleActive (m_ugo [i].ugoWhite.gameObject);

			if (m_ugo [i].ugoBlack != null)
				sysUtility.ToggleActive (m_ugo [i].ugoBlack.gameObject);
		}
	}



}
