// Outlets of the main screen, as the storyboard declares them; the views are made when it loads.
using Foundation;
using UIKit;

namespace Backtalk
{
	partial class BacktalkViewController
	{
		[Outlet]
		UIView AdBannerView { get; set; }

		[Outlet]
		UIView bannerView { get; set; }

		[Outlet]
		UIButton clipButton { get; set; }

		[Outlet]
		UIButton clipOverBanner { get; set; }

		[Outlet]
		CloudView clouds { get; set; }

		[Outlet]
		UIButton efTar { get; set; }

		[Outlet]
		UIButton hgTar { get; set; }

		[Outlet]
		UIButton menuButton { get; set; }

		[Outlet]
		UIView pickClip { get; set; }

		[Outlet]
		UIProgressView progressBar { get; set; }

		[Outlet]
		UIButton recordButton { get; set; }

		[Outlet]
		UIButton RecordButton { get; set; }

		[Outlet]
		UIButton settingsButton { get; set; }

		[Outlet]
		UIButton ShareLinkButton { get; set; }

		[Outlet]
		UIButton ShareMemeButton { get; set; }

		[Outlet]
		UIButton startStop { get; set; }

		[Outlet]
		UILabel stats { get; set; }

		[Outlet]
		UITableView swgaTable { get; set; }
	}
}
