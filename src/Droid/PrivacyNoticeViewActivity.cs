/*
 * Shows the privacy notice taken from a string resource. When the text is longer than 20
 * characters, it is rendered as HTML in a WebView and the plain message view is hidden. Otherwise
 * the message view is shown instead. The title and header take the main color, the menu button
 * opens the lateral menu, and the layout's privacy button is hidden on this screen.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using FlyMore_Drukkenguyon_Methode_Conferences.Droid;

namespace Zallabex.Droid
{
    [Activity(Label = "Aviso privacidad", ScreenOrientation = ScreenOrientation.Portrait)]
    public class PrivacyNoticeViewActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.SetContentView(Resource.Layout.activity_privacy);

            var title = FindViewById<TextView>(Resource.Id.privacyTitle);
            var message = this.FindViewById<TextView>(Resource.Id.content);
            var webView = this.FindViewById<WebView>(Resource.Id.privacyWebView);

            string notice = this.Resources.GetString(Resource.String.privacy_notice);

            // The length decides the branch. A 15-character string shows the message view and
            // loads nothing into the WebView; a 21-character one is rendered as HTML.
            if (notice.Length > 20)
            {
                message.Visibility = ViewStates.Gone;
                // A transparent background lets the layout behind the WebView show through the
                // page.
                webView.SetBackgroundColor(Color.Transparent);
                // No base URL is given, so the notice is loaded as inline HTML decoded as UTF-8.
                webView.LoadDataWithBaseURL(null, notice, "text/html", "utf-8", null);
            }
            else
            {
                message.Visibility = ViewStates.Visible;
            }

            title.SetTextColor(Colors.mainColor());

            var layoutHeader = this.FindViewById<RelativeLayout>(Resource.Id.headerLayout);
            layoutHeader.SetBackgroundColor(Colors.mainColor());

            //Conexión con menú
            var menu = this.FindViewById<ImageButton>(Resource.Id.menuButton);
            menu.Click += (object sender, System.EventArgs e) =>
            {
                LateralMenu.sharedInstance().openDialog(this);
            };

            var btnPrivacy = FindViewById<Button>(Resource.Id.privacyButton);
            // The layout's privacy button has no role here and is hidden.
            btnPrivacy.Visibility = ViewStates.Gone;
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            Finish();
        }
    }
}
