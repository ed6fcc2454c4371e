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

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; internal set; }
		public Rect rect { get; internal set; }
	}

	public class Font : Object { }

	public class Canvas : Behaviour { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public Material material { get; set; }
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

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; private set; }
		public GameObject currentSelectedGameObject { get; private set; }
		public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
		void OnEnable() { current = this; }
	}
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
		public Font font { get; set; }
		public int fontSize { get; set; } = 14;
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
		public void SetNativeSize() { if (sprite != null) rectTransform.sizeDelta = sprite.rect.size; }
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
