/*
 * Preparation must run first: it stores the ids, shows the area name, parks the row hidden to the
 * right of its slot and caches the CanvasGroup that the fades use. MoveSlide, FadeIn and FadeOut
 * then tween x and alpha, each first killing that target's running tweens so a new call replaces
 * the old one.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// ワールドマップのエリア一覧の1行. エリア名を出し、スライドとフェードで出入りする.
/// </summary>
public class wlContents : MonoBehaviour
{
	private const float ROW_HEIGHT = 90f;		// 行の高さ
	private const float ROW_SLANT = 10f;		// 1行ごとの横のずれ
	private const float SLIDE_DISTANCE = 200f;	// スライドの距離

	public Text txtName;

	public int idE;		// エリアID
	public int idU;		// ロケーターID
	private int listNum;
	private float baseX;
	private CanvasGroup m_CanvasGroup;

	/// <summary>
	/// 行の準備: エリア名、並びの位置. フェードインまでは見えない.
	/// </summary>
	public void Preparation( int locatorID, int areaID, int listNo, int rowNo )
	{
		idU = locatorID;
		idE = areaID;
		listNum = listNo;
		txtName.text = dbArea.GetName( areaID );

		// Each row sits 90 lower and 10 further left than the one before: row 2 rests at (-20,
		// -180) and starts at x 180.
		baseX = -ROW_SLANT * rowNo;
		transform.localPosition = new Vector3( baseX + SLIDE_DISTANCE, -ROW_HEIGHT * rowNo, 0f );
		m_CanvasGroup = GetComponent<CanvasGroup>();
		m_CanvasGroup.alpha = 0f;
	}

	/// <summary>
	/// 1: 右から定位置へ入る, -1: 定位置から右へ出る.
	/// </summary>
	public void MoveSlide( int dir )
	{
		transform.DOKill();
		transform.DOLocalMoveX( dir > 0 ? baseX : baseX + SLIDE_DISTANCE, 0.3f ).SetEase( Ease.OutQuad );
	}

	public void FadeIn( float time )
	{
		m_CanvasGroup.DOKill();
		m_CanvasGroup.DOFade( 1f, time );
	}

	public void FadeOut( float time )
	{
		m_CanvasGroup.DOKill();
		m_CanvasGroup.DOFade( 0f, time );
	}
}
