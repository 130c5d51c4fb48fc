/*
 * Shows one poll as a scrolling list of question rows and sends the collected answers to the
 * server. OnCreate reads the intent, chooses which question list to load from the shared
 * PollViewModel by its senderActivity value (1, 2 or 3), and AddRows inflates one row per question
 * and wires it to a handler picked by kind_id. Each handler restores a saved answer, if any, and
 * passes edits to pollModel.SaveAnswers keyed by the question's list position. SendButton_Click
 * first clears focus so pending text is saved, then reads the answer dictionary for the current
 * sender and submits. If a question at any position has no entry, it shows an alert instead.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using Android.Graphics;
using PayPal.Forms.Abstractions;
using Android.Content.PM;

namespace Zallabex.Droid
{
    [Activity(Label = "PollQuestionsActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class PollQuestionsActivity : Activity
    {
        /// <summary>
        /// Shared instance, so senderActivity, lastFocusPosition and the answer dictionaries
        /// outlive this activity until OnBackPressed calls ResetInstance.
        /// </summary>
        PollViewModel pollModel = PollViewModel.sharedInstance();
        ReviewViewModel reviewModel = new ReviewViewModel();
        ConferenceViewModel conferenceModel = new ConferenceViewModel();
        /// <summary>
        /// Index in this list is the "position" used as the key in every answer dictionary, so its
        /// order must match the order in which AddRows adds rows.
        /// </summary>
        List<SPollQuestion> questions;
        /// <summary>
        /// Sender code from the intent; 0 means absent and leaves pollModel.senderActivity as it
        /// was.
        /// </summary>
        int senderNumber;
        LinearLayout contentlayout;
        /// <summary>
        /// Scratch value shared by every checkbox row; each click handler overwrites it just before
        /// saving.
        /// </summary>
        string answer;
        string conferenceID;
        string password;
        string eventID;
        string pollID;
        /// <summary>
        /// Last focused text field. Send and the options button clear its focus so its FocusChange
        /// handler saves the typed text before the answers are read.
        /// </summary>
        EditText activeEditText;
        /// <summary>
        /// Despite its type, it holds an EditText: TextViewAction stores its focused field here.
        /// </summary>
        TextView activeTextView;
        /// <summary>
        /// Points at one of the model's three answer dictionaries, chosen in SendButton_Click by
        /// senderActivity.
        /// </summary>
        Dictionary<int, String> chosenAnswers;
        public Dictionary<String, String> extras;
        public List<Dictionary<String, String>> metadata;
        public Dictionary<int, String> answersDictionary;
        public Dictionary<int, String> metadataAnswersDictionary;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Layout must be set before any FindViewById call below, or those lookups find
            // nothing.
            SetContentView(Resource.Layout.questions);
            RelativeLayout headerLayout = FindViewById<RelativeLayout>(Resource.Id.headerLayout);
            RelativeLayout conferenceLabelLayout = FindViewById<RelativeLayout>(Resource.Id.conferenceLabelLayout);
            TextView conferenceTitle = FindViewById<TextView>(Resource.Id.conferenceNameTextView);
            TextView speakerName = FindViewById<TextView>(Resource.Id.timeTextView);
            Button sendButton = FindViewById<Button>(Resource.Id.sendButton);
            contentlayout = FindViewById<LinearLayout>(Resource.Id.contentLinearLayout);
            conferenceTitle.SetTextColor(Colors.mainColor());
            conferenceLabelLayout.SetBackgroundColor(Colors.mainColor());
            

            //Poll logic
            pollID = Intent.GetStringExtra("poll_id") ?? "Data not available";
            // A missing extra gives 0, which the check below treats as "keep the model's current
            // sender".
            senderNumber = Intent.GetIntExtra("sender_number", 0);
            conferenceID = Intent.GetStringExtra("conference_id");
            eventID = Intent.GetStringExtra("event_id");

            // Notification launches select the event on the data layer before any poll data is
            // read.
            if (Intent.GetBooleanExtra("is_notification", false))
            {
                IXWSDataAccess.sharedInstance().SelectEventID(eventID);
            }

            if (senderNumber != 0)
            {
                pollModel.senderActivity = senderNumber;
            }

            

            questions = new List<SPollQuestion>();

            // Sender 1 loads the general evaluation poll, sender 2 loads the partial evaluation
            // for one conference, and sender 3 loads a specific poll by pollID. Any other value
            // leaves the question list empty.
            if (pollModel.senderActivity == 1)
            {
                speakerName.Visibility = ViewStates.Gone;
                conferenceTitle.Visibility = ViewStates.Gone;
                questions = pollModel.getGeneralEvaluationPoll();
                // The general poll's id comes from its first question, replacing the intent value,
                // so this branch expects at least one question.
                pollID = questions[0].poll_id.ToString();

            }
            else if (pollModel.senderActivity == 2)
            {
                SConference conference = conferenceModel.getConferenceAt(conferenceID);
                conferenceTitle.Visibility = ViewStates.Visible;
                speakerName.Visibility = ViewStates.Visible;

                // A title of exactly one space is shown as an empty label; any other value is
                // shown as is.
                if (conference.getSpeakerTitle() != " ")
                {
                    speakerName.Text = conference.getSpeakerTitle();
                }
                else
                {
                    speakerName.Text = "";
                }

                conferenceTitle.Text = conference.title;
                questions = pollModel.getPartialEvaluationPoll();
            }
            else if (pollModel.senderActivity == 3)
            {
                speakerName.Visibility = ViewStates.Gone;
                conferenceTitle.Visibility = ViewStates.Gone;
                questions = pollModel.getPollQuestions(pollID);
            }

            sendButton.SetTextColor(Colors.mainColor());
            // The handler is attached before the rows exist, but a click can only come after
            // OnCreate returns.
            sendButton.Click += SendButton_Click;
            // AddRows needs both questions and contentlayout set above.
            AddRows();

            RelativeLayout titleBarLayout = FindViewById<RelativeLayout>(Resource.Id.titleBarLayout) ;
            titleBarLayout.SetBackgroundColor(Colors.mainColor());
            ImageButton titleBarButton = (ImageButton)FindViewById(Resource.Id.titlebarbutton);
            titleBarButton.Click += (a, c) =>
            {
                // The title bar button opens the shared lateral menu dialog over this activity.
                LateralMenu.sharedInstance().openDialog(this);
            };
        }

        void SendButton_Click(object sender, EventArgs e)
        {
            bool hasAnswers = false;
            List<Dictionary<String, String>> pollResponses = new List<Dictionary<String, String>>();
            // Clearing focus fires the fields' FocusChange handlers, which save their text. This
            // must happen before chosenAnswers is read below, or the last edit is missing.
            if (activeEditText != null)
            {
                activeEditText.ClearFocus();
            }

            if (activeTextView != null)
            {
                activeTextView.ClearFocus();
            }

            // With a sender other than 1–3, chosenAnswers keeps its earlier value, which is null
            // on the first send.
            if (pollModel.senderActivity == 1)
            {
                chosenAnswers = pollModel.generalAnswersDictionary;
            }

            else if (pollModel.senderActivity == 2)
            {
                chosenAnswers = pollModel.partialAnswersDictionary;
            }

            else if (pollModel.senderActivity == 3)
            {
                chosenAnswers = pollModel.pollAnswersDictionary;
            }

            // Questions are checked in order, and the first one without an entry stops the send,
            // so only the first gap is reported.
            for (int position = 0; position < questions.Count; position++)
            {
                if (chosenAnswers.ContainsKey(position))
                {

                    String answer = chosenAnswers[position];
                    SPollQuestion currentQuestion = questions[position];

                    // Each answer becomes {question_id, answer}; the position key is turned back
                    // into the question id here.
                    pollResponses.Add(new Dictionary<String, String> {{"question_id", currentQuestion.id.ToString()},{"answer", answer}});
                    hasAnswers = true;
                }
                else
                {
                    // The number shown is 1-based: a missing answer at position 2 reads "pregunta
                    // 3".
                    String alertMessage = "Faltó responder la pregunta " + (position + 1) + ": " + questions[position].question;

                    AlertDialog.Builder alert = new AlertDialog.Builder(this);
                    alert.SetTitle("Registro");
                    alert.SetMessage(alertMessage);
                    alert.SetPositiveButton("Ok", delegate
                    {

                    });
                    Dialog dialog = alert.Create();
                    dialog.Show();
                    // Returns with nothing submitted; answers already saved stay in the model for
                    // the next try.
                    return;
                }
            }

            // hasAnswers is only true if at least one question was answered, so an empty question
            // list never reaches the server.
            if (hasAnswers)
            {
                // Serialized as a JSON array of the per-question objects built above.
                var answers = SimpleJson.SerializeObject(pollResponses);
                int response = reviewModel.submitPollAnswers(answers, conferenceID, pollID);

                // Result 1 opens the response screen with controllerResponse 4. Result -1 opens it
                // with a message that this evaluation was already done, and any other value opens
                // it with no extras. In all three cases this activity finishes.
                if (response == 1)
                {
                    Intent intent = new Intent(this, typeof(ResponseViewActivity));
                    intent.PutExtra("controllerResponse", 4);
                    this.StartActivity(intent);
                    this.Finish();
                }
                else if (response == -1)
                {
                    Intent intent = new Intent(this, typeof(ResponseViewActivity));
                    intent.PutExtra("message", "Usted ya ha realizado esta evaluación");
                    this.StartActivity(intent);
                    this.Finish();
                }
                else
                {
                    Intent intent = new Intent(this, typeof(ResponseViewActivity));
                    this.StartActivity(intent);
                    this.Finish();
                }
            }
        }

        public void AddRows()
        {
            String question = "";
            String questionID;

            View currentRow = LayoutInflater.From(this).Inflate(Resource.Layout.secondPaswordRow, null, true);

            // Rows are appended in list order, so the loop index i is the same position the send
            // loop checks.
            for (int i = 0; i < questions.Count; i++)
            {
                SPollQuestion item = questions[i];
                question = item.question;
                questionID = item.id.ToString();

                // kind_id 2, 5 and 8 use the multiple option layout, 4 a checkbox, 1 stars, 6 and
                // 7 text field layouts, and any other kind a single text field.
                if (item.kind_id == 2 || item.kind_id == 5 || item.kind_id == 8)
                {
                    currentRow = LayoutInflater.From(this).Inflate(Resource.Layout.multipleOption, null, true);
                }
                else if (item.kind_id == 4)
                {
                    currentRow = LayoutInflater.From(this).Inflate(Resource.Layout.checkbox, null, true);
                }
                else if (item.kind_id == 1)
                {
                    currentRow = LayoutInflater.From(this).Inflate(Resource.Layout.StarRow, null, true);
                }
                else if (item.kind_id == 6) //Dynamic Text Field
                {
                    currentRow = LayoutInflater.From(this).Inflate(Resource.Layout.secondPaswordRow, null, true);
                }
                else if (item.kind_id == 7) //Text Field Confirm
                {
                    currentRow = LayoutInflater.From(this).Inflate(Resource.Layout.confirmPassRow, null, true);
                }
                else
                {
                    currentRow = LayoutInflater.From(this).Inflate(Resource.Layout.firstPasswordRow, null, true);
                }

                // The row is added before wiring; its child views are then found through the row,
                // not the activity, because every row reuses the same ids.
                contentlayout.AddView(currentRow);
                TextView questionTextView = currentRow.FindViewById<TextView>(Resource.Id.questionTextView);
                questionTextView.Text = question;

                // This dispatch must mirror the layout choice above: each handler looks up ids
                // that exist only in its own layout.
                if (item.kind_id == 4)
                {
                    CheckBoxAction(currentRow, i);
                }
                else if (item.kind_id == 1)
                {
                    StarButtonAction(currentRow, i);
                }
                else if (item.kind_id == 2 || item.kind_id == 5 || item.kind_id == 8)
                {
                    MultipleOptionAction(currentRow, questionID, i);
                }
                else if (item.kind_id == 6)
                {
                    DynamicTextFieldAction(currentRow, i);
                }
                else if (item.kind_id == 7) //Text Field Confirm
                {
                    TextFieldConfirmAction(currentRow, i);
                }
                else
                {
                    TextViewAction(currentRow, i);
                }
            }
        }

        /// <summary>
        /// Wires a plain text answer: restores a saved value and saves the text whenever the field
        /// loses focus.
        /// </summary>
        public void TextViewAction(View row, int position)
        {
            EditText answerEditText = row.FindViewById<EditText>(Resource.Id.answerEditText);

            // Only senders 1 and 2 are prefilled here; for sender 3 the field starts with the
            // layout's text.
            if (pollModel.senderActivity == 1)
            {
                if (pollModel.generalAnswersDictionary.ContainsKey(position))
                {
                    answerEditText.Text = pollModel.generalAnswersDictionary[position];
                }
            }
            else if (pollModel.senderActivity == 2)
            {
                if (pollModel.partialAnswersDictionary.ContainsKey(position))
                {
                    answerEditText.Text = pollModel.partialAnswersDictionary[position];
                }
            }

            answerEditText.FocusChange += (sender, e) =>
            {
                if (!e.HasFocus)
                {
                   // Saving happens on blur, not on each keystroke, so a field still focused at
                   // send time relies on the ClearFocus calls in SendButton_Click.
                   pollModel.SaveAnswers(position, answerEditText.Text);
                }
                else
                {
                    activeTextView = answerEditText;
                }
            };
        }

        /// <summary>
        /// Wires a pair of fields whose value counts as answered only after the second field
        /// matches the first.
        /// </summary>
        public void TextFieldConfirmAction(View row, int position)
        {
            EditText answerEditText = row.FindViewById<EditText>(Resource.Id.answerEditText);
            EditText confirmEditText = row.FindViewById<EditText>(Resource.Id.confirmEditText);

            // Both fields are prefilled from extrasDictionary; the first field then takes the
            // saved answer of the sender's own dictionary, when there is one.
            if (pollModel.extrasDictionary.ContainsKey(position))
            {
                answerEditText.Text = pollModel.extrasDictionary[position];
                confirmEditText.Text = pollModel.extrasDictionary[position];
            }

            // Runs after the extras prefill, so a saved answer wins over the extras value in the
            // first field.
            restoreSavedAnswer(answerEditText, position);

            // Leaving the first field keeps what was typed; only the confirmation saves it.
            answerEditText.FocusChange += (sender, e) =>
            {
                if (e.HasFocus)
                {
                    activeEditText = answerEditText;
                }
            };

            confirmEditText.FocusChange += (sender, e) =>
            {

                if (!e.HasFocus)
                {
                    // Checked when the confirmation field loses focus. On a mismatch nothing is
                    // saved, and pressing Ok empties the confirmation field so it must be typed
                    // again.
                    if (answerEditText.Text != confirmEditText.Text)
                    {
                        AlertDialog.Builder alert = new AlertDialog.Builder(this);
                        alert.SetTitle("Registro");
                        alert.SetMessage("La contraseña no coincide");
                        alert.SetPositiveButton("Ok", delegate
                        {
                            confirmEditText.Text = "";

                        });
                        Dialog dialog = alert.Create();
                        dialog.Show();
                    }
                    else
                    {
                        // Equal texts save the first field's value for this position.
                        pollModel.SaveAnswers(position, answerEditText.Text);
                    }
                }
                else
                {
                    activeEditText = confirmEditText;
                }
            };
        }

        /// <summary>
        /// Same blur-to-save pattern as TextViewAction, but restored for all three senders and
        /// tracked through activeEditText.
        /// </summary>
        public void DynamicTextFieldAction(View row, int position)
        {
            EditText answerEditText = row.FindViewById<EditText>(Resource.Id.answerEditText);

            restoreSavedAnswer(answerEditText, position);

            answerEditText.FocusChange += (sender, e) =>
            {

                if (!e.HasFocus)
                {
                    pollModel.SaveAnswers(position, answerEditText.Text);
                }
                else
                {
                    activeEditText = answerEditText;
                }
            };
        }

        /// <summary>
        /// Puts the saved answer of the sender's own dictionary into the field, when there is one.
        /// </summary>
        private void restoreSavedAnswer(EditText answerEditText, int position)
        {
            if (pollModel.senderActivity == 1)
            {
                if (pollModel.generalAnswersDictionary.ContainsKey(position))
                {
                    answerEditText.Text = pollModel.generalAnswersDictionary[position];
                }
            }
            else if (pollModel.senderActivity == 2)
            {
                if (pollModel.partialAnswersDictionary.ContainsKey(position))
                {
                    answerEditText.Text = pollModel.partialAnswersDictionary[position];
                }
            }
            else if (pollModel.senderActivity == 3)
            {
                if (pollModel.pollAnswersDictionary.ContainsKey(position))
                {
                    answerEditText.Text = pollModel.pollAnswersDictionary[position];
                }
            }
        }

        /// <summary>
        /// Wires a yes/no checkbox whose answer is stored as the string "Yes" or "No".
        /// </summary>
        public void CheckBoxAction(View row, int position)
        {
            CheckBox cbAnswer = row.FindViewById<CheckBox>(Resource.Id.chk);
            // Reset per row so the previous checkbox's value does not carry over.
            answer = "No";

            // A saved "No" unchecks the box, and any other saved string checks it; with no saved
            // entry the layout's default state stays.
            if (pollModel.senderActivity == 1)
            {
                if (pollModel.generalAnswersDictionary.ContainsKey(position))
                {
                    if (pollModel.generalAnswersDictionary[position] == "No")
                    {
                        cbAnswer.Checked = false;
                    }
                    else
                    {
                        cbAnswer.Checked = true;
                    }
                }
            }
            else if (pollModel.senderActivity == 2)
            {
                if (pollModel.partialAnswersDictionary.ContainsKey(position))
                {
                    if (pollModel.partialAnswersDictionary[position] == "No")
                    {
                        cbAnswer.Checked = false;
                    }
                    else
                    {
                        cbAnswer.Checked = true;
                    }
                }
            }
            else if (pollModel.senderActivity == 3)
            {
                if (pollModel.pollAnswersDictionary.ContainsKey(position))
                {
                    if (pollModel.pollAnswersDictionary[position] == "No")
                    {
                        cbAnswer.Checked = false;
                    }
                    else
                    {
                        cbAnswer.Checked = true;
                    }
                }
            }

            // Click fires after the checked state toggles, so Checked already holds the new value
            // here.
            cbAnswer.Click += (object o, EventArgs e) =>
            {

                if (cbAnswer.Checked)
                {
                    answer = "Yes";
                }
                else
                {
                    answer = "No";
                }

                pollModel.SaveAnswers(position, answer);

            };

            // Runs for every checkbox row while the list is built, so the question always has an
            // entry (the box's own state) and never trips the unanswered check on send.
            pollModel.SaveAnswers(position, cbAnswer.Checked ? "Yes" : "No");
        }

        /// <summary>
        /// Wires a question answered on a separate selection screen and marks it "Cambiar &gt;"
        /// when an answer already exists.
        /// </summary>
        public void MultipleOptionAction(View row, String question_id, int position)
        {
            Button optionsButton = row.FindViewById<Button>(Resource.Id.multipleOptionsButton);
            TextView pollResponseTV = row.FindViewById<TextView>(Resource.Id.pollResponseTextView);

            String senderController = "";

            // The sender string tells MultipleSelectionActivity which poll context it is serving:
            // "GeneralEvaluation", "PartialEvaluation" or "PollQuestions".
            if (pollModel.senderActivity == 1)
            {
                senderController = "GeneralEvaluation";

                if (pollModel.generalAnswersDictionary.ContainsKey(position))
                {
                    pollResponseTV.Text = "Cambiar >";
                }

            }
            else if (pollModel.senderActivity == 2)
            {
                senderController = "PartialEvaluation";

                if (pollModel.partialAnswersDictionary.ContainsKey(position))
                {
                    pollResponseTV.Text = "Cambiar >";
                }
            }
            else if (pollModel.senderActivity == 3)
            {
                senderController = "PollQuestions";

                if (pollModel.pollAnswersDictionary.ContainsKey(position))
                {
                    pollResponseTV.Text = "Cambiar >";
                }
            }

            optionsButton.Click += (a, c) =>
            {
                // Clears focus on any text field first so its pending text is saved before leaving
                // this screen.
                if (activeTextView != null)
                {
                    activeTextView.ClearFocus();
                }

                if (activeEditText != null)
                {
                    activeEditText.ClearFocus();
                }

                // When the model's lastFocusPosition equals this row, focus moves to the button.
                if (pollModel.lastFocusPosition == position)
                {
                    optionsButton.RequestFocus();
                }

                // This activity is not finished here, so it stays on the back stack under the
                // selection screen.
                Intent intent = new Intent(this, typeof(MultipleSelectionActivity));
                intent.PutExtra("question_id", question_id);
                intent.PutExtra("question_position", position);
                intent.PutExtra("sender", senderController);
                intent.PutExtra("poll_id", pollID);
                intent.PutExtra("conference_id", conferenceID);
                this.StartActivity(intent);
            };
        }

        /// <summary>
        /// Wires a five-star rating row; the stored answer is the star count as a string from "1"
        /// to "5".
        /// </summary>
        public void StarButtonAction(View row, int position)
        {
            ImageButton btnStar1 = row.FindViewById<ImageButton>(Resource.Id.btnStar1);
            ImageButton btnStar2 = row.FindViewById<ImageButton>(Resource.Id.btnStar2);
            ImageButton btnStar3 = row.FindViewById<ImageButton>(Resource.Id.btnStar3);
            ImageButton btnStar4 = row.FindViewById<ImageButton>(Resource.Id.btnStar4);
            ImageButton btnStar5 = row.FindViewById<ImageButton>(Resource.Id.btnStar5);

            if (pollModel.senderActivity == 1)
            {
                if (pollModel.generalAnswersDictionary.ContainsKey(position))
                {
                    SelectedStars(position, btnStar1, btnStar2, btnStar3, btnStar4, btnStar5, pollModel.generalAnswersDictionary[position]);
                }
            }
            else if (pollModel.senderActivity == 2)
            {
                if (pollModel.partialAnswersDictionary.ContainsKey(position))
                {
                    SelectedStars(position, btnStar1, btnStar2, btnStar3, btnStar4, btnStar5, pollModel.partialAnswersDictionary[position]);
                }
            }
            else if (pollModel.senderActivity == 3)
            {
                if (pollModel.pollAnswersDictionary.ContainsKey(position))
                {
                    SelectedStars(position, btnStar1, btnStar2, btnStar3, btnStar4, btnStar5, pollModel.pollAnswersDictionary[position]);
                }
            }

            // Each star's click colours the stars up to itself and saves that count.
            btnStar1.Click += (a, c) =>
            {
                ActivateStar1(position, btnStar1, btnStar2, btnStar3, btnStar4, btnStar5);
            };

            btnStar2.Click += (a, c) =>
            {
                ActivateStar2(position, btnStar1, btnStar2, btnStar3, btnStar4, btnStar5);
            };

            btnStar3.Click += (a, c) =>
            {
                ActivateStar3(position, btnStar1, btnStar2, btnStar3, btnStar4, btnStar5);
            };

            btnStar4.Click += (a, c) =>
            {
                ActivateStar4(position, btnStar1, btnStar2, btnStar3, btnStar4, btnStar5);
            };

            btnStar5.Click += (a, c) =>
            {
                ActivateStar5(position, btnStar1, btnStar2, btnStar3, btnStar4, btnStar5);
            };
        }

        #region Star methods
        /// <summary>
        /// ActivateStar1 through ActivateStar5 share one rule: star k colours stars 1..k with
        /// starverde and the rest with starblanco, then saves k. For example, ActivateStar3 gives
        /// three green and two white stars and saves "3".
        /// </summary>
        public void ActivateStar1(int position, ImageButton btnStar1, ImageButton btnStar2, ImageButton btnStar3, ImageButton btnStar4, ImageButton btnStar5)
        {
            btnStar1.SetBackgroundResource(Resource.Drawable.starverde);
            btnStar2.SetBackgroundResource(Resource.Drawable.starblanco);
            btnStar3.SetBackgroundResource(Resource.Drawable.starblanco);
            btnStar4.SetBackgroundResource(Resource.Drawable.starblanco);
            btnStar5.SetBackgroundResource(Resource.Drawable.starblanco);

            pollModel.SaveAnswers(position, "1");
        }

        public void ActivateStar2(int position, ImageButton btnStar1, ImageButton btnStar2, ImageButton btnStar3, ImageButton btnStar4, ImageButton btnStar5)
        {
            btnStar1.SetBackgroundResource(Resource.Drawable.starverde);
            btnStar2.SetBackgroundResource(Resource.Drawable.starverde);
            btnStar3.SetBackgroundResource(Resource.Drawable.starblanco);
            btnStar4.SetBackgroundResource(Resource.Drawable.starblanco);
            btnStar5.SetBackgroundResource(Resource.Drawable.starblanco);

            pollModel.SaveAnswers(position, "2");
        }

        public void ActivateStar3(int position, ImageButton btnStar1, ImageButton btnStar2, ImageButton btnStar3, ImageButton btnStar4, ImageButton btnStar5)
        {
            btnStar1.SetBackgroundResource(Resource.Drawable.starverde);
            btnStar2.SetBackgroundResource(Resource.Drawable.starverde);
            btnStar3.SetBackgroundResource(Resource.Drawable.starverde);
            btnStar4.SetBackgroundResource(Resource.Drawable.starblanco);
            btnStar5.SetBackgroundResource(Resource.Drawable.starblanco);

            pollModel.SaveAnswers(position, "3");
        }

        public void ActivateStar4(int position, ImageButton btnStar1, ImageButton btnStar2, ImageButton btnStar3, ImageButton btnStar4, ImageButton btnStar5)
        {
            btnStar1.SetBackgroundResource(Resource.Drawable.starverde);
            btnStar2.SetBackgroundResource(Resource.Drawable.starverde);
            btnStar3.SetBackgroundResource(Resource.Drawable.starverde);
            btnStar4.SetBackgroundResource(Resource.Drawable.starverde);
            btnStar5.SetBackgroundResource(Resource.Drawable.starblanco);

            pollModel.SaveAnswers(position, "4");
        }

        public void ActivateStar5(int position, ImageButton btnStar1, ImageButton btnStar2, ImageButton btnStar3, ImageButton btnStar4, ImageButton btnStar5)
        {
            btnStar1.SetBackgroundResource(Resource.Drawable.starverde);
            btnStar2.SetBackgroundResource(Resource.Drawable.starverde);
            btnStar3.SetBackgroundResource(Resource.Drawable.starverde);
            btnStar4.SetBackgroundResource(Resource.Drawable.starverde);
            btnStar5.SetBackgroundResource(Resource.Drawable.starverde);

            pollModel.SaveAnswers(position, "5");
        }

        /// <summary>
        /// Restores a saved rating by calling the matching ActivateStar method, which also saves
        /// the same value again. A string outside "1"–"5" leaves all stars as the layout drew them.
        /// </summary>
        public void SelectedStars(int position, ImageButton btnStar1, ImageButton btnStar2, ImageButton btnStar3, ImageButton btnStar4, ImageButton btnStar5, String answer)
        {
            switch (answer)
            {
                case "1":
                    ActivateStar1(position, btnStar1, btnStar2, btnStar3, btnStar4, btnStar5);
                    break;
                case "2":
                    ActivateStar2(position, btnStar1, btnStar2, btnStar3, btnStar4, btnStar5);
                    break;
                case "3":
                    ActivateStar3(position, btnStar1, btnStar2, btnStar3, btnStar4, btnStar5);
                    break;
                case "4":
                    ActivateStar4(position, btnStar1, btnStar2, btnStar3, btnStar4, btnStar5);
                    break;
                case "5":
                    ActivateStar5(position, btnStar1, btnStar2, btnStar3, btnStar4, btnStar5);
                    break;
                default:
                    break;
            }
        }
        #endregion

        public override void OnBackPressed()
        {
            // Clears the shared model, including sender and saved answers, so the next poll screen
            // starts fresh.
            pollModel.ResetInstance();
            base.OnBackPressed();
            // Finish follows base.OnBackPressed, which for a plain Activity already finishes it;
            // the extra call ends the activity again.
            this.Finish();
        }
    }
}
