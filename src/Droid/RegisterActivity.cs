/*
 * Builds an event registration form, keeps each field's value in the poll view model as the user
 * edits it, and on send validates the form, converts it to JSON and submits it. OnResume rebuilds
 * the rows on every display: eight fixed personal-data rows only when no user is logged in, then
 * one row per poll question. Each row's handler restores and saves values by row index, in
 * extrasDictionary for the fixed rows (keys 0 to 7) and in answersDictionary for the questions
 * (their list index). Picker rows open other activities, so the rows must be rebuilt from those
 * dictionaries on return. On send, focus is cleared so the last field saves its text, then
 * FillVariables, validateForm and FillDataArrays run in that order before the request, and the
 * result chooses the next screen. An event list adapter at the end binds each event's name, date
 * and image to a list cell.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Linq;
using Android.Preferences;
using Plugin.InAppBilling;
using FFImageLoading;
using FFImageLoading.Views;
using Android.Gms.Vision.Barcodes;
using Android.Views.InputMethods;
using Zallabex.Core;
namespace Zallabex.Droid
{
    [Activity(Label = "RegisterActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class RegisterActivity : Activity
    {
        private ProfileViewModel userModel = new ProfileViewModel();
        private RegisterViewModel model = new RegisterViewModel();
        /// <summary>
        /// Values saved here must survive while a picker activity is in front, because OnResume
        /// clears every row and reloads each value from this model's dictionaries.
        /// </summary>
        private PollViewModel pollModel = PollViewModel.sharedInstance();
        List<SPaymentMethod> paymentMethods;
        PaymentViewModel paymentModel = new PaymentViewModel();
        SpeakerViewModel speakerModel = new SpeakerViewModel();
        /// <summary>
        /// Both lists come from getRegisterPoll. The rows and the submitted metadata are built from
        /// questions, while registerQuestions is only passed to validateAnswers.
        /// </summary>
        List<SPollQuestion> questions;
        List<SPollQuestion> registerQuestions;
        /// <summary>
        /// Personal data sent as JSON when registering a new user. It is rebuilt on every send from
        /// the string fields below.
        /// </summary>
        public Dictionary<string, string> extras;
        /// <summary>
        /// One question/answer pair per poll question, in question order, sent as JSON in both the
        /// new-user and logged-in cases.
        /// </summary>
        public List<Dictionary<string, string>> metadata;
        /// <summary>
        /// These fields are copied from extrasDictionary by FillVariables. A field whose key is
        /// missing keeps its previous value, which is null on the first send.
        /// </summary>
        string email;
        string password;
        string passwordConfirm;
        string firstName;
        string lastName;
        string country;
        string phone;
        string company;
        string position;
        LinearLayout contentlayout;
        /// <summary>
        /// Shared by every checkbox row. The value saved for each row is taken from its own box, so
        /// this field only holds the last value written.
        /// </summary>
        string answer;
        /// <summary>
        /// Set to 1 while the fixed rows are bound and to 2 while the question rows are bound.
        /// Handlers that read it when bound see the section of their own row. The picker click
        /// handlers read it on click, when it holds the value left by the last rebuild.
        /// </summary>
        int section;
        /// <summary>
        /// The last field to take focus. It is cleared before sending or opening a picker, so its
        /// FocusChange handler saves the typed text first.
        /// </summary>
        EditText activeEditText;
        TextView activeTextView;

        protected override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.EventRegister);

            // Container for all generated rows. It is emptied and refilled in OnResume.
            contentlayout = FindViewById<LinearLayout>(Resource.Id.contentLinearLayout);
            Button sendButton = FindViewById<Button>(Resource.Id.registerButton);

            paymentMethods = paymentModel.getAllPaymentMethods();
            // A null result means no question rows are built and FillDataArrays adds no metadata.
            questions = pollModel.getRegisterPoll();
            registerQuestions = pollModel.getRegisterPoll();


            sendButton.SetTextColor(Colors.mainColor());
            sendButton.Click += SendButton_Click;

            FindViewById<RelativeLayout>(Resource.Id.titleBar).SetBackgroundColor(Colors.mainColor());


            ImageButton menuButton = (ImageButton)FindViewById(Resource.Id.menu);
            // The menu button only opens the side menu dialog. It does not touch the form data.
            menuButton.Click += (a, c) => {
                LateralMenu.sharedInstance().openDialog(this);
            };


        }

        protected override void OnResume()
        {
            base.OnResume();
            // The rows are rebuilt from the saved answers each time the form shows, so an option
            // chosen in a picker screen appears on return.
            contentlayout.RemoveAllViews();

            // A logged-in user is not asked for personal data again, so only the question rows are
            // shown.
            if (IXWSDataAccess.sharedInstance().userID == null)
            {
                AddStaticRows();
            }

            if (questions != null)
            {
                AddDynamicRows();
            }
        }

        private void SendButton_Click(object sender, EventArgs e)
        {
            // Clearing focus fires the field's FocusChange handler with HasFocus false, which
            // saves its text. Without this step the value typed last would be missing when
            // FillVariables reads the dictionaries.
            if (activeEditText != null)
            {
                activeEditText.ClearFocus();
            }

            if (activeTextView != null)
            {
                activeTextView.ClearFocus();
            }

            // Copies the saved fixed-row values into the string fields that validateForm checks
            // and FillDataArrays sends.
            FillVariables();

            if (validateForm())
            {


                // This builds extras and metadata. If an answer is missing it shows an alert and
                // returns false, and nothing is sent.
                if (!FillDataArrays())
                {
                    return;
                }

                string jsonExtra = SimpleJson.SerializeObject(extras);
                string jsonMeta = SimpleJson.SerializeObject(metadata);
                string result;

                // A new user is registered with email, password, personal data and answers. A
                // logged-in user only sends the answers.
                if (IXWSDataAccess.sharedInstance().userID == null)
                {
                    result = model.registerAtendant(email, password, jsonExtra, jsonMeta);
                }
                else
                {
                    result = model.completeLoggedAtendant(jsonMeta);
                }

                // The saved answers are reset once the request has returned, whatever the result.
                pollModel.ResetInstance();

                // A null result means success. Any non-null string is treated as an error message
                // and shown on the response screen with controllerResponse 0.
                if (result == null)
                {
                    // When eventStatus is 1 the user goes straight to the response screen with
                    // ACCESS_CREATED. Any other status goes to payment.
                    if (IXWSDataAccess.sharedInstance().eventStatus == 1)
                    {
                        Intent responseIntent = new Intent(this, typeof(ResponseViewActivity));
                        responseIntent.PutExtra("controllerResponse", (int)CController.ACCESS_CREATED);
                        this.Finish();
                        this.StartActivity(responseIntent);
                    }
                    else
                    {

                        // Payment only follows a successful submission whose eventStatus is not 1.
                        Intent paymentIntent = new Intent(this, typeof(PaymentFormActivity));

                        this.StartActivity(paymentIntent);
                        this.Finish();

                    }
                }
                else
                {
                    pollModel.ResetInstance();
                    Intent responseIntent = new Intent(this, typeof(ResponseViewActivity));
                    responseIntent.PutExtra("controllerResponse", 0);
                    responseIntent.PutExtra("message", result);
                    this.StartActivity(responseIntent);
                    this.Finish();
                }
            }
        }

        /// <summary>
        /// Returns true only when every question has a saved answer. On true, extras and metadata
        /// are ready to serialize.
        /// </summary>
        public bool FillDataArrays()
        {
            metadata = new List<Dictionary<string, string>>();


            // The keys are what the server receives. The value under "country" is the row labelled
            // "Ciudad" (index 2). For a logged-in user these fields may still be null, since the
            // fixed rows were not shown.
            this.extras = new Dictionary<string, string>() {
                {"first_name", firstName},
                {"last_name", lastName},
                {"country", country},
                        {"company", company},
                        {"position", position},
                {"email", email},
                {"mobile_number", phone}
            };

            // The loop runs over every question (none when the poll could not be read), and each
            // index x is used both as the answersDictionary key and as the index into questions.
            // For example, with four questions and answers stored at 0, 1 and 3, index 2 is found
            // missing and the alert is shown.
            for (int x = 0; questions != null && x < questions.Count; x++)
            {
                if (pollModel.answersDictionary.ContainsKey(x))
                {
                    Dictionary<string, string> singleAnswer = new Dictionary<string, string>() {
                {"question", questions[x].question},
                {"answer", pollModel.answersDictionary[x]}
                };
                    metadata.Add(singleAnswer);
                }
                else
                {

                    // Stops at the first missing answer, so only that one question is named in the
                    // alert, and any metadata built so far is dropped when the next send rebuilds
                    // it.
                    AlertDialog.Builder alert = new AlertDialog.Builder(this);
                    alert.SetTitle("Registro");
                    alert.SetMessage("falto responder " + questions[x].question);
                    alert.SetPositiveButton("Ok", (senderAlert, args) => { });
                    Dialog dialog = alert.Create();
                    dialog.Show();
                    return false;

                }
            }

            return true;
        }

        /// <summary>
        /// Adds the eight personal-data rows in a fixed order: name, surname, city, company,
        /// position, email, password, phone. The loop index is the extrasDictionary key that
        /// FillVariables reads back, so reordering the cases would swap the values sent.
        /// </summary>
        public void AddStaticRows()
        {
            string placeholder = "";
            // Starts at 6 so that rows 0 to 3, which never set it, get the plain text handler. Row
            // 6 sets -1 for the two-field password row, and row 7 resets it to 6. Without that
            // reset, the phone row would also become a password row.
            int kind_id = 6;
            string question_id = "s7";
            View currentRow = LayoutInflater.From(this).Inflate(Resource.Layout.EventQuestionTextField, null, true);

            // Must be set before binding, so TextFieldConfirmAction stores the password in
            // extrasDictionary under key 6, where FillVariables looks for it.
            section = 1;
            for (int x = 0; x < 8; x++)
            {

                switch (x)
                {
                    case 0:
                        placeholder = "Nombre";
                        currentRow = LayoutInflater.From(this).Inflate(Resource.Layout.EventQuestionTextField, null, true);
                        break;
                    case 1:
                        placeholder = "Apellido";
                        currentRow = LayoutInflater.From(this).Inflate(Resource.Layout.EventQuestionTextField, null, true);
                        break;
                    case 2:
                        placeholder = "Ciudad";
                        currentRow = LayoutInflater.From(this).Inflate(Resource.Layout.EventQuestionTextField, null, true);
                        break;
                    case 3:
                        placeholder = "Compañía";
                        currentRow = LayoutInflater.From(this).Inflate(Resource.Layout.EventQuestionTextField, null, true);
                        break;
                    case 4:
                        kind_id = 6;
                        placeholder = "Puesto";
                        currentRow = LayoutInflater.From(this).Inflate(Resource.Layout.EventQuestionTextField, null, true);
                        break;
                    case 5:
                        kind_id = 6;
                        placeholder = "Email";
                        currentRow = LayoutInflater.From(this).Inflate(Resource.Layout.EventQuestionTextField, null, true);
                        break;
                    case 6:
                        kind_id = -1;
                        placeholder = "Contraseña";
                        currentRow = LayoutInflater.From(this).Inflate(Resource.Layout.EventRegisterTextField, null, true);
                        break;
                    case 7:
                        kind_id = 6;
                        placeholder = "Teléfono";
                        currentRow = LayoutInflater.From(this).Inflate(Resource.Layout.EventQuestionTextField, null, true);
                        break;
                    default:
                        break;

                }
                contentlayout.AddView(currentRow);
                // Each layout is expected to contain questionTextView, which shows the row's
                // label.
                currentRow.FindViewById<TextView>(Resource.Id.questionTextView).Text = placeholder;

                // Dispatch uses kind_id as set by the switch for the current row. Rows keep their
                // loop index as the saved-value key.
                if (kind_id == 6)
                {
                    StaticTextFieldAction(currentRow, x);

                }
                else if (kind_id == -1)
                {
                    TextFieldConfirmAction(currentRow, x);
                }
                else if (kind_id == 5)
                {

                    MultipleOptionAction(currentRow, question_id, x);
                }



            }
        }

        /// <summary>
        /// Builds one row per poll question. The question's kind_id chooses both the layout and the
        /// handler: 2 opens a multiple-selection screen, 5 or 8 an option list, 4 is a checkbox, 1
        /// is a five-star rating, 6 a text field, 7 a text field with confirmation, and anything
        /// else a text row. The list index x is the answersDictionary key, matching the index
        /// FillDataArrays reads.
        /// </summary>
        public void AddDynamicRows()
        {
            // With section 2, confirmation rows save into answersDictionary and picker rows show
            // their saved answer.
            section = 2;
            string placeholder = "";
            int kind_id;
            string question_id;
            View currentRow = LayoutInflater.From(this).Inflate(Resource.Layout.EventQuestionTextField, null, true);


            for (int x = 0; x < questions.Count; x++)
            {
                SPollQuestion question = questions[x];

                placeholder = question.question;
                kind_id = question.kind_id;
                // The question's id is passed as a string in the picker intents. The row position
                // is passed separately so that the answer key stays the list index.
                question_id = question.id.ToString();

                if (question.kind_id == 2)
                {
                    currentRow = LayoutInflater.From(this).Inflate(Resource.Layout.EventQuestionButton, null, true);

                }
                else if (question.kind_id == 5 || question.kind_id == 8)
                {
                    currentRow = LayoutInflater.From(this).Inflate(Resource.Layout.EventQuestionButton, null, true);
                }
                else if (question.kind_id == 4)
                {
                    currentRow = LayoutInflater.From(this).Inflate(Resource.Layout.EventQuestionCheckBox, null, true);
                }
                else if (question.kind_id == 1)
                {
                    currentRow = LayoutInflater.From(this).Inflate(Resource.Layout.EventQuestionStars, null, true);
                }
                else if (question.kind_id == 6)
                {
                    currentRow = LayoutInflater.From(this).Inflate(Resource.Layout.EventQuestionTextField, null, true);
                }
                else if(question.kind_id == 7)
                {
                    currentRow = LayoutInflater.From(this).Inflate(Resource.Layout.EventRegisterTextField, null, true);
                }


                else
                {
                    // Any kind_id not listed above falls back to this text row, so an unknown kind
                    // still gets an editable answer.
                    currentRow = LayoutInflater.From(this).Inflate(Resource.Layout.EventQuestionTextView, null, true);
                }


                contentlayout.AddView(currentRow);
                currentRow.FindViewById<TextView>(Resource.Id.questionTextView).Text = placeholder;

                if (kind_id == 4)
                {
                    CheckBoxAction(currentRow, x);
                }
                else if (kind_id == 1)
                {
                    StarButtonAction(currentRow, x);

                }
                else if (kind_id == 2)
                {

                    MultipleSelectionAction(currentRow, question_id, x);
                }
                else if (kind_id == 5 || kind_id == 8)
                {

                    MultipleOptionAction(currentRow, question_id, x);
                }
                else if (kind_id == 6)
                {
                    DynamicTextFieldAction(currentRow, x);
                }
                else if(kind_id == 7)
                {
                    TextFieldConfirmAction(currentRow, x);
                }
                else
                {
                    TextViewAction(currentRow, x);
                }
            }
        }

        /// <summary>
        /// Binds a text answer that is saved under its question index when the field loses focus.
        /// It records itself in activeTextView, which the send and picker handlers clear.
        /// </summary>
        public void TextViewAction(View row, int position)
        {
            EditText answerEditText = row.FindViewById<EditText>(Resource.Id.questionEditText);

            if (pollModel.answersDictionary.ContainsKey(position))
            {
                answerEditText.Text = pollModel.answersDictionary[position];
            }

            answerEditText.FocusChange += delegate (object sender, View.FocusChangeEventArgs e)
            {

                if (!e.HasFocus)
                {
                    pollModel.SaveAnswersData(position, answerEditText.Text);
                }
                else
                {
                    activeTextView = answerEditText;
                }
            };
        }

        /// <summary>
        /// The value is stored (in extras for the password row, in answers for a question) only
        /// when both fields match. On a mismatch the confirmation is cleared once the user closes
        /// the alert, and nothing is saved.
        /// </summary>
        public void TextFieldConfirmAction(View row, int position)
        {
            EditText answerEditText = row.FindViewById<EditText>(Resource.Id.questionEditText);
            EditText confirmEditText = row.FindViewById<EditText>(Resource.Id.questionConfirmEditText);
            // The password row (section 1) is kept in extras, a confirmed question in answers.
            Dictionary<int, string> savedValues = section == 1 ? pollModel.extrasDictionary : pollModel.answersDictionary;

            // Both fields are refilled with the stored value, so a confirmed entry still matches
            // after the rows are rebuilt.
            if (savedValues.ContainsKey(position))
            {
                answerEditText.Text = savedValues[position];
                confirmEditText.Text = savedValues[position];
            }

            // The password is not taken from this field: FillVariables reads it from extras key 6,
            // which only a matching confirmation saves.
            answerEditText.FocusChange += delegate (object sender, View.FocusChangeEventArgs e)
                {
                    if (e.HasFocus)
                    {
                        activeEditText = answerEditText;
                    }
                };

            confirmEditText.FocusChange += delegate (object sender, View.FocusChangeEventArgs e)
            {
                if (!e.HasFocus)
                {
                    // Only the confirmation field's focus loss triggers the check. Editing the
                    // first field again after a match does not save the new value until the
                    // confirmation loses focus again.
                    if (answerEditText.Text != confirmEditText.Text)
                    {

                        AlertDialog.Builder alert = new AlertDialog.Builder(this);
                        alert.SetTitle("Registro");
                        alert.SetMessage("La contraseña no coincide");
                        alert.SetPositiveButton("Ok", (senderAlert, args) => { confirmEditText.Text = ""; });
                        Dialog dialog = alert.Create();
                        dialog.Show();
                    }
                    else
                    {
                        savedValues[position] = answerEditText.Text;
                    }
                }
                else
                {
                    activeEditText = confirmEditText;
                }
            };
        }

        /// <summary>
        /// Fixed text rows restore and save their value in extrasDictionary under the row index. It
        /// does nothing unless section is 1, which holds whenever AddStaticRows calls it.
        /// </summary>
        public void StaticTextFieldAction(View row, int position)
        {
            EditText answerEditText = row.FindViewById<EditText>(Resource.Id.questionEditText);

            if (section == 1)
            {

                if (pollModel.extrasDictionary.ContainsKey(position))
                {
                    answerEditText.Text = pollModel.extrasDictionary[position];
                }

                answerEditText.FocusChange += delegate (object sender, View.FocusChangeEventArgs e)
                {
                    if (!e.HasFocus)
                    {
                        // The saved text is not trimmed here. Only the email is trimmed later, in
                        // FillVariables.
                        pollModel.SaveExtrasData(position, answerEditText.Text);
                    }
                    else
                    {
                        activeEditText = answerEditText;
                    }
                };
            }
        }

        /// <summary>
        /// Question text rows restore from answersDictionary and save into it when focus leaves,
        /// keyed by the question's list index.
        /// </summary>
        public void DynamicTextFieldAction(View row, int position)
        {
            EditText answerEditText = row.FindViewById<EditText>(Resource.Id.questionEditText);

            if (pollModel.answersDictionary.ContainsKey(position))
            {
                answerEditText.Text = pollModel.answersDictionary[position];
            }

            answerEditText.FocusChange += delegate (object sender, View.FocusChangeEventArgs e)
            {
                if (!e.HasFocus)
                {
                    pollModel.SaveAnswersData(position, answerEditText.Text);
                }
                else
                {
                    activeEditText = answerEditText;
                }
            };
        }

        /// <summary>
        /// The box's state is saved right away ("No" when untouched), so it still counts as
        /// answered in FillDataArrays and validateAnswers.
        /// </summary>
        public void CheckBoxAction(View row, int position)
        {
            CheckBox cbAnswer = row.FindViewById<CheckBox>(Resource.Id.questionCheckBox);

            answer = "No";

            if (pollModel.answersDictionary.ContainsKey(position))
            {

                // Only an exact "No" leaves the box unchecked. Any other stored value, such as
                // "Yes", shows it checked.
                if (pollModel.answersDictionary[position] == "No")
                {
                    cbAnswer.Checked = false;

                }
                else
                {
                    cbAnswer.Checked = true;

                }

            }


            // On Android the box has already toggled when Click runs, so Checked holds the new
            // state. For example, tapping an unchecked box saves "Yes".
            cbAnswer.Click += delegate
            {

                answer = cbAnswer.Checked ? "Yes" : "No";
                pollModel.SaveAnswersData(position, answer);

            };

            pollModel.SaveAnswersData(position, cbAnswer.Checked ? "Yes" : "No");
        }

        /// <summary>
        /// Opens the multiple-selection screen for the question. Because several values can be
        /// chosen, the row shows "Cambiar &gt;" once answered instead of the answer itself. The
        /// label is refreshed on return, when OnResume rebuilds the rows from answersDictionary.
        /// </summary>
        public void MultipleSelectionAction(View row, string question_id, int position)
        {

            TextView cellAnswer = row.FindViewById<TextView>(Resource.Id.questionTextViewAnswer);

            Button optionsButton = row.FindViewById<Button>(Resource.Id.questionButton);

            if (section == 2)
            {
                if (pollModel.answersDictionary.ContainsKey(position))
                {
                    cellAnswer.Text = "Cambiar >";
                }
            }

            optionsButton.Click += delegate
            {

                // Pending text in another row is saved before this activity is covered by the
                // picker.
                if (activeTextView != null)
                {
                    activeTextView.ClearFocus();
                }

                if (activeEditText != null)
                {
                    activeEditText.ClearFocus();
                }

                if (pollModel.lastFocusPosition == position)
                {
                    optionsButton.RequestFocus();
                }

                // Reads section when clicked, not when bound, so it records the section from the
                // last rebuild together with this row's position.
                pollModel.SaveScrollData(section, position);

                Intent selectionIntent = new Intent(this, typeof(MultipleSelectionActivity));
                selectionIntent.PutExtra("question_id", question_id);
                selectionIntent.PutExtra("question_position", position);

                this.StartActivity(selectionIntent);

            };
        }

        /// <summary>
        /// Opens the single-option list for the question. Once answered, the row shows the saved
        /// answer followed by " &gt;". For example, a stored "Sí" is shown as "Sí &gt;". When
        /// called for a fixed row (section 1), the answer label is left as laid out.
        /// </summary>
        public void MultipleOptionAction(View row, string question_id, int position)
        {
            Button optionsButton = row.FindViewById<Button>(Resource.Id.questionButton);
            TextView cellAnswer = row.FindViewById<TextView>(Resource.Id.questionTextViewAnswer);


            if (section == 2)
            {
                if (pollModel.answersDictionary.ContainsKey(position))
                {
                    cellAnswer.Text = pollModel.answersDictionary[position] + " >";
                }
            }

            optionsButton.Click += (a, c) =>
            {

                if (activeTextView != null)
                {
                    activeTextView.ClearFocus();
                }

                if (activeEditText != null)
                {
                    activeEditText.ClearFocus();
                }

                if (pollModel.lastFocusPosition == position)
                {
                    optionsButton.RequestFocus();
                }

                pollModel.SaveScrollData(section, position);

                Intent optionsIntent = new Intent(this, typeof(MultipleOptionListActivity));
                optionsIntent.PutExtra("question_id", question_id);
                optionsIntent.PutExtra("question_position", position);

                this.StartActivity(optionsIntent);

            };
        }

        /// <summary>
        /// Binds a one-to-five star rating saved as the strings "1" to "5". A restored value
        /// repaints the stars and saves the same value again. Any other stored value leaves the
        /// stars as laid out.
        /// </summary>
        public void StarButtonAction(View row, int position)
        {

            ImageButton btnStar1 = row.FindViewById<ImageButton>(Resource.Id.star1);
            ImageButton btnStar2 = row.FindViewById<ImageButton>(Resource.Id.star2);
            ImageButton btnStar3 = row.FindViewById<ImageButton>(Resource.Id.star3);
            ImageButton btnStar4 = row.FindViewById<ImageButton>(Resource.Id.star4);
            ImageButton btnStar5 = row.FindViewById<ImageButton>(Resource.Id.star5);

            if (pollModel.answersDictionary.ContainsKey(position))
            {

                switch (pollModel.answersDictionary[position])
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
                }
            }

            // Each star repaints the row and overwrites the saved rating. Tapping star 2 after
            // star 4 lowers the answer to "2".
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

        /// <summary>
        /// Stars up to and including the chosen one get StarSelected and the rest StarUnselected,
        /// then the count is saved. Here only star 1 is selected and "1" is saved. ActivateStar3,
        /// for example, selects stars 1 to 3, clears 4 and 5 and saves "3".
        /// </summary>
        public void ActivateStar1(int position, ImageButton btnStar1, ImageButton btnStar2, ImageButton btnStar3, ImageButton btnStar4, ImageButton btnStar5)
        {

            btnStar1.SetBackgroundResource(Resource.Drawable.StarSelected);
            btnStar2.SetBackgroundResource(Resource.Drawable.StarUnselected);
            btnStar3.SetBackgroundResource(Resource.Drawable.StarUnselected);
            btnStar4.SetBackgroundResource(Resource.Drawable.StarUnselected);
            btnStar5.SetBackgroundResource(Resource.Drawable.StarUnselected);
            pollModel.SaveAnswersData(position, "1");
        }

        public void ActivateStar2(int position, ImageButton btnStar1, ImageButton btnStar2, ImageButton btnStar3, ImageButton btnStar4, ImageButton btnStar5)
        {

            btnStar1.SetBackgroundResource(Resource.Drawable.StarSelected);
            btnStar2.SetBackgroundResource(Resource.Drawable.StarSelected);
            btnStar3.SetBackgroundResource(Resource.Drawable.StarUnselected);
            btnStar4.SetBackgroundResource(Resource.Drawable.StarUnselected);
            btnStar5.SetBackgroundResource(Resource.Drawable.StarUnselected);
            pollModel.SaveAnswersData(position, "2");
        }

        public void ActivateStar3(int position, ImageButton btnStar1, ImageButton btnStar2, ImageButton btnStar3, ImageButton btnStar4, ImageButton btnStar5)
        {

            btnStar1.SetBackgroundResource(Resource.Drawable.StarSelected);
            btnStar2.SetBackgroundResource(Resource.Drawable.StarSelected);
            btnStar3.SetBackgroundResource(Resource.Drawable.StarSelected);
            btnStar4.SetBackgroundResource(Resource.Drawable.StarUnselected);
            btnStar5.SetBackgroundResource(Resource.Drawable.StarUnselected);
            pollModel.SaveAnswersData(position, "3");
        }

        public void ActivateStar4(int position, ImageButton btnStar1, ImageButton btnStar2, ImageButton btnStar3, ImageButton btnStar4, ImageButton btnStar5)
        {

            btnStar1.SetBackgroundResource(Resource.Drawable.StarSelected);
            btnStar2.SetBackgroundResource(Resource.Drawable.StarSelected);
            btnStar3.SetBackgroundResource(Resource.Drawable.StarSelected);
            btnStar4.SetBackgroundResource(Resource.Drawable.StarSelected);
            btnStar5.SetBackgroundResource(Resource.Drawable.StarUnselected);
            pollModel.SaveAnswersData(position, "4");
        }

        public void ActivateStar5(int position, ImageButton btnStar1, ImageButton btnStar2, ImageButton btnStar3, ImageButton btnStar4, ImageButton btnStar5)
        {

            btnStar1.SetBackgroundResource(Resource.Drawable.StarSelected);
            btnStar2.SetBackgroundResource(Resource.Drawable.StarSelected);
            btnStar3.SetBackgroundResource(Resource.Drawable.StarSelected);
            btnStar4.SetBackgroundResource(Resource.Drawable.StarSelected);
            btnStar5.SetBackgroundResource(Resource.Drawable.StarSelected);
            pollModel.SaveAnswersData(position, "5");
        }

        /// <summary>
        /// Keys 0 to 7 are the row indexes from AddStaticRows: 0 first name, 1 last name, 2 city
        /// (stored as country), 3 company, 4 position, 5 email, 6 password, 7 phone. The password
        /// under key 6 only exists after a matching confirmation.
        /// </summary>
        public void FillVariables()
        {
            if (pollModel.extrasDictionary.ContainsKey(0))
            {
                firstName = pollModel.extrasDictionary[0];
            }
            if (pollModel.extrasDictionary.ContainsKey(1))
            {
                lastName = pollModel.extrasDictionary[1];
            }
            if (pollModel.extrasDictionary.ContainsKey(2))
            {
                country = pollModel.extrasDictionary[2];
            }
            if (pollModel.extrasDictionary.ContainsKey(3))
            {
                company = pollModel.extrasDictionary[3];
            }
            if (pollModel.extrasDictionary.ContainsKey(4))
            {
                position = pollModel.extrasDictionary[4];
            }
            if (pollModel.extrasDictionary.ContainsKey(5))
            {
                email = pollModel.extrasDictionary[5];

                // Leading and trailing whitespace typed in the email row is dropped before
                // validation and sending. The other fields are used as saved.
                email = email.Trim();
            }
            if (pollModel.extrasDictionary.ContainsKey(6))
            {
                password = pollModel.extrasDictionary[6];
            }
            if (pollModel.extrasDictionary.ContainsKey(7))
            {
                phone = pollModel.extrasDictionary[7];
            }
        }

        /// <summary>
        /// Shows a modal message whose only button closes it. Callers return false right after, so
        /// the form stays open for correction.
        /// </summary>
        void showFormWarning(String message)
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(this);
            alert.SetTitle("Registro");
            alert.SetMessage(message);
            alert.SetPositiveButton("Ok", (senderAlert, args) => { });
            Dialog dialog = alert.Create();
            dialog.Show();
        }

        /// <summary>
        /// Checks run only for a new user, in row order from first name to phone. The first empty
        /// or invalid field shows its message and stops. Poll answers are then checked with
        /// validateAnswers, where a non-null string is the error to show. A logged-in user always
        /// passes here, and missing answers are only caught later by FillDataArrays.
        /// </summary>
        public bool validateForm()
        {
            if (IXWSDataAccess.sharedInstance().userID == null)
            {

                if (!model.validateString(firstName))
                {
                    showFormWarning("Ingrese un nombre por favor");
                    return false;
                }

                if (!model.validateString(lastName))
                {
                    showFormWarning("Ingrese un apellido por favor");
                    return false;
                }

                if (!model.validateString(country))
                {
                    showFormWarning("Ingrese una ciudad por favor");
                    return false;
                }

                if (!model.validateString(company))
                {
                    showFormWarning("Ingrese un compañía por favor");
                    return false;
                }

                if (!model.validateString(position))
                {
                    showFormWarning("Ingrese un puesto por favor");
                    return false;
                }

                if (!model.validateString(email))
                {
                    showFormWarning("Ingrese un email por favor");
                    return false;
                }

                if (!model.validateString(password))
                {
                    showFormWarning("Ingrese una contraseña por favor");
                    return false;
                }

                if (!model.validateString(phone))
                {
                    showFormWarning("Ingrese un teléfono por favor");
                    return false;
                }
                string errorString = model.validateAnswers(pollModel.answersDictionary, registerQuestions);
                if (errorString != null)
                {
                    showFormWarning(errorString);
                    return false;
                }

            }


            return true;
        }

        public override void OnBackPressed()
        {
            // The saved form values are reset before leaving, as after a submission, so the next
            // registration does not reuse them.
            pollModel.ResetInstance();

            base.OnBackPressed();
            this.Finish();
        }
    }


    /// <summary>
    /// List adapter over a list of events. The indexer returns an event's name, the item id is just
    /// its position, and GetView fills a reusable cell with name, date and image.
    /// </summary>
    class EventAdapter : BaseAdapter<string>
    {
        private List<SEvent> nItems;

        private Context nContext;

        public EventAdapter(Context context, List<SEvent> items)
        {

            nItems = items;
            nContext = context;
        }

        public override int Count
        {
            // The list given to the constructor is used as is, so it must not be null, and changes
            // to it show up once the list view refreshes.
            get { return nItems.Count; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override string this[int position]
        {
            get { return nItems[position].name; }
        }

        public override Android.Views.View GetView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent)
        {
            Android.Views.View view = convertView;
            // A recycled cell is reused when offered. Otherwise a new one is inflated without
            // attaching it to parent, as ListView requires.
            if (view == null)
                view = LayoutInflater.From(nContext).Inflate(Resource.Layout.EventListCell, null, false);


            TextView eventNameTextView = view.FindViewById<TextView>(Resource.Id.eventNameTextView);
            TextView eventDateTextView = view.FindViewById<TextView>(Resource.Id.eventDateTextView);
            ImageViewAsync eventImageView = view.FindViewById<ImageViewAsync>(Resource.Id.eventImageView);


            eventNameTextView.Text = nItems[position].name;
            // The format gives the day without a leading zero, the full month name in the current
            // culture, and a four-digit year.
            eventDateTextView.Text = nItems[position].start_date.ToString("d MMMM yyyy");

            // A null or empty URL falls back to the bundled logo. Both branches set the scale type
            // and the image, so a recycled cell does not keep the previous event's picture
            // settings.
            string imageURL = CTKernel.imageStringURL(nItems[position].event_image_name);
            if (!string.IsNullOrEmpty(imageURL))
            {
                eventImageView.SetScaleType(ImageView.ScaleType.CenterCrop);
                // The download is retried up to three times, 200 milliseconds apart, and the
                // result is kept in every cache FFImageLoading offers, so scrolling back does not
                // download it again.
                ImageService.Instance.LoadUrl(imageURL).Retry(3, 200).WithCache(FFImageLoading.Cache.CacheType.All).Into(eventImageView);

            }
            else
            {
                eventImageView.SetScaleType(ImageView.ScaleType.FitCenter);
                eventImageView.SetImageResource(Resource.Drawable.CobranzasLogo);

            }

            return view;
        }
    }
}
