// Stand-in for Mono.Android: Android.Webkit.WebView (keeps the HTML it was given; the device shows its text).
using Android.Content;
using Android.Views;

namespace Android.Webkit
{
    public class WebView : ViewGroup
    {
        internal string Html;

        public WebView(Context context) : base(context)
        {
        }

        public void LoadData(string data, string mimeType, string encoding)
        {
            Html = data;
        }

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            Html = data;
        }
    }
}
