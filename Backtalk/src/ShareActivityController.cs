using UIKit;
using Foundation;

namespace Backtalk
{
	public partial class ShareActivityController : UIActivityViewController 
	{
		BacktalkViewController btk;

		/// <summary>
		/// The controller whose share cleanup runs once the sheet is dismissed.
		/// </summary>
		public BacktalkViewController Parent { set { btk = value; } }
		public override void ViewDidDisappear (bool animated)
		{
			base.ViewDidDisappear (animated);
			// Cleanup runs on dismissal, after the user has shared.
			btk.ShareCompletion();
		}
	}
}
