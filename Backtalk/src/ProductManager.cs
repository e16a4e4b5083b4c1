using StoreKit;
using Foundation;

#if __UNIFIED__
using UIKit;
#else
using MonoTouch.UIKit;
#endif

namespace Backtalk
{
	public static class ProductManager
	{	
		static ProductManager()
		{
		}
		
		public static void Purchase(string productId)
		{
			SKPaymentQueue.DefaultQueue.AddPayment(SKPayment.CreateFrom(productId));
		}
	
		public static void ApplyRemoveAds()
		{
			Backtalkator.defs.SetBool(true, Backtalkator.REMOVE_ADS);
			NSNotificationCenter.DefaultCenter.PostNotificationName(NonConsumableViewController.buyProductNotificationSuccess, null);
		}
	}
}
