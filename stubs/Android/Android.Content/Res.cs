// Stand-in for Mono.Android: Android.Content.PM.ScreenOrientation and Android.Content.Res.Resources.
using Android.Host;
using Android.Util;

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Portrait = 1
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Shared = new Resources();

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        public string GetString(int id)
        {
            return ResourceTable.GetString(id);
        }

        /// <summary>
        /// Theme has no members in this stub, unlike Android's Resources.Theme.
        /// </summary>
        public class Theme : Java.Lang.Object
        {
        }
    }
}
