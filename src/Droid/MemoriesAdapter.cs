/*
 * Binds a list of gallery images to a RecyclerView. Each cell, held by a MemoriesCellHolder, gets
 * its image loaded from a URL built from the image name and its description rendered as HTML. A
 * tap reaches the holder, which calls OnClick with the cell position, and the adapter then raises
 * ItemClick with that position.
 */
using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Content;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.Graphics.Drawables.Shapes;
using Android.Graphics.Drawables;
using Android.Support.V4.Content;
using Android.Graphics;
using FFImageLoading;

namespace Zallabex.Droid
{
	public class MemoriesAdapter : RecyclerView.Adapter
	{
		List<SEventGalleryImage> imagesList;
		Context context;
		public event EventHandler<int> ItemClick;

		public MemoriesAdapter(List<SEventGalleryImage> images, Context context) {
			this.imagesList = images;
			this.context = context;
		}

		public override RecyclerView.ViewHolder OnCreateViewHolder (ViewGroup parent, int viewType)
		{
			return new MemoriesCellHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.MemoriesCell, parent, false), OnClick);
		}

		public override void OnBindViewHolder (RecyclerView.ViewHolder holder, int position)
		{
			var item = imagesList [position];
			var cellHolder = holder as MemoriesCellHolder;
			// Gallery cells never show the video button, so it is hidden on every bind, including
			// binds of recycled holders.
			cellHolder.videoButton.Visibility = ViewStates.Gone;
			// If the download fails it is retried once, after 200 ms.
			ImageService.Instance.LoadUrl(CTKernel.imageStringURL(item.image_name)).Retry(1,200).Into (cellHolder.imageView);
			// Loaded with a base URL, so the description is read as UTF-8 HTML as it is, not as
			// URL-encoded data where a "%" or "#" would garble or cut it.
			cellHolder.descriptionWebView.LoadDataWithBaseURL (null, item.description, "text/html", "utf-8", null);
		}

		void OnClick (int position)
		{
			// With no subscriber, a tap is ignored.
			if (ItemClick != null) {
				ItemClick (this, position);
			}
		}

		public override int ItemCount
		{
			get
			{
				return imagesList.Count;
			}
		}
	}
}
