#if __UNIFIED__
using UIKit;
using CoreGraphics;
using CoreAnimation;
#else
using MonoTouch.UIKit;
using MonoTouch.CoreGraphics;
using MonoTouch.CoreAnimation;
#endif

namespace Backtalk
{
	public static class Animation
	{
		public static void AnimatePulse(CALayer layer, float fromAlpha, float toAlpha, float duration, string key)
		{
		}
		
		public static void AnimateRelativePosition(CALayer layer, int x, int y, float duration, string key)
		{
		}
		
		public static void AnimateScale(CALayer layer, float scale, float duration, string key)
		{
		}
	}
}
