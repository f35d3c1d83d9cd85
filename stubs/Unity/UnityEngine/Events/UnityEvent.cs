// Stand-in for UnityEngine.Events: UnityAction and UnityEvent, with the persistent calls a scene table wires (a button's onClick to a page's method).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityStandIn;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public abstract class UnityEventBase
	{
		/// <summary>A call set in the authored scene: a method of a target object, with a fixed argument or the event's own.</summary>
		internal sealed class PersistentCall
		{
			public Object target;
			public string methodName;
			public JToken argument;
			/// <summary>The object an "@path" argument names, taken when the scene is built (a copy's points into the copy).</summary>
			public Object objectArgument;
			internal IReferenceResolver resolver;

			public void Invoke(object[] eventArgs)
			{
				if (target == null) { return; }
				var methods = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.Name == methodName).ToArray();
				MethodInfo method;
				object[] args;
				if (objectArgument is object)
				{
					method = methods.FirstOrDefault(m => m.GetParameters().Length == 1);
					args = method == null ? null : new[] { ObjectArgument(method.GetParameters()[0].ParameterType) };
				}
				else if (argument != null)
				{
					method = methods.FirstOrDefault(m => m.GetParameters().Length == 1);
					args = method == null ? null : new[] { Serialization.Convert(argument, method.GetParameters()[0].ParameterType, null, resolver, 0) };
				}
				else
				{
					method = methods.FirstOrDefault(m => m.GetParameters().Length == eventArgs.Length) ?? methods.FirstOrDefault(m => m.GetParameters().Length == 0);
					args = method == null || method.GetParameters().Length == 0 ? null : eventArgs;
				}
				if (method == null)
				{
					Debug.LogError("UnityEvent: no method " + methodName + " on " + target);
					return;
				}
				Engine.Invoke(target, method, args);
			}

			/// <summary>The object argument as the parameter takes it: itself, its GameObject or a component of that.</summary>
			object ObjectArgument(Type type)
			{
				if (type.IsInstanceOfType(objectArgument)) { return objectArgument; }
				var go = objectArgument as GameObject ?? ((Component)objectArgument).gameObject;
				return type == typeof(GameObject) ? go : (object)go.GetComponent(type);
			}
		}

		internal readonly List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		readonly List<Delegate> m_Calls = new List<Delegate>();

		protected void AddCall(Delegate call) { m_Calls.Add(call); }

		protected void RemoveCall(Delegate call) { m_Calls.Remove(call); }

		protected void InvokeCalls(params object[] args)
		{
			foreach (var call in m_PersistentCalls.ToArray()) { call.Invoke(args); }
			foreach (var call in m_Calls.ToArray())
			{
				try
				{
					call.DynamicInvoke(args);
				}
				catch (TargetInvocationException e)
				{
					System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
				}
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddCall(call); }

		public void RemoveListener(UnityAction call) { RemoveCall(call); }

		public void Invoke() { InvokeCalls(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddCall(call); }

		public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

		public void Invoke(T0 arg0) { InvokeCalls(arg0); }
	}
}
