#if __UNIFIED__
using UIKit;
#else
using MonoTouch.UIKit;
#endif

namespace Backtalk
{
	public class Defaults
	{
		private string primaryAdProvider;
		private int fullScreenAdFrequency;
		private int usageThresholdForFullScreenAds;
		
		const string DefaultsURL = "https://config.example/defaults";
		
		// Constructor
		public Defaults ()
		{
		}
	
		// Public instance member properties

		public string PrimaryAdProvider
		{
			set{primaryAdProvider = value;}
		}
		
		public int FullScreenAdFrequency
		{
			set{fullScreenAdFrequency = value;}
		}
		
		public int UsageThresholdForFullScreenAds
		{
			set{usageThresholdForFullScreenAds = value;}
		}
		
		
		public void Load()
		{
		}	
	}
}
