#if __UNIFIED__
using Foundation;
using UIKit;
using CoreGraphics;
using System.Drawing;
using CoreAnimation;
#else
using MonoTouch.UIKit;
using MonoTouch.Foundation;
using MonoTouch.CoreGraphics;
using System.Drawing;
using MonoTouch.CoreAnimation;
#endif

namespace Backtalk
{
	public partial class BadgeView : UILabel
	{
		const float height = 14f;
		int badgeNumber = 0;
		
		public BadgeView ()
		{
			this.Font = UIFont.BoldSystemFontOfSize (12.0f);
			this.AutosizesSubviews = true;
		}

		public int BadgeNumber {
			set {
				badgeNumber = value;
				if (value == 0)
				{
					Alpha = 0.0f;
				}
				else
				{
					Alpha = 1.0f;
					Text = badgeNumber.ToString() + " new";
					CalculateSize();
				}
			}
		}
	
		/// <summary>
		/// The text's box at the font's size: each character is about six tenths of the size wide.
		/// </summary>
		static CGRect StringRectForSize(string text, UIFont font)
		{
			return new CGRect(0, 0, text.Length * font.PointSize * .6, font.PointSize * 1.2);
		}

		void CalculateSize()
		{
			var rect = StringRectForSize(Text, this.Font);
			var height = rect.Height;
            var width = rect.Width + 5;
            var frame = new CGRect(0.0f, 0.0f, width+1.0f, height+1.0f);
            Frame = frame;
            this.SetNeedsDisplay();
            this.SizeToFit();

		}
	}
}
