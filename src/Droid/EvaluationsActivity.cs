/*
 * Shows the evaluation screen for the current event: a general evaluation block and a list of
 * today's conferences that can each be evaluated. OnCreate gets the event from aboutModel and the
 * general and per-conference question lists from the shared poll model. It shows or hides each
 * block by whether its list is empty. The general evaluation counts as open from the event start
 * until 12 hours after its end. The general button sets sender_number, and a conference click sets
 * sender_number and conferenceID, before openEvaluationQuestions reads them to choose the next
 * screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using Java.Lang;
using FFImageLoading;
using Android.Support.V4.View;
using String = System.String;
using Xamarin.Auth;

namespace Zallabex.Droid
{
    [Activity(Label = "EvaluationsActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class EvaluationsActivity : Activity
    {
        ReviewViewModel model = new ReviewViewModel();
        AboutViewModel aboutModel = new AboutViewModel();
        PollViewModel pollModel = PollViewModel.sharedInstance();
        List<SPollQuestion> generalEvaluationquestions;
        List<SPollQuestion> partialEvaluationquestions;
        /// <summary>
        /// 1 for the general evaluation, 2 for a single conference; openEvaluationQuestions reads
        /// it.
        /// </summary>
        int sender_number;
        string conferenceID;
        EvaluationAdapter listAdapter;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.evaluations_layout);
            RelativeLayout toolbar = (RelativeLayout)FindViewById(Resource.Id.RLheader);
            ImageView image = (ImageView)FindViewById(Resource.Id.eventImg);

            TextView status_message = (TextView)FindViewById(Resource.Id.textview_status);
            RelativeLayout conferenceLayout = FindViewById<RelativeLayout>(Resource.Id.RL_conferences);
            RelativeLayout conferenceLayout2 = FindViewById<RelativeLayout>(Resource.Id.RL_conferences2);
            TextView noEvaluations = FindViewById<TextView>(Resource.Id.no_polls_Label);
                     
            toolbar.SetBackgroundColor(Colors.mainColor());
            status_message.SetTextColor(Colors.mainColor());

            SEvent evento = aboutModel.getEvent();
            // Without an event the screen stops here, so neither the evaluation button nor the
            // menu button gets a click handler.
            if (evento == null)
            {
                return;
            }

            TimeSpan span = evento.end_date - DateTime.Now; //This is a timespan.
            TimeSpan spanStart = evento.start_date - DateTime.Now;
            Console.WriteLine("Start: " + (int)spanStart.TotalMinutes + "  End: " + (int)span.TotalMinutes);

            // The extra 720 minutes keeps the event open 12 hours past its end. An event ending at
            // 18:00 stays open until 06:00 the next day.
            int minToFinish = (int)span.TotalMinutes + 720;

            int minToStart = (int)spanStart.TotalMinutes;

            Console.WriteLine("Start: " + minToStart + "  End: " + minToFinish);

            generalEvaluationquestions = pollModel.getGeneralEvaluationPoll();
            partialEvaluationquestions = pollModel.getPartialEvaluationPoll();

            // The empty label shows only when both question lists are empty.
            if (generalEvaluationquestions.Count == 0 && partialEvaluationquestions.Count == 0)
            {
                noEvaluations.Visibility = ViewStates.Visible;
            }
            else
            {
                noEvaluations.Visibility = ViewStates.Gone;
            }

            if (generalEvaluationquestions.Count > 0)
            {
                conferenceLayout.Visibility = ViewStates.Visible;
                conferenceLayout2.Visibility = ViewStates.Visible;

                if (minToFinish >= 0 && minToStart <= 0)
                {
                    status_message.Text = "Disponible";
                    status_message.SetTextColor(Android.Graphics.Color.Rgb(46, 183, 145));
                }
                else
                {
                    status_message.Text = "No disponible";
                    status_message.SetTextColor(Android.Graphics.Color.Red);
                }
            }
            else {
                conferenceLayout.Visibility = ViewStates.Gone;
                conferenceLayout2.Visibility = ViewStates.Gone;
            }

            if (partialEvaluationquestions.Count() > 0)
            {
                model.listConferenceAtDate(DateTime.Now.ToString("yyyy-MM-dd"));
                listAdapter = new EvaluationAdapter(this);
                // The adapter loads its own model in its constructor. Swapping in this screen's
                // model means the rows on screen and the row read in
                // ConferencesEvaluationList_ItemClick come from the same list, so e.Position picks
                // the clicked conference.
                listAdapter.model = model;
                ListView conferenceListView = (ListView)FindViewById(Resource.Id.conferenceEvaluationsList);
                conferenceListView.Adapter = listAdapter;
                conferenceListView.ItemClick += ConferencesEvaluationList_ItemClick;
            }

            Button btnEvaluationQuestions = (Button)FindViewById(Resource.Id.RLbtnEvaluationQuestions);
            // The handler captures minToStart and minToFinish as they were when OnCreate ran, so
            // the check uses the time the screen opened, not the time of the click.
            btnEvaluationQuestions.Click += (object a, EventArgs c) => {
                sender_number = 1;
                // The same window as the label: from the event start until 12 hours after its end.
                if (minToFinish >= 0 && minToStart <= 0)
                {
                    this.openEvaluationQuestions();
                }

            };

            ImageButton mMenuBtn = (ImageButton)FindViewById(Resource.Id.menu_button);
            mMenuBtn.Click += (object a, EventArgs c) => {
                LateralMenu.sharedInstance().openDialog(this);
            };
        }
        private void ConferencesEvaluationList_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Availability is worked out again at click time, with the same rule and truncation as
            // the row label in EvaluationAdapter. A click on a conference that is not under way
            // does nothing.
            SConference conference = model.conferenceRows[e.Position];
            conferenceID = conference.id.ToString();

            TimeSpan span = conference.end_time - DateTime.Now; //This is a timespan.
            TimeSpan spanStart = conference.start_time - DateTime.Now;

            int minToStart = (int)spanStart.TotalMinutes;
            int minToFinish = (int)span.TotalMinutes;
            if (minToFinish >= 0 & minToStart <= 0)
            {
                sender_number = 2;
                this.openEvaluationQuestions();
            }
        }

        /// <summary>
        /// Reads the fields its callers set: sender_number decides whether conference_id is added.
        /// While eventStatus is anything but 1, the user goes to LoginActivity with id_pant "2" and
        /// the questions are not opened.
        /// </summary>
        public void openEvaluationQuestions()
        {
            // abrir el activity directo
            if (IXWSDataAccess.sharedInstance().eventStatus != 1)
            {
                var evaluationIntent = new Intent(this, typeof(LoginActivity));

                evaluationIntent.PutExtra("id_pant", "2");
                this.StartActivity(evaluationIntent);
            }
            else
            {
                if (sender_number == 1)
                {
                    var evaluationIntent = new Intent(this, typeof(PollQuestionsActivity));
                    evaluationIntent.PutExtra("sender_number", sender_number);
                    this.StartActivity(evaluationIntent);
                }
                else
                {
                    // Any sender_number other than 1 also passes the conference id stored by the
                    // last conference click.
                    var evaluationIntent = new Intent(this, typeof(PollQuestionsActivity));
                    evaluationIntent.PutExtra("sender_number", sender_number);
                    evaluationIntent.PutExtra("conference_id", conferenceID);
                    this.StartActivity(evaluationIntent);
                }
            }
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            Finish();
        }
    }
}
