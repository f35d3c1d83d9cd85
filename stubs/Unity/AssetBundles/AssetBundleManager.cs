// Stand-in for Unity's AssetBundleManager sample (namespace AssetBundles): nothing is downloaded; each asset comes back blank, at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityStandIn;
using Object = UnityEngine.Object;

namespace AssetBundles
{
	/// <summary>
	/// Initialize() makes the "AssetBundleManager" object (kept over scene loads), as the sample does. LoadAssetAsync gives:
	/// art as a blank placeholder; a ScriptableObject blank, filled from the values file of its path under the bundles' root or else named after its type (an abstract type
	/// takes its subclass of the same name without "Base", else the first by name), its null asset and component fields given blanks named after it (and the null fields of those its values make inline); a prefab from the scene table under the
	/// bundle path (with or without its extension), else null. The same asset comes back on each load, until the next start.
	/// </summary>
	public class AssetBundleManager : MonoBehaviour
	{
		static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

		static AssetBundleManager()
		{
			Engine.Resetting += s_Assets.Clear;
		}

		/// <summary>Where the bundles would be downloaded from; nothing is, here.</summary>
		public static void SetSourceAssetBundleURL(string absolutePath) { }

		public static AssetBundleLoadManifestOperation Initialize()
		{
			var go = new GameObject("AssetBundleManager", typeof(AssetBundleManager));
			DontDestroyOnLoad(go);
			return new AssetBundleLoadManifestOperation();
		}

		public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
		{
			var key = assetBundleName + "|" + assetName + "|" + type.FullName;
			Object asset;
			if (!s_Assets.TryGetValue(key, out asset))
			{
				asset = Blank(assetBundleName, Path.GetFileNameWithoutExtension(assetName), type);
				s_Assets[key] = asset;
			}
			return new AssetBundleLoadAssetOperation(asset);
		}

		static Object Blank(string bundlePath, string name, Type type)
		{
			if (Placeholder.IsArt(type)) { return Placeholder.Create(type, name); }
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				var concrete = Concrete(type);
				if (concrete == null) { return null; }
				var asset = ScriptableObject.CreateInstance(concrete);
				Engine.FillAsset(asset, ValuesPath(bundlePath));
				asset.name = name;
				FillFields(asset, name, 0);
				return asset;
			}
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				var prefab = new[] { bundlePath, Path.ChangeExtension(bundlePath, null) }.FirstOrDefault(Engine.Table.HasPrefab);
				return prefab == null ? null : Resources.Load(prefab, type);
			}
			return null;
		}

		/// <summary>
		/// Gives each null Unity object field (not art) a blank named after the asset, as a scene build does: a data asset from
		/// its type's values file (as a part's SkeletonDataAsset), or a component on an object kept with the assets (as a room
		/// item's skeleton); a blank's own fields are filled so too, one level.
		/// </summary>
		static void FillFields(object target, string name, int depth)
		{
			foreach (var field in Serialization.SerializedFields(target.GetType()))
			{
				var type = field.FieldType;
				if (!Serialization.IsUnityObject(type) || type.IsAbstract || Placeholder.IsArt(type)) { continue; }
				var blank = field.GetValue(target) as Object;
				if (blank == null && typeof(ScriptableObject).IsAssignableFrom(type))
				{
					var asset = ScriptableObject.CreateInstance(type);
					Engine.FillAsset(asset, null);
					asset.name = name;
					blank = asset;
				}
				else if (blank == null && typeof(Component).IsAssignableFrom(type))
				{
					blank = new GameObject(name, null, Engine.AssetScene).AddComponent(type);
				}
				if (blank == null) { continue; }
				field.SetValue(target, blank);
				if (depth == 0) { FillFields(blank, name, depth + 1); }
			}
		}

		/// <summary>The asset's path under the bundles' root, without extension ("assets/assetbundles/audio/audioselist.asset": "audio/audioselist").</summary>
		static string ValuesPath(string bundlePath)
		{
			const string root = "assets/assetbundles/";
			var path = bundlePath.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? bundlePath.Substring(root.Length) : bundlePath;
			return Path.ChangeExtension(path, null);
		}

		/// <summary>The type itself, or for an abstract one the subclass named like it without "Base", else its first subclass by name.</summary>
		static Type Concrete(Type type)
		{
			if (!type.IsAbstract) { return type; }
			var subclasses = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a =>
			{
				try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
			}).Where(t => !t.IsAbstract && type.IsAssignableFrom(t)).OrderBy(t => t.FullName).ToArray();
			var baseName = type.Name.EndsWith("Base") ? type.Name.Substring(0, type.Name.Length - 4) : null;
			return subclasses.FirstOrDefault(t => t.Name == baseName) ?? subclasses.FirstOrDefault();
		}
	}
}
