using System;
using System.Collections.Generic;
using FFImageLoading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Support.V4.Widget;
using FFImageLoading.Work;
using FFImageLoading.Transformations;
using FFImageLoading.Views;

namespace Zallabex.Droid
{
        [Activity(Label = "MediaActivity", ScreenOrientation = ScreenOrientation.Portrait)]
	public class MediaActivity : Activity
	{
		MediaViewModel model = new MediaViewModel();
		private ListView mediaList;
		private List<SMedia> mediaRows;
		private SwipeRefreshLayout mediaSwipeRefreshLayout;
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.MediaLayout);
			mediaList = FindViewById<ListView>(Resource.Id.mediaListView);
			RelativeLayout headerLayout = FindViewById<RelativeLayout>(Resource.Id.welcomeMenuLayout);
			TextView emptyListTextView = FindViewById<TextView>(Resource.Id.emptyListTextView);
			mediaSwipeRefreshLayout = (SwipeRefreshLayout)FindViewById(Resource.Id.mediaSwipeRefreshLayout);
			ImageButton menuButton = (ImageButton)FindViewById(Resource.Id.menuButton);

			menuButton.Click += delegate
			{
				LateralMenu.sharedInstance().openDialog(this);
			};

			headerLayout.SetBackgroundColor(Colors.mainColor());

			// The list is built once from listMedia; an empty result shows the empty-list text and
			// attaches no adapter or click handler.
			model.listMedia();
			mediaRows = model.mediaRows;
			if (mediaRows.Count > 0)
			{

				emptyListTextView.Visibility = ViewStates.Gone;
                MediaAdapter adapter = new MediaAdapter(this, mediaRows);
                mediaList.Adapter = adapter;
                mediaList.ItemClick += MediaList_ItemClick;
			}
			else
			{
				emptyListTextView.Visibility = ViewStates.Visible;
			}

			// The refresh only reloads rows when updateMediaData returns true. The adapter is
			// given the reloaded list, so the rows shown are the ones a tap indexes.
			mediaSwipeRefreshLayout.Refresh += delegate
			{
				if (model.updateMediaData() == true)
				{
					model.listMedia();
				}

				mediaRows = model.mediaRows;
				mediaList.Adapter = new MediaAdapter(this, mediaRows);
				// Stopping the spinner here means the refresh is synchronous on the UI thread.
				mediaSwipeRefreshLayout.Refreshing = false;
			};
            } //end OnCreate
            
		private void MediaList_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			// Position indexes mediaRows, the list the adapter shows (a refresh gives the adapter
			// the reloaded list).
			SMedia mediaRow = mediaRows[e.Position];
			// Only URLs starting with "http" are opened; anything else, however short, is ignored.
			if ((mediaRow.video_url != null) && (mediaRow.video_url != "") && mediaRow.video_url.StartsWith("http", StringComparison.Ordinal))
			{
				Android.Net.Uri uri = Android.Net.Uri.Parse(mediaRow.video_url);
				Intent intent = new Intent(Intent.ActionView, uri);
				StartActivity(intent);
			}
		}
		public override void OnBackPressed()
		{
			//Pass the back click event to the parent method.
			//This will end up closing our activity.
			base.OnBackPressed();
			Finish();
		}
	}
	/// <summary>
	/// Indexer returns the title; GetItemId is just the position.
	/// </summary>
	class MediaAdapter : BaseAdapter<string>
	{
		List<SMedia> mediaRows;
		Context nContext;

		public MediaAdapter(Context context, List<SMedia> items)
		{
			mediaRows = items;
			nContext = context;
		}
		public override int Count
		{
			get { return mediaRows.Count; }
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		public override string this[int position]
		{
			get { return mediaRows[position].title_name; }
		}

		//create a new cell, sets the label and image, and returns the result
		public override View GetView(int position, View convertView, ViewGroup parent)
		{

			//return view for row using myview
			SMedia row = mediaRows[position];

			// If not a loaded then return
			Java.Lang.Object objID = position;
			// A fresh row is inflated without a parent so the ListView can lay it out itself.
			if (convertView == null)
			{
				convertView = LayoutInflater.From(nContext).Inflate(Resource.Layout.MediaRow, null, false);
			}
			//Already loaded
			else if (convertView.Tag != null && convertView.Tag == objID)
			{
				return convertView;
			}

			// A row with id 0 is returned unfilled, so a recycled view still shows the previous
			// item's contents.
			if (row.id == 0)
			{
				return convertView;
			}

			// Setup
			// Stores the ref id on the object itself so we could compare later
			convertView.Tag = objID;
			TextView titleTextView = convertView.FindViewById<TextView>(Resource.Id.titleTextView);
			ImageViewAsync mediaImageView = convertView.FindViewById<ImageViewAsync>(Resource.Id.mediaImageView);

			titleTextView.SetTextColor(Colors.mainColor());

			#region Update UI

			titleTextView.Text = mediaRows[position].title_name;

			// The old drawable is cleared first so a recycled row does not show another item's
			// image while the new one loads.
			mediaImageView.SetImageDrawable(null);

			string imageUrlString = CTKernel.imageStringURL(mediaRows[position].image_name);
			if (!String.IsNullOrEmpty(imageUrlString))
			{
				// Thumbnails are cropped to a circle and retried 3 times, 200 ms apart; with no
				// image name a bundled placeholder is shown.
				ImageService.Instance.LoadUrl(imageUrlString)
							.Transform(new CircleTransformation())
							.Retry(3, 200)
							.Into(mediaImageView);
			}
			else
			{
				mediaImageView.SetImageResource(Resource.Drawable.matcha1x1);
			}
			#endregion


			return convertView;
		}
	}
}
