// Stand-in for Mono.Android: Android.Resource, the framework's own resource ids.
namespace Android
{
    public sealed class Resource
    {
        public sealed class Drawable
        {
            public const int ScreenBackgroundLightTransparent = 0x0108000e;
        }

        public sealed class Layout
        {
            public const int SimpleListItemMultipleChoice = 0x01090010;
        }
    }
}
