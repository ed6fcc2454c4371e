// スクロールビューの各アイテムが実装するデータIF.
public interface sysUiScrollViewItemInterface
{
	// アイテム表示部反映.
	void UpdateItem( int index );

	// アイテムをクリックされた.
	void ClickItem( int index );
}
