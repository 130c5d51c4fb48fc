// Stand-in for Xamarin.GooglePlayServices (Maps, Vision): namespaces the app imports without taking a type from them
// (Android.Gms.Maps.Model, Android.Gms.Vision.Barcodes); each holds one placeholder type so the using directive resolves.

namespace Android.Gms.Maps.Model
{
    public static class NamespacePlaceholder
    {
    }
}

namespace Android.Gms.Vision.Barcodes
{
    public static class NamespacePlaceholder
    {
    }
}
