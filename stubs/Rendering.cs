// Stand-in for the Unity engine (UnityEngine): plain working replacement written for this project, not Unity's code.
// Nothing is drawn: renderers, cameras, canvases and particle systems keep their settings and answer
// the geometry questions the scripts ask.
using System;

namespace UnityEngine
{
	public class Material : Object
	{
		public Material(string name)
		{
			this.name = name;
		}

		internal Material()
		{
		}
	}

	public class Sprite : Object
	{
	}

	public class Font : Object
	{
	}

	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material m_Material;
		[SerializeField] string m_SortingLayerName = "Default";
		[SerializeField] int m_SortingOrder;

		public bool enabled {
			get => m_Enabled;
			set => m_Enabled = value;
		}

		// Centred on the transform; empty here, sized by SpriteRenderer.
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

		public Material sharedMaterial {
			get => m_Material;
			set => m_Material = value;
		}

		public string sortingLayerName {
			get => m_SortingLayerName;
			set => m_SortingLayerName = value ?? "Default";
		}

		public int sortingOrder {
			get => m_SortingOrder;
			set => m_SortingOrder = value;
		}
	}

	public class SpriteRenderer : Renderer
	{
		internal static readonly Material defaultMaterial = new Material("Sprites-Default");

		[SerializeField] Sprite m_Sprite;
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] bool m_FlipX;

		public SpriteRenderer()
		{
			sharedMaterial = defaultMaterial;
		}

		public Sprite sprite {
			get => m_Sprite;
			set => m_Sprite = value;
		}

		public Color color {
			get => m_Color;
			set => m_Color = value;
		}

		public bool flipX {
			get => m_FlipX;
			set => m_FlipX = value;
		}

		// A sprite is taken as 1×1 units, scaled by the transform's lossy scale; no sprite, no size.
		public override Bounds bounds {
			get {
				if (m_Sprite == null) {
					return new Bounds(transform.position, Vector3.zero);
				}
				var s = Vector3.Abs(transform.lossyScale);
				return new Bounds(transform.position, new Vector3(s.x, s.y, 0));
			}
		}
	}

	public class TrailRenderer : Renderer
	{
	}

	public enum TransparencySortMode
	{
		Orthographic
	}

	// A camera looking down +z from its transform's position onto a 1920×1080 pixel screen: a
	// perspective one (vertical fieldOfView) or, when the host sets orthographic, an orthographic one
	// (half the view's height: 5 units). The point conversions are exact inverses.
	public class Camera : Behaviour
	{
		[SerializeField] float m_Aspect = Screen.width / Screen.height;
		[SerializeField] float m_FieldOfView = 60;
		[SerializeField] int m_CullingMask = -1;
		[SerializeField] TransparencySortMode m_TransparencySortMode;
		[SerializeField] bool m_Orthographic;
		[SerializeField] float m_OrthographicSize = 5;

		public float aspect {
			get => m_Aspect;
			set => m_Aspect = value;
		}

		public float fieldOfView {
			get => m_FieldOfView;
			set => m_FieldOfView = value;
		}

		public int cullingMask {
			get => m_CullingMask;
			set => m_CullingMask = value;
		}

		public TransparencySortMode transparencySortMode {
			get => m_TransparencySortMode;
			set => m_TransparencySortMode = value;
		}

		// Host settings (Unity's members of the same name).
		public bool orthographic {
			get => m_Orthographic;
			set => m_Orthographic = value;
		}

		// Half the view's height at distance d in front of the camera.
		double HalfHeight(double d)
		{
			return m_Orthographic ? m_OrthographicSize : d * Math.Tan(m_FieldOfView * Math.PI / 360.0);
		}

		// v.x, v.y in 0..1 across the view; v.z = distance in front of the camera.
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			var p = transform.position;
			double hh = HalfHeight(position.z);
			double hw = hh * m_Aspect;
			return new Vector3((float)(p.x + (position.x - 0.5) * 2 * hw), (float)(p.y + (position.y - 0.5) * 2 * hh), p.z + position.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			var p = transform.position;
			double d = position.z - p.z;
			double hh = HalfHeight(d);
			if (Math.Abs(hh) < 1e-9) {
				return new Vector3(0.5f, 0.5f, (float)d);
			}
			double hw = hh * m_Aspect;
			return new Vector3((float)(0.5 + (position.x - p.x) / (2 * hw)), (float)(0.5 + (position.y - p.y) / (2 * hh)), (float)d);
		}

		// Screen pixels, z = distance in front of the camera.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			var v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
	}

	public class Canvas : Behaviour
	{
		public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
	}

	public class CanvasGroup : Behaviour
	{
		[SerializeField] float m_Alpha = 1;
		[SerializeField] bool m_Interactable = true;
		[SerializeField] bool m_BlocksRaycasts = true;

		// Kept within 0..1.
		public float alpha {
			get => m_Alpha;
			set => m_Alpha = Mathf.Clamp(value, 0, 1);
		}

		public bool interactable {
			get => m_Interactable;
			set => m_Interactable = value;
		}

		public bool blocksRaycasts {
			get => m_BlocksRaycasts;
			set => m_BlocksRaycasts = value;
		}
	}

	public enum TextAnchor
	{
		LowerCenter
	}

	// Play sets isPlaying, Stop clears it; no particles.
	public class ParticleSystem : Component
	{
		[SerializeField] MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
		bool playing;

		public bool isPlaying => playing;

		public MainModule main => new MainModule(this);

		public void Play()
		{
			playing = true;
		}

		public void Stop()
		{
			playing = false;
		}

		// Writes through to its particle system, as Unity's module does.
		public struct MainModule
		{
			readonly ParticleSystem system;

			internal MainModule(ParticleSystem system)
			{
				this.system = system;
			}

			public MinMaxGradient startColor {
				get => system.m_StartColor;
				set => system.m_StartColor = value;
			}
		}

		public struct MinMaxGradient
		{
			Color min;
			Color max;

			public MinMaxGradient(Color min, Color max)
			{
				this.min = min;
				this.max = max;
			}

			internal MinMaxGradient(Color color)
			{
				min = color;
				max = color;
			}

			// The single color (for a pair, the second one).
			public Color color {
				get => max;
				set {
					min = value;
					max = value;
				}
			}

			public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
		}
	}
}
