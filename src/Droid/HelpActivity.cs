/*
 * Builds the help screen: a toolbar tinted in the main color with a menu button, a phone button
 * that opens the dialer with a fixed number, and a mail button that hands a prefilled message to
 * an email app.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Net;
using Android.Content;

namespace Zallabex.Droid
{

	[Activity (Label = "HelpActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]			
	public class HelpActivity : Activity {

		protected override void OnCreate (Android.OS.Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			SetContentView (Resource.Layout.HelpView);

			//PhoneButton
			ImageButton phoneButton = FindViewById<ImageButton> (Resource.Id.phoneButton);
			ImageButton mailButton = FindViewById<ImageButton> (Resource.Id.mailButton);

			RelativeLayout toolbar = (RelativeLayout)FindViewById (Resource.Id.menuBar);
			ImageButton hamburgerButton = (ImageButton)FindViewById (Resource.Id.HamburgerButton);

			toolbar.SetBackgroundColor (Colors.mainColor ());

			hamburgerButton.Click += delegate {
				LateralMenu.sharedInstance().openDialog (this);
			};

			phoneButton.Click += delegate {
				var uri = Android.Net.Uri.Parse ("tel:+xxxxxxx");
				// ACTION_DIAL opens the dialer with the number and needs no CALL_PHONE permission,
				// so the user places the call.
				var intent = new Intent (Intent.ActionDial);
				intent.SetData (uri);
				StartActivity (intent);
			};

			//MailButtonAction
			mailButton.Click += delegate {
				// ACTION_SEND with the message/rfc822 type set below asks for apps that handle
				// email; the To and Cc extras take string arrays, and the subject is left empty.
				Intent emailIntent = new Intent(Intent.ActionSend);
				emailIntent.PutExtra(Android.Content.Intent.ExtraEmail, new string[]{"example@mail"});
				emailIntent.PutExtra(Android.Content.Intent.ExtraCc, new string[]{"Contacto "});
				emailIntent.PutExtra(Android.Content.Intent.ExtraSubject, "");
				emailIntent.SetType("message/rfc822");
				StartActivity(emailIntent);
			};
		}
	}
}
