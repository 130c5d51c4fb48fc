// Stand-in for Xamarin.FFImageLoading: ImageService, TaskParameter (FFImageLoading.Work),
// ImageViewAsync (FFImageLoading.Views), CircleTransformation/ITransformation and CacheType.
// A renderer, not a downloader: Into(view) makes the view show the URL.
using Android.Content;

namespace FFImageLoading
{
    public class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        public Work.TaskParameter LoadUrl(string url)
        {
            return new Work.TaskParameter(url);
        }
    }
}

namespace FFImageLoading.Work
{
    public interface ITransformation
    {
    }

    public class TaskParameter
    {
        readonly string url;

        internal TaskParameter(string url)
        {
            this.url = url;
        }

        public TaskParameter Transform(ITransformation transformation)
        {
            return this;
        }

        public TaskParameter Retry(int retryCount, int millisecondDelay)
        {
            return this;
        }

        public TaskParameter WithCache(Cache.CacheType cacheType)
        {
            return this;
        }

        // A missing URL leaves the view as it was (the load fails).
        public void Into(Views.ImageViewAsync imageView)
        {
            if (!string.IsNullOrEmpty(url))
            {
                imageView.Image = url;
            }
        }
    }
}

namespace FFImageLoading.Views
{
    public class ImageViewAsync : Android.Widget.ImageView
    {
        public ImageViewAsync(Context context) : base(context)
        {
        }
    }
}

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : Work.ITransformation
    {
    }
}

namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        Memory,
        Disk,
        All,
        None
    }
}
