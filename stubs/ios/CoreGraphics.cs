// Stand-in for the phone's CoreGraphics and CoreAnimation geometry types: plain values, no drawing.
using System;

namespace CoreGraphics
{
	public struct CGSize
	{
		public double Width;
		public double Height;
	}

	public struct CGRect
	{
		public double X;
		public double Y;
		public double Width;
		public double Height;

		public CGRect(double x, double y, double width, double height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public CGSize Size { get { return new CGSize { Width = Width, Height = Height }; } }
	}

	public struct CGAffineTransform : IEquatable<CGAffineTransform>
	{
		public double xx, yx, xy, yy, x0, y0;

		public static CGAffineTransform MakeIdentity() { return new CGAffineTransform { xx = 1, yy = 1 }; }
		public static CGAffineTransform MakeTranslation(double tx, double ty) { return new CGAffineTransform { xx = 1, yy = 1, x0 = tx, y0 = ty }; }
		public static CGAffineTransform MakeRotation(double angle)
		{
			return new CGAffineTransform { xx = Math.Cos(angle), yx = Math.Sin(angle), xy = -Math.Sin(angle), yy = Math.Cos(angle) };
		}

		public bool Equals(CGAffineTransform o) { return xx == o.xx && yx == o.yx && xy == o.xy && yy == o.yy && x0 == o.x0 && y0 == o.y0; }
		public override bool Equals(object obj) { return obj is CGAffineTransform t && Equals(t); }
		public override int GetHashCode() { return HashCode.Combine(xx, yx, xy, yy, x0, y0); }
		public static bool operator ==(CGAffineTransform a, CGAffineTransform b) { return a.Equals(b); }
		public static bool operator !=(CGAffineTransform a, CGAffineTransform b) { return !a.Equals(b); }
	}

	public class CGColor
	{
		public double R, G, B, A;
	}
}

namespace CoreAnimation
{
	public class CALayer
	{
		public CoreGraphics.CGColor BackgroundColor;
		/// <summary>
		/// An empty body, as this stub keeps no animations; CoreAnimation's layer removes every
		/// animation attached to it.
		/// </summary>
		public void RemoveAllAnimations() { }
	}
}
