// Stand-in for the Xamarin.Android.Support v4/v7 bindings: namespaces the app imports without taking a type from them
// (Android.Support.V4.Content, Android.Support.V7.App, Android.Support.V7.Widget.Helper); each holds one placeholder type so the using directive resolves.

namespace Android.Support.V4.Content
{
    public static class NamespacePlaceholder
    {
    }
}

namespace Android.Support.V7.App
{
    public static class NamespacePlaceholder
    {
    }
}

namespace Android.Support.V7.Widget.Helper
{
    public static class NamespacePlaceholder
    {
    }
}
