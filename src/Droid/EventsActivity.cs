/*
 * Launcher screen that loads the event list and sends the user on to an event. OnCreate starts the
 * kernel and loads events. When the screen was opened with an "event_id" extra, it asks the
 * messaging service for the target activity, starts it and finishes. loadEvents skips the list
 * when there is exactly one event and opens the main menu for it. Otherwise it fills the list, or,
 * if loading failed, schedules a retry. Pull-to-refresh reloads only when the model reports new
 * data. Picking an event selects it, may register the push token, and opens the main menu.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Android.Util;
using Firebase.Iid;
using Android.Gms.Common;
using System.Threading.Tasks;
using Android.Support.V4.Widget;
using FlyMore_Drukkenguyon_Methode_Conferences;

namespace Zallabex.Droid
{
    [Activity(MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class EventsActivity: Activity
    {
        EventViewModel model = new EventViewModel();
        /// <summary>
        /// Counts failed-load retries. Starting at 0, retries are scheduled while the value is
        /// below 15, and each retry adds one before reloading. That gives at most 15 retries, ten
        /// seconds apart, after the first failure.
        /// </summary>
        int tryNumber = 0;

        List<SEvent> events;

        SwipeRefreshLayout eventSwipeRefreshLayout; 

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_events);

            // Any exception from startup, loading or the notification branch is only written to
            // the console, and the swipe setup below still runs.
            try
            {
                CTKernel.startUp();
                this.loadEvents();
                if (Intent.Extras != null && Intent.HasExtra("event_id"))
                {
                    // Extract the extra data from the notification
                    var kind = Intent.GetStringExtra("kind");
                    var eventId = Intent.GetStringExtra("event_id");
                    var actionId = Intent.GetStringExtra("action_id");
                    Intent i = FCMClient.MyFirebaseMessagingService.getActivity(this, kind, eventId, actionId);
                    this.StartActivity(i);
                    this.Finish();

                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("principal exception: " + ex.Message);
            }


            eventSwipeRefreshLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.eventSwipeRefreshLayout); 

            // When updateEventData reports no change, the list is left as it is. Refreshing is
            // cleared either way so the spinner stops.
            this.eventSwipeRefreshLayout.Refresh += (a, s) =>
            {
                if(model.updateEventData()){
                    this.loadEvents();
                }
                this.eventSwipeRefreshLayout.Refreshing = false; 

            };

        }

        public void loadEvents()
        {
            var eventDataLoaded = model.listEvents();

            // This check comes before the load result is tested, so a single event always skips
            // the list. The return keeps the list from being built behind the screen being opened.
            if (model.eventRows.Count == 1)
            {
                this.RunOnUiThread(() =>
                {
                    var eventId = model.eventRows[0].id.ToString();
                    IXWSDataAccess.sharedInstance().SelectEventID(eventId);
                    var intent = new Intent(this, typeof(MainMenuViewActivity));
                    intent.PutExtra("eventID", eventId);
                    intent.PutExtra("isPrincipal", 1);
                    this.StartActivity(intent);
                    this.IsPlayServicesAvailable();
                    this.Finish();
                });
                return;
            }

            if (eventDataLoaded)
            {
                // A fresh list on every load keeps a refresh from appending rows a second time.
                events = new List<SEvent>();
                this.LoadData();
            }
            else
            {
                if (this.tryNumber < 15)
                {
                    // The delay runs off the UI thread, which stays free meanwhile; the retry is
                    // then posted to the UI thread.
                    Task.Run(async () =>
                    {
                        await Task.Delay(TimeSpan.FromSeconds(10));
                        this.RunOnUiThread(() =>
                        {
                            this.tryNumber = this.tryNumber + 1;
                            this.loadEvents();
                        });
                    });
                }
            }
        }

        public void LoadData()
        {
            // Copies rows in model order, so adapter position i is model.eventRows[i].
            for (int i = 0; i < model.eventRows.Count; i++)
            {
                this.events.Add(model.eventRows[i]);
            }
            var listView = FindViewById<ListView>(Resource.Id.eventlistview);
            listView.Adapter = new EventAdapter(this, events);
            // Unsubscribing first keeps one handler when a refresh loads the list again.
            listView.ItemClick -= eventsList_ItemClick;
            listView.ItemClick += eventsList_ItemClick;
        }

        void eventsList_ItemClick(object sender, Android.Widget.AdapterView.ItemClickEventArgs e)
        {

            // Position indexes model.eventRows directly; this holds because LoadData copied those
            // rows into the adapter in the same order.
            String eventId = model.eventRows[e.Position].id.ToString();

            IXWSDataAccess.sharedInstance().SelectEventID(eventId);

            Intent intent = new Intent(this, typeof(MainMenuViewActivity));
            intent.PutExtra("eventID", eventId);
            intent.PutExtra("isPrincipal", 1);
            // Token registration happens before the main menu is started.
            IsPlayServicesAvailable();
            this.StartActivity(intent);
            Finish();

        }

        /// <summary>
        /// Reports whether Google Play Services is usable on the device. Only in that case is the
        /// current Firebase instance token passed to the data layer.
        /// </summary>
        public bool IsPlayServicesAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode == ConnectionResult.Success)
            {
                IXWSDataAccess.sharedInstance().registerPushToken(FirebaseInstanceId.Instance.Token);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Empty on purpose of the code as written: Back does nothing on this screen.
        /// </summary>
        public override void OnBackPressed()
        {

        }

    }
}
