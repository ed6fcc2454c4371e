// The scene table: Unity's scenes are not written (DESIGN). Each entry builds only a scene's root
// objects and the scripts that sit on them, plus a serialized value where a script can't run
// without one; everything below a root is a blank placeholder made on first lookup.
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Scenes
{
	public static void Register()
	{
		SceneManager.Register("Install", () =>
		{
			var root = new GameObject("Install");
			// the download screen's turning "loading" mark
			root.transform.Find("main/imgLoading").gameObject.AddComponent<RotObject>().Speed = -180f;
			new GameObject("Main Camera", typeof(Camera), typeof(ScreenAdjust));
		});
	}
}
