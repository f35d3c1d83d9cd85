// Stand-in for Unity IAP's setup and store (UnityEngine.Purchasing): initialization succeeds with the configured products; purchases are answered by UnityStandIn.Store, declined unless a test allowed one.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityStandIn;

namespace UnityEngine.Purchasing
{
	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);

		void OnInitializeFailed(InitializationFailureReason error);

		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }

		void InitiatePurchase(Product product, string payload);

		void ConfirmPendingPurchase(Product product);
	}

	/// <summary>The store's extensions; this store has none.</summary>
	public interface IExtensionProvider
	{
	}

	public interface IPurchasingModule
	{
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule s_Instance = new StandardPurchasingModule();

		StandardPurchasingModule() { }

		public static StandardPurchasingModule Instance() { return s_Instance; }
	}

	public class ConfigurationBuilder
	{
		ConfigurationBuilder() { }

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

		public HashSet<ProductDefinition> products { get; } = new HashSet<ProductDefinition>();

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			if (products.All(p => p.id != id)) { products.Add(new ProductDefinition(id, type)); }
			return this;
		}

		/// <summary>A product under the id this store (GooglePlay) knows it by, when the IDs name one.</summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			string storeSpecificId;
			if (storeIDs == null || !storeIDs.TryGet(StoreController.StoreName, out storeSpecificId)) { return AddProduct(id, type); }
			if (products.All(p => p.id != id)) { products.Add(new ProductDefinition(id, storeSpecificId, type)); }
			return this;
		}
	}

	/// <summary>A product's ids by store name: { { "id", "GooglePlay", "AppleAppStore" } }.</summary>
	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		readonly Dictionary<string, string> m_Ids = new Dictionary<string, string>();

		public void Add(string id, params string[] stores)
		{
			foreach (var store in stores) { m_Ids[store] = id; }
		}

		internal bool TryGet(string store, out string id) { return m_Ids.TryGetValue(store, out id); }

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return m_Ids.GetEnumerator(); }

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public abstract class UnityPurchasing
	{
		/// <summary>Answers in a later frame: OnInitialized with the configured products (then any purchase still unconfirmed), or NoProductsAvailable when none were added.</summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var definitions = builder.products.ToArray();
			Store.Later(() =>
			{
				if (definitions.Length == 0)
				{
					listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
					return;
				}
				var controller = new StoreController(listener, definitions);
				listener.OnInitialized(controller, controller);
				controller.OfferUnconfirmed();
			});
		}
	}

	/// <summary>The store as the listener sees it. Each purchase is answered in a later frame: declined (PaymentDeclined), unless a test allowed it.</summary>
	sealed class StoreController : IStoreController, IExtensionProvider
	{
		internal const string StoreName = "GooglePlay";

		readonly IStoreListener m_Listener;
		Product m_Purchasing;

		public StoreController(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
		{
			m_Listener = listener;
			products = new ProductCollection(definitions.Select(d => new Product(d)));
		}

		public ProductCollection products { get; }

		public void InitiatePurchase(Product product, string payload)
		{
			if (product == null)
			{
				Debug.Log("Trying to purchase null Product");
				return;
			}
			var pending = m_Purchasing != null;
			if (!pending) { m_Purchasing = product; }
			Store.Later(() =>
			{
				if (pending)
				{
					m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
					return;
				}
				m_Purchasing = null;
				if (!Store.TakeAllowance())
				{
					m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				var number = Store.NextTransaction();
				product.transactionID = "standin-token-" + number;
				product.receipt = Receipt(product, "STANDIN.ORDER-" + number, payload);
				Store.Unconfirmed.Add(product);
				Process(product);
			});
		}

		public void ConfirmPendingPurchase(Product product)
		{
			Store.Unconfirmed.RemoveAll(p => p.transactionID == product.transactionID);
		}

		/// <summary>Hands the purchases still unconfirmed (of this store's products) to the listener again, as a store does after initialization.</summary>
		internal void OfferUnconfirmed()
		{
			foreach (var unconfirmed in Store.Unconfirmed.ToArray())
			{
				var product = products.WithID(unconfirmed.definition.id);
				if (product == null) { continue; }
				Store.Unconfirmed.Remove(unconfirmed);
				product.transactionID = unconfirmed.transactionID;
				product.receipt = unconfirmed.receipt;
				Store.Unconfirmed.Add(product);
				Process(product);
			}
		}

		void Process(Product product)
		{
			if (m_Listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete) { ConfirmPendingPurchase(product); }
		}

		/// <summary>A Google Play receipt in Unity IAP's form; the payload's "json" is the purchase, unsigned.</summary>
		static string Receipt(Product product, string orderId, string payload)
		{
			var purchase = new JObject
			{
				["orderId"] = orderId,
				["productId"] = product.definition.storeSpecificId,
				["purchaseState"] = 0,
				["developerPayload"] = payload ?? "",
				["purchaseToken"] = product.transactionID,
			};
			var storePayload = new JObject
			{
				["json"] = purchase.ToString(Formatting.None),
				["signature"] = "",
			};
			var receipt = new JObject
			{
				["Store"] = StoreName,
				["TransactionID"] = product.transactionID,
				["Payload"] = storePayload.ToString(Formatting.None),
			};
			return receipt.ToString(Formatting.None);
		}
	}
}
