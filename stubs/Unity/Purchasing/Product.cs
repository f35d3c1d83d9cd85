// Stand-in for Unity IAP's products (UnityEngine.Purchasing): what the store offers and what a purchase brought.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
		NonConsumable,
		Subscription,
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id, ProductType type) : this(id, id, type)
		{
		}

		public ProductDefinition(string id, string storeSpecificId, ProductType type)
		{
			this.id = id;
			this.storeSpecificId = storeSpecificId;
			this.type = type;
		}

		public string id { get; }

		public string storeSpecificId { get; }

		public ProductType type { get; }
	}

	public class Product
	{
		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
		}

		public ProductDefinition definition { get; }

		/// <summary>
		/// This stub fixes availableToPurchase at true for every product. In Unity IAP, the store
		/// sets it for each product from what it could retrieve.
		/// </summary>
		public bool availableToPurchase { get; } = true;

		/// <summary>The last purchase's transaction; null before one.</summary>
		public string transactionID { get; internal set; }

		/// <summary>Unity IAP's unified receipt of the last purchase: { "Store", "TransactionID", "Payload" }; null before one.</summary>
		public string receipt { get; internal set; }
	}

	public class ProductCollection
	{
		readonly Product[] m_Products;

		internal ProductCollection(IEnumerable<Product> products) { m_Products = products.ToArray(); }

		public Product WithID(string id) { return m_Products.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

		public Product purchasedProduct { get; }
	}

	public enum PurchaseProcessingResult
	{
		Complete,
		Pending,
	}

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable,
		ExistingPurchasePending,
		ProductUnavailable,
		SignatureInvalid,
		UserCancelled,
		PaymentDeclined,
		DuplicateTransaction,
		Unknown,
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable,
		NoProductsAvailable,
		AppNotKnown,
	}
}
