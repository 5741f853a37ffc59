/*
 * Stand-in for the Unity engine (not the engine itself): the assets and built-in components the
 * game scripts use, as plain holders of their values. Nothing is drawn, simulated or played.
 */
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object { }
	public class Cubemap : Texture { }
	public class AudioClip : Object { }
	public class AnimationCurve { }

	public class RenderTexture : Texture
	{
		public bool isCubemap;

		public RenderTexture(int width, int height, int depth) { }
	}

	public class Mesh : Object
	{
		public Bounds bounds;
	}

	public class Material : Object
	{
		readonly HashSet<string> properties;
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

		/// <summary>A material with the named shader properties.</summary>
		public Material(string name, params string[] properties)
		{
			this.name = name;
			this.properties = new HashSet<string>(properties);
		}

		public Material(Material source)
		{
			name = source.name;
			properties = new HashSet<string>(source.properties);
			textures = new Dictionary<string, Texture>(source.textures);
			colors = new Dictionary<string, Color>(source.colors);
		}

		public bool HasProperty(string propertyName) { return properties.Contains(propertyName); }

		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return textures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
		public Color GetColor(string propertyName)
		{
			Color c;
			return colors.TryGetValue(propertyName, out c) ? c : new Color(1, 1, 1);
		}

		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
	}

	public class Renderer : Component
	{
		Material[] shared = new Material[0];

		public Bounds bounds;
		public bool useLightProbes;

		/// <summary>A copy of the slots; the materials in it are the renderer's own.</summary>
		public Material[] materials
		{
			get { return (Material[])shared.Clone(); }
			set { shared = (Material[])value.Clone(); }
		}

		public Material material
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set
			{
				if (shared.Length == 0) shared = new Material[1];
				shared[0] = value;
			}
		}

		internal override Component Clone()
		{
			Renderer r = (Renderer)base.Clone();
			r.shared = (Material[])shared.Clone();
			return r;
		}
	}

	public class MeshRenderer : Renderer { }

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class Camera : Behaviour
	{
		public int cullingMask = -1;
		public bool useOcclusionCulling = true;
		public float nearClipPlane = 0.3f, farClipPlane = 1000f;

		/// <summary>Nothing is drawn; the render succeeds only into a cube render texture.</summary>
		public bool RenderToCubemap(RenderTexture cubemap, int faceMask)
		{
			return cubemap != null && cubemap.isCubemap;
		}
	}

	public class LensFlare : Behaviour
	{
		public float brightness = 1f;
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
		public float emissionRate = 10f;
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
	}

	public class Collider : Component { }

	public class BoxCollider : Collider
	{
		public bool isTrigger;
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 centerOfMass;
		/// <summary>The forces added so far; nothing moves the body.</summary>
		public Vector3 force;

		public void AddForce(Vector3 f) { force += f; }
	}
}
