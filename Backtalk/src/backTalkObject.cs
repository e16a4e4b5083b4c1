using System;

#if __UNIFIED__
using UIKit;
using CoreGraphics;
using CoreText;
using Foundation;
using CoreFoundation;
using CoreAnimation;
using AVFoundation;
#else
using MonoTouch.UIKit;
using MonoTouch.CoreGraphics;
using MonoTouch.CoreText;
using MonoTouch.Foundation;
using MonoTouch.CoreFoundation;
using MonoTouch.CoreAnimation;
using MonoTouch.AVFoundation;
#endif

namespace Backtalk
{
	public class backTalkObject
	{
		DateTime _creationTime;
		string filepath;
		double audioDuration;
		
		public backTalkObject ()
		{

		}
		
		public double AudioDuration
		{
			set{audioDuration = value;}
		}
	}
}
