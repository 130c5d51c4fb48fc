// Stand-in for Mono.Android: Android.Widget.Toast, ToastLength and PopupMenu.
using Android.Content;
using Android.Host;

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast : Java.Lang.Object
    {
        readonly string text;

        Toast(string text)
        {
            this.text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            // The context and duration are ignored, so every toast is the same one log event; on
            // Android, duration sets how long the toast stays on screen.
            return new Toast(text);
        }

        public void Show()
        {
            Os.Event("toast: " + text);
        }
    }

    public class PopupMenu : Java.Lang.Object
    {
    }
}
