// Stand-in for Mono.Android: Java.Lang.Object, the root of every Java-bound type.
namespace Java.Lang
{
    public class Object : Android.Runtime.IJavaObject
    {
        // A value boxed by the implicit conversions (Java.Lang.Object o = 5).
        internal object Value;

        public static implicit operator Object(int value)
        {
            return new Object { Value = value };
        }

        public override string ToString()
        {
            return Value != null ? Value.ToString() : base.ToString();
        }
    }
}
