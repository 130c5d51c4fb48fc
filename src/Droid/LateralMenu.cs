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
    /// <summary>
    /// Single shared menu used by every screen's menu button. The start date is read once when the
    /// instance is first built, so a later change to the event is not picked up until the process
    /// restarts.
    /// </summary>
    public class LateralMenu
    {
        private static LateralMenu instance;
        PollViewModel pollModel = new PollViewModel();
        public DateTime startDate;
        /// <summary>
        /// Lazily creates the shared instance on first call. There is no locking, so it assumes
        /// calls come from the UI thread.
        /// </summary>
        public static LateralMenu sharedInstance()
        {
            if (instance == null) {
                instance = new LateralMenu();
            }
            return instance;
        }

        /// <summary>
        /// Reads the event once. When getEvent returns null, startDate keeps its default value of
        /// DateTime.MinValue.
        /// </summary>
        public LateralMenu()
        {
            AboutViewModel aboutModel = new AboutViewModel();
            SEvent evt = aboutModel.getEvent();
            if (evt != null) { startDate = evt.start_date; }
        }

        /// <summary>
        /// Builds a fresh dialog on every call, so each open gets its own ItemClick handler bound
        /// to the activity passed in.
        /// </summary>
        public void openDialog(Activity context)
        {
            Dialog dialog = new Dialog(context);
            // No title. It must be requested before SetContentView, or Android throws.
            dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            dialog.SetContentView(Resource.Layout.LateralMenuDialogLayout);
            dialog.Window.SetGravity(GravityFlags.Top | GravityFlags.Left);
            dialog.Window.SetBackgroundDrawableResource(Android.Resource.Drawable.ScreenBackgroundLightTransparent);
            ListView listView = dialog.FindViewById<ListView>(Resource.Id.listViewPopUp);
            listView.Adapter = new LateralMenuDialog(context);

            MainMenuViewActivity mainMenu = new MainMenuViewActivity();
            // These results are discarded. The click handler below asks getCurrentPoll again at
            // tap time.
            pollModel.getCurrentPoll();
            pollModel.listPolls();

            listView.ItemClick += delegate (object sender, AdapterView.ItemClickEventArgs e)
            {
                // Both branches map positions 0 to 12 to the same screens. This one, taken while a
                // poll is open, adds ClearTop before opening networking and the poll list at 13.
                if (pollModel.getCurrentPoll())
                {
                    switch (e.Position)
                    {
                        // Position 0 returns to the main menu. ClearTop drops any activities above
                        // it, and nothing happens when the main menu is already the caller.
                        case 0:
                            // The check compares the activity title string, so it depends on the
                            // main menu activity's label being exactly "MainMenuActivity".
                            if (context.Title != "MainMenuActivity")
                            {
                                Intent i = new Intent(context, typeof(MainMenuViewActivity));
                                i.AddFlags(ActivityFlags.ClearTop);
                                context.StartActivity(i);
                            }
                            break;
                        case 1:
                            // Finishes the caller first so secondary screens do not stack up. The
                            // main menu is kept so back returns to it.
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent intent = new Intent(context, typeof(ProfileActivity));
                            context.StartActivity(intent);
                            break;
                        case 2:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent intent2 = new Intent(context, typeof(NetworkingActivity));
                            intent2.AddFlags(ActivityFlags.ClearTop);
                            context.StartActivity(intent2);
                            break;
                        case 3:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent intent3 = new Intent(context, typeof(MapViewActivity));
                            context.StartActivity(intent3);
                            break;
                        case 4:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent intent4 = new Intent(context, typeof(EvaluationsActivity));
                            context.StartActivity(intent4);
                            break;

                        case 5:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent intent5 = new Intent(context, typeof(ProgramActionsActivity));
                            context.StartActivity(intent5);
                            break;
                        case 6:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent intent6 = new Intent(context, typeof(PrivacyNoticeViewActivity));
                            context.StartActivity(intent6);
                            break;
                        case 7:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent intent7 = new Intent(context, typeof(ContactUsLayoutActivity));
                            context.StartActivity(intent7);
                            break;
                        case 8:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent intent8 = new Intent(context, typeof(HelpActivity));
                            context.StartActivity(intent8);
                            break;
                        case 9:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent intent9 = new Intent(context, typeof(TermsConditionsActivity));
                            context.StartActivity(intent9);
                            break;
                        case 10:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent intent10 = new Intent(context, typeof(MemoriesLayoutActivity));
                            context.StartActivity(intent10);
                            break;
                        case 11:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent intent11 = new Intent(context, typeof(CheckInListActivity));
                            context.StartActivity(intent11);
                            break;
                        case 12:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent intent12 = new Intent(context, typeof(AboutViewActivity));
                            context.StartActivity(intent12);
                            break;
                        case 13:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent intent13 = new Intent(context, typeof(PollViewController));
                            context.StartActivity(intent13);
                            break;
                        // Any position outside 0 to 13 only dismisses the dialog.
                        default:
                            break;
                    }
                }
                else
                {
                    switch (e.Position)
                    {
                        case 0:
                            if (context.Title != "MainMenuActivity")
                            {
                                Intent i = new Intent(context, typeof(MainMenuViewActivity));
                                i.AddFlags(ActivityFlags.ClearTop);
                                context.StartActivity(i);
                            }
                            break;
                        case 1:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent intent = new Intent(context, typeof(ProfileActivity));
                            context.StartActivity(intent);
                            break;
                        case 2:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent intent2 = new Intent(context, typeof(NetworkingActivity));
                            context.StartActivity(intent2);
                            break;
                        case 3:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent intent3 = new Intent(context, typeof(MapViewActivity));
                            context.StartActivity(intent3);
                            break;
                        case 4:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent intent4 = new Intent(context, typeof(EvaluationsActivity));
                            context.StartActivity(intent4);
                            break;
                        case 5:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent intent5 = new Intent(context, typeof(ProgramActionsActivity));
                            context.StartActivity(intent5);
                            break;
                        case 6:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent intent6 = new Intent(context, typeof(PrivacyNoticeViewActivity));
                            context.StartActivity(intent6);
                            break;
                        case 7:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent intent7 = new Intent(context, typeof(ContactUsLayoutActivity));
                            context.StartActivity(intent7);
                            break;
                        case 8:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent intent8 = new Intent(context, typeof(HelpActivity));
                            context.StartActivity(intent8);
                            break;
                        case 9:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent intent9 = new Intent(context, typeof(TermsConditionsActivity));
                            context.StartActivity(intent9);
                            break;
                        case 10:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent intent10 = new Intent(context, typeof(MemoriesLayoutActivity));
                            context.StartActivity(intent10);
                            break;
                        case 11:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent intent11 = new Intent(context, typeof(CheckInListActivity));
                            context.StartActivity(intent11);
                            break;
                        case 12:
                            if (context.Title != "MainMenuActivity")
                            {
                                context.Finish();
                            }
                            Intent intent12 = new Intent(context, typeof(AboutViewActivity));
                            context.StartActivity(intent12);
                            break;
                        default:
                            break;
                    }
                }

                // The dialog is dismissed after every tap, including taps on unmapped positions.
                dialog.Dismiss();
            };

            dialog.Show();
        }
    }
}
