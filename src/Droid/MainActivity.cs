/*
 * Shows the main layout with a header tinted in the main colour, plus a button that counts its own
 * taps in its label.
 */
using Android.App;
using Android.Widget;
using Android.OS;

using Zallabex;

namespace Zallabex.Droid
{
	public class MainActivity : Activity
	{
		int count = 1;

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
            SetContentView (Resource.Layout.Main);

			Button button = FindViewById<Button> (Resource.Id.myButton);

            var headerLayout = FindViewById<RelativeLayout>(Resource.Id.lytHeaderDialogSao);
            headerLayout.SetBackgroundColor(Colors.mainColor());

            button.Click += delegate {
				// The post-increment shows the current value and then raises it, so the first tap
				// reads "1 clicks!".
				button.Text = string.Format ("{0} clicks!", count++);
			};
		}
	}
}
