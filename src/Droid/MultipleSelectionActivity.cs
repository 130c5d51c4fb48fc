/*
 * Lets the user pick any number of options for one multiple-choice question and stores the picks
 * as a JSON list of option texts. The question comes from the shared poll model, found by the id
 * in the intent. Its options string is split into rows, and earlier picks are restored from the
 * answers dictionary that matches the sender extra. The continue button serializes the checked
 * rows, saves them under the question position and closes the screen.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Util;
using PopupMenu = Android.Widget.PopupMenu;

namespace Zallabex.Droid
{
    [Activity(Label = "MultipleSelectionActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MultipleSelectionActivity : Activity
    {
        PollViewModel model = PollViewModel.sharedInstance();
        PaymentViewModel paymentModel = new PaymentViewModel();
        SpeakerViewModel speakerModel = new SpeakerViewModel();

        List<SPaymentMethod> paymentMethods;
        List<SSector> sectors;
        List<string> optionsName;
        List<string> optionsArray = new List<string>();
        List<string> answerArray;
        int questionPosition;
        string sender, pollID, options,questionID,conferenceID;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.multiple_selection_layout);
            ListView optionsList = FindViewById<ListView>(Resource.Id.Listview);
            Button continueButton = FindViewById<Button>(Resource.Id.continuarBtn);
            continueButton.SetBackgroundColor(Colors.mainColor());

            // A missing question id becomes a placeholder text, which is still passed to
            // getQuestionAt. A missing position becomes 0.
            questionID = Intent.GetStringExtra("question_id") ?? "Data not available";
            questionPosition = Intent.GetIntExtra("question_position", 0);
            sender = Intent.GetStringExtra("sender");
            pollID = Intent.GetStringExtra("poll_id");
            conferenceID = Intent.GetStringExtra("conference_id");


            SPollQuestion pollQuestion = model.getQuestionAt(questionID);
            options = pollQuestion.options;
            string[] delimiterChars = {"--"  };
            // Options are separated by "--", so "A--B--C" gives rows A, B and C. Empty entries are
            // kept, so an empty options string gives one empty row.
            optionsName = options.Split(delimiterChars, System.StringSplitOptions.None).ToList();
            ArrayAdapter<string> optionsAdapter = new ArrayAdapter<string>(this, Resource.Layout.multiple_selection_row, optionsName);
            optionsList.ChoiceMode = ChoiceMode.Multiple;
            optionsList.Adapter = optionsAdapter;
            Dictionary<int, string> answersDict;

            // An unknown or missing sender falls back to answersDictionary.
            if (sender == "PollQuestions")
            {
                answersDict = model.pollAnswersDictionary;
            }
            else if (sender == "PartialEvaluation")
            {
                answersDict = model.partialAnswersDictionary;
            }
            else if (sender == "GeneralEvaluation")
            {
                answersDict = model.generalAnswersDictionary;
            }
            else
            {
                answersDict = model.answersDictionary;
            }

            if (answersDict.ContainsKey(questionPosition))
            {
                // Picks are matched by text, so when two options share a text, both are checked
                // again.
                List<string> storedAnswers = SimpleJson.DeserializeObject<List<string>>(answersDict[questionPosition]);
                for (int i = 0; i < optionsName.Count; i++)
                {
                    if (storedAnswers.Contains(optionsName[i]))
                    {
                        optionsList.SetItemChecked(i, true);
                    }
                }
            }

            continueButton.Click += (object a, System.EventArgs c) => {
                string json = SimpleJson.SerializeObject(getSelectedRows(optionsList.CheckedItemPositions));
                // Poll and evaluation senders save through SaveAnswers, and any other sender
                // through SaveAnswersData. Every path closes the screen after saving.
                if (sender == "PollQuestions")
                {
                    model.SaveAnswers(questionPosition, json);
                    this.Finish();
                }
                else if (sender == "PartialEvaluation" || sender == "GeneralEvaluation")
                {
                    model.SaveAnswers(questionPosition, json);
                    this.Finish();
                }
                else
                {
                    model.SaveAnswersData(questionPosition, json);
                    this.Finish();
                }
               };

            RelativeLayout RLheader = FindViewById<RelativeLayout>(Resource.Id.RLheader);
            RLheader.SetBackgroundColor(Colors.mainColor());

        }

        /// <summary>
        /// Walks the options in order and keeps those whose position is checked. With A, B, C and
        /// rows 1 and 2 checked, the result is [B, C], serialized as ["B","C"]. Positions missing
        /// from the array count as unchecked.
        /// </summary>
        List<string> getSelectedRows(SparseBooleanArray selectedRows)
        {
            List<string> answers = new List<string>();
            for (int i = 0; i < optionsName.Count; i++)
            {
                if (selectedRows.Get(i))
                {
                    answers.Add(optionsName[i]);
                }
            }
            return answers;
        }
    }
}
