/*
 * Stand-in for Unity's assets and media components: Sprite and Texture2D (a PNG file's name and
 * pixel size), AudioClip and AudioSource, ParticleSystem, LineRenderer, MeshRenderer and Material,
 * Collider. They hold their state; nothing is drawn or played.
 */
using System.IO;

namespace UnityEngine
{
	public class Texture2D : Object
	{
		public Texture2D(int width, int height) { }
	}

	public sealed class Sprite : Object
	{
		public Rect textureRect { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { textureRect = rect }; }

		/// <summary>Reads the size from the PNG header: width and height are big-endian at bytes 16 and 20.</summary>
		internal static Sprite FromPng(string file)
		{
			byte[] b = File.ReadAllBytes(file);
			int w = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], h = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23];
			Sprite s = Create(new Texture2D(w, h), new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f));
			s.name = Path.GetFileNameWithoutExtension(file);
			return s;
		}
	}

	public sealed class AudioClip : Object
	{
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name };
		}
	}

	public class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] float m_Volume = 1;
		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip) { }
	}

	public sealed class ParticleSystem : Component
	{
		[SerializeField] Color m_StartColor = Color.white;
		public Color startColor { get { return m_StartColor; } set { m_StartColor = value; } }
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class Material : Object
	{
		public Material(string contents) { name = contents; }
	}

	public class Renderer : Component
	{
		[SerializeField] Material m_Material;
		public Material material { get { return m_Material; } set { m_Material = value; } }
	}

	public class MeshRenderer : Renderer { }

	public sealed class LineRenderer : Renderer
	{
		[SerializeField] Vector3[] m_Positions = new Vector3[0];
		[SerializeField] Color m_StartColor = Color.white, m_EndColor = Color.white;
		public void SetVertexCount(int count) { System.Array.Resize(ref m_Positions, count); }
		public void SetPositions(Vector3[] positions) { System.Array.Copy(positions, m_Positions, System.Math.Min(positions.Length, m_Positions.Length)); }
		public void SetColors(Color start, Color end) { m_StartColor = start; m_EndColor = end; }
	}

	public class Collider : Component { }

	public sealed class BoxCollider : Collider { }
}
