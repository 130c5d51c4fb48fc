/*
 * Feeds a list of menu labels to a list view, reusing recycled rows and pairing each label with an
 * icon.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Zallabex.Droid
{
    class MainMenuItemAdapter : BaseAdapter<string>
    {
        List<string> nItems;
        Context nContext;

        /// <summary>
        /// Keeps a reference to the caller's list, so later changes to it appear when the list view
        /// redraws.
        /// </summary>
        public MainMenuItemAdapter(Context context, List<string> items)
        {
            nItems = items;
            nContext = context;
        }

        public override int Count
        {
            get { return nItems.Count; }
        }

        public override long GetItemId(int position)
        {
            // The row index doubles as its id.
            return position;
        }
        public override string this[int position]
        {
            get { return nItems[position]; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View row = convertView;

            if (row == null)
            {
                // Inflated with no parent, so layout parameters on the root of the row layout are
                // not applied.
                row = LayoutInflater.From(nContext).Inflate(Resource.Layout.ListView, null, false);
            }
            ImageView imgView = row.FindViewById<ImageView>(Resource.Id.imageViewRow);
            TextView textView = row.FindViewById<TextView>(Resource.Id.eventNameTextView);
            string item = nItems[position];

            textView.Text = item;
            // Icons follow the exact label text, case-sensitive. Only the five labels below get
            // one, so renaming a label in the list needs the matching case here.
            switch (item) {
                case "Acerca de":
                imgView.SetImageResource(Resource.Drawable.icn_menu_abot);
                    break;
                case "Login":
                imgView.SetImageResource(Resource.Drawable.icn_menu_networking);
                    break;
                case "Programa":
                imgView.SetImageResource(Resource.Drawable.icn_menu_plan);
                    break;
                case "Ponentes":
                imgView.SetImageResource(Resource.Drawable.icn_menu_speakers);
                    break;
                case "Video":
                imgView.SetImageResource(Resource.Drawable.icn_menu_live);
                    break;
            }

            return row;
        }
    }
}
