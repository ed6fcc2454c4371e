/*
 * Fills a scroll-list item with the scenario text at its index from uiGallery's data; clicks do
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class uiGallery_ScenarioItem : UIBehaviour, sysUiScrollViewItemInterface
{
	public Text txtText;

	public void
	UpdateItem(int index)
	{
		txtText.text = uiGallery.getObj().scenarioData.GetText(index);
	}

	public void
	ClickItem(int index)
	{
	}
}
