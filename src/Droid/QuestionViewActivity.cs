/*
 * Lets a user send a question about a conference. OnCreate reads the "id_calendar", "screen" and
 * "pant" extras. If the data layer's eventStatus is not 1, it opens the login screen with those
 * extras plus id_pant "3", and finishes. The rest of the setup runs either way: it loads the
 * conference row, colors the header and the send button, and wires the button. A successful send
 * shows a confirmation toast and goes to the program screen. A failed send shows an error toast
 * and leaves the typed text in place.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using FlyMore_Drukkenguyon_Methode_Conferences.Droid;

namespace Zallabex.Droid
{
	[Activity(Label = "QuestionViewActivity",ScreenOrientation = ScreenOrientation.Portrait)]
	public class QuestionViewActivity:Activity
	{
        ConferenceViewModel model = new ConferenceViewModel();

        /// <summary>
        /// These starting values are replaced in OnCreate by the extras, which are null when an
        /// extra is absent.
        /// </summary>
        String conferenceID = "";
        String screen = "";
        String pant = "";

        SConference conferenceRow;

		Button btnSendQuestion;
		EditText etQuestion;

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			this.SetContentView (Resource.Layout.activity_question);

            conferenceID = Intent.GetStringExtra("id_calendar");
            screen = Intent.GetStringExtra("screen");
            pant = Intent.GetStringExtra("pant");

            // Finish only marks the screen to close, so the setup below still runs after the login
            // screen is started.
            if (IXWSDataAccess.sharedInstance().eventStatus != 1)
            {
                var intent = new Intent(this, typeof(LoginActivity));
                // The original extras are passed to login unchanged, so the login screen receives
                // the same conference and screen values.
                intent.PutExtra("id_pant", "3");
                intent.PutExtra("id_calendar", this.conferenceID);
                intent.PutExtra("screen", this.screen);
                intent.PutExtra("pant", this.pant);
                this.StartActivity(intent);
                this.Finish();
            }

			btnSendQuestion = this.FindViewById<Button>(Resource.Id.sendQuestionButton);
			etQuestion = this.FindViewById<EditText>(Resource.Id.questionEditText);
            conferenceRow = model.getConferenceAt(conferenceID);

            var layoutHeader = FindViewById<RelativeLayout>(Resource.Id.headerLayout);
            layoutHeader.SetBackgroundColor(Colors.mainColor());

			btnSendQuestion.SetBackgroundColor(Colors.mainColor());

            btnSendQuestion.Click += (object sender, EventArgs e) => {
                // Text is passed as typed, empty included; submitQuestion alone decides success.
                String message = this.etQuestion.Text;

                if (model.submitQuestion(conferenceRow, message))
                {
                    Toast.MakeText(this, "Su pregunta ha sido enviada correctamente", ToastLength.Long).Show();
                    this.openProgram();
                }
                else
                {
                    Toast.MakeText(this, "Ha ocurrido un error al enviar la pregunta, intentelo de nuevo", ToastLength.Long).Show();
                }

            };

            //Conexión con menú
            var menu = this.FindViewById<ImageButton>(Resource.Id.menuButton);
            menu.Click += (object sender, System.EventArgs e) =>
            {
                LateralMenu.sharedInstance().openDialog(this);
            };
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            Finish();
        }

        public void openProgram()
        {
            // Finish comes first, but the activity can still start the next screen, because Finish
            // only schedules its closing.
            Finish();
            var intent = new Intent(this, typeof(ProgramActionsActivity));
            this.StartActivity(intent);
        }
	}
}
