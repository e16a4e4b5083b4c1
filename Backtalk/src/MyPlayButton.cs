#if __UNIFIED__
using UIKit;
using CoreGraphics;
using CoreText;
using Foundation;
using CoreFoundation;
#else
using MonoTouch.UIKit;
using MonoTouch.CoreGraphics;
using MonoTouch.CoreText;
using MonoTouch.Foundation;
using MonoTouch.CoreFoundation;
#endif

namespace Backtalk
{
	public class MyPlayButton : CustomButton
	{
		public MyPlayButton ()
		{
		}

		public override void DrawCanvas(CGRect frame)
		{
		}
	}
}
