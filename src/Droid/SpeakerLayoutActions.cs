/*
 * Lists speakers for the sector in the id_sector extra, which is -1 when absent. They appear in an
 * ExpandableListView with every group expanded, or a message shows when the model returns no
 * groups. Pull-to-refresh reloads the list only when updateSpeakerData reports success. Tapping a
 * speaker opens SpeakerInfoActivity with the speaker and sector ids and pant "1".
 */
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Content;

namespace Zallabex.Droid
{
    [Activity(Label = "Ponentes", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class SpeakerLayoutActions : Activity
    {
        SpeakerViewModel model = new SpeakerViewModel();
        int sectorId;
        SpeakerViewControllerDroid listAdapter;
        ExpandableListView expListView;
        TextView message;
        Android.Support.V4.Widget.SwipeRefreshLayout speakerSwipeRefreshLayout;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.SpeakersLayout);
            this.message = this.FindViewById<TextView>(Resource.Id.NoeventMessage);
            this.speakerSwipeRefreshLayout = (Android.Support.V4.Widget.SwipeRefreshLayout)this.FindViewById(Resource.Id.speakerListRefresh);
            sectorId = Intent.GetIntExtra("id_sector", -1);
            loadListSpeakers(sectorId);
            FindViewById<RelativeLayout>(Resource.Id.menuBar).SetBackgroundColor(Colors.mainColor());
            FindViewById<ImageButton>(Resource.Id.bttnMenuBar).Click += delegate {
                LateralMenu.sharedInstance().openDialog(this);
            };
            // The spinner is cleared whether or not the update succeeded; on failure the current
            // list stays.
            this.speakerSwipeRefreshLayout.Refresh += delegate {
                if (model.updateSpeakerData())
                {
                    loadListSpeakers(sectorId);
                }
                this.speakerSwipeRefreshLayout.Refreshing = false;
            };
        }
        /// <summary>
        /// Queries the model, then builds a new adapter over its current groups on every call. The
        /// child-click handler is removed before being added, so repeated refreshes leave exactly
        /// one subscription.
        /// </summary>
        public void loadListSpeakers(int id)
        {
            model.listSpeakersAtSector(id);
            this.expListView = FindViewById<ExpandableListView>(Resource.Id.speakersExpList);
            if (model.speakerGroups.Count > 0)
            {
                this.message.Visibility = Android.Views.ViewStates.Gone;
                // Adapter
                this.listAdapter = new SpeakerViewControllerDroid(this);
                this.listAdapter.model = model;
                // Setting the adapter to the listView
                this.expListView.SetAdapter(listAdapter);
                for (int groupPosition = 0; groupPosition < model.speakerGroups.Count; groupPosition++)
                {
                    expListView.ExpandGroup(groupPosition);
                }
                // ListView on child click listener
                expListView.ChildClick -= ExpListView_ChildClick;
                expListView.ChildClick += ExpListView_ChildClick;
            }
            else
            {
                this.message.Visibility = Android.Views.ViewStates.Visible;
            }
        }
        void ExpListView_ChildClick(object sender, ExpandableListView.ChildClickEventArgs e)
        {
            // Group and child positions index the same grouped data the adapter was built from.
            SSpeaker speaker = model.getGroupAtSection(e.GroupPosition)[e.ChildPosition];
            openSpeakerInfo(speaker.id, this.sectorId);
        }
        public override void OnBackPressed()
        {
            base.OnBackPressed();
            Finish();
        }
        public void openSpeakerInfo(int id, int id_sector)
        {
            Intent i = new Intent(this, typeof(SpeakerInfoActivity));
            i.PutExtra("id_speaker", id);
            i.PutExtra("id_sector", id_sector);
            i.PutExtra("pant", "1");
            StartActivity(i);
        }
    }
}
