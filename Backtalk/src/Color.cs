#if __UNIFIED__
using UIKit;
#else
using MonoTouch.UIKit;
#endif

namespace Backtalk
{
	public partial struct Color
	{
		public static readonly Color Purple = new Color (204.0/255.0, 122.0/255.0, 204.0/255.0);
		public static readonly Color Blue =  new Color (102.0/255.0, 255.0/255.0, 255.0/255.0);
		public static readonly Color DarkBlue = new Color (0.0/255.0, 153.0/255.0, 204.0/255.0);
		public static readonly Color Green = new Color (0.0/255.0, 204.0/255.0, 153.0/255.0);
		public static readonly Color Gray = new Color (99.0/255.0, 99.0/255.0, 99.0/255.0);
		public static readonly Color LightGray = new Color (225.0/255.0, 225.0/255.0, 225.0/255.0);
		public double R;
		public double G;
		public double B;

		public Color(double r, double g, double b)
		{
			R = r;
			G = g;
			B = b;
		}
	}
}
