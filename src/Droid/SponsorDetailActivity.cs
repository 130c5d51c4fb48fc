/*
 * Shows one sponsor's details, found through the "sponsor_id" string extra of the starting intent
 * and fetched from the about model. When the sponsor is found, it fills in the name, renders the
 * description as justified gray HTML in a web view, and loads the logo from a URL built from the
 * image name. It also lets both web buttons open the sponsor's site in a browser. A missing, empty
 * or unknown id leaves the views as the layout defines them, with no button handlers attached.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Graphics;
using Android.Webkit;
using FFImageLoading.Views;
using FFImageLoading;
using FFImageLoading.Cache;

namespace Zallabex.Droid
{
	[Activity (Label = "SponsorDetailActivity")]			
	public class SponsorDetailActivity : Activity
	{
		AboutViewModel model = new AboutViewModel();
		TextView titleText,sponsorKindText;
		ImageViewAsync sponsorImage;
		WebView descriptionWebView;
		Button webButton,webTransparentButton;

		string sponsorID;
		SSponsor sponsorRow;

		protected override void OnCreate (Android.OS.Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			SetContentView (Resource.Layout.SponsorDetailView);
			titleText = FindViewById<TextView> (Resource.Id.title_text);
			sponsorImage = FindViewById<ImageViewAsync> (Resource.Id.sponsorImageView);
			descriptionWebView = FindViewById<WebView>(Resource.Id.textViewFromWebView);
			webButton = FindViewById<Button> (Resource.Id.buttonToSponsorWeb);
			sponsorKindText = FindViewById<TextView> (Resource.Id.titleType);
			webTransparentButton = FindViewById<Button> (Resource.Id.buttonTransparent);
			webButton.SetTextColor (Colors.mainColor ());
			sponsorKindText.SetTextColor (Colors.mainColor ());
			RelativeLayout menuBar = FindViewById<RelativeLayout> (Resource.Id.menuBar);
			ImageButton hamburgerButton = (ImageButton)FindViewById (Resource.Id.HamburgerButton);
			menuBar.SetBackgroundColor (Colors.mainColor());

			hamburgerButton.Click += delegate {
				LateralMenu.sharedInstance().openDialog (this);
			};


			sponsorID = Intent.GetStringExtra ("sponsor_id");
			// Checked for both null and empty, since the extra may be absent from the intent.
			if (sponsorID != "" && sponsorID != null) {
				sponsorRow = model.getSponsorAt (sponsorID);
				if (sponsorRow != null) {
					
					titleText.Text = sponsorRow.sponsor_name;
					sponsorKindText.Visibility = ViewStates.Gone;

					string htmlText = "<html><body style='text-align:justify; color:#65686D'>" + sponsorRow.description +"</body></html>";
					descriptionWebView.LoadData (htmlText, "text/html", "utf-8");
					// Handlers are attached only here, after the lookup succeeded, so a click
					// handler always sees a non-null sponsorRow.
					webButton.Click += WebButton_Click;
					webTransparentButton.Click += WebButton_Click;

					string image_url = CTKernel.imageStringURL (sponsorRow.image_name);
					if (!string.IsNullOrEmpty(image_url)) {
						// CacheType.All keeps the image in both the memory and disk caches; a
						// failed download gets up to three retries, 200 ms apart.
						ImageService.Instance.LoadUrl(image_url).Retry(3,200).WithCache(FFImageLoading.Cache.CacheType.All).Into (sponsorImage);
					}
				}
			}
		}

		private void webTransparentButton_Click(object sender, EventArgs e)
		{
			if (sponsorRow.sponsor_url != null && sponsorRow.sponsor_url != "" && sponsorRow.sponsor_url.StartsWith("http")) {
				var uri = Android.Net.Uri.Parse (sponsorRow.sponsor_url);
				var intent = new Intent (Intent.ActionView, uri);
				this.StartActivity (intent);
			}
		}

		private void WebButton_Click(object sender, EventArgs e)
		{
			if (sponsorRow.sponsor_url != null && sponsorRow.sponsor_url != "" && sponsorRow.sponsor_url.StartsWith("http")) {
				var uri = Android.Net.Uri.Parse (sponsorRow.sponsor_url);
				var intent = new Intent (Intent.ActionView, uri);
				this.StartActivity (intent);
			}
		}
	}
}
