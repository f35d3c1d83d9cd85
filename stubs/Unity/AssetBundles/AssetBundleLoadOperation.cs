// Stand-in for the AssetBundleManager sample's load operations: an IEnumerator that a coroutine yields until IsDone(); here they are done at once.
using System.Collections;
using UnityEngine;

namespace AssetBundles
{
	public abstract class AssetBundleLoadOperation : IEnumerator
	{
		public object Current { get { return null; } }

		public bool MoveNext() { return !IsDone(); }

		public void Reset() { }

		public abstract bool IsDone();
	}

	/// <summary>The manifest; there is none to download here.</summary>
	public class AssetBundleLoadManifestOperation : AssetBundleLoadOperation
	{
		internal AssetBundleLoadManifestOperation() { }

		public override bool IsDone() { return true; }
	}

	public class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{
		readonly Object m_Asset;

		internal AssetBundleLoadAssetOperation(Object asset) { m_Asset = asset; }

		public override bool IsDone() { return true; }

		/// <summary>The asset, or null when it is not of type T.</summary>
		public T GetAsset<T>() where T : Object { return m_Asset as T; }
	}
}
