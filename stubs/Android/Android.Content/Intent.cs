// Stand-in for Mono.Android: Android.Content.Intent and ActivityFlags.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 67108864
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraCc = "android.intent.extra.CC";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";

        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        internal Type Component;
        internal string Action;
        internal ActivityFlags Flags;
        internal string MimeType;

        internal Intent()
        {
        }

        /// <summary>
        /// packageContext is ignored; Android takes the component's package name from it.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Net.Uri Data { get; private set; }

        public Bundle Extras
        {
            get { return extras.Count == 0 ? null : new Bundle(extras); }
        }

        Intent Put(string name, object value)
        {
            extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            return Put(name, value);
        }

        public Intent PutExtra(string name, int value)
        {
            return Put(name, value);
        }

        public Intent PutExtra(string name, bool value)
        {
            return Put(name, value);
        }

        public Intent PutExtra(string name, string[] value)
        {
            return Put(name, value);
        }

        public Intent PutExtra(string name, IParcelable value)
        {
            return Put(name, value);
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        /// <summary>
        /// Unlike Android, where SetData clears a type set by SetType and SetType clears the data,
        /// this stub keeps both side by side.
        /// </summary>
        public Intent SetData(Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent SetType(string type)
        {
            MimeType = type;
            return this;
        }

        public string GetStringExtra(string name)
        {
            return extras.TryGetValue(name, out object value) ? value as string : null;
        }

        public int GetIntExtra(string name, int defaultValue)
        {
            return extras.TryGetValue(name, out object value) && value is int number ? number : defaultValue;
        }

        public bool GetBooleanExtra(string name, bool defaultValue)
        {
            return extras.TryGetValue(name, out object value) && value is bool flag ? flag : defaultValue;
        }

        public IParcelable GetParcelableExtra(string name)
        {
            return extras.TryGetValue(name, out object value) ? value as IParcelable : null;
        }

        public bool HasExtra(string name)
        {
            return extras.ContainsKey(name);
        }

        // How the device names what it would open: action, data, type and extras.
        internal string Describe()
        {
            var parts = new List<string> { Action != null && Action.StartsWith("android.intent.action.") ? Action.Substring(22) : Action ?? Component?.Name };
            if (Data != null)
            {
                parts.Add(Data.ToString());
            }
            if (MimeType != null)
            {
                parts.Add("type=" + MimeType);
            }
            foreach (var extra in extras)
            {
                string key = extra.Key.StartsWith("android.intent.extra.") ? extra.Key.Substring(21).ToLowerInvariant() : extra.Key;
                string value = extra.Value is string[] list ? string.Join(",", list) : Convert.ToString(extra.Value);
                parts.Add(key + "=" + value);
            }
            return string.Join(" ", parts);
        }
    }
}
