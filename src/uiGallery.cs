/*
 * Shows the gallery. Open instantiates the prefab and stores the static instance that isRun
 * checks. Start loads the scenario text, finds the Scenario list, waits a frame and opens it.
 * Update then forwards input to the list. On cancel it asks the list to close, waits until it is
 * gone, clears the instance and destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ギャラリー. シナリオ一覧(uiGallery_Scenario)を出し、キャンセルで閉じる.
/// </summary>
public class uiGallery : MonoBehaviour
{
	/// <summary>
	/// シナリオ一覧のデータ(content のテキスト, 1行1件).
	/// </summary>
	public class ScenarioData
	{
		private List<string> texts = new List<string>();

		public ScenarioData( byte[] bytes )
		{
			// Only the first column of each row is kept.
			foreach( string[] cols in dbTable.Parse( bytes ) ) texts.Add( cols[0] );
		}

		public int GetMax()				{ return texts.Count; }
		public string GetText( int i )	{ return texts[i]; }
	}

	private static uiGallery mine;
	public ScenarioData scenarioData;
	private uiGallery_Scenario scenario;
	private bool opened;

	public static string prefName()
	{
		return "Prefabs/gallery/uiGallery";
	}

	public static uiGallery getObj()
	{
		return mine;
	}

	public static void Open()
	{
		GameObject obj = (GameObject)sysUtility.Instantiate( GameResources.Load( prefName() ) );
		mine = obj.GetComponent<uiGallery>();
	}

	public static bool isRun()
	{
		return mine != null;
	}

	IEnumerator Start()
	{
		// scenarioData is set inside the load callback, before the list is opened.
		yield return GameFs.LoadFile( ( bytes, objects ) => scenarioData = new ScenarioData( bytes ), GameCore.getGameBase() + "/system/string/gallery/scenario" );
		scenario = transform.Find( "Scenario" ).GetComponent<uiGallery_Scenario>();
		// 一覧は最初の Start で自分を隠すので、その後で開く
		yield return null;
		scenario.Open();
		opened = true;
	}

	void Update()
	{
		// Input is ignored before the list opens and once closing has begun.
		if( !opened ) return;

		scenario.ActiveControl();
		if( sysInput.Trg( GameKey.Back ) || sysInput.isMouseClickR() )
		{
			GameSound.PlaySystemSE( "cancel" );
			// Cleared first so that cancel is not handled again while the list closes.
			opened = false;
			scenario.CloseRequest();
			StartCoroutine( WaitClose() );
		}
	}

	IEnumerator WaitClose()
	{
		while( scenario.isRun() ) yield return null;
		// The instance is cleared only after the list has finished, so isRun stays true until
		// then.
		mine = null;
		Destroy( gameObject );
	}
}
