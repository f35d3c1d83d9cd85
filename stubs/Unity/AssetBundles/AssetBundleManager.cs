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
	/// takes its subclass of the same name without "Base", else the first by name), its null asset fields given blank assets; a prefab from the scene table under the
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
				FillBlankAssets(asset);
				return asset;
			}
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				var prefab = new[] { bundlePath, Path.ChangeExtension(bundlePath, null) }.FirstOrDefault(Engine.Table.HasPrefab);
				return prefab == null ? null : Resources.Load(prefab, type);
			}
			return null;
		}

		/// <summary>Each serialized field of the asset holding another asset (as a part's SkeletonDataAsset) and still null gets a blank one.</summary>
		static void FillBlankAssets(ScriptableObject asset)
		{
			foreach (var field in Serialization.SerializedFields(asset.GetType()))
			{
				if (!typeof(ScriptableObject).IsAssignableFrom(field.FieldType) || field.FieldType.IsAbstract || field.GetValue(asset) as Object) { continue; }
				var blank = ScriptableObject.CreateInstance(field.FieldType);
				Engine.FillAsset(blank, null);
				field.SetValue(asset, blank);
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
