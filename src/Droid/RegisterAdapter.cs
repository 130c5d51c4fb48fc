/*
 * Shows a registration form as one list: nine fixed text field rows for personal data, then one
 * row per question. The first nine positions only get a label. Positions from 9 on map to
 * questions[position - 9] and are rendered and wired as in QuestionsListAdapter, with layout and
 * action chosen by kind_id. Answers are saved through SendAnswerData into the shared PollViewModel
 * under the list position, so the first question is keyed 9, not 0. GetView inflates a new row on
 * each call, so recycled rows never keep handlers from an earlier render.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Zallabex.Droid
{
    class RegisterAdapter : BaseAdapter<string>
    {
        public RegisterActivity registerActivity { get; set; }

        /// <summary>
        /// GetView stores an empty string here for every rendered position, fixed rows included.
        /// </summary>
        public Dictionary<int, string> answersDictionary = new Dictionary<int, string>(); 

        List<SPollQuestion> questions;
        Context nContext;
        List<string> optionsArray;
        string answer;
        string multipleOptionAnswer;
        int rowPosition;
        PollViewModel model = PollViewModel.sharedInstance();

        ListView listView;

        public RegisterAdapter(Context context, List<SPollQuestion> _questions, ListView myListView) : base()
        {
            questions = _questions;
            nContext = context;
            listView = myListView;
        }

        public override int Count
        {
            get
            {
                // The 9 fixed rows, then one row per question.
                return 9 +questions.Count;
            }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Reads questions at the index it is given, without taking away the nine fixed rows that
        /// Count and GetView allow for.
        /// </summary>
        public override string this[int position]
        {
            get
            {
                return questions[position].question;
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var row = convertView;
            string answer = "";
            // Positions 0 to 8 map to labels; the default case covers 8, the phone row.
            if (position < 9)
            {
                string fixedRowLabel = "";
                switch (position)
                {
                    case 0:
                        fixedRowLabel = "Nombre";
                        break;
                    case 1:
                        fixedRowLabel = "Apellido";
                        break;
                    case 2:
                        fixedRowLabel = "País";
                        break;
                    case 3:
                        fixedRowLabel = "Estado";
                        break;
                    case 4:
                        fixedRowLabel = "Ciudad";
                        break;
                    case 5:
                        fixedRowLabel = "Compañía";
                        break;
                    case 6:
                        fixedRowLabel = "Email";
                        break;
                    case 7:
                        fixedRowLabel = "Contraseña";
                        break;
                    default:
                        fixedRowLabel = "Teléfono";
                        break;
                }
                // The fixed rows use the text field layout but get no TextFieldAction, so their
                // field stays as the layout defines it and nothing is saved from them.
                row = LayoutInflater.From(nContext).Inflate(Resource.Layout.polls_text_field_row, null, true);
                TextView question_label = row.FindViewById<TextView>(Resource.Id.question_label);
                question_label.Text = fixedRowLabel;
            }
            else if(position >= (9) && position < 9 + questions.Count)
            {
                // Reached only for positions 9 to 8 + questions.Count. With 3 questions, Count is
                // 12 and position 11 shows questions[2].
                var question = questions[position - 9];
                if (question.kind_id == 2 || question.kind_id == 5 || question.kind_id == 8)
                {
                    row = LayoutInflater.From(nContext).Inflate(Resource.Layout.polls_multiple_option_row, null);
                }
                else if (question.kind_id == 4)
                {
                    row = LayoutInflater.From(nContext).Inflate(Resource.Layout.polls_multiple_options_selection_row, null);
                }
                else if (question.kind_id == 1)
                {
                    row = LayoutInflater.From(nContext).Inflate(Resource.Layout.polls_stars_row, null);
                }
                else if (question.kind_id == 6)
                {
                    row = LayoutInflater.From(nContext).Inflate(Resource.Layout.polls_text_field_row, null, true);
                }
                else
                {
                    row = LayoutInflater.From(nContext).Inflate(Resource.Layout.polls_comment_row, null);
                }

                TextView question_label = row.FindViewById<TextView>(Resource.Id.question_label);

                question_label.Text = question.question;

                if (question.kind_id == 4)
                {
                    // The actions get the list position, not position - 9, so question 0 is saved
                    // and looked up in the model under 9.
                    CheckBoxAction(row, position);
                }
                else if (question.kind_id == 1)
                {
                    StarButtonAction(row, position);
                }
                else if (question.kind_id == 2 || question.kind_id == 5 || question.kind_id == 8)
                {
                    MultipleOptionAction(row, position);
                }
                else if (question.kind_id == 6)
                {
                    TextFieldAction(row, position);
                }
            }

            // The local answer declared above hides the field and is never changed, so this always
            // stores the empty string.
            answersDictionary[position] = answer;

            return row;
        }

        public void SendAnswerData(int position, string answer)
        {
            // Keys the model by list position; the nine fixed rows never call this.
            model.SaveAnswersData(position, answer);
        }

        public void TextFieldAction(View row, int position)
        {
            EditText answerEditText = row.FindViewById<EditText>(Resource.Id.editTextAnswer);
            // Fixed text on each render. No handler is attached, so edits are not saved.
            answerEditText.Text = "Hola";
        }

        /// <summary>
        /// A rendered row shows the saved answer again (any stored value other than "No" is
        /// checked), and the box's state is saved right away, so an untouched box stores "No". The
        /// handler sets the shared field from its own box before saving it.
        /// </summary>
        public void CheckBoxAction(View row, int position)
        {
            // Sets the shared field, which the click handler later overwrites for its own box.
            answer = "No";

            CheckBox cbAnswer = row.FindViewById<CheckBox>(Resource.Id.cb_answer);

            if (model.answersDictionary.ContainsKey(position))
            {
                cbAnswer.Checked = model.answersDictionary[position] != "No";
            }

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

                SendAnswerData(position, answer);
            };
            // Runs on every render, saving again the state just restored from the model.
            SendAnswerData(position, cbAnswer.Checked ? "Yes" : "No");
        }

        public void MultipleOptionAction(View row, int position)
        {
            TextView show_answer = row.FindViewById<TextView>(Resource.Id.show_answer);
            if (model.answersDictionary.ContainsKey(position))
            {
                // Only the label changes, when the model holds an answer for this list position.
                show_answer.Text = "cambiar >";
            }
        }

        /// <summary>
        /// Star N shows stars 1 to N with bigstarf and the rest with bigstare, then saves N as
        /// text. Star 2 on the first question saves "2" under key 9. A saved rating is not read
        /// back when the row is drawn.
        /// </summary>
        public void StarButtonAction(View row, int position)
        {
            ImageButton btnStar1 = row.FindViewById<ImageButton>(Resource.Id.btnStar1);
            ImageButton btnStar2 = row.FindViewById<ImageButton>(Resource.Id.btnStar2);
            ImageButton btnStar3 = row.FindViewById<ImageButton>(Resource.Id.btnStar3);
            ImageButton btnStar4 = row.FindViewById<ImageButton>(Resource.Id.btnStar4);
            ImageButton btnStar5 = row.FindViewById<ImageButton>(Resource.Id.btnStar5);

            btnStar1.Click += (object a, EventArgs c) => {
                btnStar1.SetBackgroundResource(Resource.Drawable.bigstarf);
                btnStar2.SetBackgroundResource(Resource.Drawable.bigstare);
                btnStar3.SetBackgroundResource(Resource.Drawable.bigstare);
                btnStar4.SetBackgroundResource(Resource.Drawable.bigstare);
                btnStar5.SetBackgroundResource(Resource.Drawable.bigstare);
                SendAnswerData(position, "1");
            };

            btnStar2.Click += (object a, EventArgs c) => {
                btnStar1.SetBackgroundResource(Resource.Drawable.bigstarf);
                btnStar2.SetBackgroundResource(Resource.Drawable.bigstarf);
                btnStar3.SetBackgroundResource(Resource.Drawable.bigstare);
                btnStar4.SetBackgroundResource(Resource.Drawable.bigstare);
                btnStar5.SetBackgroundResource(Resource.Drawable.bigstare);
                SendAnswerData(position, "2");
            };

            btnStar3.Click += (object a, EventArgs c) => {
                btnStar1.SetBackgroundResource(Resource.Drawable.bigstarf);
                btnStar2.SetBackgroundResource(Resource.Drawable.bigstarf);
                btnStar3.SetBackgroundResource(Resource.Drawable.bigstarf);
                btnStar4.SetBackgroundResource(Resource.Drawable.bigstare);
                btnStar5.SetBackgroundResource(Resource.Drawable.bigstare);
                SendAnswerData(position, "3");
            };

            btnStar4.Click += (object a, EventArgs c) => {
                btnStar1.SetBackgroundResource(Resource.Drawable.bigstarf);
                btnStar2.SetBackgroundResource(Resource.Drawable.bigstarf);
                btnStar3.SetBackgroundResource(Resource.Drawable.bigstarf);
                btnStar4.SetBackgroundResource(Resource.Drawable.bigstarf);
                btnStar5.SetBackgroundResource(Resource.Drawable.bigstare);
                SendAnswerData(position, "4");
            };

            btnStar5.Click += (object a, EventArgs c) => {
                btnStar1.SetBackgroundResource(Resource.Drawable.bigstarf);
                btnStar2.SetBackgroundResource(Resource.Drawable.bigstarf);
                btnStar3.SetBackgroundResource(Resource.Drawable.bigstarf);
                btnStar4.SetBackgroundResource(Resource.Drawable.bigstarf);
                btnStar5.SetBackgroundResource(Resource.Drawable.bigstarf);
                SendAnswerData(position, "5");
            };
        }

        /// <summary>
        /// Only false changes anything, blocking focus for the rows' children; true keeps the
        /// current setting.
        /// </summary>
        public void setItemsCanFocus(bool itemsCanFocus)
        {
            if (!itemsCanFocus)
            {
                listView.DescendantFocusability = DescendantFocusability.BlockDescendants;
            }
        }
    }
}
