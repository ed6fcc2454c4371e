/*
 * Runs a virtual scrolling list. A fixed set of viewItemCount rows is reused, and row i shows data
 * index topIndex + i. cursorPos is kept within 0 to itemMax-1, and topIndex is adjusted so the
 * cursor row stays visible. Init builds the rows once from a prototype child and resets the
 * scroll. SetItemMax sets the data count. The owner polls ActiveControl each frame and gets back
 * what the input did. Update refreshes the visible rows only between Init and OnDisable, and only
 * while interactive.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ActiveControl() の結果.
/// </summary>
public enum sysUiScrollViewControlResult
{
	None,
	Move,		// カーソル移動
	Decide,		// 決定(ClickItem を呼んだ)
	Cancel,		// キャンセル(OnCloseRequest を呼んだ)
}

/// <summary>
/// キーボード・マウスで操作するスクロールリスト.
/// 子の中で sysUiScrollViewItemInterface を持つ行をひな形に、表示する行数分の行を作り、
/// 表示中の行に(操作できる間は毎フレーム) UpdateItem、決定で ClickItem を呼ぶ. キャンセルで OnCloseRequest.
/// </summary>
public class sysUiScrollViewControl : MonoBehaviour
{
	public delegate void CLOSE_REQUEST();
	/// <summary>
	/// Raised when the cancel input is accepted in ActiveControl.
	/// </summary>
	public event CLOSE_REQUEST OnCloseRequest;

	public int viewItemCount = 6;	// 一度に表示する行数
	public float itemHeight = 100f;	// 行の間隔

	private List<sysUiScrollViewItem> items;
	private int itemMax;
	private int cursorPos;
	private int topIndex;
	private bool interactive = true;
	private bool cancelKey = true;
	private bool cursorSE = true;
	private bool laidOut;	// Init から非表示になるまで

	public void Init()
	{
		if( items == null )
		{
			items = new List<sysUiScrollViewItem>();
			// Searches inactive children too. The first row found becomes row 0 itself, and the
			// rest are clones under the same parent.
			Component proto = GetComponentInChildren<sysUiScrollViewItemInterface>( true ) as Component;
			for( int i = 0; proto != null && i < viewItemCount; ++i )
			{
				GameObject row = i == 0 ? proto.gameObject : Instantiate( proto.gameObject, proto.transform.parent );
				row.name = "item" + i;
				// Rows stack downward. With the default height of 100, row 3 sits at y = -300.
				row.transform.localPosition = new Vector3( 0f, -i * itemHeight, 0f );
				// Refresh sets alpha through this CanvasGroup, so every row needs one.
				if( row.GetComponent<CanvasGroup>() == null ) row.AddComponent<CanvasGroup>();
				items.Add( new sysUiScrollViewItem() {
					rt = (RectTransform)row.transform,
					itemInterface = row.GetComponent<sysUiScrollViewItemInterface>(),
					index = i,
				} );
			}
		}
		// Later calls to Init keep the rows and only reset scroll and cursor.
		topIndex = 0;
		cursorPos = 0;
		laidOut = true;
		Refresh();
	}

	public void SetItemMax( int max )
	{
		itemMax = max;
		// Re-clamps the current cursor to the new count. For example, cursor 9 with a new max of 5
		// becomes 4.
		SetCursorPos( cursorPos, true );
	}

	public void SetCursorPos( int pos, bool immediate, float time = 0f )
	{
		// With itemMax 0 the cursor is clamped to 0 even though no row exists.
		cursorPos = Mathf.Clamp( pos, 0, Mathf.Max( itemMax - 1, 0 ) );
		if( cursorPos < topIndex ) topIndex = cursorPos;
		// Scrolls just far enough to show the cursor. With 6 visible rows, top 0 and cursor moved
		// to 6, topIndex becomes 1.
		if( cursorPos >= topIndex + viewItemCount ) topIndex = cursorPos - viewItemCount + 1;
		// Stops scrolling past the end. With 20 items and 6 rows, topIndex stays within 0-14, and
		// with fewer items than rows it stays 0.
		topIndex = Mathf.Clamp( topIndex, 0, Mathf.Max( itemMax - viewItemCount, 0 ) );
		Refresh();
	}

	public int GetCursorPos()							{ return cursorPos; }
	public void SetInteractive( bool flag )				{ interactive = flag; }
	public void SetActiveControlCancelKey( bool flag )	{ cancelKey = flag; }
	public void SetEnableCursorSE( bool flag )			{ cursorSE = flag; }

	void OnDisable()
	{
		laidOut = false;
	}

	/// <summary>
	/// 操作できる間、表示中の行を毎フレーム更新する(ボイスアイコンのアニメーションなど).
	/// </summary>
	void Update()
	{
		if( !laidOut || !interactive ) return;
		foreach( sysUiScrollViewItem item in items )
		{
			if( item.realIndex < itemMax && item.itemInterface != null ) item.itemInterface.UpdateItem( item.realIndex );
		}
	}

	/// <summary>
	/// 表示中の行を更新する. 選択中でない行は薄く表示する.
	/// </summary>
	void Refresh()
	{
		if( items == null ) return;
		foreach( sysUiScrollViewItem item in items )
		{
			item.realIndex = topIndex + item.index;
			bool show = item.realIndex < itemMax;
			// Rows past the end of the data are hidden. With itemMax 4 and 6 rows, rows 4 and 5
			// are off.
			item.obj.SetActive( show );
			if( show && item.itemInterface != null ) item.itemInterface.UpdateItem( item.realIndex );
			// The selected row is fully opaque and the others are half transparent.
			item.obj.GetComponent<CanvasGroup>().alpha = item.realIndex == cursorPos ? 1f : 0.5f;
		}
	}

	/// <summary>
	/// 毎フレーム呼ぶ: 上下(リピート)・ホイール・ページで移動、決定で ClickItem、キャンセルで OnCloseRequest.
	/// </summary>
	public sysUiScrollViewControlResult ActiveControl()
	{
		if( !interactive || items == null ) return sysUiScrollViewControlResult.None;

		int move = 0;
		// Only one move is taken per frame, checked in order: up or wheel up, down or wheel down,
		// then page keys, which jump a full view.
		if( sysInput.Rep( GameKey.Up ) || sysInput.isMouseWheelDeltaUp() ) move = -1;
		else if( sysInput.Rep( GameKey.Down ) || sysInput.isMouseWheelDeltaDown() ) move = 1;
		else if( sysInput.Rep( GameKey.PageLeft ) ) move = -viewItemCount;
		else if( sysInput.Rep( GameKey.PageRight ) ) move = viewItemCount;
		if( move != 0 )
		{
			int old = cursorPos;
			SetCursorPos( cursorPos + move, false );
			// At either end the clamp leaves the cursor where it was, so no sound plays and None
			// is returned.
			if( old != cursorPos )
			{
				if( cursorSE ) GameSound.PlaySystemSE( "cursor" );
				return sysUiScrollViewControlResult.Move;
			}
			return sysUiScrollViewControlResult.None;
		}

		// The cursorPos < itemMax check stops decide on an empty list, where the cursor still sits
		// at 0.
		if( ( sysInput.Trg( GameKey.Enter ) || sysInput.isMouseClickL() ) && cursorPos < itemMax )
		{
			// The row is found by its data index, not by screen position.
			sysUiScrollViewItem item = items.Find( i => i.realIndex == cursorPos );
			if( item != null && item.itemInterface != null ) item.itemInterface.ClickItem( cursorPos );
			return sysUiScrollViewControlResult.Decide;
		}

		if( cancelKey && ( sysInput.Trg( GameKey.Back ) || sysInput.isMouseClickR() ) )
		{
			GameSound.PlaySystemSE( "cancel" );
			if( OnCloseRequest != null ) OnCloseRequest();
			return sysUiScrollViewControlResult.Cancel;
		}
		return sysUiScrollViewControlResult.None;
	}
}
