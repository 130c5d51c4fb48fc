// Stand-in for the phone's display: walks the view tree of the top activity and the open dialog in
// screen order (visible views only, the current ViewPager page, list rows apart) and writes what it shows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Android.Host;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace ZallabexDevice
{
    public static class ScreenReader
    {
        // The visible views with an id under root, in screen order, named "id" or "id#2", "id#3"... for repeats.
        public static List<KeyValuePair<string, View>> NamedViews(View root)
        {
            var named = new List<KeyValuePair<string, View>>();
            var seen = new Dictionary<string, int>();
            foreach (var view in Walk(root))
            {
                string name = IdName(view);
                if (name == null)
                {
                    continue;
                }
                seen[name] = seen.TryGetValue(name, out int count) ? count + 1 : 1;
                named.Add(new KeyValuePair<string, View>(seen[name] == 1 ? name : name + "#" + seen[name], view));
            }
            return named;
        }

        // Visible views under root; list rows are not entered (they are addressed through their list).
        static IEnumerable<View> Walk(View root)
        {
            // Only the Visibility flag is checked. Views scrolled out of a ScrollView or clipped
            // by their parent are still listed, though a device would not show them.
            if (root == null || root.Visibility != ViewStates.Visible)
            {
                yield break;
            }
            yield return root;
            if (!(root is ViewGroup group) || root is AdapterView || root is RecyclerView || root is WebView)
            {
                yield break;
            }
            var pager = root as ViewPager;
            foreach (var child in group.Children.ToArray())
            {
                if (pager != null && !pager.IsOnScreen(child))
                {
                    continue;
                }
                foreach (var view in Walk(child))
                {
                    yield return view;
                }
            }
        }

        public static string IdName(View view)
        {
            return view.Id == 0 ? null : ResourceTable.Name("Id", view.Id);
        }

        // The rows of a list with their position labels.
        public static List<KeyValuePair<string, View>> Rows(View list)
        {
            if (list is AdapterView adapterView)
            {
                return adapterView.Rows.ToList();
            }
            if (list is RecyclerView recycler)
            {
                return recycler.Holders.Select(h => new KeyValuePair<string, View>(h.LayoutPosition.ToString(), h.ItemView)).ToList();
            }
            return null;
        }

        public static void Write(StringBuilder screen, View root, string indent)
        {
            foreach (var pair in NamedViews(root))
            {
                screen.Append(indent).Append(pair.Key).Append(" (").Append(pair.Value.Kind).Append(')').Append(Describe(pair.Value)).AppendLine();
                var rows = Rows(pair.Value);
                if (rows == null)
                {
                    continue;
                }
                var choices = pair.Value as AbsListView;
                for (int i = 0; i < rows.Count; i++)
                {
                    string check = choices != null && choices.ChoiceMode != ChoiceMode.None ? (choices.IsItemChecked(i) ? "[x] " : "[ ] ") : "";
                    screen.Append(indent).Append("  [").Append(rows[i].Key).Append("] ").Append(check).Append(RowText(rows[i].Value)).AppendLine();
                }
            }
        }

        // What a view shows after its name: text, check state, image, state flags.
        static string Describe(View view)
        {
            var parts = new List<string>();
            switch (view)
            {
                case CheckBox box:
                    parts.Add((box.Checked ? "[x] " : "[ ] ") + OneLine(box.Text));
                    break;
                case TextView text:
                    parts.Add(OneLine(text.Text));
                    break;
                case ImageView image:
                    parts.Add(image.Image ?? "(no image)");
                    break;
                case WebView web:
                    // Tags are only removed, so entities stay as written and script or style text
                    // is listed, which a WebView would not display.
                    parts.Add(OneLine(Regex.Replace(web.Html ?? "", "<[^>]*>", " ")));
                    break;
                case AdapterView _:
                case RecyclerView _:
                    int count = Rows(view).Count;
                    parts.Add(count == 1 ? "1 row" : count + " rows");
                    break;
                case ViewPager pager:
                    parts.Add("page " + pager.CurrentItem + " of " + pager.PageCount);
                    break;
            }
            string flags = "";
            if (view.BackgroundDrawable != null)
            {
                flags += " bg=" + view.BackgroundDrawable.Name;
            }
            if (view is SwipeRefreshLayout refresh && refresh.Refreshing)
            {
                flags += " refreshing";
            }
            if (!view.Enabled)
            {
                flags += " disabled";
            }
            return (parts.Count > 0 ? ": " + parts[0] : "") + flags;
        }

        // A row on one line: its named views' texts, or its own text.
        static string RowText(View row)
        {
            var parts = new List<string>();
            foreach (var pair in NamedViews(row))
            {
                string description = Describe(pair.Value);
                if (description.Length > 0)
                {
                    parts.Add(pair.Key + description);
                }
            }
            if (parts.Count == 0 && row is TextView text)
            {
                return OneLine(text.Text);
            }
            return string.Join(" | ", parts);
        }

        static string OneLine(string text)
        {
            text = Regex.Replace(text ?? "", @"\s+", " ").Trim();
            return text.Length > 200 ? text.Substring(0, 200) + "…" : text;
        }
    }
}
