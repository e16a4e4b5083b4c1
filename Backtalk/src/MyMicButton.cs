#if __UNIFIED__
using UIKit;
using CoreGraphics;
using CoreText;
using Foundation;
using CoreFoundation;
using CoreAnimation;
#else
using MonoTouch.UIKit;
using MonoTouch.CoreGraphics;
using MonoTouch.CoreText;
using MonoTouch.Foundation;
using MonoTouch.CoreFoundation;
using MonoTouch.CoreAnimation;
#endif

namespace Backtalk
{
	public class MyMicButton : CustomButton
	{

		public MyMicButton ()
		{

		}

		public override void DrawCanvas(CGRect frame)
		{
		}
	}
}
