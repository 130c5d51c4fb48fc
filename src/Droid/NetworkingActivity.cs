/*
 * Screen listing the user's chats in an expandable list fed by the shared NetworkingViewModel.
 * OnResume checks the event status, sends the user to login once if needed, and then loads the
 * list. loadChatList registers a fetch callback that rebuilds the adapter on the UI thread, then
 * asks the model to list the chat users. Tapping a chat opens NetworkingChatActivity with its id,
 * and a swipe reloads the list when updateNetworkData reports new data.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Android.Support.V4.Widget;

namespace Zallabex.Droid
{
    [Activity(Label = "NetworkingActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class NetworkingActivity : Activity
    {
        NetworkingViewModel model = NetworkingViewModel.sharedInstance();
        NetworkingAdapter listAdapter;
        ExpandableListView expListView;
        SwipeRefreshLayout networkingSwipeRefreshLayout;
        /// <summary>
        /// Set once the login screen has been opened. The next resume with the status still not 1
        /// then closes this screen instead of opening login again.
        /// </summary>
        bool loginOpened = false;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.NetworkingLayout);

            var toolbar = (RelativeLayout)FindViewById(Resource.Id.toolbar);
            var newChatButton = (Button)FindViewById(Resource.Id.newChatButton);
            networkingSwipeRefreshLayout = (SwipeRefreshLayout)FindViewById(Resource.Id.networkingSwipeRefreshLayout);

            toolbar.SetBackgroundColor(Colors.mainColor());
            newChatButton.SetTextColor(Colors.mainColor());

            networkingSwipeRefreshLayout.Refresh += delegate
            {
                // The list is rebuilt only when updateNetworkData returns true, but the spinner is
                // stopped in both cases.
                if (model.updateNetworkData())
                    loadChatList();
                networkingSwipeRefreshLayout.Refreshing = false;
            };
            newChatButton.Click += delegate 
			{ 
				Intent intent = new Intent(this, typeof(NewChatActivity));
				StartActivity(intent); 
			};

            ImageButton lateralMenu = (ImageButton)FindViewById(Resource.Id.lateralMenu);
            lateralMenu.Click += delegate
            {
                LateralMenu.sharedInstance().openDialog(this);
            };

        }

        protected override void OnResume()
        {
            base.OnResume();

            try
            {
                if (IXWSDataAccess.sharedInstance().eventStatus != 1)
                {
                    if (!loginOpened)
                    {
                        var intent = new Intent(this, typeof(LoginActivity));
                        intent.PutExtra("id_pant", "4");
                        StartActivity(intent);
                        loginOpened = true;
                    }

                    else
                    {
                        Finish();
                    }
                }

                // Runs even after login was opened or Finish was called. An exception from here or
                // from inside loadChatList is caught and written to the console.
                loadChatList();
            }
            catch (Exception e)
            {
                System.Console.WriteLine("networking activity exeption: " + e.Message);
            }
        }

        public void loadChatList()
        {
            expListView = FindViewById<ExpandableListView>(Resource.Id.expandableUsers);

            // Assigning replaces any earlier callback on the shared model, so only the screen that
            // last called loadChatList receives member fetches. Each fetch builds a new adapter
            // and expands every section. It also removes and re-adds ChildClick, so exactly one
            // handler remains.
            model.membersQueryFetch = (object sender, EventArgs e) =>
            {
                RunOnUiThread(() => {
                    listAdapter = new NetworkingAdapter(this);
                    listAdapter.model = model;
                    expListView.SetAdapter(listAdapter);

                    for (int i = 0; i < model.chatGroups.Count; i++)
                    {
                        expListView.ExpandGroup(i);
                    }

                    expListView.ChildClick -= ExpListView_ChildClick;
                    expListView.ChildClick += ExpListView_ChildClick;
                });

            };

            model.listChatUsers();
           
            listAdapter.NotifyDataSetChanged();
        }

		void ExpListView_ChildClick (object sender, ExpandableListView.ChildClickEventArgs e)
		{
			SChat currentChat = model.getChatGroupAtSection(e.GroupPosition)[e.ChildPosition];
			openChatActivity(currentChat.id.ToString());
		}

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            Finish();
        }

        /// <summary>
        /// The id travels as the chat_id extra, which NetworkingChatActivity reads in its OnCreate.
        /// </summary>
        public void openChatActivity(string id)
        {
            var intent = new Intent(this, typeof(NetworkingChatActivity));
            intent.PutExtra("chat_id", id);
            StartActivity(intent);
        }
    }
}
