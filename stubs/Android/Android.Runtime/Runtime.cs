// Stand-in for Mono.Android: Android.Runtime (IJavaObject, JavaCast, GeneratedEnum, ResourceDesigner).
using System;

namespace Android.Runtime
{
    public interface IJavaObject
    {
    }

    public static class Extensions
    {
        public static T JavaCast<T>(this IJavaObject instance) where T : class, IJavaObject
        {
            if (instance == null)
            {
                return null;
            }
            if (instance is T cast)
            {
                return cast;
            }
            throw new InvalidCastException("Unable to convert instance of type '" + instance.GetType().FullName + "' to type '" + typeof(T).FullName + "'.");
        }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    // Marks the assembly whose Resource class holds the app's resource ids (written by the
    // generated Resource.designer.cs); the stand-in finds the layouts and strings through it.
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }

        public bool IsApplication { get; set; }
    }
}
