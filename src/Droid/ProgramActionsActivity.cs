/*
 * Program screen listing conferences in an expandable list, grouped by this activity's own
 * ConferenceViewModel. The first load runs on a background thread. There loadConferenceList fills
 * the model, then posts the adapter swap, group expansion and click wiring to the UI thread. A
 * swipe reloads when updateConferenceData returns true, and tapping a conference opens
 * CalendarDetailViewActivity with its id.
 */
using System.Threading;
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;

namespace Zallabex.Droid
{
    [Activity(Label = "Calendario", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ProgramActionsActivity : Activity
    {

        /// <summary>
        /// A new model per screen rather than a shared instance, so its groups are filled only by
        /// this activity's own loads.
        /// </summary>
        ConferenceViewModel model = new ConferenceViewModel();
        ProgramAdapter listAdapter;
        ExpandableListView expListView;
        TextView message;
        SwipeRefreshLayout programSwipeRefreshLayout;


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ProgramLayout);
            message = FindViewById<TextView>(Resource.Id.txtMessage);
            message.Visibility = ViewStates.Gone;

            programSwipeRefreshLayout = (SwipeRefreshLayout)FindViewById(Resource.Id.programSwipeRefreshLayout);


            // Started before the toolbar and handlers are set, so the load can run while OnCreate
            // finishes. The list itself is touched only in the part posted to the UI thread.
            synchronize();

            // Set the toolbar
            var toolbar = FindViewById<RelativeLayout>(Resource.Id.toolbar);
            toolbar.SetBackgroundColor(Colors.mainColor());

            ImageButton lateralMenu = (ImageButton)FindViewById(Resource.Id.lateralMenu);
            lateralMenu.Click += delegate
            {
                LateralMenu.sharedInstance().openDialog(this);
            };


            programSwipeRefreshLayout.Refresh += delegate
            {
                // This handler runs on the UI thread, so the whole reload, listConferenceAtDate
                // included, runs there, and RunOnUiThread runs its action at once. The spinner
                // stops either way.
                if (model.updateConferenceData())
                    loadConferenceList(null);
                programSwipeRefreshLayout.Refreshing = false;
            };

        }

        public void synchronize()
        {
            new Thread(new ThreadStart(() =>
            {
                loadConferenceList(null);
            })).Start();
        }

        /// <summary>
        /// id is passed straight to listConferenceAtDate. Both callers here pass null.
        /// </summary>
        public void loadConferenceList(string id)
        {
            model.listConferenceAtDate(id);

            expListView = FindViewById<ExpandableListView>(Resource.Id.expandableProgram);
            listAdapter = new ProgramAdapter(this);
            listAdapter.model = model;

            this.RunOnUiThread(() => {

                // The previous adapter is detached before the new one is set. The new adapter
                // already has the model before it is attached.
                expListView.SetAdapter((IExpandableListAdapter)null);
                expListView.SetAdapter(listAdapter);

                // Every group is expanded, so all conferences show without tapping the section
                // headers.
                for (int i = 0; i < model.conferenceGroups.Count; i++)
                {
                    expListView.ExpandGroup(i);
                }

                // Unsubscribing first keeps one handler when a refresh loads the list again.
                expListView.ChildClick -= ExpListView_ChildClick;
                expListView.ChildClick += ExpListView_ChildClick;
            });
        }

        void ExpListView_ChildClick(object sender, ExpandableListView.ChildClickEventArgs e)
        {
            SConference currentConference = model.getGroupAtSection(e.GroupPosition)[e.ChildPosition];
            openCalendarInfo(currentConference.id.ToString());

        }

        public void openCalendarInfo(string id)
        {
            var intent = new Intent(this, typeof(CalendarDetailViewActivity));
            intent.PutExtra("id_calendar", id);
            intent.PutExtra("screen", "no");
            intent.PutExtra("pant", "0");
            StartActivity(intent);
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            Finish();
        }
    }
}
