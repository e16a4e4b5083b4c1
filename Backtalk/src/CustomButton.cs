using System;
using System.Collections.Concurrent;

#if __UNIFIED__
using UIKit;
using CoreGraphics;
using CoreFoundation;
using Foundation;
#else
using MonoTouch.UIKit;
using MonoTouch.Foundation;
using MonoTouch.CoreGraphics;
using MonoTouch.CoreFoundation;
#endif

namespace Backtalk
{
	public abstract class CustomButton : UIButton
	{
		private UIColor _activeColor = null;
		private UIColor _inactiveColor = null;
		private float _scale;
		private UIColor _bgColor;
		private bool active;
				
		protected CustomButton()
		{

            _scale = 1.0f;
		}
		protected CustomButton(IntPtr p): base(p)
		{

            _scale = 1.0f;
        }
		
		public float Scale
		{
			set{_scale = value;}
		}
		
		public UIColor BgColor
		{
			set{_bgColor = value;}
		}
		
		public UIColor ActiveColor
		{
			set{ _activeColor = value;}
		}
		
		public UIColor InactiveColor
		{
			set{_inactiveColor = value;}
		}
	
		public Boolean Active
		{
			set{active = value;}
		}
		
		void Initialize()
		{
            // Free up some memory.
            // As we are nilling memory explicitly it will relieve some load on GC.

            _activeColor = null;
            _inactiveColor = null;
        }
		
		public override void Draw (CGRect rect)
		{
			DrawCanvas(rect);
        }

        public abstract void DrawCanvas(CGRect rect);
    }

}
