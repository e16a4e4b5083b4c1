#if __UNIFIED__
using UIKit;
using CoreGraphics;
using Foundation;
using CoreFoundation;
using CoreAnimation;
#else
using MonoTouch.UIKit;
using MonoTouch.CoreGraphics;
using MonoTouch.Foundation;
using MonoTouch.CoreFoundation;
using MonoTouch.CoreAnimation;
#endif

namespace Backtalk
{
	public sealed class CloudView : UIView
	{

		public CloudView ()
		{

        }
		
		public override void Draw (CGRect rect)
		{
		}
		
		
	}	
}
