/*
 * Shows the main menu for one event. OnCreate reads the event id and a first-time flag from the
 * launching intent, loads the current event, then starts a thread that posts loadDatas' work to
 * the UI thread. loadDatas sets the ad image and the events button, builds the horizontal sponsor
 * strip, and fills the menu list, which has one entry more for guests than for signed-in users.
 * The tap handlers depend on that list: sponsor taps index a fresh sponsor list, and menu taps use
 * the menu's length to pick which position-to-screen mapping applies.
 */
namespace Zallabex.Droid
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
    using Android.App;
    using Android.Content;
    using Android.OS;
    using Android.Support.V7.Widget;
    using Android.Views;
    using Android.Widget;
    using FFImageLoading;
    using FFImageLoading.Transformations;
    using FFImageLoading.Work;
    using FFImageLoading.Views;
    using ZXing.Mobile;

    [Activity(Label = "MainMenuActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class MainMenuViewActivity : Activity
	{
		AboutViewModel model = new AboutViewModel();
		EventTierViewModel tierModel = new EventTierViewModel();
		EventViewModel modelEvent = new EventViewModel();

		public Dictionary<string, List<SSponsor>> sponsorGroups;
		private string eventID;
		private SEvent eventRow;
		/// <summary>
		/// 1 only when the launching intent carries "isPrincipal" = 1; a missing extra defaults to
		/// 0, so no sponsor popup opens.
		/// </summary>
		private int isFirstTime;
		/// <summary>
		/// Rebuilt by loadDatas. Its Count (5 for guests, 4 for signed-in users) is what
		/// menuListView_ItemClick uses to choose its mapping.
		/// </summary>
		List<string> mainMenuData;
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.MainMenuLayout);
			// GetStringExtra yields null when the extra is absent.
			eventID = Intent.GetStringExtra("eventID");
			isFirstTime = Intent.GetIntExtra("isPrincipal", 0);

            bool isNotif = Intent.GetBooleanExtra("is_notification", false);
            // When launched from a notification, the event id is selected on the shared data
            // access object before loadEvent reads the event.
            if (isNotif == true)
            {
                IXWSDataAccess.sharedInstance().SelectEventID(eventID);
            }
            // Only exceptions thrown while loading the event or starting the thread are caught and
            // logged. The UI-thread work runs later, outside this try.
            try
			{
				loadEvent();
				synchronize();
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
			}
		}
		/// <summary>
		/// When the view model has no event, eventRow keeps its previous value, which is null on a
		/// fresh activity; loadDatas then shows no ad image.
		/// </summary>
		public void loadEvent()
		{
			SEvent selectedEvent = model.getEvent();

			if (selectedEvent == null)
			{
				return;
			}
			eventRow = selectedEvent;
		}
		public void synchronize()
		{

			// The thread only posts work to the UI thread, so every view-model call in loadDatas
			// runs on the UI thread.
			Thread refreshThread = new Thread(() =>
			{
				loadDatas();
			});

			refreshThread.Start();
		}
		public void loadDatas()
		{
			RunOnUiThread(() =>
			{
				RecyclerView recyclerView = FindViewById<RecyclerView>(Resource.Id.sponsorMainMenuRecyclerView);
				TextView sponsorTextView = FindViewById<TextView>(Resource.Id.sponsorTextView);
				ListView menuList = FindViewById<ListView>(Resource.Id.menuListView);
				ImageViewAsync adImageView = FindViewById<ImageViewAsync>(Resource.Id.adImageView);
				RelativeLayout welcomeMenuLayout = FindViewById<RelativeLayout>(Resource.Id.welcomeMenuLayout);
                RelativeLayout mainMenuFlag = FindViewById<RelativeLayout>(Resource.Id.mainMenuFlag);
                Button eventsButton = FindViewById<Button>(Resource.Id.btn_home_event_list);
                welcomeMenuLayout.SetBackgroundColor(Colors.mainColor());

                // With no loaded event, eventRow?.ad_image_name is null. Any null or empty URL
                // takes the FitCenter branch and nothing is loaded.
                string imageUrlString = CTKernel.imageStringURL(eventRow?.ad_image_name);
				if (!String.IsNullOrEmpty(imageUrlString))
				{
					adImageView.SetScaleType(ImageView.ScaleType.CenterCrop);
					// Retry(3, 200) retries a failed download up to three times, 200 ms apart, and
					// the image is cached on disk.
					ImageService.Instance.LoadUrl(imageUrlString)
						.Retry(3, 200)
						.WithCache(FFImageLoading.Cache.CacheType.Disk)
						.Into(adImageView);
				}
				else
				{
					adImageView.SetScaleType(ImageView.ScaleType.FitCenter);
				}

                modelEvent.listEvents();

                // Only exactly one event hides the button. For example, with 0 or 2 events it
                // stays visible.
                if (modelEvent.eventRows.Count == 1)
                {
                    eventsButton.Visibility = ViewStates.Gone;
                }
                else
                {
                    eventsButton.Visibility = ViewStates.Visible;
                }

                // Sponsors are fetched and updated before getAllSponsors reads them for the strip.
                model.fetchSponsors();
				model.updateSponsorData();

				List<SSponsor> sponsors = model.getAllSponsors();
				// With no sponsors, the strip and its label are hidden and the first-time popup is
				// not shown, so isFirstTime stays unchanged.
				if (sponsors.Count() > 0)
				{
					recyclerView.Visibility = ViewStates.Visible;
					sponsorTextView.Visibility = ViewStates.Visible;
					MainMenuSponsorsAdapter sponsorAdapter = new MainMenuSponsorsAdapter(this, sponsors);
					recyclerView.SetAdapter(sponsorAdapter);
					sponsorAdapter.ItemClick += OnItemClick;

					LinearLayoutManager layoutManager = new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false);
					recyclerView.SetLayoutManager(layoutManager);

					// Coming from the event list, the featured sponsor is shown once.
					if (isFirstTime == 1)
					{
						// Cleared before starting the popup, so a later loadDatas call does not
						// open it again.
						isFirstTime = 0;
						StartActivity(new Intent(this, typeof(SponsorPopActivity)));
					}
				}
				else
				{
					recyclerView.Visibility = ViewStates.Gone;
					sponsorTextView.Visibility = ViewStates.Gone;
				}

				tierModel.getCurrentTier(CTKernel.stringFromTimestamp(DateTime.Now));



				// A null userID means a guest, whose menu includes Login at position 1. Signed-in
				// users get the same list without it.
				if (IXWSDataAccess.sharedInstance().userID == null)
				{
                    mainMenuData = new List<string>();
					mainMenuData.Add("Acerca de");
					mainMenuData.Add("Login");
					mainMenuData.Add("Programa");
					mainMenuData.Add("Ponentes");
                    mainMenuData.Add("Video");
                }
				else
				{
                    mainMenuData = new List<string>();
					mainMenuData.Add("Acerca de");
					mainMenuData.Add("Programa");
					mainMenuData.Add("Ponentes");
                    mainMenuData.Add("Video");
                }

				// The adapter shows mainMenuData in order, so a list position equals an index into
				// it.
				menuList.Adapter = new MainMenuItemAdapter(this, mainMenuData);
				menuList.ItemClick += menuListView_ItemClick;

				ImageButton menuButton = (ImageButton)FindViewById(Resource.Id.menuButton);
				menuButton.Click += delegate
				{
					LateralMenu.sharedInstance().openDialog(this);
				};

				// Both button and header take Colors.mainColor().
				eventsButton.SetBackgroundColor(Colors.mainColor());

				eventsButton
					.Click += delegate
					{
						Intent eventsIntent = new Intent(this, typeof(EventsActivity));
						StartActivity(eventsIntent);
					};
			});
		}

		//handles Click on Sponsor
		void OnItemClick(object sender, int position)
		{

            // The tap position indexes a fresh getAllSponsors result. It matches the tapped item
            // only while that list keeps the order and length given to the adapter.
            List<SSponsor> sponsors = model.getAllSponsors();
            if (sponsors.Count() > 0)
            {
                SSponsor sponsor = sponsors[position];
                // The sponsor_url check only runs when the first two conditions hold; a URL
                // shorter than four characters does not start with "http" and opens nothing.
                if ((sponsor.sponsor_url != null) && (sponsor.sponsor_url != "") && (sponsor.sponsor_url.StartsWith("http", StringComparison.Ordinal)))
                {
                    Intent intent = new Intent(this, typeof(SponsorDetailActivity));
                    // The id travels as a string extra under "sponsor_id".
                    intent.PutExtra("sponsor_id", sponsor.id.ToString());

                    StartActivity(intent);
                }
            }
		}
		/// <summary>
		/// Positions shift by one after About, because signed-in users have no Login entry. For
		/// example, position 1 opens ProgramActionsActivity when signed in but LoginActivity for a
		/// guest.
		/// </summary>
		void menuListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
            {
                //0 "About" guest/user
                //1 "Login" guest only
                //2 "Program" guest/user
                //3 "Speakers" guest/user
                //4 "Media" guest/user
                if (mainMenuData.Count == 4)
                {//connected
                    // Signed-in mapping. The default case only runs for a position past the four
                    // entries.
                    switch (e.Position)
                    {
                        case 0://About
                            Intent aboutIntent = new Intent(this, typeof(AboutUsPagerActivity));
                            StartActivity(aboutIntent);
                            break;
                        case 1://Program
                            Intent programIntent = new Intent(this, typeof(ProgramActionsActivity));
                            StartActivity(programIntent);
                            break;
                        case 2://Speakers
                            Intent speakerIntent = new Intent(this, typeof(SpeakerLayoutActions));
                            // -1 is sent as "id_sector" to both the speakers and the media
                            // screens.
                            speakerIntent.PutExtra("id_sector", -1);
                            StartActivity(speakerIntent);
                            break;
                        case 3://Media
                            Intent mediaIntent = new Intent(this, typeof(MediaActivity));
                            mediaIntent.PutExtra("id_sector", -1);
                            StartActivity(mediaIntent);
                            break;
                        default:
                            // The menu is finished before the event list starts, so it is not left
                            // underneath.
                            Finish();
                            Intent eventsIntent = new Intent(this, typeof(EventsActivity));
                            StartActivity(eventsIntent);
                            break;
                    }
                }
                else
                {//not connected
                    // Guest mapping, covering five positions with Login at 1.
                    switch (e.Position)
                    {
                        case 0://About
                            Intent aboutIntent = new Intent(this, typeof(AboutUsPagerActivity));
                            StartActivity(aboutIntent);
                            break;
                        case 1://Login
                            Intent loginIntent = new Intent(this, typeof(LoginActivity));
                            StartActivity(loginIntent);
                            break;
                        case 2://Program
                            Intent programIntent = new Intent(this, typeof(ProgramActionsActivity));
                            StartActivity(programIntent);
                            break;
                        case 3://Speakers
                            Intent speakerIntent = new Intent(this, typeof(SpeakerLayoutActions));
                            speakerIntent.PutExtra("id_sector", -1);
                            StartActivity(speakerIntent);
                            break;
                        case 4://Media
                            Intent mediaIntent = new Intent(this, typeof(MediaActivity));
                            mediaIntent.PutExtra("id_sector", -1);
                            StartActivity(mediaIntent);
                            break;
                        default:
                            Finish();
                            Intent eventsIntent = new Intent(this, typeof(EventsActivity));
                            StartActivity(eventsIntent);
                            break;
                    }
                }
			}

		public override void OnBackPressed()
		{
			//Pass the back click event to the parent method.
			//This will end up closing our activity.
			base.OnBackPressed();
			// After the base handling, Finish and a new EventsActivity make back always land on
			// the event list.
			Finish();
			Intent eventsIntent = new Intent(this, typeof(EventsActivity));
			StartActivity(eventsIntent);
		}
	}
}
