// Stand-in for Unity's immediate-mode GUI, Profiler and UI raycasting: GUI.Label keeps the labels
// drawn in the frame's OnGUI (the host prints them); EventSystem.RaycastAll hit-tests the UI
// graphics' rectangles; EventSystem.Click clicks a button. Written from the game's calls, not
// Unity's code.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
	public class GUIStyleState
	{
		public Color textColor { get; set; }
	}

	public class GUIStyle
	{
		public int fontSize { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}

	public static class GUI
	{
		static readonly List<string> labels = new List<string>();
		static int frame = -1;
		/// <summary>The labels drawn in the last frame's OnGUI.</summary>
		public static IList<string> Labels { get { return frame >= Time.frameCount - 1 ? labels : new List<string>(); } }

		public static void Label(Rect position, string text, GUIStyle style)
		{
			if (frame != Time.frameCount) { labels.Clear(); frame = Time.frameCount; }
			labels.Add(text);
		}
	}

	public static class Profiler
	{
		public static uint GetMonoUsedSize() { return (uint)System.GC.GetTotalMemory(false); }
	}
}

namespace UnityEngine.EventSystems
{
	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
		public override string ToString() { return "Name: " + gameObject.name; }
	}

	public partial class EventSystem
	{
		/// <summary>
		/// The active graphics that take raycasts under the pointer, topmost first. UI positions
		/// are centred on the screen; a graphic covers its size around its pivot.
		/// </summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			Vector2 p = eventData.position - new Vector2(Screen.width / 2f, Screen.height / 2f);
			foreach (Graphic g in Engine.AllGameObjects().Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<Graphic>()).Reverse())
			{
				if (!g.raycastTarget || !g.isActiveAndEnabled || !Blocks(g.transform)) continue;
				RectTransform rt = g.rectTransform;
				Vector3 s = rt.lossyScale, c = rt.position;
				var rect = new Rect(c.x - rt.pivot.x * rt.sizeDelta.x * s.x, c.y - rt.pivot.y * rt.sizeDelta.y * s.y, rt.sizeDelta.x * s.x, rt.sizeDelta.y * s.y);
				if (!rect.Contains(p)) continue;
				if (g.GetComponents<ICanvasRaycastFilter>().Any(f => !f.IsRaycastLocationValid(eventData.position, null))) continue;
				raycastResults.Add(new RaycastResult { gameObject = g.gameObject });
			}
		}

		/// <summary>
		/// Host hook: a pointer click on the object as the event system sends it: its Button's
		/// onClick, unless the button is off or a CanvasGroup above it blocks raycasts.
		/// </summary>
		public static bool Click(GameObject target)
		{
			Button button = target.GetComponents<Button>().FirstOrDefault();
			if (button == null || !button.isActiveAndEnabled || !button.interactable || !Blocks(target.transform)) return false;
			button.onClick.Invoke();
			return true;
		}

		static bool Blocks(Transform t)
		{
			for (; t != null; t = t.parent)
				if (t.GetComponents<CanvasGroup>().Any(cg => !cg.blocksRaycasts)) return false;
			return true;
		}
	}
}
