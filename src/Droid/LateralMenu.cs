/*
 * Shows the side menu as a dialog over any activity and turns a tapped row into navigation. A
 * single shared instance is created lazily, and its constructor reads the event start date once,
 * so later calls reuse that value. openDialog builds a fresh dialog on each call and fills its
 * list with the menu adapter. On each tap it asks the poll model whether a poll is open, to choose
 * between two position tables. Leaving a screen not titled MainMenuActivity finishes that screen
 * before starting the target, and every tap ends by dismissing the dialog.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using Android.Graphics;
using FFImageLoading.Views;

namespace Zallabex.Droid
{
    public class LateralMenu
    {
        /// <summary>
        /// Holds the one menu shared by the screens that call sharedInstance, created on first use.
        /// </summary>
        private static LateralMenu instance;
        /// <summary>
        /// One poll model serves every dialog opened through the shared instance.
        /// </summary>
        PollViewModel pollModel = new PollViewModel();
        /// <summary>
        /// Start of the current event, copied when the instance is built. It stays at DateTime's
        /// default value when no event is returned.
        /// </summary>
        public DateTime startDate;
        /// <summary>
        /// The first caller builds the instance, and every later call returns that same object.
        /// </summary>
        public static LateralMenu sharedInstance()
        {
            if (instance == null) {
                instance = new LateralMenu();
            }
            return instance;
        }

        /// <summary>
        /// The constructor is public, so new LateralMenu() makes a separate menu with its own poll
        /// model and start date. The screens shown here go through sharedInstance instead.
        /// </summary>
        public LateralMenu()
        {
            AboutViewModel aboutModel = new AboutViewModel();
            SEvent evt = aboutModel.getEvent();
            if (evt != null) { startDate = evt.start_date; }
        }

        /// <summary>
        /// Needs a live activity. It owns the dialog, serves as the context for the adapter and for
        /// every intent, and is the activity that may be finished on navigation.
        /// </summary>
        public void openDialog(Activity context)
        {
            // A new Dialog on each call, so each opening starts from a fresh list and handler.
            Dialog dialog = new Dialog(context);
            // No title. It must be requested before SetContentView, or Android throws.
            dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            dialog.SetContentView(Resource.Layout.LateralMenuDialogLayout);
            // Top-left gravity and a transparent window background make the dialog sit as a panel
            // over the current screen instead of a centered box.
            dialog.Window.SetGravity(GravityFlags.Top | GravityFlags.Left);
            dialog.Window.SetBackgroundDrawableResource(Android.Resource.Drawable.ScreenBackgroundLightTransparent);
            ListView listView = dialog.FindViewById<ListView>(Resource.Id.listViewPopUp);
            // LateralMenuDialog supplies the rows whose positions the switch below reads. Their
            // order must match the case numbers, or taps open the wrong screens.
            listView.Adapter = new LateralMenuDialog(context);

            MainMenuViewActivity mainMenu = new MainMenuViewActivity();
            // These calls run once per opening. The click handler queries getCurrentPoll again at
            // tap time, so the branch follows the poll state when the row is tapped.
            pollModel.getCurrentPoll();
            pollModel.listPolls();

            listView.ItemClick += delegate (object sender, AdapterView.ItemClickEventArgs e)
            {
                // Both branches map positions 0 to 12 to the same screens. This one, taken while a
                // poll is open, adds ClearTop before opening networking and the poll list at 13.
                if (pollModel.getCurrentPoll())
                {
                    // Each row position picks one screen. For example, tapping position 7 on a
                    // screen titled ContactUsLayoutActivity finishes that screen and opens a new
                    // contact form in its place.
                    switch (e.Position)
                    {
                        // Home never finishes the current screen. When a main menu is already in
                        // the task, ClearTop makes Android drop every activity above it, which
                        // includes the current one.
                        case 0:
                            if (context.Title != "MainMenuActivity")
                            {
                                Intent mainMenuIntent = new Intent(context, typeof(MainMenuViewActivity));
                                mainMenuIntent.AddFlags(ActivityFlags.ClearTop);
                                context.StartActivity(mainMenuIntent);
                            }
                            break;
                        // From any other screen, finishing first means each menu jump replaces the
                        // current screen instead of stacking on it. On the main menu, the menu
                        // stays open beneath the target.
                        case 1:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            // Starting after Finish still works, because Finish only marks the
                            // current activity to close and its context can still launch the next
                            // one.
                            Intent profileIntent = new Intent(context, typeof(ProfileActivity));
                            context.StartActivity(profileIntent);
                            break;
                        case 2:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent networkingIntent = new Intent(context, typeof(NetworkingActivity));
                            networkingIntent.AddFlags(ActivityFlags.ClearTop);
                            context.StartActivity(networkingIntent);
                            break;
                        case 3:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent mapIntent = new Intent(context, typeof(MapViewActivity));
                            context.StartActivity(mapIntent);
                            break;
                        case 4:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent evaluationsIntent = new Intent(context, typeof(EvaluationsActivity));
                            context.StartActivity(evaluationsIntent);
                            break;

                        case 5:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent programIntent = new Intent(context, typeof(ProgramActionsActivity));
                            context.StartActivity(programIntent);
                            break;
                        case 6:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent privacyIntent = new Intent(context, typeof(PrivacyNoticeViewActivity));
                            context.StartActivity(privacyIntent);
                            break;
                        case 7:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent contactIntent = new Intent(context, typeof(ContactUsLayoutActivity));
                            context.StartActivity(contactIntent);
                            break;
                        case 8:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent helpIntent = new Intent(context, typeof(HelpActivity));
                            context.StartActivity(helpIntent);
                            break;
                        case 9:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent termsIntent = new Intent(context, typeof(TermsConditionsActivity));
                            context.StartActivity(termsIntent);
                            break;
                        case 10:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent memoriesIntent = new Intent(context, typeof(MemoriesLayoutActivity));
                            context.StartActivity(memoriesIntent);
                            break;
                        case 11:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent checkInIntent = new Intent(context, typeof(CheckInListActivity));
                            context.StartActivity(checkInIntent);
                            break;
                        case 12:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent aboutIntent = new Intent(context, typeof(AboutViewActivity));
                            context.StartActivity(aboutIntent);
                            break;
                        case 13:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent pollsIntent = new Intent(context, typeof(PollViewController));
                            context.StartActivity(pollsIntent);
                            break;
                        // Any position outside 0 to 13 only dismisses the dialog.
                        default:
                            break;
                    }
                }
                else
                {
                    // Here networking opens without ClearTop, so any networking screen already in
                    // the task stays under the new one.
                    switch (e.Position)
                    {
                        case 0:
                            if (context.Title != "MainMenuActivity")
                            {
                                Intent mainMenuIntent = new Intent(context, typeof(MainMenuViewActivity));
                                mainMenuIntent.AddFlags(ActivityFlags.ClearTop);
                                context.StartActivity(mainMenuIntent);
                            }
                            break;
                        case 1:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent profileIntent = new Intent(context, typeof(ProfileActivity));
                            context.StartActivity(profileIntent);
                            break;
                        case 2:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent networkingIntent = new Intent(context, typeof(NetworkingActivity));
                            context.StartActivity(networkingIntent);
                            break;
                        case 3:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent mapIntent = new Intent(context, typeof(MapViewActivity));
                            context.StartActivity(mapIntent);
                            break;
                        case 4:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent evaluationsIntent = new Intent(context, typeof(EvaluationsActivity));
                            context.StartActivity(evaluationsIntent);
                            break;
                        case 5:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent programIntent = new Intent(context, typeof(ProgramActionsActivity));
                            context.StartActivity(programIntent);
                            break;
                        case 6:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent privacyIntent = new Intent(context, typeof(PrivacyNoticeViewActivity));
                            context.StartActivity(privacyIntent);
                            break;
                        case 7:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent contactIntent = new Intent(context, typeof(ContactUsLayoutActivity));
                            context.StartActivity(contactIntent);
                            break;
                        case 8:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent helpIntent = new Intent(context, typeof(HelpActivity));
                            context.StartActivity(helpIntent);
                            break;
                        case 9:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent termsIntent = new Intent(context, typeof(TermsConditionsActivity));
                            context.StartActivity(termsIntent);
                            break;
                        case 10:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent memoriesIntent = new Intent(context, typeof(MemoriesLayoutActivity));
                            context.StartActivity(memoriesIntent);
                            break;
                        case 11:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent checkInIntent = new Intent(context, typeof(CheckInListActivity));
                            context.StartActivity(checkInIntent);
                            break;
                        case 12:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent aboutIntent = new Intent(context, typeof(AboutViewActivity));
                            context.StartActivity(aboutIntent);
                            break;
                        // Without an open poll, position 13 lands here too, so that row only
                        // closes the dialog.
                        default:
                            break;
                    }
                }

                // Runs after either switch, so the dialog closes on every tap, including rows that
                // navigate nowhere.
                dialog.Dismiss();
            };

            // Show comes last, so the adapter and click handler are in place before the list can
            // be tapped.
            dialog.Show();
        }
    }
}
