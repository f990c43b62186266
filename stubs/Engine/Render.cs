// Stand-in for the engine's rendering and sound (UnityEngine): renderers, materials, lines,
// particles, cameras and audio sources keep their state and draw or sound nothing. A camera
// render reads back as a blank image; EncodeToPNG writes a real PNG.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public class Shader : Object { }

	public class Material : Object
	{
		public Shader shader = new Shader();
		public Material(string contents) { name = "Material"; }
		/// <summary>
		/// Always true and binds nothing here; Unity returns false when the pass should not be
		/// drawn.
		/// </summary>
		public bool SetPass(int pass) => true;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		/// <summary>
		/// Gives the shared material itself here, so a change reaches every renderer that uses it;
		/// Unity's material getter first makes a copy for this renderer.
		/// </summary>
		public Material material { get => sharedMaterial; set => sharedMaterial = value; }
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public List<Vector3> positions = new List<Vector3>();
		public void SetVertexCount(int count)
		{
			while (positions.Count > count) positions.RemoveAt(positions.Count - 1);
			while (positions.Count < count) positions.Add(Vector3.zero);
		}
		public void SetPosition(int index, Vector3 position) => positions[index] = position;
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying;
		public void Play() => isPlaying = true;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public bool orthographic;
		public float orthographicSize = 5;
		public RenderTexture targetTexture;

		public static Camera main
		{
			get
			{
				foreach (GameObject o in Stubs.Engine.Objects)
				{
					Camera c = o.GetComponent<Camera>();
					if (c != null && c.enabled && o.tag == "MainCamera" && o.activeInHierarchy) return c;
				}
				return null;
			}
		}

		public void Render() { }

		// A perspective camera looking down its forward axis; the point is in pixels.
		public Ray ScreenPointToRay(Vector3 position)
		{
			float fHalfHeight = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			float fAspect = (float)Screen.width / Screen.height;
			float fX = (position.x / Screen.width * 2 - 1) * fHalfHeight * fAspect;
			float fY = (position.y / Screen.height * 2 - 1) * fHalfHeight;
			return new Ray(transform.position, transform.rotation * new Vector3(fX, fY, 1));
		}
	}

	public class RenderTexture : Object
	{
		public static RenderTexture active;
		public RenderTexture(int width, int height, int depth) { }
	}

	public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

	public class Texture2D : Object
	{
		public int width { get; private set; }
		public int height { get; private set; }
		byte[] oPixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGB24, false) { }
		/// <summary>
		/// The format is ignored: every texture here holds three bytes per pixel, and EncodeToPNG
		/// always writes an RGB image without alpha.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) => Resize(width, height);

		void Resize(int w, int h)
		{
			width = w;
			height = h;
			oPixels = new byte[w * h * 3];
		}

		// Nothing is drawn, so what is read back is black.
		public void ReadPixels(Rect source, int destX, int destY) => Array.Clear(oPixels, 0, oPixels.Length);

		public byte[] EncodeToPNG()
		{
			MemoryStream oRows = new MemoryStream();
			using (ZLibStream z = new ZLibStream(oRows, CompressionLevel.Optimal, true))
				for (int y = 0; y < height; y++)
				{
					z.WriteByte(0);
					z.Write(oPixels, y * width * 3, width * 3);
				}
			MemoryStream oPng = new MemoryStream();
			oPng.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			byte[] oHeader = new byte[13];
			WriteInt(oHeader, 0, width);
			WriteInt(oHeader, 4, height);
			oHeader[8] = 8;
			oHeader[9] = 2;
			Chunk(oPng, "IHDR", oHeader);
			Chunk(oPng, "IDAT", oRows.ToArray());
			Chunk(oPng, "IEND", new byte[0]);
			return oPng.ToArray();
		}

		// Reads the size of a PNG; the picture itself stays blank.
		public bool LoadImage(byte[] data)
		{
			// Only a PNG header is accepted here; Unity also loads JPG data.
			if (data == null || data.Length < 24 || data[0] != 137 || Encoding.ASCII.GetString(data, 12, 4) != "IHDR") return false;
			Resize(ReadInt(data, 16), ReadInt(data, 20));
			return true;
		}

		static void WriteInt(byte[] b, int i, int v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }
		static int ReadInt(byte[] b, int i) => (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] oHead = new byte[4];
			WriteInt(oHead, 0, data.Length);
			s.Write(oHead);
			byte[] oBody = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type).CopyTo(oBody, 0);
			data.CopyTo(oBody, 4);
			s.Write(oBody);
			WriteInt(oHead, 0, (int)Crc(oBody));
			s.Write(oHead);
		}

		static uint Crc(byte[] data)
		{
			uint c = 0xFFFFFFFF;
			foreach (byte b in data)
			{
				c ^= b;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
			}
			return c ^ 0xFFFFFFFF;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		/// <summary>
		/// The rect and pivot are ignored in this stub.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = "Sprite" };
	}

	public static class GL
	{
		public const int TRIANGLES = 4, QUADS = 7, LINES = 1;
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void MultMatrix(Matrix4x4 m) { }
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Color(Color c) { }
		public static void Vertex3(float x, float y, float z) { }
		public static void Vertex(Vector3 v) { }
	}

	public static class GUI
	{
		public static void Label(Rect position, string text) { }
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, length = (float)lengthSamples / frequency };
	}

	// Keeps what would be heard: playing, volume, pitch; a clip stops at its end unless it loops.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1;
		public float pitch = 1;
		float fTime;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = clip != null; fTime = 0; }
		public void Stop() => isPlaying = false;

		internal void Advance(float dt)
		{
			if (!isPlaying) return;
			fTime += dt * Math.Abs(pitch);
			if (!loop && fTime >= clip.length) isPlaying = false;
		}

		internal override void OnCloned() => isPlaying = false;
	}
}
