// Stand-in for the PhotoView binding: UK.CO.Senab.Photoview.PhotoViewAttacher (keeps its zoom range).
using Android.Widget;

namespace UK.CO.Senab.Photoview
{
    public class PhotoViewAttacher : Java.Lang.Object
    {
        public PhotoViewAttacher(ImageView imageView)
        {
            ImageView = imageView;
        }

        internal ImageView ImageView { get; }

        public float MinimumScale { get; set; } = 1f;

        public float MaximumScale { get; set; } = 3f;
    }
}
