// Stand-in for Mono.Android (Java packages): namespaces the app imports without taking a type from them
// (Java.Util.Concurrent.Atomic, Javax.Sql); each holds one placeholder type so the using directive resolves.

namespace Java.Util.Concurrent.Atomic
{
    public static class NamespacePlaceholder
    {
    }
}

namespace Javax.Sql
{
    public static class NamespacePlaceholder
    {
    }
}
