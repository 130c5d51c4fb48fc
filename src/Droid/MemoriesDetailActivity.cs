/*
 * Shows one event gallery, named by the gallery_id extra, as a horizontal strip of images with
 * optional links. OnCreate fetches the gallery's images and calls loadView only when that list is
 * not null; otherwise a message replaces the content. loadView reads the gallery record for its
 * title and links, sets up the adapter and layout manager, and shows the highlights and video
 * buttons according to which URLs are present. Taps on an image or on either button open the
 * matching URL in whatever app handles it.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using Javax.Sql;
using FFImageLoading;


namespace Zallabex.Droid
{
    [Activity(Label = "MemoriesDetailActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MemoriesDetailActivity : Activity
    {
        /// <summary>
        /// Taken from the intent in OnCreate. Both loadView and OnItemClick look the gallery up
        /// with it.
        /// </summary>
        public string galleryID;
        EventGalleryViewModel model = new EventGalleryViewModel();
        List<SEventGalleryImage> galleryImages;
        int imageNumber;
        FFImageLoading.Views.ImageViewAsync galleryImageView;
        TextView titleTextView;
        RecyclerView recyclerview;
        SEventGallery eventGallery;
        RelativeLayout separatorView;
        RelativeLayout videoContent;
        RelativeLayout urlContent;
        Android.OS.Handler scrollDelayHandler;
        ImageButton highlightsButton;
        ImageButton btnVideo;
        /// <summary>
        /// This screen's manager, set each time loadView runs.
        /// </summary>
        public Android.Support.V7.Widget.LinearLayoutManager layoutManager;
        /// <summary>
        /// Runnable that scrollDelayHandler posts on scroll changes. It is initialized to an action
        /// that does nothing.
        /// </summary>
        Action scrollToMiddle = () => { };
        TextView message;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.MemoriesDetailLayout);

            RelativeLayout navBar = FindViewById<RelativeLayout>(Resource.Id.topViewBackgroundLayout);

            titleTextView = FindViewById<TextView>(Resource.Id.textViewTitle);
            recyclerview = FindViewById<RecyclerView>(Resource.Id.memoriesRecyclerView);
            highlightsButton = FindViewById<ImageButton>(Resource.Id.highlightsButton);
            btnVideo = FindViewById<ImageButton>(Resource.Id.btnMemoriesVideo);

            separatorView = FindViewById<RelativeLayout>(Resource.Id.dividerLayout);

            message = FindViewById<TextView>(Resource.Id.textViewMessage);

            navBar.SetBackgroundColor(Colors.mainColor());

            galleryID = Intent.GetStringExtra("gallery_id");
            galleryImages = model.listEventGalleryImages(galleryID);

            // Hidden until loadView knows which links exist, so they stay hidden when the image
            // list is null.
            highlightsButton.Visibility = ViewStates.Gone;
            btnVideo.Visibility = ViewStates.Gone;

            // An empty but non-null list still goes through loadView; only null shows the message.
            if(galleryImages != null)
            {
                message.Visibility = ViewStates.Gone;
                loadView();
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

        public void loadView()
        {
            eventGallery = model.getEventGalleryAt(galleryID);
            titleTextView.Text = eventGallery.gallery_name;
            MemoriesAdapter adapter = new MemoriesAdapter(galleryImages, this);

            recyclerview.SetAdapter(adapter);
            layoutManager = new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false);
            recyclerview.SetLayoutManager(layoutManager);
            // The item count is passed once, at setup.
            recyclerview.AddOnScrollListener(new RecyclerViewListener(adapter.ItemCount));
            
            adapter.ItemClick += OnItemClick;
            // The handler is created once and then reused. RemoveCallbacks drops any pending run
            // of scrollToMiddle, and every ScrollChange then queues it again 4 ms later, so a
            // fling posts it many times.
            if (scrollDelayHandler == null) { scrollDelayHandler = new Handler(); }
            scrollDelayHandler.RemoveCallbacks(scrollToMiddle);
            recyclerview.ScrollChange += (sender, e) => { scrollDelayHandler.PostDelayed(scrollToMiddle, 4); };
            // Example: with url set and video_url empty, highlights shows, and both the video
            // button and the separator are hidden. The separator appears only when both links
            // exist.
            if (eventGallery.url != null && eventGallery.url != "")
                highlightsButton.Visibility = ViewStates.Visible;
            else highlightsButton.Visibility = ViewStates.Gone;

            if (eventGallery.video_url != null && eventGallery.video_url != "")
                btnVideo.Visibility = ViewStates.Visible;
            else btnVideo.Visibility = ViewStates.Gone;

            if (eventGallery.url != null && eventGallery.url != "" && eventGallery.video_url != null && eventGallery.video_url != "")
                separatorView.Visibility = ViewStates.Visible;
            else separatorView.Visibility = ViewStates.Gone;

            highlightsButton.Click += HighlightsButton_Click;
            btnVideo.Click += BtnVideo_Click;
        }

        private void BtnVideo_Click(object sender, System.EventArgs e)
        {
            if (eventGallery.video_url != null && eventGallery.video_url != "" && eventGallery.video_url.StartsWith("http", StringComparison.Ordinal))
            {
                var uri = Android.Net.Uri.Parse(eventGallery.video_url);
                var intent = new Intent(Intent.ActionView, uri);
                this.StartActivity(intent);
            }
        }

        private void HighlightsButton_Click(object sender, System.EventArgs e)
        {
            // Only URLs starting with "http" are opened, as for the video button. Anything else,
            // however short, is ignored.
            if (eventGallery.url != null && eventGallery.url != "" && eventGallery.url.StartsWith("http", StringComparison.Ordinal))
            {
                var uri = Android.Net.Uri.Parse(eventGallery.url);
                var intent = new Intent(Intent.ActionView, uri);
                this.StartActivity(intent);
            }
        }

        void OnItemClick(object sender, int position)
        {
            // Reads the list again and indexes it with the adapter's position. This assumes the
            // fresh list has the same order and length as the one bound.
            galleryImages = model.listEventGalleryImages(galleryID);
            if (galleryImages.Count > 0)
            {
                SEventGalleryImage galleryImage = galleryImages[position];
                // Images with no url do nothing when tapped.
                if (galleryImage.url != null && galleryImage.url != "")
                {
                    var uri = Android.Net.Uri.Parse(galleryImage.url);
                    var intent = new Intent(Intent.ActionView, uri);
                    this.StartActivity(intent);
                }
            }
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            Finish();
        }
    }
}
