// Stand-in for PayPal.Forms: namespaces the app imports without taking a type from them
// (PayPal.Forms.Abstractions); each holds one placeholder type so the using directive resolves.

namespace PayPal.Forms.Abstractions
{
    public static class NamespacePlaceholder
    {
    }
}
