/*
 * Singleton component that sets up asset bundle loading and then loads single assets
 * asynchronously. Initialize, run as a coroutine, waits on HttpManager.NetWorkRetry, points
 * AssetBundleManager at url, initializes it and waits until Unity's cache is ready, so url must be
 * set first. LoadAsync prefixes the path with the asset bundle folder and starts a coroutine that
 * waits for the network, requests the asset by its file name, and hands it to the callback only if
 * it loaded. isBusy reports whether any load is in progress.
 */
using GameSystem.NetWork;
using System.Collections;
using UnityEngine;
using AssetBundles;
using System.IO;
using System;
using GameSystem.Pattern;

namespace GameSystem.Asset
{
    public class Loader : SingletonMonoBehaviour<Loader>
    {
        /// <summary>
        /// 現在ロード中の数
        /// </summary>
        int nowLoadCount;
        /// <summary>
        /// URL
        /// </summary>
        public string url { get; set; }

        /// <summary>
        /// ロード中はTrueになる
        /// </summary>
        public bool isBusy { get { return (nowLoadCount == 0) ? false : true; } }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <returns></returns>
        public IEnumerator Initialize()
        {
            int passcount = 0;
            passcount++;
            DontDestroyOnLoad(gameObject);
            passcount++;

            // 通信切れ対策
            yield return StartCoroutine(HttpManager.NetWorkRetry());

            passcount++;
            //URLにアセットの保存場所が入る
            passcount++;
            // url is passed as it stands and must be assigned before this coroutine starts.
            AssetBundleManager.SetSourceAssetBundleURL(url);
            passcount++;

            yield return StartCoroutine(HttpManager.NetWorkRetry());

            //	アセットの読み込み
            passcount++;
            // Initialize may return null, in which case there is nothing to wait for.
            var request = AssetBundleManager.Initialize();
            if (request != null)
                yield return StartCoroutine(request);

            //	ここで待つ
            passcount++;
            // Caching.ready stays false until Unity's cache system is usable, so this waits one
            // frame at a time.
            while (!Caching.ready) //キャッシュのインスタンスが作成される前にアクセスされた場合にfalseが返る
                yield return new WaitForEndOfFrame();

            passcount++;
        }

        string GetAssetDataBasePath(string path)
        {
            //	アセットバンドル名を前方一致で記述する前提
            return string.Format("Assets/AssetBundles/{0}", path);
        }

        /// <summary>
        /// アセットを非同期で読み込む
        /// </summary>
        /// <typeparam name="T">アセットの型</typeparam>
        /// <param name="assetpath">エディタで保存された親のディレクトリ名からのパス</param>
        /// <param name="OnGetAsset">成功時にアセットを入れて呼ばれるコールバック</param>
        public void LoadAsync<T>(string assetpath, Action<T> OnGetAsset) where T : UnityEngine.Object
        {
            StartCoroutine(_LoadAsync<T>(GetAssetDataBasePath(assetpath), OnGetAsset));
        }

        /// <summary>
        /// assetpath arrives already prefixed and is lowercased, and the asset name is its last
        /// segment: "Chara/Hero" becomes path "assets/assetbundles/chara/hero" and name "hero".
        /// </summary>
        IEnumerator _LoadAsync<T>(string assetpath, Action<T> OnGetAsset) where T : UnityEngine.Object
        {
            // 小文字化
            assetpath = assetpath.ToLower();

            yield return StartCoroutine(HttpManager.NetWorkRetry());

            //ロード開始
            var request = AssetBundleManager.LoadAssetAsync(assetpath, Path.GetFileName(assetpath), typeof(T));
            // A null request ends the coroutine without calling OnGetAsset.
            if (request == null)
                yield break;

            //読み込み待ち
            {
                float startTime;
                bool retry;
                do
                {
                    yield return StartCoroutine(HttpManager.NetWorkRetry());

                    startTime = Time.realtimeSinceStartup;

                    // The counter brackets only the wait on the request, so overlapping loads each
                    // add one and isBusy stays true until all of them finish.
                    nowLoadCount++;
                    yield return StartCoroutine(request);
                    nowLoadCount--;

                    var prefab = request.GetAsset<T>();
                    float elapsedTime = Time.realtimeSinceStartup - startTime;
                    // OnGetAsset is called only with a non-null asset; otherwise the coroutine
                    // ends without a callback.
                    if (prefab != null)
                    {
                        OnGetAsset(prefab);
                        retry = false;
                    }
                    else
                    {
                        retry = false;
                    }
                }
                while (retry);
            }
        }
    }
}
