using System;
using StoreKit;
using Foundation;
using System.Diagnostics;
using Xamarin;

#if __UNIFIED__
using CoreGraphics;
using Foundation;
using UIKit;
using Newtonsoft.Json;
#else
using MonoTouch.UIKit;
using MonoTouch.Foundation;
using Newtonsoft.Json;
#endif

namespace Backtalk
{
	public class InAppPurchaseManager
	{
		CustomPaymentObserver observer;	
		public static event Action OnProductRemoveAdsPurchased;	
	
	
		public InAppPurchaseManager ()
		{
			// Attach an observer to the payment queue.
			observer = new CustomPaymentObserver(this);
			SKPaymentQueue.DefaultQueue.AddTransactionObserver(observer);
		}
		
		public void DetachObserver()
		{
			// Remove the observer
			SKPaymentQueue.DefaultQueue.RemoveTransactionObserver(observer);
		}
		
		public void ProvideContent(string productIdentifier)
		{
			if(productIdentifier == "backtalk.removeAds")
			{
				ProductManager.ApplyRemoveAds();
				
				// Raise the event.
				if(OnProductRemoveAdsPurchased != null)
					OnProductRemoveAdsPurchased();
			}
		}
	}
	
	class CustomPaymentObserver : SKPaymentTransactionObserver
	{
		private InAppPurchaseManager theManager;
		
		public CustomPaymentObserver(InAppPurchaseManager manager)
		{
			theManager = manager;
		}
		
		public override void UpdatedTransactions (SKPaymentQueue queue, SKPaymentTransaction[] transactions)
		{
			foreach (SKPaymentTransaction transaction in transactions)
			{
				switch (transaction.TransactionState)
				{
					case SKPaymentTransactionState.Purchasing:
						break;

					case SKPaymentTransactionState.Purchased:
						theManager.ProvideContent(transaction.Payment.ProductIdentifier);
						queue.FinishTransaction(transaction);
                        break;

					case SKPaymentTransactionState.Restored:
                        theManager.ProvideContent(transaction.OriginalTransaction.Payment.ProductIdentifier);
						queue.FinishTransaction(transaction);
                        break;

					case SKPaymentTransactionState.Failed:
						queue.FinishTransaction (transaction);
						break;
					
                    default:
						break;
				}
			}
		}
	
		public override void PaymentQueueRestoreCompletedTransactionsFinished(SKPaymentQueue queue)
		{
			Debug.WriteLine("The list of purchases has been retrieved.");
		}

		public override void RestoreCompletedTransactionsFailedWithError(SKPaymentQueue queue, NSError error)
		{
			Debug.WriteLine("Sorry, but something went wrong with the retrieval of previous purchases. Please try again.");
		}
	
	}
}
