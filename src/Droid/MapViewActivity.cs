/*
 * Shows the current event's location map image with pinch zoom, or a text message when no map
 * image URL is available. OnCreate reads the event, sets up the header and the menu button, and
 * then branches. With an image URL it shows the image view, starts an asynchronous WebClient
 * download and attaches PhotoViewAttacher with a scale range of 0.4 to 2. When the download
 * completes, its bytes are decoded into a bitmap and set on the image view. Errors, cancellation
 * and empty data leave the view without an image.
 */
using System;
using System.Net;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Android.Views;
using FlyMore_Drukkenguyon_Methode_Conferences;
using FlyMore_Drukkenguyon_Methode_Conferences.Droid;
using UK.CO.Senab.Photoview;

namespace Zallabex.Droid{
    [Activity(Label = "MapViewActivity",ScreenOrientation = ScreenOrientation.Portrait)]
	public class MapViewActivity:Activity{
        AboutViewModel model = new AboutViewModel();

        TextView message;
        string imageURL;
        ImageView imageView;

        PhotoViewAttacher photoAttacher;

        protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

            // Read before the views are set up; a null event leaves the map hidden state untouched
            // (the menu button is bound first).
            var event_row = model.getEvent();

            this.SetContentView(Resource.Layout.activity_event_location);
            var layoutHeader = FindViewById<RelativeLayout>(Resource.Id.headerLayout);
            layoutHeader.SetBackgroundColor(Colors.mainColor());

            message = this.FindViewById<TextView>(Resource.Id.content);
            imageView = this.FindViewById<ImageView>(Resource.Id.photoView);

            //Conexión con menú
            var menu = this.FindViewById<ImageButton>(Resource.Id.menuButton);
            menu.Click += (object sender, System.EventArgs e) =>
            {
                LateralMenu.sharedInstance().openDialog(this);
            };

            // Returning here leaves both views at the visibility the layout declares.
            if (event_row == null)
            {
                return;
            }
            // The image URL is built from the event's map image name; an empty result takes the
            // text branch below.
            imageURL = CTKernel.imageStringURL(event_row.map_image_name);
            if(!string.IsNullOrEmpty(imageURL))
            {
                imageView.Visibility = ViewStates.Visible;
                message.Visibility = ViewStates.Gone;

                var uri = new Uri(imageURL);
                var webClient = new WebClient();
                webClient.DownloadDataAsync(uri);
                webClient.DownloadDataCompleted += webClient_DownloadDataCompleted;

                this.photoAttacher = new PhotoViewAttacher(imageView);
                // 0.4 lets the user zoom out to 40% of the fitted size, and 2 allows up to double
                // size.
                this.photoAttacher.MinimumScale = 0.4F;
                this.photoAttacher.MaximumScale = 2F;

            }
            else
            {
                imageView.Visibility = ViewStates.Gone;
                message.Visibility = ViewStates.Visible;
            }

         }

        void webClient_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            // A failed or cancelled download returns silently; the image view stays visible but
            // empty, and the text message stays hidden.
            if (e.Error != null || e.Cancelled)
            {
                return;
            }

            var result = e.Result;

            if (result == null || result.Length == 0)
            {
                return;
            }
            else
            {
                // BitmapFactory returns null for bytes it cannot decode, in which case the view is
                // left without an image.
                var image = Android.Graphics.BitmapFactory.DecodeByteArray(result, 0, result.Length);
                imageView.SetImageBitmap(image);
            }
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            Finish();
        }
    }
}
