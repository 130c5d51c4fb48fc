// Stand-in for Mono.Android: Android.Provider.MediaStore (camera action, images content uri, GetBitmap).
using System.IO;
using Android.Content;
using Android.Graphics;

namespace Android.Provider
{
    public sealed class MediaStore : Java.Lang.Object
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";

        public sealed class Images : Java.Lang.Object
        {
            public sealed class Media : Java.Lang.Object
            {
                public static Net.Uri ExternalContentUri { get; } = Net.Uri.Parse("content://media/external/images/media");

                // The gallery answers with file uris of pictures on the device's disk.
                public static Bitmap GetBitmap(ContentResolver cr, Net.Uri url)
                {
                    string path = url.LocalPath;
                    if (!File.Exists(path))
                    {
                        throw new FileNotFoundException("No content provider: " + url, path);
                    }
                    return BitmapFactory.DecodeFile(path, null);
                }
            }
        }
    }
}
