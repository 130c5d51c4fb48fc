/*
 * Lets the signed-in user edit profile fields and change the profile photo. OnCreate finds the
 * views, tints both buttons with one shared drawable and runs LoadView, which colors the labels,
 * wires the save button and calls loadDatas to fill the fields from the model's current user.
 * Saving sends only the filled fields, together with that user, to the model and on success
 * returns to ProfileActivity. The photo button opens a dialog at the bottom of the screen whose
 * choice starts the camera (request 1) or the gallery picker (request 2). OnActivityResult turns
 * the returned image into PNG bytes, uploads them and reloads the data.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Database.SQLite;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;

using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using FFImageLoading;
using FFImageLoading.Transformations;
using Java.IO;
using Android.Support.V4.Content;

namespace Zallabex.Droid
{
	[Activity (Label = "ProfileActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]			
	public class ProfileEditActivity : Activity
	{
		ProfileViewModel model = new ProfileViewModel ();
		SpeakerViewModel speakerModel = new SpeakerViewModel ();
		SUser currentUser;
		private EditText etLastName, etNamePerfil, etCountryText, etPhoneText, etMailText, etCompanyText, etPositionText;
		private RelativeLayout menuBar, Separator;
		private TextView tvCompany, tvPosition, tvCountry, tvState, tvCity, tvMail, tvPhone; 
		Button btnpicture,btnSave;
		public static File _file;
		public static File _dir;

		protected override void OnCreate (Android.OS.Bundle savedInstanceState) {
			base.OnCreate (savedInstanceState);

			SetContentView (Resource.Layout.ProfileView);

			menuBar = (RelativeLayout)FindViewById(Resource.Id.menuBar);
			Separator = (RelativeLayout)FindViewById(Resource.Id.Separator);

			etNamePerfil = (EditText)FindViewById (Resource.Id.etNamePerfil);
			etLastName = (EditText)FindViewById (Resource.Id.etLastName);
			etCountryText = (EditText)FindViewById (Resource.Id.etCountryText);
			etMailText = (EditText)FindViewById (Resource.Id.etMailText);
			etCompanyText = (EditText)FindViewById (Resource.Id.etCompanyText);
			etPositionText = (EditText)FindViewById (Resource.Id.etPositionText);
			etPhoneText = (EditText)FindViewById (Resource.Id.etPhoneText);

			btnpicture = (Button)FindViewById (Resource.Id.btnsavepicture);
			btnSave = (Button)FindViewById (Resource.Id.btnSave);

			tvCompany = (TextView)FindViewById (Resource.Id.tvCompany);
			tvPosition = (TextView)FindViewById (Resource.Id.tvPosition);
			tvCountry = (TextView)FindViewById (Resource.Id.tvCountry);
			tvState = (TextView)FindViewById (Resource.Id.tvState);
			tvCity = (TextView)FindViewById (Resource.Id.tvCity);
			tvMail = (TextView)FindViewById (Resource.Id.tvMail);
			tvPhone = (TextView)FindViewById (Resource.Id.tvPhone);

			Drawable buttonBackground = Android.Support.V4.Content.Res.ResourcesCompat.GetDrawable(btnpicture.Resources, Resource.Drawable.imageprofile50, null);          
			buttonBackground.SetColorFilter(Colors.mainColor(), PorterDuff.Mode.SrcAtop);
			btnpicture.SetBackgroundDrawable(buttonBackground);
			// Both buttons get the same Drawable instance, so the main-color filter set above
			// applies to both of them.
			btnSave.SetBackgroundDrawable(buttonBackground);

			btnpicture.Click += Btnpicture_Click;

			// Any exception from LoadView is caught here, so the screen still opens even if setup
			// or data loading stops partway.
			try{
				LoadView ();
			}
			catch (Exception e) {
				var message = e.Message;
			}
		}

		public void LoadView() {

			menuBar.SetBackgroundColor (Colors.mainColor ());
			Separator.SetBackgroundColor (Colors.mainColor ());

			tvCompany.SetTextColor (Colors.mainColor ());
			tvPosition.SetTextColor (Colors.mainColor ());
			tvCountry.SetTextColor (Colors.mainColor ());
			tvMail.SetTextColor (Colors.mainColor ());
			tvPhone.SetTextColor (Colors.mainColor ());

			// The handler reads currentUser at click time. That is whatever loadDatas last got
			// from the model, which may be null.
			btnSave.Click += (object sender, EventArgs e) => {
				Dictionary<String, String> userData = new Dictionary<string, string>();
				// Names, company, position and country are sent when they have text, email and
				// phone only when longer than three characters. A field not sent is left unchanged
				// rather than cleared.
				if (etNamePerfil.Text.Length > 0) {
					userData.Add("first_name",etNamePerfil.Text);
				}
				if (etLastName.Text.Length > 0) {
					userData.Add("last_name",etLastName.Text);
				}
				if (etCompanyText.Text.Length > 0) {
					userData.Add("company",etCompanyText.Text);
				}
				if (etPositionText.Text.Length > 0) {
					userData.Add("position",etPositionText.Text);
				}
				if (etCountryText.Text.Length > 0) {
					userData.Add("country",etCountryText.Text);
				}
				if (etMailText.Text.Length > 3) {
					userData.Add("email",etMailText.Text);
				}
				if (etPhoneText.Text.Length > 3) {
					userData.Add("mobile_number",etPhoneText.Text);
				}
				// On failure nothing is shown and the screen stays open with the edits in place;
				// on success a new ProfileActivity is opened and this one finishes.
				if(model.updateUser(userData, currentUser)){
					Toast.MakeText(this, "Perfil actualizado", ToastLength.Long).Show();
					Android.Content.Intent profileIntent = new Android.Content.Intent (this, typeof (ProfileActivity));
					StartActivity (profileIntent);
					Finish();
				}
			};

			loadDatas (); 

			ImageButton hamburgerButton = (ImageButton)FindViewById (Resource.Id.HamburgerButton);
			hamburgerButton.Click += delegate {
				LateralMenu.sharedInstance().openDialog (this);
			};
		}

		private void Btnpicture_Click (object sender, EventArgs e)
		{
			Dialog dialog = new Dialog (this);
			// A window without a title bar; it must be requested before SetContentView.
			dialog.RequestWindowFeature ((int)WindowFeatures.NoTitle);
			dialog.SetContentView (Resource.Layout.ProfilePhotoOptions);
			var lp = dialog.Window.Attributes;
			lp.Title = null;
			lp.Gravity = GravityFlags.Bottom;
			TextView title = dialog.FindViewById<TextView>(Resource.Id.askLabel);
			TextView subtitle = dialog.FindViewById<TextView>(Resource.Id.takePictureLabel);
			title.SetTextColor (Colors.mainColor ());
			subtitle.SetTextColor (Colors.mainColor ());

			var listView = (ListView)dialog.FindViewById(Resource.Id.profilePhotoOptions);
			listView.Adapter = new ProfilePhotoOptionsDialog (this);
			listView.ItemClick += (sender1, e2) => {
				// Position 0 is the first option of ProfilePhotoOptionsDialog; request codes 1 and
				// 2 choose the branch taken in OnActivityResult.
				if (e2.Position == 0) { //Camara
					var intent = new Intent (Android.Provider.MediaStore.ActionImageCapture);
					StartActivityForResult (intent, 1);
					dialog.Dismiss ();
				}
				else { //From Gallery
					var intent = new Intent (Intent.ActionPick, Android.Provider.MediaStore.Images.Media.ExternalContentUri);
					StartActivityForResult (intent, 2);
					dialog.Dismiss ();
				}
			};

			Button cancel = (Button)dialog.FindViewById(Resource.Id.profilePhotoOptionsCancel);

			cancel.Click += delegate {
				dialog.Dismiss();
			};

			dialog.Window.SetBackgroundDrawableResource(Resource.Drawable.bg_white_rounded_22dp);
			dialog.Show ();
		}

		protected override void OnActivityResult (int requestCode, [GeneratedEnum] Result resultCode, Intent data)
		{
			base.OnActivityResult (requestCode, resultCode, data);
			if (resultCode == Result.Ok) {
				if (requestCode == 1) {
					// With no output location given, the camera intent returns only a small
					// thumbnail Bitmap in the "data" extra, and that thumbnail is what gets
					// uploaded.
					var bitmap = (Bitmap)data.GetParcelableExtra("data");
					using (var stream = new System.IO.MemoryStream ()) {
						// PNG is lossless, so the quality argument 0 has no effect on the output.
						bitmap.Compress (Android.Graphics.Bitmap.CompressFormat.Png, 0, stream);
						byte[] bitmapData = stream.ToArray();
						model.uploadImage (bitmapData);
						loadDatas();
					}
				}
				else {
					// Every result other than request 1 is treated as a gallery pick, whose Data
					// is the chosen image's content URI.
					Android.Net.Uri imageUri = data.Data;
					// The image is stretched to exactly 240 by 240 without keeping its aspect
					// ratio: an 800 by 600 photo is scaled by 0.3 horizontally and by 0.4
					// vertically.
					var bitmap = Bitmap.CreateScaledBitmap (MediaStore.Images.Media.GetBitmap (ContentResolver, imageUri), 240, 240, false);
					using (var stream = new System.IO.MemoryStream ()) {
						bitmap.Compress (Bitmap.CompressFormat.Png, 0, stream);
						byte[] bitmapData = stream.ToArray();
						if(model.uploadImage (bitmapData)) {
							Toast.MakeText (this, "Imagen actualizada", ToastLength.Short).Show();
						}
						else {
							Toast.MakeText (this, "Imagen no actualizada", ToastLength.Short).Show();
						}
					}
				}
			}
			// This runs for every result, including cancellations, so the fields and photo are
			// refilled from the current user each time.
			loadDatas ();
		}

		public override void OnBackPressed () {
			base.OnBackPressed ();
			Finish();
			// Pressing back on this screen leads to a fresh ProfileActivity, just as a successful
			// save does.
			Android.Content.Intent profileIntent = new Android.Content.Intent (this, typeof (ProfileActivity));
			StartActivity (profileIntent);
		}

		/// <summary>
		/// Overwrites every field with the current user's values, so unsaved edits are lost
		/// whenever it runs; with no current user, the fields and image are left as they are.
		/// </summary>
		public void loadDatas() {
			currentUser = model.getCurrentUser ( );
			if (currentUser != null){
				etNamePerfil.Text=currentUser.first_name;
				etLastName.Text=currentUser.last_name;
				etCountryText.Text=currentUser.country;
				etMailText.Text=currentUser.email;
				etPhoneText.Text=currentUser.mobile_number ;
				etCompanyText.Text=currentUser.company;
				etPositionText.Text=currentUser.position;

				string imageURL = CTKernel.imageStringURL (currentUser.image_name);
				FFImageLoading.Views.ImageViewAsync image = FindViewById<FFImageLoading.Views.ImageViewAsync> (Resource.Id.profileEditImage);
				// A null or empty URL from CTKernel falls back to the bundled face image;
				// otherwise the photo is cropped to a circle, with up to three retries 200 ms
				// apart.
				if (imageURL != null && imageURL.Length > 0) {
					ImageService.Instance.LoadUrl(imageURL).Transform (new CircleTransformation ()).Retry(3,200).Into (image);
				} else {
					image.SetImageResource (Resource.Drawable.user_face);
				}
			}
		}
	}
}
