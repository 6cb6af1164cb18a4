// Stand-in for Unity's billing (UnityEngine.Purchasing): a store holding the configured products that
// answers every purchase unpaid. Only a test's own call sets paid, and then the purchase goes through.
// No receipt validation data is written: the scripts' validation block stays out of this build.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing {

	public enum ProductType { Consumable }

	public enum InitializationFailureReason { PurchasingUnavailable }

	public enum PurchaseProcessingResult { Complete }

	public enum PurchaseFailureReason { PaymentDeclined }

	public class ProductDefinition {
		public string id;
		public string storeSpecificId;
	}

	public class Product {
		public ProductDefinition definition;
		public bool availableToPurchase = true;
	}

	public class ProductCollection {
		internal List<Product> all = new List<Product>();

		public Product WithID(string id) {
			return all.FirstOrDefault(p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs {
		public Product purchasedProduct;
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

	public interface IAppleExtensions {
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider {
		T GetExtension<T>();
	}

	public class StandardPurchasingModule {
		public static StandardPurchasingModule Instance() {
			return new StandardPurchasingModule();
		}
	}

	public class ConfigurationBuilder {
		internal ProductCollection products = new ProductCollection();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module) {
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type) {
			products.all.Add(new Product { definition = new ProductDefinition { id = id, storeSpecificId = id } });
			return this;
		}
	}

	public static class UnityPurchasing {
		/// <summary>
		/// False: every purchase is refused as unpaid. Only a test sets it.
		/// </summary>
		public static bool paid;

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
			Store store = new Store { listener = listener, products = builder.products };
			listener.OnInitialized(store, store);
		}

		class Store : IStoreController, IExtensionProvider {
			public IStoreListener listener;
			public ProductCollection products { get; set; }

			public void InitiatePurchase(Product product) {
				if (paid) {
					listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
				} else {
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				}
			}

			public T GetExtension<T>() {
				return default(T);
			}
		}
	}
}

namespace UnityEngine.Purchasing.Security {

	public class IAPSecurityException : Exception {
	}
}
