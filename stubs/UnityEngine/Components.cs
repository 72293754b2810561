// Stand-in for the game engine's built-in components: an orthographic camera, sound, animation,
// particles, renderers, materials and textures (they keep what is set on them; nothing plays or
// draws), 3D colliders with raycasts, and 2D rigid bodies and box colliders stepped by Physics2D.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 15f;
		public static Camera main
		{
			get { return GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>(); }
		}
		float UnitsPerPixel { get { return orthographicSize * 2f / Screen.height; } }
		/// <summary>
		/// Maps points as an orthographic camera with no rotation, whatever the camera's settings;
		/// Unity's uses the camera's own projection and transform.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 p = transform.position;
			return new Vector3(p.x + (position.x - Screen.width / 2f) * UnitsPerPixel, p.y + (position.y - Screen.height / 2f) * UnitsPerPixel, p.z + position.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = transform.position;
			return new Vector3((position.x - p.x) / UnitsPerPixel + Screen.width / 2f, (position.y - p.y) / UnitsPerPixel + Screen.height / 2f, position.z - p.z);
		}
		public Ray ScreenPointToRay(Vector3 position)
		{
			// The ray always points along world forward from the camera's depth, unlike Unity,
			// whose ray follows the camera's rotation and projection.
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0)), Vector3.forward);
		}
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public float pitch = 1f;
		bool playing;
		/// <summary>Clips are blank: only a looping clip keeps playing.</summary>
		public bool isPlaying { get { return playing && loop; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
		public void PlayOneShot(AudioClip clip) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
	}

	public static class AudioListener
	{
		public static float volume = 1f;
	}

	public enum AnimatorCullingMode { AlwaysAnimate, BasedOnRenderers }

	public struct AnimatorStateInfo
	{
		public float normalizedTime { get; internal set; }
		public int nameHash { get; internal set; }
	}

	public class Animator : Behaviour
	{
		public float speed = 1f;
		public AnimatorCullingMode cullingMode;
		AnimatorStateInfo state;
		/// <summary>
		/// layerIndex is ignored, and normalizedTime keeps the value last given to Play; in Unity
		/// it advances as the state plays.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return state; }
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			state = new AnimatorStateInfo { nameHash = stateNameHash, normalizedTime = normalizedTime };
		}
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader here, even one that exists nowhere; Unity returns null for a
		/// shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Shader shader;
	}

	/// <summary>A component that knows the size of what it shows, in local units (text meshes).</summary>
	internal interface IBoundsSource
	{
		Bounds LocalBounds { get; }
	}

	public class Renderer : Behaviour
	{
		public Material sharedMaterial = new Material();
		public string sortingLayerName = "Default";
		internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }

		public Bounds bounds
		{
			// The size is scaled but not rotated, so a rotated object keeps its unrotated box,
			// while Unity's bounds enclose the rotated renderer; with no bounds source the box has
			// zero size at the object's position.
			get
			{
				var source = gameObject.components.OfType<IBoundsSource>().FirstOrDefault();
				Bounds local = source?.LocalBounds ?? new Bounds(Vector3.zero, Vector3.zero);
				return new Bounds(transform.TransformPoint(local.center), Abs(Vector3.Scale(local.size, transform.lossyScale)));
			}
		}
	}
	public class MeshRenderer : Renderer { }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public enum TextureFormat { RGB24, RGBA32 }

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { texture = texture, rect = rect };
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
		public Sprite sprite;
	}

	public class TextMesh : Component
	{
		public string text;
	}

	public class GUIText : Behaviour
	{
		public string text;
	}

	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
		}

		List<Particle> particles = new List<Particle>();
		public bool enableEmission = true;
		public int particleCount { get { return particles.Count; } }
		public void Play() { }
		public void Stop() { }
		public void Clear() { particles.Clear(); }
		/// <summary>
		/// Emitted particles stay at the emitter's position with zero velocity and never move or
		/// expire, while Unity's particles move at their start speed and die at the end of their
		/// lifetime.
		/// </summary>
		public void Emit(int count) { for (int i = 0; i < count; i++) particles.Add(new Particle { position = transform.position }); }
		public int GetParticles(Particle[] into)
		{
			int n = Math.Min(into.Length, particles.Count);
			particles.CopyTo(0, into, 0, n);
			return n;
		}
		public void SetParticles(Particle[] from, int size) { particles = from.Take(size).ToList(); }
	}

	// ---- 3D colliders and raycasts ----

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
	}

	public abstract class Collider : Behaviour
	{
		public Vector3 center;
		public abstract Bounds bounds { get; }
		internal abstract bool Hit(Ray ray, out float distance);

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = default(RaycastHit);
			if (!enabled || !gameObject.activeInHierarchy || !Hit(ray, out float d) || d > distance) return false;
			hitInfo = new RaycastHit { collider = this, point = ray.GetPoint(d), distance = d };
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public override Bounds bounds
		{
			get { return new Bounds(transform.TransformPoint(center), Renderer.Abs(Vector3.Scale(size, transform.lossyScale))); }
		}
		/// <summary>
		/// The ray is tested against the axis-aligned bounds, so the collider's rotation is
		/// ignored; Unity tests the box in its rotated orientation.
		/// </summary>
		internal override bool Hit(Ray ray, out float distance)
		{
			Bounds b = bounds;
			double tmin = double.NegativeInfinity, tmax = double.PositiveInfinity;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] lo = { b.min.x, b.min.y, b.min.z }, hi = { b.max.x, b.max.y, b.max.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9) { if (o[i] < lo[i] || o[i] > hi[i]) { distance = 0; return false; } continue; }
				double t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
			}
			distance = (float)Math.Max(0, tmin);
			return tmax >= tmin && tmax >= 0;
		}
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
				return new Bounds(transform.TransformPoint(center), new Vector3(2 * r, 2 * r, 2 * r));
			}
		}
		internal override bool Hit(Ray ray, out float distance)
		{
			Bounds b = bounds;
			float r = b.extents.x;
			Vector3 oc = ray.origin - b.center;
			float bq = Vector3.Dot(oc, ray.direction), c = Vector3.Dot(oc, oc) - r * r, disc = bq * bq - c;
			distance = 0;
			if (disc < 0) return false;
			float t = -bq - (float)Math.Sqrt(disc);
			if (t < 0) t = -bq + (float)Math.Sqrt(disc);
			distance = Math.Max(0, t);
			return t >= 0;
		}
	}

	public static class LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Ground", "CountrySelector" };
		public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
	}

	public static class Physics
	{
		/// <summary>
		/// With no mask every layer is tested, Ignore Raycast included; Unity's default mask leaves
		/// that layer out.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, -1); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			bool any = false;
			foreach (var c in Engine.ActiveComponents().OfType<Collider>().Where(c => (layerMask & 1 << c.gameObject.layer) != 0))
				if (c.Raycast(ray, out RaycastHit h, distance) && (!any || h.distance < hitInfo.distance)) { hitInfo = h; any = true; }
			return any;
		}
	}

	// ---- 2D physics ----

	public enum ForceMode2D { Force, Impulse }

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float drag;
		public float gravityScale = 1f;
		public float mass = 1f;
		public bool isKinematic;
		internal Vector2 force;
		public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }
		public void AddForce(Vector2 force, ForceMode2D mode)
		{
			if (mode == ForceMode2D.Impulse) velocity += force / mass;
			else this.force += force;
		}
	}

	public class BoxCollider2D : Behaviour
	{
		public Vector2 center;
		public Vector2 size = new Vector2(1, 1);
		internal Bounds WorldBounds
		{
			get { return new Bounds(transform.TransformPoint(center), Renderer.Abs(Vector3.Scale(size, transform.lossyScale))); }
		}
	}

	public struct RaycastHit2D
	{
		public BoxCollider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0, -9.81f);

		/// <summary>A line from start to end against the 2D box colliders on the mask's layers.</summary>
		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
		{
			// Boxes without a Rigidbody2D come first, then the rest in scene order, and the first
			// box the line crosses is returned, not the nearest one along the line as in Unity.
			foreach (var box in Statics().Concat(Engine.ActiveComponents().OfType<BoxCollider2D>()).Distinct())
			{
				if (!box.enabled || (layerMask & 1 << box.gameObject.layer) == 0) continue;
				Bounds b = box.WorldBounds;
				double t0 = 0, t1 = 1;
				Vector2 d = end - start;
				if (Clip(-d.x, start.x - b.min.x, ref t0, ref t1) && Clip(d.x, b.max.x - start.x, ref t0, ref t1)
					&& Clip(-d.y, start.y - b.min.y, ref t0, ref t1) && Clip(d.y, b.max.y - start.y, ref t0, ref t1))
					return new RaycastHit2D { collider = box, point = start + d * (float)t0 };
			}
			return default(RaycastHit2D);
		}
		static bool Clip(double p, double q, ref double t0, ref double t1)
		{
			if (Math.Abs(p) < 1e-12) return q >= 0;
			double r = q / p;
			if (p < 0) { if (r > t1) return false; if (r > t0) t0 = r; }
			else { if (r < t0) return false; if (r < t1) t1 = r; }
			return true;
		}

		static IEnumerable<BoxCollider2D> Statics()
		{
			return Engine.ActiveComponents().OfType<BoxCollider2D>().Where(b => b.enabled && b.gameObject.GetComponent<Rigidbody2D>() == null);
		}

		/// <summary>One fixed step: gravity, forces, drag, motion; a body with a box collider stops on static boxes below it.</summary>
		internal static void Step(float dt)
		{
			var statics = Statics().ToList();
			foreach (var body in Engine.ActiveComponents().OfType<Rigidbody2D>().ToList())
			{
				if (body.isKinematic) { body.force = Vector2.zero; continue; }
				body.velocity += (gravity * body.gravityScale + body.force / body.mass) * dt;
				body.velocity *= 1f / (1f + dt * body.drag);
				body.force = Vector2.zero;
				var box = body.GetComponent<BoxCollider2D>();
				float bottomBefore = box != null ? box.WorldBounds.min.y : 0;
				body.transform.position += (Vector3)(body.velocity * dt);
				if (box == null || !box.enabled || body.velocity.y > 0) continue;
				Bounds b = box.WorldBounds;
				foreach (var ground in statics)
				{
					Bounds g = ground.WorldBounds;
					if (b.max.x <= g.min.x || b.min.x >= g.max.x || b.min.y >= g.max.y || bottomBefore < g.max.y - 1e-3f) continue;
					body.transform.position += new Vector3(0, g.max.y - b.min.y, 0);
					body.velocity = new Vector2(body.velocity.x, 0);
					break;
				}
			}
		}
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width; this.height = height; this.format = format;
			pixels = Enumerable.Repeat(new Color(0, 0, 0, 1), width * height).ToArray();
		}

		public Color[] GetPixels(int miplevel) { return (Color[])pixels.Clone(); }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			var block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++) block[j * blockWidth + i] = pixels[(y + j) * width + x + i];
			return block;
		}
		public void SetPixels(Color[] colors, int miplevel) { pixels = (Color[])colors.Clone(); }
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++) pixels[(y + j) * width + x + i] = colors[j * blockWidth + i];
		}
		public Color GetPixelBilinear(float u, float v)
		{
			// u and v are clamped to 0..1, whereas Unity applies the texture's wrap mode.
			float fx = Mathf.Clamp01(u) * (width - 1), fy = Mathf.Clamp01(v) * (height - 1);
			int x0 = (int)fx, y0 = (int)fy, x1 = Math.Min(x0 + 1, width - 1), y1 = Math.Min(y0 + 1, height - 1);
			Color top = Color.Lerp(pixels[y0 * width + x0], pixels[y0 * width + x1], fx - x0);
			Color bottom = Color.Lerp(pixels[y1 * width + x0], pixels[y1 * width + x1], fx - x0);
			return Color.Lerp(top, bottom, fy - y0);
		}
		/// <summary>Reads the screen: nothing is drawn here, so the area reads black.</summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			int w = Math.Min((int)source.width, width - destX), h = Math.Min((int)source.height, height - destY);
			SetPixels(destX, destY, w, h, Enumerable.Repeat(new Color(0, 0, 0, 1), w * h).ToArray());
		}
		public void Apply() { }

		/// <summary>A real PNG of the pixels (8-bit RGB or RGBA, rows bottom-up as the engine keeps them).</summary>
		public byte[] EncodeToPNG()
		{
			int channels = format == TextureFormat.RGBA32 ? 4 : 3;
			var raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++)
				{
					Color c = pixels[y * width + x];
					raw.WriteByte(Byte(c.r)); raw.WriteByte(Byte(c.g)); raw.WriteByte(Byte(c.b));
					if (channels == 4) raw.WriteByte(Byte(c.a));
				}
			}
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var header = new MemoryStream();
			WriteInt(header, width); WriteInt(header, height);
			header.Write(new byte[] { 8, (byte)(channels == 4 ? 6 : 2), 0, 0, 0 });
			Chunk(png, "IHDR", header.ToArray());
			var packed = new MemoryStream();
			using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) z.Write(raw.ToArray());
			Chunk(png, "IDAT", packed.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static byte Byte(float v) { return (byte)Math.Round(Mathf.Clamp01(v) * 255); }
		static void WriteInt(Stream s, int v) { s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }); }
		static void Chunk(Stream s, string type, byte[] data)
		{
			WriteInt(s, data.Length);
			byte[] body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			s.Write(body);
			uint crc = 0xffffffff;
			foreach (byte b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ crc >> 1 : crc >> 1;
			}
			WriteInt(s, (int)~crc);
		}

		/// <summary>Reads a PNG (8-bit RGB or RGBA, not interlaced) into the texture; false for anything else.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 33 || data[1] != 'P') return false;
			int pos = 8, w = 0, h = 0, channels = 0;
			var idat = new MemoryStream();
			while (pos + 8 <= data.Length)
			{
				int len = data[pos] << 24 | data[pos + 1] << 16 | data[pos + 2] << 8 | data[pos + 3];
				string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
				if (type == "IHDR")
				{
					w = data[pos + 8] << 24 | data[pos + 9] << 16 | data[pos + 10] << 8 | data[pos + 11];
					h = data[pos + 12] << 24 | data[pos + 13] << 16 | data[pos + 14] << 8 | data[pos + 15];
					channels = data[pos + 17] == 6 ? 4 : data[pos + 17] == 2 ? 3 : 0;
					if (data[pos + 16] != 8 || channels == 0 || data[pos + 20] != 0) return false;
				}
				if (type == "IDAT") idat.Write(data, pos + 8, len);
				pos += 12 + len;
			}
			var raw = new MemoryStream();
			using (var z = new ZLibStream(new MemoryStream(idat.ToArray()), CompressionMode.Decompress)) z.CopyTo(raw);
			byte[] r = raw.ToArray();
			int stride = w * channels;
			var prev = new byte[stride];
			var result = new Color[w * h];
			for (int y = 0; y < h; y++)
			{
				int filter = r[y * (stride + 1)];
				var line = new byte[stride];
				Array.Copy(r, y * (stride + 1) + 1, line, 0, stride);
				for (int i = 0; i < stride; i++)
				{
					int a = i >= channels ? line[i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
					int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
					int add = filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2 : filter == 4 ? (pa <= pb && pa <= pc ? a : pb <= pc ? b : c) : 0;
					line[i] = (byte)(line[i] + add);
				}
				for (int x = 0; x < w; x++)
					result[(h - 1 - y) * w + x] = new Color(line[x * channels] / 255f, line[x * channels + 1] / 255f, line[x * channels + 2] / 255f,
						channels == 4 ? line[x * channels + 3] / 255f : 1f);
				prev = line;
			}
			width = w; height = h; pixels = result;
			return true;
		}
	}
}
