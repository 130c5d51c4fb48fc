// Stand-in for Mono.Android: Android.Widget.LinearLayout and RelativeLayout.
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// Arranges nothing here, unlike Android.
    /// </summary>
    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }
    }
}
