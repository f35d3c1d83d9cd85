// Stand-in for Unity's authored scenes and prefabs: builds them from the scene table (src/Resources/Scenes.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
	/// <summary>
	/// The scene table: { "build": [scene names in build order], "scenes": { name: [root nodes] }, "prefabs": { Resources path: node } }.
	/// A node: { "name", "active" (default true), "tag", "position": [x, y, z] (local), "components": [ "Type" or { "$type": "Type", field: value ... } ],
	/// "children": [nodes] }.
	/// Field values follow JsonUtility's rules; a Unity object field takes "@Root/Child/..." (optionally ":Type"), or an inline
	/// { "$type": ..., fields } made on the same object (of a ScriptableObject type: an asset of its own); a UnityEvent takes
	/// [ { "target": "@path", "method": "Name", "arg": value } ].
	/// After the values, each serialized Unity object field still null gets a blank object (a child named after the field),
	/// unless the node sets it to null.
	/// </summary>
	internal sealed class SceneTable
	{
		const int FillDepth = 3;
		readonly JObject m_Table;
		readonly List<string> m_Build;

		public SceneTable(string file)
		{
			m_Table = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
			m_Build = (m_Table["build"] as JArray ?? new JArray()).Select(t => (string)t).ToList();
		}

		public bool HasScene(string name) { return name != null && (m_Table["scenes"] as JObject)?[name] != null; }

		public bool HasPrefab(string path) { return (m_Table["prefabs"] as JObject)?[path] != null; }

		public string SceneName(int index) { return index >= 0 && index < m_Build.Count ? m_Build[index] : null; }

		public List<GameObject> BuildScene(string name, SceneData scene)
		{
			var nodes = (JArray)m_Table["scenes"][name];
			return new Builder(scene).Build(nodes.Cast<JObject>());
		}

		public GameObject BuildPrefab(string path, SceneData assets)
		{
			var node = (JObject)m_Table["prefabs"][path];
			return new Builder(assets).Build(new[] { node })[0];
		}

		sealed class Builder : IReferenceResolver
		{
			readonly SceneData m_Scene;
			readonly List<GameObject> m_Roots = new List<GameObject>();
			readonly List<Tuple<Component, JObject>> m_Values = new List<Tuple<Component, JObject>>();
			Component m_Owner;

			public Builder(SceneData scene) { m_Scene = scene; }

			public List<GameObject> Build(IEnumerable<JObject> nodes)
			{
				foreach (var node in nodes) { m_Roots.Add(Create(node, null)); }
				foreach (var entry in m_Values.ToArray())
				{
					m_Owner = entry.Item1;
					Serialization.Populate(entry.Item1, entry.Item2, this);
				}
				foreach (var entry in m_Values.ToArray()) { Fill(entry.Item1, entry.Item1, 0, 0, entry.Item2); }
				return m_Roots;
			}

			GameObject Create(JObject node, Transform parent)
			{
				var go = new GameObject((string)node["name"] ?? "GameObject", null, parent == null ? m_Scene : null);
				if (parent != null) { Engine.Reparent(go, parent); }
				var position = node["position"] as JArray;
				if (position != null) { go.transform.localPosition = new Vector3((float)position[0], (float)position[1], position.Count > 2 ? (float)position[2] : 0f); }
				foreach (var entry in node["components"] as JArray ?? new JArray())
				{
					var spec = entry as JObject ?? new JObject { ["$type"] = entry };
					AddComponent(go, spec);
				}
				foreach (var child in node["children"] as JArray ?? new JArray()) { Create((JObject)child, go.transform); }
				if (node["tag"] != null) { go.tag = (string)node["tag"]; }
				if (node["active"] != null && !(bool)node["active"]) { go.SetActive(false); }
				return go;
			}

			Component AddComponent(GameObject go, JObject spec)
			{
				var typeName = (string)spec["$type"];
				var type = Engine.FindType(typeName);
				if (type == null) { throw new InvalidDataException("Scenes.json: no type " + typeName); }
				var component = go.GetComponent(type) is Transform ? go.GetComponent(type) : go.AddComponent(type);
				var values = new JObject(spec.Properties().Where(p => p.Name != "$type"));
				m_Values.Add(Tuple.Create(component, values));
				return component;
			}

			public Object Resolve(string reference, Type type)
			{
				if (string.IsNullOrEmpty(reference) || !reference.StartsWith("@")) { return null; }
				var parts = reference.Substring(1).Split(':');
				var path = parts[0].Trim('/');
				var first = path.Split('/')[0];
				var root = m_Roots.FirstOrDefault(r => r.name == first);
				Transform t;
				if (path.Length == 0) { t = m_Roots[0].transform; }
				else if (root != null) { t = path == first ? root.transform : root.transform.Find(path.Substring(first.Length + 1)); }
				else { t = m_Roots[0].transform.Find(path); }
				if (t == null) { throw new InvalidDataException("Scenes.json: nothing at " + reference); }
				if (parts.Length > 1) { type = Engine.FindType(parts[1]); }
				if (type == typeof(GameObject)) { return t.gameObject; }
				if (type == typeof(Object)) { return (Object)t.gameObject.GetComponents<MonoBehaviour>().FirstOrDefault() ?? t.gameObject; }
				return t.gameObject.GetComponent(type);
			}

			public Object CreateInline(JObject spec, Type type)
			{
				var assetType = Engine.FindType((string)spec["$type"]);
				if (assetType != null && typeof(ScriptableObject).IsAssignableFrom(assetType))
				{
					var asset = ScriptableObject.CreateInstance(assetType);
					Serialization.Populate(asset, new JObject(spec.Properties().Where(p => p.Name != "$type")), this);
					return asset;
				}
				var go = m_Owner.gameObject;
				var component = AddComponent(go, spec);
				var owner = m_Owner;
				m_Owner = component;
				Serialization.Populate(component, m_Values.Last(v => v.Item1 == component).Item2, this);
				m_Owner = owner;
				return component;
			}

			/// <summary>Gives each null serialized Unity object field a blank object, as DESIGN.md says, but those the node sets to null; bounded depth.</summary>
			void Fill(object target, Component owner, int depth, int nesting, JObject values = null)
			{
				if (depth >= FillDepth || nesting > 3) { return; }
				foreach (var f in Serialization.SerializedFields(target.GetType()))
				{
					if (f.IsDefined(typeof(HideInInspector), true)) { continue; }
					if (values != null && values[f.Name] != null && values[f.Name].Type == JTokenType.Null) { continue; }
					var type = f.FieldType;
					var value = f.GetValue(target);
					if (Serialization.IsSerializableClass(type) && value != null && !type.IsValueType && !(value is UnityEngine.Events.UnityEventBase))
					{
						Fill(value, owner, depth, nesting + 1);
						continue;
					}
					if (!Serialization.IsUnityObject(type) || value as Object) { continue; }
					// Unity leaves a serialized object field that the scene does not assign as
					// null, but here it gets a blank child GameObject, a blank component, an asset
					// or a placeholder object; it stays null only when Blank returns nothing.
					var blank = Blank(type, f.Name, owner.transform);
					if (blank == null) { continue; }
					f.SetValue(target, blank);
					var component = blank as Component;
					if (component != null && !(component is Transform)) { Fill(component, component, depth + 1, 0); }
				}
			}

			static Object Blank(Type type, string name, Transform parent)
			{
				if (type.IsAbstract || type == typeof(Object) || type == typeof(Component)) { return null; }
				if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
				{
					var child = new GameObject(name, (Transform)null, null);
					Engine.Reparent(child, parent);
					if (type == typeof(GameObject)) { return child; }
					return child.AddComponent(type);
				}
				if (typeof(ScriptableObject).IsAssignableFrom(type))
				{
					var asset = ScriptableObject.CreateInstance(type);
					Engine.FillAsset(asset, null);
					return asset;
				}
				if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) { return null; }
				var placeholder = (Object)Activator.CreateInstance(type, true);
				placeholder.name = name;
				return placeholder;
			}
		}
	}
}
