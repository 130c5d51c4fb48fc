// Stand-in for Mono.Android: namespaces the app imports without taking a type from them
// (Android.Media, Android.Text, Android.Telephony, Android.Locations, Android.Database.SQLite, Android.Views.InputMethods, Android.Graphics.Drawables.Shapes); each holds one placeholder type so the using directive resolves.

namespace Android.Media
{
    public static class NamespacePlaceholder
    {
    }
}

namespace Android.Text
{
    public static class NamespacePlaceholder
    {
    }
}

namespace Android.Telephony
{
    public static class NamespacePlaceholder
    {
    }
}

namespace Android.Locations
{
    public static class NamespacePlaceholder
    {
    }
}

namespace Android.Database.SQLite
{
    public static class NamespacePlaceholder
    {
    }
}

namespace Android.Views.InputMethods
{
    public static class NamespacePlaceholder
    {
    }
}

namespace Android.Graphics.Drawables.Shapes
{
    public static class NamespacePlaceholder
    {
    }
}
