// Stand-in for Mono.Android: Android.Util (Log, SparseBooleanArray, TypedValue, ComplexUnitType, DisplayMetrics).
using System;
using System.Collections.Generic;

namespace Android.Util
{
    public static class Log
    {
        /// <summary>
        /// Returns 0, where Android's Log.w returns the number of bytes written.
        /// </summary>
        public static int Warn(string tag, string msg)
        {
            Console.Error.WriteLine("W/" + tag + ": " + msg);
            return 0;
        }
    }

    public class SparseBooleanArray : Java.Lang.Object
    {
        readonly Dictionary<int, bool> values = new Dictionary<int, bool>();

        public bool Get(int key)
        {
            return values.TryGetValue(key, out bool value) && value;
        }

        internal void Put(int key, bool value)
        {
            values[key] = value;
        }

        internal void Clear()
        {
            values.Clear();
        }

        internal SparseBooleanArray Copy()
        {
            var copy = new SparseBooleanArray();
            foreach (var pair in values)
            {
                copy.values[pair.Key] = pair.Value;
            }
            return copy;
        }
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// Fixed at 2 here, while on Android the density comes from the device's screen.
        /// </summary>
        internal float Density = 2f;
    }

    public class TypedValue : Java.Lang.Object
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            return unit == ComplexUnitType.Dip ? value * metrics.Density : value;
        }
    }
}
