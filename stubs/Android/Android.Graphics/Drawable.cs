// Stand-in for Mono.Android: Android.Graphics.Drawables.Drawable.
using Android.Host;

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        internal readonly string Name;
        internal Color? Tint;

        internal Drawable(int resourceId)
        {
            Name = ResourceTable.Name("Drawable", resourceId) ?? string.Format("0x{0:x}", resourceId);
        }

        /// <summary>
        /// The mode is ignored here, unlike Android, which blends the color by it.
        /// </summary>
        public void SetColorFilter(Color color, PorterDuff.Mode mode)
        {
            Tint = color;
        }
    }
}
