// Stand-in for the PhotoView binding: namespaces the app imports without taking a type from them
// (PhotoView, PhotoViewBinding); each holds one placeholder type so the using directive resolves.

namespace PhotoView
{
    public static class NamespacePlaceholder
    {
    }
}

namespace PhotoViewBinding
{
    public static class NamespacePlaceholder
    {
    }
}
