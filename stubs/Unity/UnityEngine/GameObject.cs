// Stand-in for UnityEngine.GameObject: a node of the hierarchy that carries components.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal SceneData m_Scene;
		bool m_ActiveSelf = true;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, null, Engine.ActiveSceneData) { }

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (var type in components) { AddComponent(type); }
		}

		internal GameObject(string name, Transform transform, SceneData scene)
		{
			this.name = name;
			m_Transform = transform ?? new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			m_Scene = scene;
			scene?.roots.Add(this);
		}

		/// <summary>As in Unity, a destroyed object's transform can no longer be read.</summary>
		public Transform transform
		{
			get
			{
				if (m_Destroyed) { throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it."); }
				return m_Transform;
			}
		}

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (!m_ActiveSelf) { return false; }
				var parent = m_Transform.parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) { return; }
			m_ActiveSelf = value;
			Engine.RefreshActivation(this);
		}

		public string tag { get; set; } = "Untagged";

		public int layer { get; set; }

		public bool CompareTag(string tag) { return this.tag == tag; }

		public SceneManagement.Scene scene { get { return new SceneManagement.Scene(m_Scene); } }

		#region Components
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type) { return m_Components.FirstOrDefault(c => type.IsInstanceOfType(c) && c); }

		public T[] GetComponents<T>() { return m_Components.Where(c => c is T && c).Cast<T>().ToArray(); }

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			results.AddRange(GetComponents<T>());
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			return SelfAndChildren(includeInactive).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return SelfAndChildren(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
		}

		public T GetComponentInParent<T>()
		{
			for (var t = m_Transform; t != null; t = t.parent)
			{
				if (!t.gameObject.activeInHierarchy) { continue; }
				var c = t.gameObject.GetComponent(typeof(T));
				if (c != null) { return (T)(object)c; }
			}
			return default(T);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			for (var t = m_Transform; t != null; t = t.parent)
			{
				if (includeInactive || t.gameObject.activeInHierarchy) { list.AddRange(t.gameObject.GetComponents<T>()); }
			}
			return list.ToArray();
		}

		/// <summary>What GetComponent(s)InChildren search: the object itself even when inactive, as Unity does, then its children, the inactive ones only when asked.</summary>
		IEnumerable<GameObject> SelfAndChildren(bool includeInactive)
		{
			return includeInactive || activeInHierarchy ? SelfAndDescendants(includeInactive) : new[] { this };
		}

		internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) { yield break; }
			yield return this;
			foreach (var child in m_Transform.m_Children.ToArray())
			{
				foreach (var g in child.gameObject.SelfAndDescendants(includeInactive)) { yield return g; }
			}
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type) { return Engine.AddComponent(this, type); }
		#endregion

		public void SendMessage(string methodName) { SendMessage(methodName, null); }

		public void SendMessage(string methodName, object value)
		{
			foreach (var c in m_Components.OfType<MonoBehaviour>().ToArray()) { Engine.SendMessage(c, methodName, value); }
		}

		public void SendMessageUpwards(string methodName, object value = null)
		{
			for (var t = m_Transform; t != null; t = t.parent) { t.gameObject.SendMessage(methodName, value); }
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				var path = name.TrimStart('/');
				var first = path.Split('/')[0];
				foreach (var root in Engine.LiveRoots().Where(r => r.activeInHierarchy && r.name == first))
				{
					var t = path == first ? root.transform : root.transform.Find(path.Substring(first.Length + 1));
					if (t != null && t.gameObject.activeInHierarchy) { return t.gameObject; }
				}
				return null;
			}
			return Engine.LiveRoots().SelectMany(r => r.SelfAndDescendants(false)).FirstOrDefault(g => g.name == name);
		}

		/// <summary>
		/// A tag that was never defined gives an empty array here, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.LiveRoots().SelectMany(r => r.SelfAndDescendants(false)).Where(g => g.tag == tag).ToArray();
		}
	}

	public class MissingReferenceException : Exception
	{
		public MissingReferenceException(string message) : base(message) { }
	}
}
