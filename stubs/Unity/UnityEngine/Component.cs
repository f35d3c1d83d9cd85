// Stand-in for UnityEngine.Component and Behaviour: what is attached to a GameObject.
using System;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }

		public Transform transform { get { return m_GameObject?.transform; } }

		public override string name
		{
			get { return m_GameObject != null ? m_GameObject.name : base.name; }
			set { if (m_GameObject != null) { m_GameObject.name = value; } else { base.name = value; } }
		}

		public string tag
		{
			get { return m_GameObject.tag; }
			set { m_GameObject.tag = value; }
		}

		public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

		/// <summary>
		/// Only the generic lookups exist here, unlike Unity, whose Component also finds a
		/// component by a Type or a type name.
		/// </summary>
		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }

		public void GetComponents<T>(List<T> results) { m_GameObject.GetComponents(results); }

		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }

		public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }

		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInParent<T>(includeInactive); }

		/// <summary>
		/// Here this is the only message call, and it takes no SendMessageOptions argument, unlike
		/// Unity, whose Component also has SendMessage and BroadcastMessage.
		/// </summary>
		public void SendMessageUpwards(string methodName, object value = null) { m_GameObject.SendMessageUpwards(methodName, value); }
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) { return; }
				m_Enabled = value;
				if (m_GameObject != null) { Engine.RefreshActivation(m_GameObject); }
			}
		}

		public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }
	}
}
