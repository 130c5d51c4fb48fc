/*
 * Shows the detail screen for one conference. It reads the conference id and two extras from the
 * launching intent, then loads the conference row on a worker thread. It fills every view, speaker
 * button and handler in one RunOnUiThread block. ConferenceViewModel reports and changes
 * attendance. Attendance, the conference's start and end times and its asked_question flag decide
 * whether the question button is hidden, shown disabled or shown enabled. Users whose eventStatus
 * is not 1 are sent to LoginActivity from the attendance check box.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Webkit;
using Android.Widget;
using FFImageLoading;
using FFImageLoading.Views;
using FFImageLoading.Transformations;
using Android.Views;
using System.Linq;

namespace Zallabex.Droid
{
    [Activity(Label = "CalendarDetailViewActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class CalendarDetailViewActivity : Activity
    {
        /// <summary>
        /// Taken from the id_calendar extra; keys the row lookup, every attendance call and every
        /// outgoing intent.
        /// </summary>
        public String conferenceID;
        /// <summary>
        /// Written on the worker thread in loadDatas, then read by the UI-thread block and later by
        /// the attendance dialog's time check.
        /// </summary>
        private SConference conferenceRow;

        private ConferenceViewModel model;

        public String screen;

        /// <summary>
        /// Starts empty and is reassigned inside the UI block; SpeakerButtonAction reads it by
        /// index at tap time, so row positions follow this list.
        /// </summary>
        private List<SSpeaker> speakers = new List<SSpeaker>();

        private int count;

        /// <summary>
        /// May be null when the extra is missing. The first speaker tap replaces a null value with
        /// "no" in the field itself, so later question-button taps forward "no" as well.
        /// </summary>
        private string pant;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.ConferenceDetailActivity);

            conferenceID = Intent.GetStringExtra("id_calendar");
            screen = Intent.GetStringExtra("screen");
            pant = Intent.GetStringExtra("pant");

            // Only the database lookup runs off the UI thread; loadDatas posts all view work back
            // with RunOnUiThread, since Android views may only be touched on the UI thread.
            ThreadStart start = delegate
            {
                loadDatas();
            };

            new Thread(start).Start();

            model = new ConferenceViewModel();
        }

        /// <summary>
        /// Binds one inflated speaker row. The button shows the name at position and, when tapped,
        /// opens SpeakerInfoActivity with id_sector -1 and screen1 "1". The handler keeps position
        /// and indexes the speakers field again when tapped.
        /// </summary>
        public void SpeakerButtonAction(View row, int position)
        {
            Button speakerButton = row.FindViewById<Button>(Resource.Id.speakerCell);
            speakerButton.Text = speakers[position].name;
            speakerButton.Click += delegate
            {
                Intent i = new Intent(this, typeof(SpeakerInfoActivity));
                i.PutExtra("id_calendar", this.conferenceID);
                i.PutExtra("id_sector", -1);
                i.PutExtra("id_speaker", speakers[position].id);
                i.PutExtra("screen1", "1");
                if (pant == null)
                {
                    pant = "no";
                }
                i.PutExtra("pant", pant);
                this.StartActivity(i);
            };
        }
        /// <summary>
        /// Runs on the worker thread started in OnCreate. Only the row lookup and string formatting
        /// happen here; everything touching views is queued to the UI thread.
        /// </summary>
        void loadDatas()
        {
            conferenceRow = IXSQLDataAccess.sharedInstance().getObjectAt<SConference>(conferenceID);
            string eventImageUrl = CTKernel.imageStringURL(conferenceRow.image_name);
            // Both strings use the current culture: the date as day without leading zero, full
            // month name and four-digit year, the time as the short time pattern "t".
            string date = conferenceRow.start_time.ToString("d MMMM yyyy");
            string time = conferenceRow.start_time.ToString("t");

            // outlets
            RunOnUiThread(() =>
            {
                TextView Date_ = FindViewById<TextView>(Resource.Id.dateCell);
                TextView Title_ = FindViewById<TextView>(Resource.Id.Title);
                TextView Time_ = FindViewById<TextView>(Resource.Id.Time);
                WebView Summary_ = FindViewById<WebView>(Resource.Id.Summary);
                TextView SummaryTitle = FindViewById<TextView>(Resource.Id.Summary2);
                CheckBox attendanceCheckBox = FindViewById<CheckBox>(Resource.Id.Question);
                Button buttonQuestion = FindViewById<Button>(Resource.Id.buttonQuestion);
                TextView SpeakerTitle = FindViewById<TextView>(Resource.Id.SpeakerTitle);
                TextView Attendance = FindViewById<TextView>(Resource.Id.Attendance);
                LinearLayout SpeakersList = FindViewById<LinearLayout>(Resource.Id.speakersList);
                TextView PayTextView = FindViewById<TextView>(Resource.Id.payTextView);

                Title_.SetTextColor(Colors.mainColor());
                PayTextView.SetTextColor(Colors.mainColor());
                SpeakerTitle.SetTextColor(Colors.mainColor());
                Attendance.SetTextColor(Colors.mainColor());
                buttonQuestion.SetBackgroundColor(Colors.mainColor());
                buttonQuestion.Visibility = ViewStates.Invisible;

                String kindName = conferenceRow.getKindName();
                String conferenceTitle = conferenceRow.title;
                String speakerTitle = conferenceRow.getSpeakerTitle();
                // Reassigned before the row loop so SpeakerButtonAction indexes the same list the
                // loop walks.
                speakers = conferenceRow.getSpeakers();

                SpeakersList.RemoveAllViews();
                if (speakers.Count > 0)
                {
                    SpeakerTitle.Visibility = ViewStates.Visible;
                    SpeakersList.Visibility = ViewStates.Visible;
                    // With one speaker the layout's own heading text stays; two or more switch it
                    // to the plural label.
                    if (speakers.Count > 1)
                    {
                        SpeakerTitle.Text = "Ponentes: ";
                    }

                }
                else
                {
                    SpeakerTitle.Visibility = ViewStates.Gone;
                    SpeakersList.Visibility = ViewStates.Gone;
                }

                for (int i = 0; i < speakers.Count(); i++)
                {
                    // Inflated without a parent; the row joins the list only through the AddView
                    // call below.
                    View row = LayoutInflater.From(this).Inflate(Resource.Layout.SpeakerButtonCell, null, true);
                    SpeakerButtonAction(row, i);
                    SpeakersList.AddView(row);
                    Console.WriteLine(row.ToString());
                }

                if (date.Length > 3)
                {
                    Date_.Visibility = ViewStates.Visible;
                    Date_.Text = date;
                }
                else
                {
                    Date_.Visibility = ViewStates.Gone;
                }

                // A title of three characters or fewer, empty included, hides the title view
                // instead of showing it.
                if (conferenceTitle.Length > 3)
                {
                    Title_.Visibility = ViewStates.Visible;
                    Title_.Text = conferenceTitle;
                }
                else
                {
                    Title_.Visibility = ViewStates.Gone;
                }

                // Read once; the initial setup and the final if/else chain both use this value,
                // not the check box.
                bool isAttending = model.attendToConference(conferenceID);

                if (isAttending)
                {
                    attendanceCheckBox.Checked = true;
                    buttonQuestion.Visibility = ViewStates.Visible;
                    Drawable buttonBackground = ResourcesCompat.GetDrawable(buttonQuestion.Resources, Resource.Drawable.green_parrallelogram, null);
                    buttonBackground.SetColorFilter(Colors.mainColor(), PorterDuff.Mode.SrcAtop);
                    buttonQuestion.SetBackgroundDrawable(buttonBackground);
                }


                Time_.Text = time;
                // The summary goes in as raw HTML inside a justified grey body; a null summary
                // concatenates as an empty string.
                String dataHTML = @"<html><body style='text-align:justify; color:#65686D'>" +
                            conferenceRow.summary +
                            "</body></html>";

                Summary_.LoadDataWithBaseURL(null, dataHTML, "text/html", "utf-8", null);

                // The heading is blanked for a null or empty summary, while the WebView still
                // loads the empty body.
                if ((conferenceRow.summary == "") || (conferenceRow.summary == null))
                {
                    SummaryTitle.Text = "";
                }
                else
                {
                    SummaryTitle.Text = "Sinopsis:";
                }

                if (DateTime.Now >= conferenceRow.start_time && DateTime.Now <= conferenceRow.end_time)
                    buttonQuestion.Enabled = true;

                var conferenceImage = FindViewById<ImageViewAsync>(Resource.Id.imageConferencePreview);
                // Null or empty URLs leave the layout's default image; otherwise the picture is
                // cropped to a circle and retried up to three times, 200 ms apart.
                if (eventImageUrl != null && eventImageUrl.Length > 0)
                    FFImageLoading.ImageService.Instance.LoadUrl(eventImageUrl).Transform(new CircleTransformation()).Retry(3, 200).Into(conferenceImage);

                buttonQuestion.SetTextColor(Color.ParseColor("#88898d"));  //Set disable color

                // Final button state. Not attending hides and disables it. Attending with
                // asked_question 1 shows it disabled. Otherwise it is enabled only while now lies
                // between start_time and end_time, both ends inclusive. Example: an attendee who
                // has not asked, opening the screen before the start, sees a visible but disabled
                // button.
                if (!isAttending)
                {
                    buttonQuestion.Visibility = ViewStates.Gone;
                    buttonQuestion.Enabled = false;
                    attendanceCheckBox.Checked = false;
                }
                else if (isAttending && conferenceRow.asked_question == 1)
                {
                    buttonQuestion.Enabled = false;
                    buttonQuestion.Visibility = ViewStates.Visible;
                    buttonQuestion.SetTextColor(Color.ParseColor("#88898d"));
                    attendanceCheckBox.Checked = true;
                }
                else if (isAttending && conferenceRow.asked_question != 1)
                {

                    attendanceCheckBox.Checked = true;
                    if (DateTime.Now >= conferenceRow.start_time && DateTime.Now <= conferenceRow.end_time)
                    {
                        buttonQuestion.Visibility = ViewStates.Visible;
                        buttonQuestion.Enabled = true;
                        buttonQuestion.SetTextColor(Color.ParseColor("#fff2f2f2"));
                    }
                    else
                    {
                        buttonQuestion.Visibility = ViewStates.Visible;
                        buttonQuestion.Enabled = false;
                        buttonQuestion.SetTextColor(Color.ParseColor("#88898d"));
                    }
                }
                // Android toggles the check box before this runs, so Checked already holds the new
                // state.
                attendanceCheckBox.Click += (o, e) =>
                {
                    // Not signed in for the event: login opens with id_pant "4" and the tick is
                    // reverted.
                    if (IXWSDataAccess.sharedInstance().eventStatus != 1)
                    {
                        Intent intent = new Intent(this, typeof(LoginActivity));
                        intent.PutExtra("id_pant", "4");
                        this.StartActivity(intent);
                        attendanceCheckBox.Checked = false;
                    }
                    else
                    {
                        if (attendanceCheckBox.Checked)
                        {
                            // Non-cancelable, so one of the two buttons must be chosen; attendance
                            // is stored only from the positive one.
                            AlertDialog.Builder alert = new AlertDialog.Builder(this);
                            alert.SetCancelable(false);
                            alert.SetMessage("Al aceptar asistir a la conferencia, podrá realizar una pregunta al ponente.\rDurante la conferencia, se habilitará en este espacio la opción para que realice su pregunta.");
                            alert.SetPositiveButton("Aceptar", (sender_, args) =>
                            {
                                // On success this repeats the attending setup done at load time:
                                // visible, tinted, and enabled only inside the session window.
                                if (model.newConferenceAttendant(conferenceID))
                                {
                                    attendanceCheckBox.Checked = true;
                                    buttonQuestion.Visibility = ViewStates.Visible;
                                    Drawable buttonBackground = ResourcesCompat.GetDrawable(buttonQuestion.Resources, Resource.Drawable.green_parrallelogram, null);
                                    buttonBackground.SetColorFilter(Colors.mainColor(), PorterDuff.Mode.SrcAtop);
                                    buttonQuestion.SetBackgroundDrawable(buttonBackground);
                                    // During the session the button is enabled at once, as on a reopened screen.
                                    if (DateTime.Now >= conferenceRow.start_time && DateTime.Now <= conferenceRow.end_time)
                                    {
                                        buttonQuestion.Enabled = true;
                                        buttonQuestion.SetTextColor(Color.ParseColor("#fff2f2f2"));
                                    }
                                }
                            });
                            // Cancel reverts the tick; Invisible keeps the button's space in the
                            // layout.
                            alert.SetNegativeButton("Cancelar", (sender_, args) =>
                            {
                                attendanceCheckBox.Checked = false;
                                buttonQuestion.Visibility = ViewStates.Invisible;
                            });

                            Dialog dialog = alert.Create();
                            dialog.Show();
                        }
                        else
                        {
                            // Unticking removes attendance at once without a dialog; the button is
                            // hidden only if removal succeeds.
                            if (model.removeConferenceAttendant(conferenceID))
                            {
                                buttonQuestion.Visibility = ViewStates.Invisible;
                            }

                        }
                    }
                };

                FindViewById<RelativeLayout>(Resource.Id.menuBar).SetBackgroundColor(Colors.mainColor());
                FindViewById<ImageButton>(Resource.Id.bttnMenuBar).Click += delegate
                {
                    LateralMenu.sharedInstance().openDialog(this);
                };

                // Opens the question screen for this conference, forwarding screen and pant.
                buttonQuestion.Click += delegate
                {
                    Intent i = new Intent(this, typeof(QuestionViewActivity));
                    i.PutExtra("id_calendar", conferenceID);
                    i.PutExtra("screen", screen);
                    i.PutExtra("pant", pant);
                    this.StartActivity(i);
                };
            });

        }

        /// <summary>
        /// base.OnBackPressed finishes this screen; ProgramActionsActivity then starts with
        /// ClearTop, which removes activities above an existing instance of it in the task.
        /// </summary>
        public override void OnBackPressed()
        {
            base.OnBackPressed();
            Intent i = new Intent(this, typeof(ProgramActionsActivity));
            i.AddFlags(ActivityFlags.ClearTop);
            this.StartActivity(i);
        }
    }
}
