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
		}
	
		public static void ApplyRemoveAds()
		{
		}
	}
}
