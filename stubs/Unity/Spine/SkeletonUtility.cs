// Stand-in for Spine.Unity's helpers that src calls: SkeletonUtility's bounding-box colliders, BoneFollower, and the Slot/Bone extensions.
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonUtility : MonoBehaviour
	{
		/// <summary>Adds a PolygonCollider2D through the box's points (in the slot's bone space); null when there is no box.</summary>
		public static PolygonCollider2D AddBoundingBoxAsComponent(BoundingBoxAttachment box, Slot slot, GameObject gameObject, bool isTrigger = true, bool isKinematic = true)
		{
			if (box == null) { return null; }
			var collider = gameObject.AddComponent<PolygonCollider2D>();
			collider.isTrigger = isTrigger;
			collider.points = Points(box);
			return collider;
		}

		/// <summary>The box around the attachment's points.</summary>
		public static Bounds GetBoundingBoxBounds(BoundingBoxAttachment boundingBox)
		{
			var points = Points(boundingBox);
			if (points.Length == 0) { return new Bounds(Vector3.zero, Vector3.zero); }
			Vector2 min = points[0], max = points[0];
			foreach (var p in points)
			{
				min = new Vector2(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y));
				max = new Vector2(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
			}
			return new Bounds((min + max) * 0.5f, max - min);
		}

		static Vector2[] Points(BoundingBoxAttachment box)
		{
			var points = new Vector2[box.m_Vertices.Length / 2];
			for (int i = 0; i < points.Length; i++) { points[i] = new Vector2(box.m_Vertices[i * 2], box.m_Vertices[i * 2 + 1]); }
			return points;
		}
	}

	/// <summary>Keeps its transform on a bone of a skeleton, in LateUpdate.</summary>
	public class BoneFollower : MonoBehaviour
	{
		public string boneName;
		public bool followBoneRotation = true;
		public bool followSkeletonFlip = true;
		public bool followZPosition = true;
		SkeletonRenderer m_SkeletonRenderer;

		public SkeletonRenderer SkeletonRenderer
		{
			get { return m_SkeletonRenderer; }
			set { m_SkeletonRenderer = value; }
		}

		public void LateUpdate()
		{
			var bone = m_SkeletonRenderer == null || m_SkeletonRenderer.skeleton == null ? null : m_SkeletonRenderer.skeleton.FindBone(boneName);
			if (bone == null) { return; }
			var z = followZPosition ? m_SkeletonRenderer.transform.position.z : transform.position.z;
			var position = m_SkeletonRenderer.transform.TransformPoint(new Vector3(bone.m_WorldX, bone.m_WorldY, 0f));
			transform.position = new Vector3(position.x, position.y, z);
		}
	}

	public static class SkeletonExtensions
	{
		public static void SetColor(this Slot slot, Color color) { slot.m_Color = color; }

		public static Vector2 GetSkeletonSpacePosition(this Bone bone) { return new Vector2(bone.m_WorldX, bone.m_WorldY); }
	}
}
