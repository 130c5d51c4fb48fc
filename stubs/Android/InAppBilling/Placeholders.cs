// Stand-in for Plugin.InAppBilling: namespaces the app imports without taking a type from them
// (Plugin.InAppBilling); each holds one placeholder type so the using directive resolves.

namespace Plugin.InAppBilling
{
    public static class NamespacePlaceholder
    {
    }
}
