/*
 * Shows the terms and conditions text from the terms_text string resource, with a title and
 * toolbar in the main color and a menu button that opens the lateral menu.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.App;
using Android.Util;
using Android.Webkit;
using Android.Widget;

namespace Zallabex.Droid
{
	[Activity (Label = "Términos y condiciones", ScreenOrientation = ScreenOrientation.Portrait)]			
	public class TermsConditionsActivity : Activity
	{
		protected override void OnCreate (Android.OS.Bundle savedInstanceState) {
			base.OnCreate (savedInstanceState);
			SetContentView (Resource.Layout.TermsConditionsView);

			//TitleLabel
			TextView titleLabel = (TextView)FindViewById (Resource.Id.title_text);

			//Description
			TextView descriptionLabel = FindViewById<TextView> (Resource.Id.description_label);

			//WebView
			WebView webView = FindViewById<WebView>(Resource.Id.webViewTerms);

			//TextDescriptionWebView
			string description = this.Resources.GetString (Resource.String.terms_text);
			// More than 20 characters counts as real content: it is rendered as HTML in a
			// transparent web view and the fallback label is hidden. With 20 characters or fewer,
			// the label stays visible instead.
			if(description.Length > 20){
				descriptionLabel.Visibility = Android.Views.ViewStates.Gone;
				webView.SetBackgroundColor (Color.Transparent);
				// Loaded with a null base URL and UTF-8, so the resource text is taken as HTML as
				// it is.
				webView.LoadDataWithBaseURL (null, description, "text/html", "utf-8", null);
			}else{
				descriptionLabel.Visibility = Android.Views.ViewStates.Visible;
			}

			//ColorView
			titleLabel.SetTextColor (Colors.mainColor ());

			//ToolbarColor
			RelativeLayout toolbar = (RelativeLayout)FindViewById (Resource.Id.menuBar);
			ImageButton hamburgerButton = (ImageButton)FindViewById (Resource.Id.HamburgerButton);

			toolbar.SetBackgroundColor (Colors.mainColor ());

			hamburgerButton.Click += delegate {
				LateralMenu.sharedInstance().openDialog (this);
			};
		}

		public override void OnBackPressed () {
			base.OnBackPressed ();
			Finish ();
		}

	}
}
