// Stand-in for Android's layout inflation engine: turns the app's layout XML (plain Android XML,
// element name = view type) into view objects with their ids and initial state.
using System;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.Host
{
    internal static class LayoutLoader
    {
        internal static View Load(Context context, int layoutId)
        {
            if (layoutId == Resource.Layout.SimpleListItemMultipleChoice)
            {
                // This framework layout gives a single checkable TextView with no XML read,
                // standing in for the CheckedTextView that Android inflates from its own layout
                // file.
                return new TextView(context) { Checkable = true, Kind = "CheckedTextView" };
            }
            string name = ResourceTable.Name("Layout", layoutId);
            var stream = name == null ? null : ResourceTable.Open("layout/" + name + ".xml");
            if (stream == null)
            {
                throw new InvalidOperationException(string.Format("Resource ID #0x{0:x} ({1}) is not a layout the app ships", layoutId, name ?? "unknown"));
            }
            using (stream)
            {
                return Build(context, XDocument.Load(stream).Root);
            }
        }

        static string Attribute(XElement element, string name)
        {
            var attribute = element.Attributes().FirstOrDefault(a => a.Name.LocalName == name);
            return attribute == null ? null : attribute.Value;
        }

        static View Build(Context context, XElement element)
        {
            string tag = element.Name.LocalName;
            // Only the part after the last dot is kept, so a package-qualified custom view is
            // matched by its simple name, while Android loads the class it names.
            tag = tag.Substring(tag.LastIndexOf('.') + 1);
            if (tag == "include")
            {
                int included = ResourceTable.Reference(Attribute(element, "layout"), "Layout", "@layout/");
                // The include element's own attributes, other than layout, are ignored here,
                // unlike Android, where an id or layout_* attribute on include overrides the
                // included root.
                return Load(context, included);
            }
            View view = Create(context, tag, element.HasElements);
            view.Kind = tag;

            string id = Attribute(element, "id");
            if (id != null && (id.StartsWith("@+id/") || id.StartsWith("@id/")))
            {
                view.Id = ResourceTable.Id("Id", id.Substring(id.IndexOf('/') + 1));
            }
            switch (Attribute(element, "visibility"))
            {
                case "gone":
                    view.Visibility = ViewStates.Gone;
                    break;
                case "invisible":
                    view.Visibility = ViewStates.Invisible;
                    break;
            }
            if (Attribute(element, "enabled") == "false")
            {
                view.Enabled = false;
            }
            string text = Attribute(element, "text");
            if (view is TextView textView && text != null)
            {
                int stringId = ResourceTable.Reference(text, "String", "@string/");
                textView.Text = stringId != 0 ? ResourceTable.GetString(stringId) : text;
            }
            if (view is CheckBox checkBox && Attribute(element, "checked") == "true")
            {
                checkBox.Checked = true;
            }
            int background = ResourceTable.Reference(Attribute(element, "background"), "Drawable", "@drawable/");
            if (background != 0)
            {
                view.SetBackgroundResource(background);
            }
            int source = ResourceTable.Reference(Attribute(element, "src"), "Drawable", "@drawable/");
            if (view is ImageView imageView && source != 0)
            {
                imageView.SetImageResource(source);
            }
            if (view is ViewGroup group)
            {
                foreach (var child in element.Elements())
                {
                    group.AddView(Build(context, child));
                }
            }
            return view;
        }

        static View Create(Context context, string tag, bool hasChildren)
        {
            switch (tag)
            {
                case "TextView":
                    return new TextView(context);
                case "CheckedTextView":
                    return new TextView(context) { Checkable = true };
                case "Button":
                    return new Button(context);
                case "EditText":
                    return new EditText(context);
                case "CheckBox":
                    return new CheckBox(context);
                case "ImageView":
                    return new ImageView(context);
                case "ImageButton":
                    return new ImageButton(context);
                case "ImageViewAsync":
                    return new FFImageLoading.Views.ImageViewAsync(context);
                case "ListView":
                    return new ListView(context);
                case "ExpandableListView":
                    return new ExpandableListView(context);
                case "LinearLayout":
                    return new LinearLayout(context);
                case "RelativeLayout":
                    return new RelativeLayout(context);
                case "WebView":
                    return new Webkit.WebView(context);
                case "RecyclerView":
                    return new Support.V7.Widget.RecyclerView(context);
                case "ViewPager":
                    return new Support.V4.View.ViewPager(context);
                case "SwipeRefreshLayout":
                    return new Support.V4.Widget.SwipeRefreshLayout(context);
                case "View":
                    return new View(context);
                default:
                    // An unknown tag becomes a plain ViewGroup, or a View when it has no children,
                    // instead of failing as Android's inflater does for a class it cannot find.
                    return hasChildren ? new ViewGroup(context) : new View(context);
            }
        }
    }
}
