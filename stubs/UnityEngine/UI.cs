// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems, CanvasGroup, Material):
// components that keep the state the game sets; nothing is drawn. Not Unity's code.
using System;
using System.Linq;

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
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return new Sprite { texture = texture, rect = rect }; }
	}

	public class Font : Object { }

	public class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
	}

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
		public Texture mainTexture { get; set; }
		public Material(Material source) { if (source != null) { name = source.name; color = source.color; } }
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }
	/// <summary>Lets 2D colliders take pointer input while enabled.</summary>
	public class Physics2DRaycaster : UIBehaviour { }

	public class PointerEventData
	{
		public PointerEventData(EventSystem eventSystem) { }
		public Vector2 position { get; set; }
	}

	public partial class EventSystem : UIBehaviour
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

	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public virtual Material material { get; set; }
		public bool raycastTarget { get; set; } = true;
		public RectTransform rectTransform { get { return (RectTransform)transform; } }

		bool verticesDirty;
		Color drawnColor;
		Rect drawnRect;
		System.Collections.Generic.List<UIVertex> drawn;
		/// <summary>Marks the mesh for a rebuild before it is next drawn.</summary>
		public void SetVerticesDirty() { verticesDirty = true; }
		/// <summary>
		/// Host hook: the triangles' vertices as drawn now (VertexHelper.Draw in MeshEffect.cs), built
		/// again when read after SetVerticesDirty or a change of colour or rect, as Unity rebuilds them.
		/// </summary>
		public System.Collections.Generic.List<UIVertex> drawnVertices
		{
			get
			{
				if (drawn == null || verticesDirty || drawnColor != color || !drawnRect.Equals(rectTransform.rect))
				{
					verticesDirty = false; drawnColor = color; drawnRect = rectTransform.rect;
					drawn = VertexHelper.Draw(this);
				}
				return drawn;
			}
		}
	}

	public abstract class MaskableGraphic : Graphic { }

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
		public enum Transition { None, ColorTint, SpriteSwap, Animation }
		public bool interactable { get; set; } = true;
		public Transition transition { get; set; } = Transition.ColorTint;
		Graphic targetGraphic_;
		/// <summary>As when the component is added in the editor: the object's own graphic (an Image on a placeholder).</summary>
		public Graphic targetGraphic
		{
			get { return targetGraphic_ ?? (targetGraphic_ = GetComponents<Graphic>().FirstOrDefault() ?? GetComponent<Image>()); }
			set { targetGraphic_ = value; }
		}
	}

	public class Button : Selectable
	{
		public SpriteState spriteState { get; set; }
		/// <summary>Called on a click (host: EventSystem.Click).</summary>
		public Events.UnityEvent onClick { get; set; } = new Events.UnityEvent();
	}

	public struct SpriteState
	{
		public Sprite highlightedSprite { get; set; }
		public Sprite pressedSprite { get; set; }
		public Sprite disabledSprite { get; set; }
	}

	/// <summary>Lets the canvas take pointer input while enabled.</summary>
	public class GraphicRaycaster : Behaviour { }
}

namespace UnityEngine.Events
{
	using System.Collections.Generic;

	public delegate void UnityAction();

	/// <summary>
	/// The calls a scene or prefab wires to an event. A copy made by Instantiate points the calls on
	/// objects inside the copied hierarchy at their copies, as Unity's persistent listeners do.
	/// </summary>
	public class UnityEvent
	{
		readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void Invoke() { foreach (UnityAction call in calls.ToArray()) call(); }

		internal UnityEvent Copy(Dictionary<Object, Object> map)
		{
			var copy = new UnityEvent();
			foreach (UnityAction call in calls)
				copy.calls.Add(call.Target is Object o && map.TryGetValue(o, out Object n) ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), n, call.Method) : call);
			return copy;
		}
	}
}
