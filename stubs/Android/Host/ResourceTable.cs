// Stand-in for Android's resource table (aapt output / AssetManager): maps the app's generated
// Resource ids back to names and reads layouts and strings from the app assembly's embedded resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Runtime;

namespace Android.Host
{
    internal static class ResourceTable
    {
        static readonly object gate = new object();
        static Assembly app;
        static Dictionary<string, Dictionary<int, string>> names;
        static Dictionary<string, Dictionary<string, int>> values;
        static Dictionary<string, string> strings;

        static readonly Dictionary<int, string> framework = new Dictionary<int, string>
        {
            { Resource.Layout.SimpleListItemMultipleChoice, "android:simple_list_item_multiple_choice" },
            { Resource.Drawable.ScreenBackgroundLightTransparent, "android:screen_background_light_transparent" }
        };

        static void Load()
        {
            lock (gate)
            {
                if (app != null)
                {
                    return;
                }
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    ResourceDesignerAttribute designer;
                    try
                    {
                        designer = assembly.GetCustomAttribute<ResourceDesignerAttribute>();
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    if (designer == null || !designer.IsApplication)
                    {
                        continue;
                    }
                    var resource = assembly.GetType(designer.FullName, true);
                    names = new Dictionary<string, Dictionary<int, string>>();
                    values = new Dictionary<string, Dictionary<string, int>>();
                    foreach (var kind in resource.GetNestedTypes())
                    {
                        var fields = kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int));
                        values[kind.Name] = fields.ToDictionary(f => f.Name, f => (int)f.GetValue(null));
                        names[kind.Name] = values[kind.Name].GroupBy(p => p.Value).ToDictionary(g => g.Key, g => g.First().Key);
                    }
                    app = assembly;
                    return;
                }
                throw new InvalidOperationException("No loaded assembly carries [assembly: Android.Runtime.ResourceDesigner(..., IsApplication = true)].");
            }
        }

        // The resource's name ("Layout", "Id", "Drawable", "String"), or null when it is unknown.
        internal static string Name(string kind, int id)
        {
            if (framework.TryGetValue(id, out string builtIn))
            {
                return builtIn;
            }
            Load();
            return names.TryGetValue(kind, out var table) && table.TryGetValue(id, out string name) ? name : null;
        }

        internal static int Id(string kind, string name)
        {
            Load();
            return values.TryGetValue(kind, out var table) && table.TryGetValue(name, out int id) ? id : 0;
        }

        internal static Stream Open(string path)
        {
            Load();
            return app.GetManifestResourceStream("Resources/" + path);
        }

        internal static string GetString(int id)
        {
            string name = Name("String", id);
            if (name == null)
            {
                throw new InvalidOperationException(string.Format("String resource ID #0x{0:x} not found", id));
            }
            lock (gate)
            {
                if (strings == null)
                {
                    strings = new Dictionary<string, string>();
                    // Only files directly under values/ are read, so qualified folders such as
                    // values-fr are never chosen by locale or configuration as Android does, and a
                    // name defined in two files keeps the last one read.
                    foreach (var file in app.GetManifestResourceNames().Where(n => n.StartsWith("Resources/values/") && n.EndsWith(".xml")))
                    {
                        using (var stream = app.GetManifestResourceStream(file))
                        {
                            foreach (var element in XDocument.Load(stream).Root.Elements("string"))
                            {
                                strings[(string)element.Attribute("name")] = Unescape(string.Concat(element.Nodes().Select(n => n is XText t ? t.Value : n.ToString())));
                            }
                        }
                    }
                }
                // A known id with no string entry yields an empty string here, whereas Android
                // throws Resources.NotFoundException.
                return strings.TryGetValue(name, out string text) ? text : "";
            }
        }

        // Android's string-resource escapes: surrounding quotes, \n, \t, \' and \".
        static string Unescape(string text)
        {
            text = text.Trim();
            if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
            {
                text = text.Substring(1, text.Length - 2);
            }
            return text.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\'", "'").Replace("\\\"", "\"");
        }

        // A resource reference in layout XML ("@string/x", "@drawable/x") to its id; 0 if none.
        internal static int Reference(string value, string kind, string prefix)
        {
            return value != null && value.StartsWith(prefix) ? Id(kind, value.Substring(prefix.Length)) : 0;
        }
    }
}
