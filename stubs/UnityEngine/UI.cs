// Stand-in for Unity's UI: graphics, texts that build their vertices and hand them to vertex effects, images.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
}

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
	}
}

namespace UnityEngine.UI
{
	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public Material material;
		public virtual void SetVerticesDirty() {}
		protected virtual void OnEnable() { SetVerticesDirty(); }
	}

	public class Text : Graphic
	{
		private string _text = "";
		public int fontSize = 14;
		public TextAnchor alignment = TextAnchor.UpperLeft;
		/// <summary>The vertices as the effects on this object left them.</summary>
		public List<UIVertex> vertices { get; private set; } = new List<UIVertex>();

		public string text
		{
			get { return _text; }
			set { if (_text == value) return; _text = value ?? ""; SetVerticesDirty(); }
		}

		/// <summary>One quad per character, newlines included, half the font size wide.</summary>
		public override void SetVerticesDirty()
		{
			// Unity's SetVerticesDirty only marks the graphic for a later rebuild from font
			// glyphs, whereas this stub rebuilds at once with fixed-width quads and hands them
			// straight to the vertex effects.
			List<UIVertex> verts = new List<UIVertex>();
			int line = 0, column = 0;
			foreach (char c in _text)
			{
				float x = column * fontSize * 0.5f, y = -line * fontSize;
				foreach (Vector2 p in new[] { new Vector2(x, y), new Vector2(x + fontSize * 0.5f, y), new Vector2(x + fontSize * 0.5f, y - fontSize), new Vector2(x, y - fontSize) })
					verts.Add(new UIVertex { position = p, color = color });
				if (c == '\n') { line++; column = 0; } else column++;
			}
			foreach (BaseVertexEffect effect in gameObject.components.OfType<BaseVertexEffect>()) effect.ModifyVertices(verts);
			vertices = verts;
		}
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public bool preserveAspect;
	}

	public class RawImage : Graphic
	{
		public Texture texture;
		public Rect uvRect = new Rect(0, 0, 1, 1);
	}

	public abstract class BaseVertexEffect : UIBehaviour
	{
		public Graphic graphic { get { return GetComponent<Graphic>(); } }
		public abstract void ModifyVertices(List<UIVertex> verts);
		protected void OnEnable() { if (graphic != null) graphic.SetVerticesDirty(); }
	}
}
