// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing stand-in that never sells: it initialises with the
// configured products (no receipts, not available to buy unless a test's own call says so), every purchase
// fails as unpaid, restores find nothing and receipt validation always fails. Written for this project, not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		NonConsumable
	}

	public enum PurchaseProcessingResult
	{
		Complete
	}

	// PaymentDeclined: the stand-in's answer to every purchase (unpaid).
	public enum PurchaseFailureReason
	{
		UserCancelled, PaymentDeclined
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable
	}

	public interface IPurchasingModule
	{
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

		StandardPurchasingModule()
		{
		}

		public static StandardPurchasingModule Instance() => instance;
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		ConfigurationBuilder()
		{
		}

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			if (!products.Any(p => p.id == id)) {
				products.Add(new ProductDefinition(id));
			}
			return this;
		}
	}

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
		void InitiatePurchase(Product product);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>();
	}

	public interface IAppleExtensions
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public class ProductDefinition
	{
		internal ProductDefinition(string id)
		{
			this.id = id;
		}

		public string id { get; }
		public string storeSpecificId => id;
	}

	public class ProductMetadata
	{
		internal ProductMetadata()
		{
		}

		public decimal localizedPrice => 3.99m;
		public string localizedPriceString => "3,99 €";
	}

	public class Product
	{
		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
		}

		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; } = new ProductMetadata();

		// False unless a test's own UnityPurchasing.SetAvailableToPurchase says otherwise.
		public bool availableToPurchase => UnityPurchasing.IsAvailable(definition.id);

		// The stand-in never hands out a receipt.
		public bool hasReceipt => false;
		public string receipt => null;
	}

	public class ProductCollection
	{
		readonly Product[] products;

		internal ProductCollection(Product[] products)
		{
			this.products = products;
		}

		public Product WithID(string id) => products.FirstOrDefault(p => p.definition.id == id);

		public Product[] all => (Product[])products.Clone();
	}

	// Only a store's successful purchase would carry one; this stand-in never makes one.
	public class PurchaseEventArgs
	{
		PurchaseEventArgs()
		{
		}

		public Product purchasedProduct { get; private set; }
	}

	public static class UnityPurchasing
	{
		static readonly Dictionary<string, bool> available = new Dictionary<string, bool>();

		// Answers listener.OnInitialized at the next frame.
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (listener == null || builder == null) {
				return;
			}
			var controller = new Controller(listener, builder.products.Select(d => new Product(d)).ToArray());
			Host.Post(() => listener.OnInitialized(controller, controller));
		}

		// Test switch: whether the store offers that product (it still never sells it).
		public static void SetAvailableToPurchase(string productId, bool value)
		{
			available[productId] = value;
		}

		internal static bool IsAvailable(string productId) => productId != null && available.TryGetValue(productId, out var v) && v;

		internal static void ResetState()
		{
			available.Clear();
		}

		sealed class Controller : IStoreController, IExtensionProvider, IAppleExtensions
		{
			readonly IStoreListener listener;

			public Controller(IStoreListener listener, Product[] products)
			{
				this.listener = listener;
				this.products = new ProductCollection(products);
			}

			public ProductCollection products { get; }

			// Unpaid: the purchase fails at the next frame.
			public void InitiatePurchase(Product product)
			{
				Host.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
			}

			public T GetExtension<T>()
			{
				return this is T ext ? ext : default;
			}

			// Finishes at the next frame with nothing restored.
			public void RestoreTransactions(Action<bool> callback)
			{
				if (callback != null) {
					Host.Post(() => callback(true));
				}
			}
		}
	}
}

namespace UnityEngine.Purchasing.Security
{
	public interface IPurchaseReceipt
	{
		string productID { get; }
		DateTime purchaseDate { get; }
		string transactionID { get; }
	}

	public class IAPSecurityException : Exception
	{
		public IAPSecurityException() : base("Receipt validation failed: the billing stand-in holds no store key")
		{
		}
	}

	// Never accepts a receipt: Validate always throws IAPSecurityException.
	public class CrossPlatformValidator
	{
		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
		{
		}

		public IPurchaseReceipt[] Validate(string unityIAPReceipt)
		{
			throw new IAPSecurityException();
		}
	}

	// Generated key holders in a real project; the stand-in's hold no key.
	public static class GooglePlayTangle
	{
		public static byte[] Data() => new byte[0];
	}

	public static class AppleTangle
	{
		public static byte[] Data() => new byte[0];
	}
}
