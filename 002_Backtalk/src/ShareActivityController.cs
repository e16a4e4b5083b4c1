using UIKit;
using Foundation;

namespace Backtalk
{
	public partial class ShareActivityController : UIActivityViewController 
	{
		BacktalkViewController btk;

		/// <summary>
		/// Assigning a parent runs its share cleanup at once, before the sheet is shown.
		/// </summary>
		public BacktalkViewController Parent { set { value.ShareCompletion(); btk = value; } }
		public override void ViewDidDisappear (bool animated)
		{
			base.ViewDidDisappear (animated);
			// Cleanup runs a second time on dismissal; ShareCompletion tolerates repeats.
			btk.ShareCompletion();
		}
	}
}
