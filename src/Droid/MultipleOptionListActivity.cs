/*
 * Reads the "question_id" and "question_position" extras, fetches the question from the shared
 * PollViewModel and splits its options string on "--" into one list row per option. Tapping a row
 * saves that option's text as the answer at the question's position and closes the screen, so a
 * single tap is the whole interaction.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Zallabex.Droid
{
    /// <summary>
    /// Lets the user pick one option for a registration question; the option's text is saved as
    /// the answer and the screen closes.
    /// </summary>
    [Activity(Label = "MultipleOptionListActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MultipleOptionListActivity : Activity
    {
        PollViewModel model = PollViewModel.sharedInstance();
        List<string> optionsName;
        int questionPosition;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.multiple_selection_layout);
            ListView questionsList = FindViewById<ListView>(Resource.Id.Listview);
            // Hidden because a tap on a row already saves and closes, leaving nothing for a
            // continue button to confirm.
            FindViewById<Button>(Resource.Id.continuarBtn).Visibility = ViewStates.Gone;
            FindViewById<RelativeLayout>(Resource.Id.RLheader).SetBackgroundColor(Colors.mainColor());

            // A missing extra gives 0, so the answer would be stored at the first question's
            // position.
            questionPosition = Intent.GetIntExtra("question_position", 0);
            SPollQuestion pollQuestion = model.getQuestionAt(Intent.GetStringExtra("question_id"));
            string[] delimiterChars = { "--" };
            // For example, "Yes--No--Maybe" gives three rows; StringSplitOptions.None keeps empty
            // pieces, so "A----B" gives "A", "" and "B", and a trailing "--" adds an empty last
            // row.
            optionsName = pollQuestion.options.Split(delimiterChars, System.StringSplitOptions.None).ToList();
            questionsList.Adapter = new ArrayAdapter<string>(this, Resource.Layout.multiple_selection_row, optionsName);

            questionsList.ItemClick += (object sender, AdapterView.ItemClickEventArgs e) =>
            {
                // e.Position indexes the same list the adapter shows, so the saved text is exactly
                // the tapped row's text.
                model.SaveAnswersData(questionPosition, optionsName[e.Position]);
                this.Finish();
            };
        }
    }
}
