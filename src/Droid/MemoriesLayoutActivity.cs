/*
 * Lists the event's galleries and opens the detail screen for a tapped one. The model fills
 * galleryRows, the same list goes to the adapter, and clicks read galleryRows again by position,
 * so row order and lookup match. An empty list shows the message and attaches no click handler.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using System.Linq;
using Javax.Sql;


namespace Zallabex.Droid
{
    [Activity(Label = "MemoriesLayoutActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MemoriesLayoutActivity : Activity
    {
        List<SEventGallery> galleries;
        EventGalleryViewModel model = new EventGalleryViewModel();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.MemoriesListLayout);

            ListView listView = FindViewById<ListView>(Resource.Id.MemoriesListView);
            RelativeLayout navBar = FindViewById<RelativeLayout>(Resource.Id.topViewBackgroundLayout);
            TextView message = FindViewById<TextView>(Resource.Id.textViewMessage);
            navBar.SetBackgroundColor(Colors.mainColor());

            // Called for its effect on model.galleryRows, which is read on the next line.
            model.listEventGalleries();
            galleries = model.galleryRows;

            if (galleries.Count() > 0)
            {
                message.Visibility = ViewStates.Gone;
                MemoriesListAdapter adapter = new MemoriesListAdapter(this, galleries);
                listView.Adapter = adapter;
                listView.ItemClick += memoriesListView_ItemClick;
            }
            else
            {
                message.Visibility = ViewStates.Visible;
            }

            ImageButton menuBtn = FindViewById<ImageButton>(Resource.Id.menuButton);

            menuBtn.Click += delegate
            {
                LateralMenu.sharedInstance().openDialog(this);
            };
        }

        void memoriesListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            string galleryID = model.galleryRows[e.Position].id.ToString();
            Intent intent = new Intent(this, typeof(MemoriesDetailActivity));
            // The key and type must match MemoriesDetailActivity, which reads gallery_id with
            // GetStringExtra, so the id is passed in its string form.
            intent.PutExtra("gallery_id", galleryID);

            StartActivity(intent);
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            Finish();
        }

    }
}
