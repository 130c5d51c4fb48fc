/*
 * Adapter that lists one calendar row per conference group, each row showing a conference start
 * date. Count comes from the dictionary passed to the constructor. GetView reads its groups from
 * the adapter's own ConferenceViewModel, which the constructor fills by calling
 * listConferenceAtDate(null) once.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;


namespace Zallabex.Droid
{
    public class ConferenceSectorDialog : BaseAdapter<List<SConference>>
    {
        readonly Android.App.Activity context;
        Dictionary<string, List<SConference>> conferenceGroups;
        string selectedKey;
        ConferenceViewModel model = new ConferenceViewModel();

        public ConferenceSectorDialog(Android.App.Activity _context, Dictionary<string, List<SConference>> _conferenceGroups)
        {
            context = _context;
            conferenceGroups = _conferenceGroups;

            // Runs once per adapter and before the list can call GetView, so the model's groups
            // are in place when the first rows are drawn.
            model.listConferenceAtDate(null);
        }

        public override int Count => conferenceGroups.Count;

        public override List<SConference> this[int position] => null;

        public override long GetItemId(int position)
        {
            return position;
        }


        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;

            if (view == null)
            {
                // Inflating with the parent but with attachToRoot false gives the row the parent's
                // layout parameters without adding it there. The list view adds the returned row
                // itself.
                view = context.LayoutInflater.Inflate(Resource.Layout.CalendarRow, parent, false);
            }

            List<SConference> conferences;

            // With no selected key, position picks the section and the row shows its first item.
            // For example, row 2 shows item 0 of section 2.
            if (selectedKey == null)
                conferences = model.getGroupAtSection(position);
            else
                conferences = model.conferenceGroups[selectedKey];

            SConference currentConference = conferences[selectedKey == null ? 0 : position];

            view.FindViewById<TextView>(Resource.Id.txtDayCalendar).Text = currentConference.start_time.ToString("D");

            return view;
        }

    }
}
