// Stand-in for Mono.Android: Android.Content.ISharedPreferences / ISharedPreferencesEditor and
// Android.Preferences.PreferenceManager, persisted as shared_prefs/*.xml in the app's data folder.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Host;

namespace Android.Content
{
    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);

        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);

        ISharedPreferencesEditor Remove(string key);

        void Apply();
    }

    internal sealed class SharedPreferences : ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> opened = new Dictionary<string, SharedPreferences>();

        readonly string file;
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        SharedPreferences(string file)
        {
            this.file = file;
            if (File.Exists(file))
            {
                foreach (var element in XDocument.Load(file).Root.Elements("string"))
                {
                    values[(string)element.Attribute("name")] = element.Value;
                }
            }
        }

        internal static SharedPreferences Open(string name)
        {
            string file = Path.Combine(Os.DataDir, "shared_prefs", name + ".xml");
            lock (opened)
            {
                if (!opened.TryGetValue(file, out var preferences))
                {
                    preferences = new SharedPreferences(file);
                    opened[file] = preferences;
                }
                return preferences;
            }
        }

        public string GetString(string key, string defValue)
        {
            lock (values)
            {
                return values.TryGetValue(key, out string value) ? value : defValue;
            }
        }

        public ISharedPreferencesEditor Edit()
        {
            return new Editor(this);
        }

        void Commit(Dictionary<string, string> changes)
        {
            lock (values)
            {
                foreach (var change in changes)
                {
                    if (change.Value == null)
                    {
                        values.Remove(change.Key);
                    }
                    else
                    {
                        values[change.Key] = change.Value;
                    }
                }
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                new XDocument(new XElement("map", values.OrderBy(p => p.Key).Select(p => new XElement("string", new XAttribute("name", p.Key), p.Value)))).Save(file);
            }
        }

        sealed class Editor : ISharedPreferencesEditor
        {
            readonly SharedPreferences owner;
            readonly Dictionary<string, string> changes = new Dictionary<string, string>();

            public Editor(SharedPreferences owner)
            {
                this.owner = owner;
            }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor Remove(string key)
            {
                changes[key] = null;
                return this;
            }

            /// <summary>
            /// Writes the file before returning, while Android's Apply updates memory at once and
            /// writes to disk in the background. The changes are not cleared afterwards, so a
            /// second Apply on this editor writes them again; Android's editor starts empty after
            /// each commit.
            /// </summary>
            public void Apply()
            {
                owner.Commit(changes);
            }
        }
    }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
        {
            // Ignores the context and always uses the file default_preferences, while Android
            // names the file after the app's package plus "_preferences".
            return SharedPreferences.Open("default_preferences");
        }
    }
}
