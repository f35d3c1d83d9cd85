/*
 * Wraps Unity IAP as the store listener. InitializePurchasing stores the callbacks, registers the
 * product ids under one store name and starts initialization; when already initialized and
 * reinitialize is false, it reports success at once instead. BuyProductID remembers one product
 * and its callbacks. ProcessPurchase and OnPurchaseFailed route store events for that product to
 * those callbacks and everything else to the pending callbacks. Every purchase is returned as
 * Pending, so the store keeps it open until ConfirmPendingPurchase is called.
 */
using System;
using System.Collections.Generic;
using GameSystem.Pattern;
using UnityEngine;
using UnityEngine.Purchasing;

namespace GameSystem
{
	/// <summary>
	/// 課金ストアの管理.
	/// 購入はPendingで返し、サーバーで確認してから完了する.
	/// </summary>
	public class Purchaser : Singleton<Purchaser>, IStoreListener
	{
		/// <summary>
		/// 購入を始められなかった理由.
		/// </summary>
		public enum BuyFailureReason
		{
			none,
			notInitialized,
			productUnavailable,
		}

		IStoreController m_StoreController;
		IExtensionProvider m_StoreExtensionProvider;

		/// <summary>
		/// Receives the initialization result together with m_EndFunc, which is passed through
		/// untouched.
		/// </summary>
		Action<bool, Action<bool>> m_OnInitialized;
		Action<bool> m_EndFunc;
		// 初期化時に渡される未完了の購入
		Action<Product> m_OnPendingComplete;
		Action<Product, PurchaseFailureReason> m_OnPendingFailed;
		// 購入中の商品
		string m_BuyProductId;
		Action<Product> m_OnBuyComplete;
		Action<Product, PurchaseFailureReason> m_OnBuyFailed;

		public bool IsInitialized()
		{
			return m_StoreController != null && m_StoreExtensionProvider != null;
		}

		/// <summary>
		/// ストアの初期化 (reinitialize: 初期化済みでもやり直して、未完了の購入を受け取る).
		/// </summary>
		public void InitializePurchasing(string storeName, List<string> consumables, List<string> nonConsumables, List<string> subscriptions,
			Action<bool, Action<bool>> onInitialized, Action<bool> endFunc,
			Action<Product> onPendingComplete, Action<Product, PurchaseFailureReason> onPendingFailed, bool reinitialize)
		{
			// Callbacks are replaced on every call, including the early return, so earlier callers
			// stop receiving results.
			m_OnInitialized = onInitialized;
			m_EndFunc = endFunc;
			m_OnPendingComplete = onPendingComplete;
			m_OnPendingFailed = onPendingFailed;

			if (IsInitialized() && !reinitialize)
			{
				m_OnInitialized(true, m_EndFunc);
				return;
			}

			var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			AddProducts(builder, storeName, consumables, ProductType.Consumable);
			AddProducts(builder, storeName, nonConsumables, ProductType.NonConsumable);
			AddProducts(builder, storeName, subscriptions, ProductType.Subscription);
			UnityPurchasing.Initialize(this, builder);
		}

		static void AddProducts(ConfigurationBuilder builder, string storeName, List<string> productIds, ProductType type)
		{
			foreach (var productId in productIds)
			{
				// Each product's store-specific id equals its generic id under the given store
				// name.
				builder.AddProduct(productId, type, new IDs { { productId, storeName } });
			}
		}

		/// <summary>
		/// 購入 (payload: 購入者). 結果はonComplete/onFailedへ.
		/// </summary>
		public BuyFailureReason BuyProductID(string productId, string payload, Action<Product> onComplete, Action<Product, PurchaseFailureReason> onFailed)
		{
			if (!IsInitialized())
			{
				Debug.Log("BuyProductID FAIL. Not initialized.");
				return BuyFailureReason.notInitialized;
			}

			Product product = m_StoreController.products.WithID(productId);
			if (product == null || !product.availableToPurchase)
			{
				Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
				return BuyFailureReason.productUnavailable;
			}

			m_BuyProductId = productId;
			m_OnBuyComplete = onComplete;
			m_OnBuyFailed = onFailed;
			// The outcome arrives later through ProcessPurchase or OnPurchaseFailed; the return
			// value only covers failures to start.
			m_StoreController.InitiatePurchase(product, payload);
			return BuyFailureReason.none;
		}

		/// <summary>
		/// サーバーで確認した購入を完了する.
		/// </summary>
		public void ConfirmPendingPurchase(Product product)
		{
			if (IsInitialized())
			{
				m_StoreController.ConfirmPendingPurchase(product);
			}
		}

		#region IStoreListener
		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			m_StoreController = controller;
			m_StoreExtensionProvider = extensions;
			m_OnInitialized(true, m_EndFunc);
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
			m_OnInitialized(false, m_EndFunc);
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
		{
			var product = args.purchasedProduct;
			if (product.definition.id == m_BuyProductId)
			{
				// The callback is read before ClearBuy so that, if it starts another purchase,
				// that new state is not wiped afterwards.
				var onComplete = m_OnBuyComplete;
				ClearBuy();
				onComplete(product);
			}
			else
			{
				// Purchases without a matching BuyProductID, such as unfinished ones delivered at
				// initialization, go to the pending handler.
				m_OnPendingComplete(product);
			}
			return PurchaseProcessingResult.Pending;
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
		{
			Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
			// Same routing as ProcessPurchase: only the tracked product's failure reaches
			// onFailed.
			if (product.definition.id == m_BuyProductId)
			{
				var onFailed = m_OnBuyFailed;
				ClearBuy();
				onFailed(product, failureReason);
			}
			else
			{
				m_OnPendingFailed(product, failureReason);
			}
		}
		#endregion

		void ClearBuy()
		{
			m_BuyProductId = null;
			m_OnBuyComplete = null;
			m_OnBuyFailed = null;
		}
	}
}
