/*
 * Feeds an expandable list of conferences grouped by section, reading the groups from the
 * ConferenceViewModel in the public model field. That field must be assigned before the list asks
 * for counts or views. With selectedKey null, every group in conferenceGroups becomes a section;
 * otherwise the list shows one section holding the conferences under that key. Rows are inflated
 * from Program_Cell and show start time, title and speaker line, and section headers show the
 * group key. Ids are plain positions and GetChild and GetGroup return null, so the list works from
 * positions alone.
 */
using Android.App;
using Android.Views;
using Android.Widget;

using Zallabex;

using System;
using System.Linq;

namespace Zallabex.Droid
{
    public class ProgramAdapter : BaseExpandableListAdapter
    {
        /// <summary>
        /// Must be set before the adapter is attached, because every count and view reads from it
        /// without a null check.
        /// </summary>
        public ConferenceViewModel model;
        private readonly Activity Context;

        /// <summary>
        /// Null means all groups are shown; a key narrows the list to that one group.
        /// </summary>
        private string selectedKey;

        public ProgramAdapter(Activity _context)
        {

            Context = _context;
        }

        public override int GroupCount //Cuantas secciones
        {
            get
            {
                // For example, three keys in conferenceGroups give three sections, while a
                // selected key gives one.
                if (selectedKey == null)
                {
                    return model.conferenceGroups.Count;
                }
                else
                {
                    return 1;
                }
            }
        }

        public override bool HasStableIds
        {
            get { return true; }
        }

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;

        }

        public override int GetChildrenCount(int groupPosition)
        {//Cuantas filas por Seccion

            if (selectedKey == null)
            {
                return model.getGroupAtSection(groupPosition).Count;

            }
            else
            {
                return model.conferenceGroups[selectedKey].Count;
            }


        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {

            var view = convertView; // re-use an existing view, if one is available
            var conferenceRow = model.getGroupAtSection(groupPosition)[childPosition];

            if (view == null) //Design
            {
                view = Context.LayoutInflater.Inflate(Resource.Layout.Program_Cell, null);
            }

            System.Collections.Generic.List<SConference> conferenceArray;
            if (selectedKey == null)
            {
                conferenceArray = model.getGroupAtSection(groupPosition);
            }
            else
            {
                conferenceArray = model.conferenceGroups[selectedKey];
            }

            // The row comes from the list chosen above, so with a key selected, childPosition
            // indexes into that key's list.
            SConference conference = conferenceArray[childPosition];

            //Hora de la Conferencia
            string hour = conference.start_time.ToString("t");

            TextView lblCountdown = view.FindViewById<TextView>(Resource.Id.lbl_Countdown_program_row);
            TextView lblCountdownText = view.FindViewById<TextView>(Resource.Id.lbl_CountdownText_program_row);
            // Both countdown labels are hidden on every bind, including when a recycled view is
            // reused.
            lblCountdown.Visibility = ViewStates.Gone;
            lblCountdownText.Visibility = ViewStates.Gone;

            var lblHour = view.FindViewById<TextView>(Resource.Id.lbl_hour_program_row);
            var lblContent = view.FindViewById<TextView>(Resource.Id.program_row_content_Label);
            var txtSubtitle = view.FindViewById<TextView>(Resource.Id.program_row_subtitle_Label);

            var lblTimeline = view.FindViewById<RelativeLayout>(Resource.Id.program_row_timeline_label);

            //Color del timeline
            lblTimeline.SetBackgroundColor(Zallabex.Colors.mainColor());

            lblHour.SetTextColor(Colors.mainColor());

            //Datos
            lblHour.Text = hour;
            lblContent.Text = conference.title;
            txtSubtitle.Text = conference.getSpeakerTitle();

            return view;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return null;
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {

            View view = convertView;

            if (view == null)
                view = Context.LayoutInflater.Inflate(Resource.Layout.Program_Section, null);

            
            var heading = view.FindViewById<TextView>(Resource.Id.speaker_header_TextView);
            // Takes the key at groupPosition in the dictionary's enumeration order; ToArray copies
            // all the keys on each call.
            heading.Text = model.conferenceGroups.Keys.ToArray<string>()[groupPosition];

            var headerLayout = view.FindViewById<LinearLayout>(Resource.Id.program_header_linear);
            headerLayout.SetBackgroundColor(Zallabex.Colors.mainColor());


            return view;
        }


        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {//Evento de la fila
            return true;
        }
    }
}
