/*
 * Shows a two-page swipe pager for the about section, with a two-dot page indicator and a menu bar
 * in the app's main color. OnCreate looks up the views, gives the layout list to the pager adapter
 * and registers the activity itself as the page-change listener. After that, each page selection
 * reaches OnPageSelected, which recolors the dots. The hamburger button opens the shared lateral
 * menu dialog.
 */
using Android.App;
using Android.OS;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Widget;
using FFImageLoading.Views;
using PhotoView;

namespace Zallabex.Droid
{
	[Activity (Label = "AboutUsPagerActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]			
	public class AboutUsPagerActivity : Activity, ViewPager.IOnPageChangeListener
	{
		private ViewPager viewPager;
		/// <summary>
		/// Order here is page order: index 0 is the welcome page, index 1 the sponsors page, and
		/// OnPageSelected maps dots by these indexes.
		/// </summary>
		private int[] layouts = {Resource.Layout.ImageFragmentView,
			Resource.Layout.VideoFragmentView
		};
		LinearLayout pageIndicator;
		ImageButton firstDot;
		ImageButton secondDot;

		protected override void OnCreate (Android.OS.Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			SetContentView (Resource.Layout.AboutUs);
			pageIndicator = FindViewById<LinearLayout> (Resource.Id.PageIndicator);
			firstDot = FindViewById<ImageButton> (Resource.Id.firstDot);
			secondDot = FindViewById<ImageButton> (Resource.Id.secondDot);

			viewPager = FindViewById<ViewPager> (Resource.Id.viewPager);
			// The adapter gets the layouts array as it stands, and OnPageSelected only handles
			// positions 0 and 1, so a third layout here would get no dot change.
			viewPager.Adapter = new ViewPagerAdapter (this, layouts);
			viewPager.AddOnPageChangeListener (this);

			pageIndicator.SetBackgroundColor (Colors.mainColor ());

			RelativeLayout menuBar = FindViewById<RelativeLayout> (Resource.Id.menuBar);
			ImageButton hamburgerButton = (ImageButton)FindViewById (Resource.Id.HamburgerButton);
			menuBar.SetBackgroundColor (Colors.mainColor());

			hamburgerButton.Click += delegate {
				LateralMenu.sharedInstance().openDialog (this);
			};
		}

		private AboutViewModel model = new AboutViewModel();

		//PageIndicator Methods
		public void OnPageScrollStateChanged(int state) {
			
		}

		public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels) {
			
		}

		public void OnPageSelected(int position) {
			// Exactly one dot shows the pressed drawable; a position other than 0 or 1 leaves both
			// dots as they were.
			switch (position) {

			case 0: 
				firstDot.SetBackgroundResource (Resource.Drawable.circlePressed);
				secondDot.SetBackgroundResource (Resource.Drawable.circleUnpressed);
				break;

			case 1: 
				firstDot.SetBackgroundResource (Resource.Drawable.circleUnpressed);
				secondDot.SetBackgroundResource (Resource.Drawable.circlePressed);
				break;

			}
		}

		public override void OnBackPressed () {
			base.OnBackPressed ();
			Finish ();
		}
	}
}
