// Stand-in for Mono.Android: Android.Views.Window, WindowManagerLayoutParams, GravityFlags and WindowFeatures.
using System;

namespace Android.Views
{
    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        Top = 48,
        Bottom = 80,
        Left = 3
    }

    public enum WindowFeatures
    {
        NoTitle = 1
    }

    public class Window : Java.Lang.Object
    {
        internal int BackgroundResource;

        public WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();

        public void SetGravity(GravityFlags gravity)
        {
            Attributes.Gravity = gravity;
        }

        /// <summary>
        /// Only records the id, where Android loads the drawable and sets it as the window's
        /// background.
        /// </summary>
        public void SetBackgroundDrawableResource(int resId)
        {
            BackgroundResource = resId;
        }
    }

    public class WindowManagerLayoutParams : Java.Lang.Object
    {
        public string Title { get; set; }

        public GravityFlags Gravity { get; set; }
    }
}
