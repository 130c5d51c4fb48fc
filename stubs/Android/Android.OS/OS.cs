// Stand-in for Mono.Android: Android.OS.Bundle, Handler and IParcelable.
using System;
using System.Collections.Generic;
using Android.Host;

namespace Android.OS
{
    public interface IParcelable : Runtime.IJavaObject
    {
    }

    public class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values;

        internal Bundle(Dictionary<string, object> values)
        {
            Values = new Dictionary<string, object>(values);
        }
    }

    // Posts to the UI thread's queue (every Handler the app makes is created on the UI thread).
    public class Handler : Java.Lang.Object
    {
        public bool Post(Action action)
        {
            UiThread.Main.Post(action);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            UiThread.Main.Post(action, delayMillis);
            return true;
        }

        public void RemoveCallbacks(Action action)
        {
            UiThread.Main.Remove(action);
        }
    }
}
