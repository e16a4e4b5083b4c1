// Stand-in for the phone's MessageUI (mail composer results): no mail is sent from this machine.
using System;

namespace MessageUI
{
	public class MFComposeResultEventArgs : EventArgs
	{
		public UIKit.UIViewController Controller;
	}
}
