// Stand-in for the phone's StoreKit (the app store's billing): it answers unpaid. A products
// request answers each asked-for id as a product; a payment ends Failed; a restore restores
// nothing. Only a test's own call to SKPaymentQueue.MarkBoughtForTest makes a product bought.
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;

namespace StoreKit
{
	public enum SKPaymentTransactionState { Purchasing, Purchased, Failed, Restored }

	public class SKProduct : NSObject
	{
		public string LocalizedDescription { get; internal set; }
	}

	public class SKProductsResponse : NSObject
	{
		public SKProduct[] Products { get; internal set; }
	}

	public class SKProductsRequestResponseEventArgs : EventArgs
	{
		public SKProductsResponse Response { get; internal set; }
	}

	/// <summary>Answers on the main thread, after the request starts.</summary>
	public class SKProductsRequest : NSObject
	{
		readonly string[] identifiers;
		public event EventHandler<SKProductsRequestResponseEventArgs> ReceivedResponse;

		public SKProductsRequest(params string[] productIdentifiers) { identifiers = productIdentifiers; }

		public void Start()
		{
			var products = identifiers.Select(id => new SKProduct { LocalizedDescription = "Product " + id }).ToArray();
			MainLoop.Post(() => ReceivedResponse?.Invoke(this, new SKProductsRequestResponseEventArgs { Response = new SKProductsResponse { Products = products } }));
		}
	}

	public class SKPayment : NSObject
	{
		public string ProductIdentifier { get; private set; }
		public static SKPayment CreateFrom(string productIdentifier) { return new SKPayment { ProductIdentifier = productIdentifier }; }
	}

	public class SKPaymentTransaction : NSObject
	{
		public SKPayment Payment { get; internal set; }
		public SKPaymentTransactionState TransactionState { get; internal set; }
		public SKPaymentTransaction OriginalTransaction { get; internal set; }
	}

	public abstract class SKPaymentTransactionObserver : NSObject
	{
		public abstract void UpdatedTransactions(SKPaymentQueue queue, SKPaymentTransaction[] transactions);
		public virtual void PaymentQueueRestoreCompletedTransactionsFinished(SKPaymentQueue queue) { }
		public virtual void RestoreCompletedTransactionsFailedWithError(SKPaymentQueue queue, NSError error) { }
	}

	public class SKPaymentQueue : NSObject
	{
		public static readonly SKPaymentQueue DefaultQueue = new SKPaymentQueue();
		static readonly HashSet<string> bought = new HashSet<string>();
		readonly List<SKPaymentTransactionObserver> observers = new List<SKPaymentTransactionObserver>();

		/// <summary>For tests only: the store now answers that this product was paid for, or not.</summary>
		public static void MarkBoughtForTest(string productIdentifier, bool paid)
		{
			if (paid)
				bought.Add(productIdentifier);
			else
				bought.Remove(productIdentifier);
		}

		/// <summary>
		/// Nothing is replayed to a new observer here, where StoreKit hands it any transactions
		/// still unfinished on the queue.
		/// </summary>
		public void AddTransactionObserver(SKPaymentTransactionObserver observer) { observers.Add(observer); }

		public void RemoveTransactionObserver(SKPaymentTransactionObserver observer) { observers.Remove(observer); }

		void Update(params SKPaymentTransaction[] transactions)
		{
			foreach (var observer in observers.ToList())
				observer.UpdatedTransactions(this, transactions);
		}

		public void AddPayment(SKPayment payment)
		{
			var paid = bought.Contains(payment.ProductIdentifier);
			MainLoop.Post(() =>
			{
				Update(new SKPaymentTransaction { Payment = payment, TransactionState = SKPaymentTransactionState.Purchasing });
				Console.WriteLine("[store] payment for " + payment.ProductIdentifier + ": " + (paid ? "purchased" : "failed (unpaid)"));
				Update(new SKPaymentTransaction { Payment = payment, TransactionState = paid ? SKPaymentTransactionState.Purchased : SKPaymentTransactionState.Failed });
			});
		}

		public void RestoreCompletedTransactions()
		{
			MainLoop.Post(() =>
			{
				var restored = bought.Select(id => new SKPaymentTransaction
				{
					TransactionState = SKPaymentTransactionState.Restored,
					Payment = SKPayment.CreateFrom(id),
					OriginalTransaction = new SKPaymentTransaction { Payment = SKPayment.CreateFrom(id), TransactionState = SKPaymentTransactionState.Purchased }
				}).ToArray();
				Console.WriteLine("[store] restore: " + (restored.Length == 0 ? "nothing to restore" : string.Join(", ", bought)));
				if (restored.Length > 0)
					Update(restored);
				foreach (var observer in observers.ToList())
					observer.PaymentQueueRestoreCompletedTransactionsFinished(this);
			});
		}

		/// <summary>
		/// An empty body, since no transaction is kept; StoreKit's queue removes the finished
		/// transaction so it is not delivered again.
		/// </summary>
		public void FinishTransaction(SKPaymentTransaction transaction) { }
	}
}
