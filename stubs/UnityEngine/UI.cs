// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems, CanvasGroup, Material):
// components that keep the state the game sets; nothing is drawn. Not Unity's code.
using System;

namespace UnityEngine
{
	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Material : Object
	{
		public Color color { get; set; } = Color.white;
		public Material(Material source) { if (source != null) { name = source.name; color = source.color; } }
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
	using UnityEngine.EventSystems;

	public class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public virtual Material material { get; set; }
		public bool raycastTarget { get; set; } = true;
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}

	public class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		public virtual string text { get; set; } = "";
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
	}

	public class Button : Selectable { }
}

namespace UnityEngine.Events
{
	/// <summary>Unity's event namespace; the game imports it but calls nothing in it yet.</summary>
	public delegate void UnityAction();
}
