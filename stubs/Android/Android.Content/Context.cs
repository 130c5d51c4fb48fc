// Stand-in for Mono.Android: Android.Content.Context, ContentResolver and DialogClickEventArgs.
using System;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Views;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";

        public Resources Resources
        {
            get { return Resources.Shared; }
        }

        public ContentResolver ContentResolver
        {
            get { return ContentResolver.Instance; }
        }

        public void StartActivity(Intent intent)
        {
            ActivityManager.Start(this, intent, -1);
        }

        // Services run in the same process; the only one the app starts is PayPal's, which keeps no state here.
        public void StartService(Intent intent)
        {
        }

        public Drawable GetDrawable(int id)
        {
            return new Drawable(id);
        }

        public Java.Lang.Object GetSystemService(string name)
        {
            // Returns null for every name but the layout inflater, whereas Android returns the
            // matching system service.
            return name == LayoutInflaterService ? LayoutInflater.From(this) : null;
        }
    }

    public class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();
    }

    public class DialogClickEventArgs : EventArgs
    {
        internal DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}
