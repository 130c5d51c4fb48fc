// Stand-in for Mono.Android: Android.Net.Uri.
namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        // The local file a file:// (or plain path) uri names.
        internal string LocalPath
        {
            get { return text.StartsWith("file://") ? System.Uri.UnescapeDataString(text.Substring(7)) : text; }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
