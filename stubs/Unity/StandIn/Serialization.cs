// Stand-in for Unity's serializer: which fields are serialized, their defaults, reading them from JSON (JsonUtility and the scene table) and copying them (Instantiate).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
	/// <summary>Finds the Unity objects that a scene table's "@path" references and "$type" entries name.</summary>
	internal interface IReferenceResolver
	{
		Object Resolve(string reference, Type type);
		Object CreateInline(JObject spec, Type type);
	}

	internal static class Serialization
	{
		const int MaxDepth = 10;
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		#region Rules
		/// <summary>Unity's serialized fields: public or [SerializeField], not static, readonly or [NonSerialized]; base class fields first.</summary>
		internal static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] fields;
			if (s_Fields.TryGetValue(type, out fields)) { return fields; }
			var list = new List<FieldInfo>();
			var chain = new List<Type>();
			for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) { chain.Insert(0, t); }
			foreach (var t in chain)
			{
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral) { continue; }
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) { continue; }
					if (!IsSerializableType(f.FieldType)) { continue; }
					list.Add(f);
				}
			}
			fields = list.ToArray();
			s_Fields[type] = fields;
			return fields;
		}

		internal static bool IsUnityObject(Type type) { return typeof(Object).IsAssignableFrom(type); }

		static bool IsPlain(Type type) { return type.IsPrimitive || type.IsEnum || type == typeof(string); }

		internal static bool IsSerializableClass(Type type)
		{
			return !IsPlain(type) && !IsUnityObject(type) && !type.IsAbstract && !type.IsInterface && type.IsDefined(typeof(SerializableAttribute), false)
				&& type.Assembly != typeof(object).Assembly
				&& !typeof(Delegate).IsAssignableFrom(type) && !(type.IsGenericType && !typeof(UnityEventBase).IsAssignableFrom(type));
		}

		static Type ElementType(Type type)
		{
			if (type.IsArray && type.GetArrayRank() == 1) { return type.GetElementType(); }
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) { return type.GetGenericArguments()[0]; }
			return null;
		}

		/// <summary>A T[] or List&lt;T&gt; holding the items.</summary>
		static object Collection(Type type, Type element, object[] items)
		{
			if (type.IsArray)
			{
				var array = Array.CreateInstance(element, items.Length);
				for (int i = 0; i < items.Length; i++) { array.SetValue(items[i], i); }
				return array;
			}
			var list = (IList)Activator.CreateInstance(type);
			foreach (var item in items) { list.Add(item); }
			return list;
		}

		static bool IsSerializableType(Type type)
		{
			var element = ElementType(type);
			if (element != null) { return ElementType(element) == null && IsSerializableType(element); }
			return IsPlain(type) || IsUnityObject(type) || IsSerializableClass(type);
		}
		#endregion

		#region Defaults
		/// <summary>What Unity's serializer leaves in a new object: strings "", empty arrays and lists, nested serializable classes made.</summary>
		internal static void ApplyDefaults(object target, int depth)
		{
			if (depth > MaxDepth) { return; }
			foreach (var f in SerializedFields(target.GetType()))
			{
				var value = f.GetValue(target);
				if (value != null) { continue; }
				var type = f.FieldType;
				if (type == typeof(string)) { f.SetValue(target, ""); }
				else if (type.IsArray) { f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0)); }
				else if (ElementType(type) != null) { f.SetValue(target, Activator.CreateInstance(type)); }
				else if (IsSerializableClass(type) && !type.IsValueType)
				{
					var instance = Create(type);
					ApplyDefaults(instance, depth + 1);
					f.SetValue(target, instance);
				}
			}
		}

		static object Create(Type type)
		{
			try
			{
				return Activator.CreateInstance(type, true);
			}
			catch (MissingMethodException)
			{
				return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			}
		}
		#endregion

		#region From JSON
		/// <summary>Sets the serialized fields named in the JSON object; the others keep their values.</summary>
		internal static void Populate(object target, JObject json, IReferenceResolver resolver, int depth = 0)
		{
			if (depth > MaxDepth) { return; }
			foreach (var f in SerializedFields(target.GetType()))
			{
				JToken token;
				if (!json.TryGetValue(f.Name, out token)) { continue; }
				f.SetValue(target, Convert(token, f.FieldType, f.GetValue(target), resolver, depth));
			}
			(target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
		}

		internal static object Convert(JToken token, Type type, object existing, IReferenceResolver resolver, int depth)
		{
			if (typeof(UnityEventBase).IsAssignableFrom(type))
			{
				var unityEvent = (UnityEventBase)(existing ?? Create(type));
				unityEvent.m_PersistentCalls.Clear();
				foreach (var call in token as JArray ?? new JArray())
				{
					var spec = (JObject)call;
					var target = resolver?.Resolve((string)spec["target"], typeof(Object));
					var argument = spec["arg"];
					unityEvent.m_PersistentCalls.Add(new UnityEventBase.PersistentCall
					{
						target = target,
						methodName = (string)spec["method"],
						argument = argument,
						objectArgument = argument != null && argument.Type == JTokenType.String && ((string)argument).StartsWith("@") ? resolver?.Resolve((string)argument, typeof(GameObject)) : null,
						resolver = resolver,
					});
				}
				return unityEvent;
			}
			if (token == null || token.Type == JTokenType.Null)
			{
				if (type == typeof(string)) { return ""; }
				if (type.IsArray) { return Array.CreateInstance(type.GetElementType(), 0); }
				return type.IsValueType ? Activator.CreateInstance(type) : IsSerializableClass(type) || ElementType(type) != null ? existing : null;
			}
			if (IsUnityObject(type))
			{
				if (token.Type == JTokenType.String && Placeholder.IsArt(type) && !((string)token).StartsWith("@")) { return Placeholder.Create(type, (string)token); }
				if (token.Type == JTokenType.String) { return resolver?.Resolve((string)token, type); }
				if (token.Type == JTokenType.Object && ((JObject)token)["$type"] != null) { return resolver?.CreateInline((JObject)token, type); }
				return null;
			}
			if (type == typeof(string)) { return token.Type == JTokenType.String ? (string)token : token.ToString(Newtonsoft.Json.Formatting.None); }
			if (type.IsEnum)
			{
				if (token.Type == JTokenType.String)
				{
					try { return Enum.Parse(type, (string)token); } catch (ArgumentException) { return Activator.CreateInstance(type); }
				}
				return Enum.ToObject(type, token.Type == JTokenType.Float ? (long)(double)token : (long)token);
			}
			if (type == typeof(bool))
			{
				if (token.Type == JTokenType.Boolean) { return (bool)token; }
				if (token.Type == JTokenType.Integer || token.Type == JTokenType.Float) { return (double)token != 0; }
				bool b;
				return bool.TryParse((string)token, out b) && b;
			}
			if (type.IsPrimitive)
			{
				try
				{
					if (token.Type == JTokenType.Boolean) { return System.Convert.ChangeType((bool)token ? 1 : 0, type); }
					if (token.Type == JTokenType.String) { return System.Convert.ChangeType(double.Parse((string)token, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture); }
					if (token.Type == JTokenType.Float && type != typeof(float) && type != typeof(double)) { return System.Convert.ChangeType(Math.Truncate((double)token), type); }
					return token.ToObject(type);
				}
				catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException)
				{
					return Activator.CreateInstance(type);
				}
			}
			var element = ElementType(type);
			if (element != null)
			{
				var items = (token as JArray ?? new JArray()).Select(t => Convert(t, element, null, resolver, depth + 1)).ToArray();
				return Collection(type, element, items);
			}
			if (IsSerializableClass(type) && token.Type == JTokenType.Object)
			{
				var instance = existing ?? Create(type);
				if (existing == null) { ApplyDefaults(instance, depth + 1); }
				Populate(instance, (JObject)token, resolver, depth + 1);
				return instance;
			}
			return existing;
		}
		#endregion

		#region To JSON
		internal static JObject ToJson(object value, int depth = 0)
		{
			var json = new JObject();
			if (depth > MaxDepth) { return json; }
			(value as ISerializationCallbackReceiver)?.OnBeforeSerialize();
			foreach (var f in SerializedFields(value.GetType())) { json[f.Name] = ToToken(f.GetValue(value), f.FieldType, depth); }
			return json;
		}

		static JToken ToToken(object value, Type type, int depth)
		{
			if (IsUnityObject(type)) { return new JObject { ["instanceID"] = value is Object && (Object)value ? ((Object)value).GetInstanceID() : 0 }; }
			if (value == null) { return type == typeof(string) ? (JToken)"" : IsSerializableClass(type) ? ToJson(Create(type), depth + 1) : new JArray(); }
			if (type.IsEnum) { return System.Convert.ToInt64(value); }
			if (type == typeof(string) || type.IsPrimitive) { return JToken.FromObject(value); }
			var element = ElementType(type);
			if (element != null) { return new JArray(((IEnumerable)value).Cast<object>().Select(v => ToToken(v, element, depth + 1))); }
			// A UnityEvent is written as an empty JSON object here, whereas Unity's JsonUtility
			// writes out its persistent calls.
			if (typeof(UnityEventBase).IsAssignableFrom(type)) { return new JObject(); }
			return ToJson(value, depth + 1);
		}
		#endregion

		#region Copy
		/// <summary>Copies the serialized fields, deeply; references to objects in the map point to their copies.</summary>
		internal static void CopySerialized(object source, object target, IDictionary<Object, Object> map, int depth = 0)
		{
			(source as ISerializationCallbackReceiver)?.OnBeforeSerialize();
			foreach (var f in SerializedFields(source.GetType())) { f.SetValue(target, Copy(f.GetValue(source), f.FieldType, map, depth)); }
			(target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
		}

		static object Copy(object value, Type type, IDictionary<Object, Object> map, int depth)
		{
			// Past the depth limit, the source's own instance goes into the copy and is shared
			// between the two. Unity's serializer stops at that depth instead, so the copy would
			// get no value there.
			if (value == null || depth > MaxDepth) { return value; }
			var unityObject = value as Object;
			if (unityObject is object)
			{
				Object mapped;
				return map.TryGetValue(unityObject, out mapped) ? mapped : value;
			}
			if (IsPlain(type)) { return value; }
			var unityEvent = value as UnityEventBase;
			if (unityEvent != null)
			{
				var copy = (UnityEventBase)Create(value.GetType());
				foreach (var call in unityEvent.m_PersistentCalls)
				{
					Object target, objectArgument;
					copy.m_PersistentCalls.Add(new UnityEventBase.PersistentCall
					{
						target = call.target is object && map.TryGetValue(call.target, out target) ? target : call.target,
						methodName = call.methodName,
						argument = call.argument,
						objectArgument = call.objectArgument is object && map.TryGetValue(call.objectArgument, out objectArgument) ? objectArgument : call.objectArgument,
						resolver = call.resolver,
					});
				}
				return copy;
			}
			var element = ElementType(type);
			if (element != null)
			{
				var items = ((IEnumerable)value).Cast<object>().Select(v => Copy(v, element, map, depth + 1)).ToArray();
				return Collection(type, element, items);
			}
			var instance = Create(value.GetType());
			CopySerialized(value, instance, map, depth + 1);
			return instance;
		}
		#endregion
	}
}
