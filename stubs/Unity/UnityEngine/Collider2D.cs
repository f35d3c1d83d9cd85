// Stand-in for UnityEngine.Collider2D: a 2D shape on an object's transform that Physics2D finds points in, and that sends OnTriggerStay2D.
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
	/// <summary>
	/// The base of the 2D colliders. Its shape, in the object's local space moved by <see cref="offset"/>, is the
	/// subclass's; a bare Collider2D (what a scene build gives a field of this type) holds no point. No physics runs:
	/// nothing moves. Each frame the scripts of a collider that touches a trigger, or is one touching another collider,
	/// get OnTriggerStay2D(the other); two shapes touch here when either holds the other's centre.
	/// </summary>
	public class Collider2D : Behaviour
	{
		[SerializeField] Vector2 m_Offset;
		[SerializeField] bool m_IsTrigger;

		static Collider2D()
		{
			Engine.Updating += SendTriggerStay;
		}

		static void SendTriggerStay()
		{
			var colliders = Engine.FindObjects(typeof(Collider2D), false).Cast<Collider2D>().Where(c => c.enabled).ToArray();
			foreach (var collider in colliders)
			{
				var scripts = collider.GetComponents<MonoBehaviour>().Where(s => s.isActiveAndEnabled && Engine.HasMessage(s, "OnTriggerStay2D")).ToArray();
				if (scripts.Length == 0) { continue; }
				foreach (var other in colliders)
				{
					if (other.gameObject == collider.gameObject || !(collider.isTrigger || other.isTrigger)) { continue; }
					if (!other.OverlapPoint(collider.centre) && !collider.OverlapPoint(other.centre)) { continue; }
					foreach (var script in scripts) { Engine.InvokeMethod(script, "OnTriggerStay2D", other); }
				}
			}
		}

		Vector2 centre
		{
			get
			{
				var point = transform.TransformPoint(m_Offset);
				return new Vector2(point.x, point.y);
			}
		}

		public Vector2 offset
		{
			get { return m_Offset; }
			set { m_Offset = value; }
		}

		public bool isTrigger
		{
			get { return m_IsTrigger; }
			set { m_IsTrigger = value; }
		}

		/// <summary>Whether the world point lies in the shape (the point is taken at the collider's depth).</summary>
		public bool OverlapPoint(Vector2 point)
		{
			var local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
			return ContainsLocal(new Vector2(local.x, local.y) - m_Offset);
		}

		/// <summary>The world box around the shape.</summary>
		public Bounds bounds
		{
			get
			{
				var corners = LocalOutline().Select(p => transform.TransformPoint(p + m_Offset)).ToArray();
				if (corners.Length == 0) { return new Bounds(transform.position, Vector3.zero); }
				var min = new Vector3(corners.Min(c => c.x), corners.Min(c => c.y), transform.position.z);
				var max = new Vector3(corners.Max(c => c.x), corners.Max(c => c.y), transform.position.z);
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}

		/// <summary>Whether a point of local space, less the offset, lies in the shape.</summary>
		internal virtual bool ContainsLocal(Vector2 point) { return false; }

		/// <summary>Points of local space, less the offset, whose box holds the shape.</summary>
		internal virtual IEnumerable<Vector2> LocalOutline() { return Enumerable.Empty<Vector2>(); }
	}
}
