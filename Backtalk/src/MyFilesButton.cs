#if __UNIFIED__
using UIKit;
using CoreGraphics;
using Foundation;
using CoreFoundation;
#else
using MonoTouch.UIKit;
using MonoTouch.CoreGraphics;
using MonoTouch.Foundation;
using MonoTouch.CoreFoundation;
#endif

namespace Backtalk
{
	public class MyFilesButton : CustomButton
	{
		private BadgeView badge;
		const float padding = 10f;
		
		public MyFilesButton ()
		{
			badge = new BadgeView();
			AddSubview(badge);
			BringSubviewToFront(badge);
		}

		public int ItemsCount
		{
			set{UpdateItemsCount(value);}
		}
		
		public void UpdateItemsCount(int count)
		{
		}
		
		public override void LayoutSubviews ()
		{
			base.LayoutSubviews ();
		}
		
		public override void DrawCanvas(CGRect frame)
		{

        }
	}
}
