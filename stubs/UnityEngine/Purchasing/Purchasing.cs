// Stand-in for Unity IAP (UnityEngine.Purchasing): a store with the configured products, no receipts and no prices; every purchase is declined and restore finds nothing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing {
	public interface IPurchasingModule {}

	public class StandardPurchasingModule : IPurchasingModule {
		static readonly StandardPurchasingModule module = new StandardPurchasingModule();
		StandardPurchasingModule() {}
		public static StandardPurchasingModule Instance() { return module; }
	}

	public enum ProductType { NonConsumable = 1 }

	// Store-specific ids of a product, by store name.
	public class IDs : IEnumerable<KeyValuePair<string, string>> {
		readonly Dictionary<string, string> byStore = new Dictionary<string, string>();

		public void Add(string id, params string[] stores) {
			foreach (string store in stores) byStore[store] = id;
		}

		internal string For(string store, string fallback) {
			string id;
			return byStore.TryGetValue(store, out id) ? id : fallback;
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return byStore.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class ConfigurationBuilder {
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		ConfigurationBuilder() {}

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) {
			// The modules are ignored here, while Unity's builder takes its store setup from them;
			// each call gives a fresh, empty builder.
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs) {
			products.Add(new ProductDefinition(id, storeIDs == null ? id : storeIDs.For(UnityPurchasing.StoreName, id), type));
			return this;
		}
	}

	public class ProductDefinition {
		internal ProductDefinition(string id, string storeSpecificId, ProductType type) {
			this.id = id; this.storeSpecificId = storeSpecificId; this.type = type;
		}
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }
	}

	public class ProductMetadata {
		public string localizedPriceString { get { return ""; } }
		public string localizedTitle { get { return ""; } }
		public string localizedDescription { get { return ""; } }
	}

	public class Product {
		internal Product(ProductDefinition definition) { this.definition = definition; metadata = new ProductMetadata(); }
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		/// <summary>
		/// Always true in this stub; Unity reports whether the store offers the product.
		/// </summary>
		public bool availableToPurchase { get { return true; } }
		public string receipt { get; internal set; }
	}

	public class ProductCollection {
		internal ProductCollection(Product[] all) { this.all = all; }
		public Product[] all { get; private set; }
	}

	public enum InitializationFailureReason {}
	public enum PurchaseFailureReason { UserCancelled }
	public enum PurchaseProcessingResult { Complete }

	public class PurchaseEventArgs {
		internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
		public Product purchasedProduct { get; private set; }
	}

	public interface IStoreListener {
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController {
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IExtensionProvider {
		T GetExtension<T>() where T : class;
	}

	public interface IAppleExtensions {
		void RestoreTransactions(Action<bool> callback);
	}

	public static class UnityPurchasing {
		internal const string StoreName = "GooglePlay";
		static Store store;

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
			List<Product> products = new List<Product>();
			foreach (ProductDefinition d in builder.products) products.Add(new Product(d));
			store = new Store(listener, new ProductCollection(products.ToArray()));
			// The listener hears OnInitialized before Initialize returns; Unity reports it later,
			// once the store has answered.
			listener.OnInitialized(store, store);
		}

		// Only tests call this: it marks a configured product as owned, giving it a receipt and
		// handing it to the listener's ProcessPurchase as a completed purchase would.
		public static void TestMarkOwned(string productId) {
			Product product = store == null ? null : Array.Find(store.products.all, p => p.definition.id == productId);
			if (product == null) throw new InvalidOperationException("product not configured: " + productId);
			product.receipt = "{\"Store\":\"" + StoreName + "\",\"TransactionID\":\"test-" + productId + "\",\"Payload\":\"\"}";
			store.listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		// Not initialised; for Host.Reset.
		internal static void Reset() { store = null; }

		class Store : IStoreController, IExtensionProvider, IAppleExtensions {
			internal readonly IStoreListener listener;
			internal Store(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

			public ProductCollection products { get; private set; }

			public void InitiatePurchase(Product product) {
				listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
			}

			public T GetExtension<T>() where T : class { return this as T; }

			/// <summary>
			/// Only reports success: unlike Unity's Apple restore, it passes no owned product to
			/// ProcessPurchase, which here only TestMarkOwned does.
			/// </summary>
			public void RestoreTransactions(Action<bool> callback) {
				if (callback != null) callback(true);
			}
		}
	}
}
