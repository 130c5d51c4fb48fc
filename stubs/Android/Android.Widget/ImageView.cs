// Stand-in for Mono.Android: Android.Widget.ImageView and ImageButton.
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Views;

namespace Android.Widget
{
    public class ImageView : View
    {
        // What the view shows: a drawable's name, a bitmap's size or an image URL.
        internal string Image;
        internal ScaleType Scale;

        public ImageView(Context context) : base(context)
        {
        }

        public void SetImageResource(int resId)
        {
            Image = resId == 0 ? null : ResourceTable.Name("Drawable", resId) ?? string.Format("0x{0:x}", resId);
        }

        public void SetImageBitmap(Bitmap bm)
        {
            // Keeps only a size label such as "bitmap 64x48" and drops the pixels, which Android
            // would draw.
            Image = bm == null ? null : "bitmap " + bm.Width + "x" + bm.Height;
        }

        public void SetImageDrawable(Drawable drawable)
        {
            Image = drawable == null ? null : drawable.Name;
        }

        public void SetScaleType(ScaleType scaleType)
        {
            Scale = scaleType;
        }

        public enum ScaleType
        {
            FitCenter,
            CenterCrop
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
        }
    }
}
