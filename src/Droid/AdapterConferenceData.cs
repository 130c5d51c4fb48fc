/*
 * Holds conference rows and shows them in a list. GetterAndSetterConferences keeps five strings
 * per conference, and each one can be reached both as a public field and through a property over
 * that same field. ConferencesAdapter keeps a caller's list of these rows and draws one
 * ConferenceDataRows view per item in GetView. GetItem and GetItemId give no per-row data, so rows
 * reach the screen only through GetView.
 */
using Android.OS;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using Zallabex.Droid;

namespace Zallabex.Droid
{
    public class GetterAndSetterConferences
    {
        public string type;
        public string nameConference;
        public string date;
        public string time;
        public string place;

        public GetterAndSetterConferences(string _type, string _nameConference, string _date, string _time, string _place )
        {
            this.type = _type;
            this.nameConference = _nameConference;
            this.date = _date;
            this.time = _time;
            this.place = _place;
        }

        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        public string NameConference
        {
            get { return nameConference; }
            set { nameConference = value; }
        }

        public string Date
        {
            get { return date; }
            set { date = value; }
        }

        public string Time
        {
            get { return time; }
            set { time = value; }
        }

        public string Place
        {
            get { return place; }
            set { place = value; }
        }
    }

    public class ConferencesAdapter : BaseAdapter
    {
        Activity Context;
        /// <summary>
        /// The caller's list is held by reference, not copied, so items added to it later are seen
        /// by Count and GetView.
        /// </summary>
        List<GetterAndSetterConferences> items;

        public ConferencesAdapter(Activity _context, List<GetterAndSetterConferences> _items)
        {
            Context = _context;
            items = _items;
        }

        public override int Count
        {
            get
            {
                return items.Count;
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null; 
        }

        public override long GetItemId(int position)
        {
            return 0;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            // position must be within 0 to Count - 1. The row is read before any view is chosen,
            // so an index outside that range throws before anything is inflated.
            GetterAndSetterConferences item = items[position];

            // A recycled convertView is reused as it is. Only a null one gets a new inflation.
            if (view == null)
            {
                view = Context.LayoutInflater.Inflate(Resource.Layout.ConferenceDataRows, null);
            }

            TextView txtDate = view.FindViewById<TextView>(Resource.Id.txtDate);
            TextView txtTime = view.FindViewById<TextView>(Resource.Id.txtTime);
            TextView kind_listing_id = view.FindViewById<TextView>(Resource.Id.kind_listing_id);
            TextView txtType = view.FindViewById<TextView>(Resource.Id.txtType);
            TextView conferenceName = view.FindViewById<TextView>(Resource.Id.conferenceName);
            TextView txtTypeId = view.FindViewById<TextView>(Resource.Id.conferenceTypeId);
            TextView conferenceTitlePlace = view.FindViewById<TextView>(Resource.Id.conferenceTitlePlace);
            TextView conferencePlace = view.FindViewById<TextView>(Resource.Id.conferencePlace);

            // Colors and visibility are set on every call, not only after inflation, so a recycled
            // row gets the same look as a new one. conferencePlace and kind_listing_id are always
            // hidden, so Place is never shown.
            conferenceName.SetTextColor(Colors.mainColor());
            txtTime.SetTextColor(Colors.mainColor());
            txtDate.SetTextColor(Colors.mainColor());
            conferencePlace.Visibility = Android.Views.ViewStates.Gone;
            kind_listing_id.Visibility = Android.Views.ViewStates.Gone;
            // Date is written into the conferenceTypeId view and Time into conferenceTitlePlace.
            // txtDate and txtTime receive only their color here.
            txtType.Text = item.Type;
            conferenceName.Text = item.NameConference;
            txtTypeId.Text = item.Date;
            conferenceTitlePlace.Text = item.Time;

            return view;
        }

    }
}
