// Stand-in for the Unity engine (UnityEngine): plain working replacement written for this project, not Unity's code.
// Colliders only answer where they are; there is no physics simulation.
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		[SerializeField] Vector2 m_Offset;

		public Vector2 offset {
			get => m_Offset;
			set => m_Offset = value;
		}

		// Centred on the transform's position plus the offset × lossy scale.
		public virtual Bounds bounds {
			get {
				var s = transform.lossyScale;
				return new Bounds(transform.position + new Vector3(m_Offset.x * s.x, m_Offset.y * s.y, 0), Vector3.zero);
			}
		}
	}

	public class BoxCollider2D : Collider2D
	{
		[SerializeField] Vector2 m_Size = new Vector2(1, 1);

		public Vector2 size {
			get => m_Size;
			set => m_Size = value;
		}

		// size × lossy scale (its absolute value).
		public override Bounds bounds {
			get {
				var b = base.bounds;
				var s = Vector3.Abs(transform.lossyScale);
				b.size = new Vector3(m_Size.x * s.x, m_Size.y * s.y, 0);
				return b;
			}
		}
	}
}
