// Stand-in for Xamarin.Android.Support.v4: Android.Support.V4.Widget.SwipeRefreshLayout and
// Android.Support.V4.Content.Res.ResourcesCompat.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Support.V4.Widget
{
    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context) : base(context)
        {
        }

        public bool Refreshing { get; set; }

        public event EventHandler Refresh;

        // The user pulls the content down.
        internal void Pull()
        {
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Android.Support.V4.Content.Res
{
    public static class ResourcesCompat
    {
        public static Drawable GetDrawable(Resources res, int id, Resources.Theme theme)
        {
            // Ignores res and theme, unlike ResourcesCompat, which loads the drawable resource the
            // id names.
            return new Drawable(id);
        }
    }
}
