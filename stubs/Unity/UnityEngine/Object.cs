// Stand-in for UnityEngine.Object: the base of every engine object; a destroyed object compares equal to null.
using System;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextInstanceID = 1;
		/// <summary>
		/// IDs count up from 1, so every one is positive; Unity gives objects made at runtime
		/// negative IDs.
		/// </summary>
		internal readonly int m_InstanceID = s_NextInstanceID++;
		internal bool m_Destroyed;
		string m_Name = "";

		public virtual string name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		public int GetInstanceID() { return m_InstanceID; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && m_Destroyed); }

		public override int GetHashCode() { return m_InstanceID; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) { return an && bn; }
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) { return; }
			Engine.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

		/// <summary>
		/// allowDestroyingAssets is ignored here; Unity refuses to destroy an asset unless it is
		/// true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) { return; }
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) { Engine.MoveToDontDestroy(go); }
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Instantiate(original, null, false); }

		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Engine.Instantiate(original, parent, false); }

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Engine.Instantiate(original, parent, worldPositionStays); }

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return Instantiate(original, position, rotation, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			var clone = (T)Engine.Instantiate(original, parent, false);
			var go = clone as GameObject ?? (clone as Component)?.gameObject;
			if (go != null)
			{
				go.transform.position = position;
				go.transform.rotation = rotation;
			}
			return clone;
		}

		public static Object Instantiate(Object original) { return Engine.Instantiate(original, null, false); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object FindObjectOfType(Type type) { return Engine.FindObjects(type, false).FirstOrDefault(); }

		public static T[] FindObjectsOfType<T>() where T : Object { return Engine.FindObjects(typeof(T), false).Cast<T>().ToArray(); }
	}
}
