// Stand-in for Xamarin.FFImageLoading: namespaces the app imports without taking a type from them
// (FFImageLoading.Extensions); each holds one placeholder type so the using directive resolves.

namespace FFImageLoading.Extensions
{
    public static class NamespacePlaceholder
    {
    }
}
