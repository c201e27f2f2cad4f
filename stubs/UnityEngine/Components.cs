// Stand-in for the Unity engine's built-in components and assets: renderers, materials, audio, animation, camera and box physics. Nothing is drawn or heard.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Texture : Object { }
	public class Sprite : Object { }
	public class AudioClip : Object { }
	public class RuntimeAnimatorController : Object { }

	public class Shader : Object
	{
		/// <summary>
		/// Unity's Shader.Find gives null for a name it has no shader for, but this stub always
		/// returns a new Shader that carries the name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Shader shader;
		public Texture mainTexture;
		public Vector2 mainTextureScale = new Vector2(1, 1);
		public Vector2 mainTextureOffset;
		public Material(Shader shader) { this.shader = shader; }
		/// <summary>
		/// The property name is ignored and mainTextureOffset always changes, unlike Unity, which
		/// sets the offset of the named texture property.
		/// </summary>
		public void SetTextureOffset(string propertyName, Vector2 offset) { mainTextureOffset = offset; }
	}

	public class Renderer : Component
	{
		public Material[] sharedMaterials = new Material[0];
		public Material material
		{
			// This gives the shared material itself, whereas Unity's getter first makes a copy of
			// it for this renderer and returns that copy.
			get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
			set { sharedMaterials = new[] { value }; }
		}
	}
	public class MeshRenderer : Renderer { }
	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[2];
		public Color startColor = Color.white, endColor = Color.white;
		public void SetVertexCount(int count) { System.Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool playOnAwake = true;
		public void Play() { }
		public void Stop() { }
		public void PlayOneShot(AudioClip clip) { }
	}

	public struct AnimatorStateInfo
	{
		internal string state;
		/// <summary>
		/// Any state that was played lasts 1 second here, while Unity gives the played state's real
		/// length.
		/// </summary>
		public float length { get { return state == null ? 0 : 1; } }
	}

	/// <summary>Plays nothing: it keeps the controller and the state last played.</summary>
	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1;
		public string state;
		public void Play(string stateName) { state = stateName; }
		public void Play(string stateName, int layer) { state = stateName; }
		public void Play(string stateName, int layer, float normalizedTime) { state = stateName; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return new AnimatorStateInfo { state = state }; }
	}

	public class ParticleSystem : Component
	{
		public void Emit(int count) { }
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		public static Camera main
		{
			get
			{
				var cams = Engine.SceneObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).Where(c => c != null && c.enabled).ToList();
				// With no enabled camera tagged MainCamera, this falls back to any enabled camera,
				// where Unity gives null.
				return cams.FirstOrDefault(c => c.tag == "MainCamera") ?? cams.FirstOrDefault();
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			var c = transform.position;
			return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect, c.y + (p.y / Screen.height - 0.5f) * 2 * orthographicSize, c.z + p.z);
		}

		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(p), transform.forward); }
	}

	public enum ForceMode { Force, Impulse }

	/// <summary>Keeps its settings and the forces it is given; nothing moves it.</summary>
	public class Rigidbody : Component
	{
		public bool isKinematic;
		public readonly List<Vector3> forces = new List<Vector3>();
		public void AddForce(Vector3 force) { forces.Add(force); }
		public void AddExplosionForce(float force, Vector3 position, float radius, float upwards, ForceMode mode)
		{
			var d = transform.localPosition - position;
			forces.Add(d.normalized * force * Mathf.Clamp01(1 - d.magnitude / radius));
		}
	}

	/// <summary>A box of the given size, centred on its object's position.</summary>
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Vector3 size = Vector3.one;
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 size = new Vector2(1, 1);
	}

	public static class Physics
	{
		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			return Engine.SceneObjects().Where(g => g.Live && Vector3.Distance(g.transform.position, position) <= radius)
				.SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled).ToArray();
		}

		/// <summary>The nearest enabled box Collider, not a trigger, that the ray meets within maxDistance.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = new RaycastHit();
			float nearest = maxDistance;
			foreach (var c in Engine.SceneObjects().Where(g => g.Live).SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled && !c.isTrigger))
			{
				float t = Enter(ray, c.transform.position, c.size);
				if (t >= 0 && t <= nearest) { nearest = t; hit.collider = c; }
			}
			return hit.collider != null;
		}

		// How far along the ray it enters the box (0 from inside), or -1 where it misses.
		static float Enter(Ray ray, Vector3 centre, Vector3 size)
		{
			float[] o = { ray.origin.x - centre.x, ray.origin.y - centre.y, ray.origin.z - centre.z };
			float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] h = { size.x / 2, size.y / 2, size.z / 2 };
			float near = 0, far = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				if (d[i] == 0) { if (o[i] < -h[i] || o[i] > h[i]) return -1; continue; }
				float a = (-h[i] - o[i]) / d[i], b = (h[i] - o[i]) / d[i];
				near = System.Math.Max(near, System.Math.Min(a, b));
				far = System.Math.Min(far, System.Math.Max(a, b));
			}
			return near <= far ? near : -1;
		}
	}
}
