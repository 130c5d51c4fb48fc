using System;

using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Support.V7.Widget;
using Android.Webkit;

namespace Zallabex.Droid
{
	/// <summary>
	/// Holds the image, description web view and video button of one gallery cell; a tap on the
	/// cell is passed to the listener with the holder's position.
	/// </summary>
	public class MemoriesCellHolder : RecyclerView.ViewHolder
	{
		public FFImageLoading.Views.ImageViewAsync imageView { get; private set; }
		public WebView descriptionWebView { get; private set; }
		public ImageButton videoButton { get; private set; }
		public MemoriesCellHolder(View itemView, Action<int> listener)
			: base(itemView)
		{
			imageView = itemView.FindViewById<FFImageLoading.Views.ImageViewAsync>(Resource.Id.memoriesImageView);
			descriptionWebView = itemView.FindViewById<WebView>(Resource.Id.memoriesDescriptionWebView);
			videoButton = itemView.FindViewById<ImageButton>(Resource.Id.videoButtonMemories);
			itemView.Click += (sender, e) => listener(base.LayoutPosition);
		}
	}
}
