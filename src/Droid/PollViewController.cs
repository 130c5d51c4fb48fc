/*
 * Lists the titles of the polls and opens the one the user picks. The titles are added in the same
 * order as model.pollRows, so a clicked position indexes pollRows directly. While eventStatus is
 * not 1, a click goes to LoginActivity; otherwise it opens PollQuestionsActivity with the poll id
 * and sender_number 3.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content;
using Android.Views;

namespace Zallabex.Droid
{
    [Activity(Label = "PollViewController", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class PollViewController : Activity
    {
        /// <summary>
        /// A new model rather than the shared instance; listPolls fills it in OnCreate.
        /// </summary>
        PollViewModel model = new PollViewModel();
        List<string> polls;
        ListView pollList;
        
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.poll_list);

            pollList = FindViewById<ListView>(Resource.Id.polllist);
            TextView noPollsText = FindViewById<TextView>(Resource.Id.no_polls_Label);

            model.listPolls();
            polls = new List<string>();
            for (int i = 0; i < model.pollRows.Count; i++)
            {
                SPoll pollRow = model.pollRows[i];
                polls.Add(pollRow.title);
            }

            var adapter = new PollAdapter(this, polls);
            pollList.Adapter = adapter;

            
            pollList.ItemClick += PollList_ItemClick;

            // Read after the adapter is attached, so it gives the number of items the adapter
            // reports.
            if(pollList.Count == 0)
            {
                noPollsText.Visibility = ViewStates.Visible;
            }else
            {
                noPollsText.Visibility = ViewStates.Gone;
            }

            RelativeLayout RLheader = FindViewById<RelativeLayout>(Resource.Id.RLheader);
            RLheader.SetBackgroundColor(Colors.mainColor());

            ImageButton menuButton = (ImageButton)FindViewById(Resource.Id.menu_button);
            menuButton.Click += (object a, EventArgs c) => {
                LateralMenu.sharedInstance().openDialog(this);
            };

        }

        private void PollList_ItemClick(object sender, AdapterView.ItemClickEventArgs e){

            // abrir el activity directo
            if (IXWSDataAccess.sharedInstance().eventStatus != 1)
            {

                var loginIntent = new Intent(this, typeof(LoginActivity));
                // This screen passes "5" as id_pant, where the evaluation screen passes "2".
                loginIntent.PutExtra("id_pant", "5");
                this.StartActivity(loginIntent);

            }
            else
            {
                SPoll poll = model.pollRows[e.Position];
                string pollID = poll.id.ToString();
                var pollQuestionIntent = new Intent(this, typeof(PollQuestionsActivity));
                pollQuestionIntent.PutExtra("poll_id", pollID);
                // 3 tells PollQuestionsActivity this is a poll, next to 1 (general evaluation) and
                // 2 (conference evaluation) from EvaluationsActivity.
                pollQuestionIntent.PutExtra("sender_number", 3);
                this.StartActivity(pollQuestionIntent);
            }
        }

        public override void OnBackPressed() {
            base.OnBackPressed();
            Finish();
        }
    }
}
