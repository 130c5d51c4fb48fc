/*
 * Displays the current user's QR code. OnCreate paints the header and footer with the main color.
 * It builds an "id|first last" text from the profile model's current user and renders it with
 * ZXing as a 600 by 600 bitmap. The menu button opens the lateral menu.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content.PM;
using Android.Graphics;
using ZXing.Common;
using FlyMore_Drukkenguyon_Methode_Conferences;
using ZXing;
using ZXing.Mobile;

namespace Zallabex.Droid
{
    [Activity(Label = "QrActivity", ScreenOrientation = ScreenOrientation.Portrait)]
	public class QrActivity : Activity
	{
        ProfileViewModel model = new ProfileViewModel();
        AboutViewModel aboutModel = new AboutViewModel();

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

            this.SetContentView(Resource.Layout.activity_qr);

            var layoutHeader = FindViewById<RelativeLayout>(Resource.Id.headerLayout);
            var layoutFooter = FindViewById<RelativeLayout>(Resource.Id.footerLayout);

            layoutHeader.SetBackgroundColor(Colors.mainColor());
            layoutFooter.SetBackgroundColor(Colors.mainColor());

            var qrImage = this.FindViewById<ImageView>(Resource.Id.qrCode);
            var user = model.getCurrentUser();
            // For example, id 42 with first name A and last name B gives "42|A B".
            var message = user.id.ToString() + "|" + user.first_name + " " + user.last_name;

            qrImage.SetImageBitmap(GetQRCode(message));

            //Conexión con menú
            var menu = this.FindViewById<ImageButton>(Resource.Id.menuButton);
            menu.Click += (object sender, System.EventArgs e) =>
            {
                LateralMenu.sharedInstance().openDialog(this);
            };
		}

        private Android.Graphics.Bitmap GetQRCode(string message)
        {
            var barcodeWriter = new BarcodeWriter();
            barcodeWriter.Format = BarcodeFormat.QR_CODE;
            // Height and width are the requested bitmap size in pixels.
            barcodeWriter.Options = new EncodingOptions
            {
                Height = 600,
                Width = 600
            };
           
            // The ZXing.Mobile writer returns an Android Bitmap that can be set on the ImageView
            // directly.
            return barcodeWriter.Write(message);
        }

        public override void OnBackPressed()
        {
            // Closes only this screen; base.OnBackPressed is not called.
            Finish();
        }
	}
}
