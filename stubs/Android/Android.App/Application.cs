// Stand-in for Mono.Android: Android.App.Application, Service, [Service] and [IntentFilter].
using System;
using Android.Content;

namespace Android.App
{
    public class Application : Context
    {
        static readonly Application instance = new Application();

        public static Context Context
        {
            get { return instance; }
        }
    }

    /// <summary>
    /// Unlike Android's Service, this stub has no lifecycle callbacks such as OnCreate or
    /// OnStartCommand.
    /// </summary>
    public class Service : Context
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }
}
