/*
 * Shows the about screen in portrait and tints its button, header label and header layout with the
 * shared main colour. Tapping the button opens a fixed web address in whatever app handles a view
 * intent.
 */
using Android.Widget;
using Android.App;
using Android.OS;
using Android.Content;
using Android.Content.PM;

using System;

using Zallabex;

namespace Zallabex.Droid
{
    [Activity(Label = "AboutViewActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AboutViewActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.About);

            var websiteBtn = FindViewById<Button>(Resource.Id.ForXBut);
            var headerLabel = FindViewById<TextView>(Resource.Id.about_header_header);
            var headerLayout = FindViewById<RelativeLayout>(Resource.Id.lytHeaderDialog);

            websiteBtn.SetBackgroundColor(Colors.mainColor());
            headerLabel.SetBackgroundColor(Colors.mainColor());
            headerLayout.SetBackgroundColor(Colors.mainColor());

            // Each tap builds a fresh ActionView intent, and the system chooses which app handles
            // it.
            websiteBtn.Click += (a, c) =>
            {
                var uri = Android.Net.Uri.Parse("http://www.eventcenter.example");
                var intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);
            };
            
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            Finish();
        }
    }
}
