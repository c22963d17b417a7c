// Stand-in for Unity's built-in components and assets: camera, renderers, colliders, audio, animation, materials and textures.
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000;
		public static Camera main { get { GameObject go = GameObject.FindGameObjectWithTag("MainCamera"); return go != null ? go.GetComponent<Camera>() : null; } }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public float aspect { get { return (float)pixelWidth / pixelHeight; } }

		/// <summary>Pixels from the bottom left; z is the distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float ty = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			return new Vector3((v.x / (v.z * ty * aspect) + 1) / 2 * pixelWidth, (v.y / (v.z * ty) + 1) / 2 * pixelHeight, v.z);
		}

		public Ray ScreenPointToRay(Vector3 p)
		{
			float ty = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			Vector3 dir = new Vector3((p.x / pixelWidth * 2 - 1) * ty * aspect, (p.y / pixelHeight * 2 - 1) * ty, 1);
			return new Ray(transform.position, transform.rotation * dir);
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] sharedMaterials = new Material[0];
		private Material[] _instances;

		/// <summary>Like Unity, the first use gives this renderer its own copies, named "… (Instance)".</summary>
		public Material[] materials
		{
			get { return _instances ?? (_instances = sharedMaterials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray()); }
			set { sharedMaterials = _instances = value; }
		}
		public Material material
		{
			get { return materials.FirstOrDefault(); }
			set { materials = new[] { value }; }
		}
		/// <summary>No mesh is modelled: an empty box at the object's position.</summary>
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		internal override Component Copy() { Renderer r = (Renderer)base.Copy(); r._instances = null; return r; }
	}

	public class MeshRenderer : Renderer {}

	public class Collider : Component
	{
		public bool enabled = true;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		/// <summary>
		/// The base collider never reports a hit in this stub. In Unity, each collider tests the
		/// ray against its own shape.
		/// </summary>
		public virtual bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { hit = default(RaycastHit); return false; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero, size = Vector3.one;

		private Vector3[] Corners()
		{
			Vector3 e = size * 0.5f;
			return Enumerable.Range(0, 8).Select(i => transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z))).ToArray();
		}

		/// <summary>The world-space box around the rotated and scaled collider.</summary>
		public override Bounds bounds
		{
			get
			{
				Vector3[] c = Corners();
				Vector3 min = new Vector3(c.Min(p => p.x), c.Min(p => p.y), c.Min(p => p.z)), max = new Vector3(c.Max(p => p.x), c.Max(p => p.y), c.Max(p => p.z));
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}

		/// <summary>Slab test in the collider's own space.</summary>
		public override bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = default(RaycastHit);
			Vector3 o = transform.InverseTransformPoint(ray.origin) - center, d = transform.InverseTransformPoint(ray.origin + ray.direction) - center - o;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, es = { size.x / 2, size.y / 2, size.z / 2 };
			for (int i = 0; i < 3; i++)
			{
				if (ds[i] == 0) { if (Math.Abs(os[i]) > es[i]) return false; continue; }
				float a = (-es[i] - os[i]) / ds[i], b = (es[i] - os[i]) / ds[i];
				near = Math.Max(near, Math.Min(a, b));
				far = Math.Min(far, Math.Max(a, b));
			}
			if (near > far || far < 0) return false;
			Vector3 point = transform.TransformPoint(o + d * Math.Max(near, 0) + center);
			hit = new RaycastHit { point = point, distance = (point - ray.origin).magnitude, collider = this };
			return hit.distance <= maxDistance;
		}
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Play only sets the flag here, while Unity's ParticleSystem also emits particles.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		private float _end = -1;
		/// <summary>True from Play until the clip's length has passed.</summary>
		public bool isPlaying { get { return Time.time < _end; } }
		public void Play() { if (clip != null) _end = Time.time + clip.length; }
		public void Stop() { _end = -1; }
		public void Pause() { _end = -1; }
	}

	public class Animation : Behaviour
	{
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Play here always returns true, and isPlaying never turns false again. In Unity, Play
		/// returns false when there is no clip, and playback ends with the clip.
		/// </summary>
		public bool Play() { return isPlaying = true; }
	}

	public class Canvas : Behaviour {}

	public class Shader : Object
	{
		private static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();
		public static Shader Find(string name)
		{
			// Any name gives a shader here, made and kept on first use. Unity's Shader.Find
			// returns null for a shader it does not know.
			if (!_shaders.TryGetValue(name, out Shader s)) _shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) : this(source.shader)
		{
			name = source.name; mainTexture = source.mainTexture; mainTextureOffset = source.mainTextureOffset;
			_values = new Dictionary<string, object>(source._values);
		}
		public void SetColor(string name, Color value) { _values[name] = value; }
		public void SetFloat(string name, float value) { _values[name] = value; }
		public Color GetColor(string name) { return _values.TryGetValue(name, out object v) ? (Color)v : Color.clear; }
		public float GetFloat(string name) { return _values.TryGetValue(name, out object v) ? (float)v : 0; }
	}

	public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	/// <summary>Pixels kept in rows from the bottom up, as in Unity.</summary>
	public class Texture2D : Texture
	{
		private Color32[] _pixels;
		private bool _opaque; // RGB24 keeps no alpha: it reads as 1

		public Texture2D(int width, int height) { Resize(width, height); }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { _opaque = format == TextureFormat.RGB24; }
		private void Resize(int w, int h) { width = w; height = h; _pixels = new Color32[w * h]; }

		public Color32[] GetPixels32() { return (Color32[])_pixels.Clone(); }
		public void SetPixels(Color[] colors) { for (int i = 0; i < _pixels.Length; i++) SetPixel(i % width, i / width, colors[i]); }
		public void SetPixel(int x, int y, Color c)
		{
			if (_opaque) c.a = 1;
			// A pixel outside the texture is dropped here, while Unity clamps or repeats the
			// coordinate by the texture's wrap mode.
			if (x >= 0 && y >= 0 && x < width && y < height) _pixels[y * width + x] = c;
		}
		/// <summary>Coordinates outside the texture wrap around.</summary>
		public Color GetPixel(int x, int y) { return _pixels[(int)Mathf.Repeat(y, height) * width + (int)Mathf.Repeat(x, width)]; }
		/// <summary>
		/// Apply does nothing here; in Unity it uploads the changed pixels to the GPU.
		/// </summary>
		public void Apply() {}
		public void Apply(bool updateMipmaps) {}

		/// <summary>Copies a part of the screen picture, the camera's picture that the host gives.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(destX + x, destY + y, Screen.Pixel((int)source.x + x, (int)source.y + y));
		}

		public bool LoadImage(byte[] data)
		{
			using (SKCodec codec = SKCodec.Create(new SKMemoryStream(data)))
			using (SKBitmap bmp = codec == null ? null : SKBitmap.Decode(codec))
			{
				if (bmp == null) return false;
				Resize(bmp.Width, bmp.Height);
				SKColor[] px = bmp.Pixels;
				for (int i = 0; i < px.Length; i++)
					_pixels[(height - 1 - i / width) * width + i % width] = new Color32(px[i].Red, px[i].Green, px[i].Blue, px[i].Alpha);
			}
			return true;
		}

		/// <summary>JPEG through SkiaSharp, rows top-down in the file.</summary>
		public byte[] EncodeToJPG(int quality = 75)
		{
			using (SKBitmap bmp = new SKBitmap(width, height, SKColorType.Rgba8888, SKAlphaType.Unpremul))
			{
				bmp.Pixels = Enumerable.Range(0, _pixels.Length).Select(i => { Color32 c = _pixels[(height - 1 - i / width) * width + i % width]; return new SKColor(c.r, c.g, c.b, 255); }).ToArray();
				using (SKData d = bmp.Encode(SKEncodedImageFormat.Jpeg, quality)) return d.ToArray();
			}
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		/// <summary>
		/// The rect and pivot are ignored here, while a Unity sprite uses them to pick and place a
		/// part of the texture.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture }; }
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
	}

	/// <summary>The screen shows the camera's picture, black until the host gives one.</summary>
	public static class Screen
	{
		private static Color32[] _picture = new Color32[640 * 480];
		public static int width { get; private set; } = 640;
		public static int height { get; private set; } = 480;

		/// <summary>Sets the camera's picture, rows from the bottom up; the screen takes its size.</summary>
		public static void SetPicture(int w, int h, Color32[] pixels)
		{
			width = w; height = h;
			_picture = pixels ?? Enumerable.Repeat(new Color32(0, 0, 0, 255), w * h).ToArray();
		}
		internal static Color32 Pixel(int x, int y) { return x < 0 || y < 0 || x >= width || y >= height ? default(Color32) : _picture[y * width + x]; }
	}
}
