/*
 * Builds the rows of a list of one day's conferences. Each row shows the conference's time range,
 * title, speaker title and whether it can be evaluated right now. The constructor loads today's
 * conferences into model, and a caller may replace that model afterwards. Count and GetView both
 * read model.conferenceRows, so a replacement shows on the next redraw. GetView reuses a recycled
 * row when it gets one, and it checks availability against the current clock on every call.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using FFImageLoading;



namespace Zallabex.Droid
{
    public class EvaluationAdapter : BaseAdapter
    {
        private Activity activity;
        /// <summary>
        /// Public so that EvaluationsActivity can put in its own loaded model, which its click
        /// handler indexes with the same positions.
        /// </summary>
        public ReviewViewModel model = new ReviewViewModel();
        private string availability = "";

        public EvaluationAdapter(Activity _activity)
        {
            activity = _activity;
            model.listConferenceAtDate(DateTime.Now.ToString("yyyy-MM-dd"));
        }

        public override int Count
        {
            get { return model.conferenceRows.Count; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View row = convertView;

            SConference conference = model.conferenceRows[position];

            if (row == null)
            {
                row = activity.LayoutInflater.Inflate(Resource.Layout.evaluations_conference_row, null);
            }

            var status = row.FindViewById<TextView>(Resource.Id.estado);
            var time = row.FindViewById<TextView>(Resource.Id.horario);
            var speakerTitle = row.FindViewById<TextView>(Resource.Id.titulo);
            var title = row.FindViewById<TextView>(Resource.Id.title);
            var speakers = row.FindViewById<TextView>(Resource.Id.speakers);
            string start_time = conference.start_time.ToString("t");
            string end_time = conference.end_time.ToString("t");

            string time_of_day = start_time + " - " + end_time;
            TimeSpan span = conference.end_time - DateTime.Now; //This is a timespan.
            TimeSpan spanStart = conference.start_time - DateTime.Now;
            // The casts truncate toward zero, so a row stays available for up to a minute past
            // each edge. At 30 seconds before the start, minToStart is 0. At 30 seconds after the
            // end, minToFinish is 0.
            int minToFinish = (int)span.TotalMinutes;
            int minToStart = (int)spanStart.TotalMinutes;
            // Available only while the conference is under way. With start 10:00, end 11:00 and
            // now 10:30, minToStart is -30 and minToFinish is 30, so the label is green. At 11:05
            // minToFinish is -5, so it is red.
            if (minToFinish >= 0 & minToStart <= 0)
            {
                availability = "Disponible";
                status.SetTextColor(Android.Graphics.Color.Rgb(46, 183, 145));
            }
            else
            {
                availability = "No disponible";
                status.SetTextColor(Android.Graphics.Color.Red);
            }

            status.Text = availability;
            time.Text = time_of_day;
            // The speaker title goes into the titulo view; the speakers view is looked up but left
            // unset.
            speakerTitle.Text = conference.getSpeakerTitle();
            title.Text = conference.title;

            return row;
        }
    }
}
