/*
 * Holds one sponsor row's image and More button. A tap on the button goes to the given listener
 * with the row's layout position at the moment of the tap, so positions stay right after items
 * move.
 */
using System;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using FFImageLoading.Views;

namespace Zallabex.Droid
{
    public class MainMenuImageHolder : RecyclerView.ViewHolder
    {
        public ImageViewAsync imageView { get; private set; }
        public Button button { get; private set; }
        public MainMenuImageHolder(View itemView, Action<int> listener) : base(itemView)
        {
            imageView = itemView.FindViewById<ImageViewAsync>(Resource.Id.imagen);
            button = itemView.FindViewById<Button>(Resource.Id.buttonMore);
            button.Click += (sender, e) => listener(base.LayoutPosition);
        }
    }
}
