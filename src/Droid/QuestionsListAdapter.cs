/*
 * Shows a list of poll questions, one row per question, with a layout and input chosen by the
 * question's kind_id. Star rows and check box rows save their answer through SendAnswerData into
 * the shared PollViewModel, keyed by row position. A multiple option row only changes its label
 * when the model already holds an answer for that position. GetView inflates a new row on every
 * call and wires handlers to it, so each handler keeps that row's own views and position.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Graphics;
using FFImageLoading;
using FFImageLoading.Transformations;
using FFImageLoading.Views;

namespace Zallabex.Droid
{
    class QuestionsListAdapter : BaseAdapter<string>
    {
        public RegisterActivity registerActivity { get; set; }

        /// <summary>
        /// GetView puts an empty string here for each position it renders; the answers themselves
        /// go to the model.
        /// </summary>
        public Dictionary<int, string> answersDictionary = new Dictionary<int, string>(); 

        List<SPollQuestion> questions;
        Context nContext;
        List<string> optionsArray;
        string answer;
        string multipleOptionAnswer;
        int rowPosition;
        /// <summary>
        /// Shared poll model; CheckBoxAction and MultipleOptionAction read its answersDictionary
        /// back.
        /// </summary>
        PollViewModel model = PollViewModel.sharedInstance();

        ListView listView;

        public QuestionsListAdapter(Context context, List<SPollQuestion> _questions, ListView myListView) : base()
        {
            questions = _questions;
            nContext = context;
            listView = myListView;

        }
                   
        public override int Count
        {
            get
            {
                return questions.Count;
            }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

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
            // This local hides the answer field and is not changed below, so the value stored at
            // the end is always the empty string.
            string answer = "";
            var question = questions[position];

            // kind_id picks the layout: 2, 5 and 8 a multiple option row, 4 a check box, 1 five
            // stars, 6 a text field, and any other value a comment row that gets no action.
            // convertView is never reused, so a recycled row never collects handlers from an
            // earlier render.
            if (question.kind_id == 2 || question.kind_id == 5 || question.kind_id == 8)
            {
                row = LayoutInflater.From(nContext).Inflate(Resource.Layout.polls_multiple_option_row, null);
            }
            else
            if (question.kind_id == 4)
            {
                row = LayoutInflater.From(nContext).Inflate(Resource.Layout.polls_multiple_options_selection_row, null);
            }
            else
            if (question.kind_id == 1)
            {
                row = LayoutInflater.From(nContext).Inflate(Resource.Layout.polls_stars_row, null);
            }
            else
            if (question.kind_id == 6){
                // attachToRoot is true but the root is null, so the inflated view itself comes
                // back, as with the other layouts.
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

            answersDictionary[position] = answer;

            return row;
        }
           

        public void SendAnswerData(int position, string answer)
        {
            // The position is the list position, the same key the model's answersDictionary is
            // read with in the actions below.
            model.SaveAnswersData(position, answer);
        }

        public void TextFieldAction(View row, int position)
        {
            EditText answerEditText = row.FindViewById<EditText>(Resource.Id.editTextAnswer);
            // Each render puts the same fixed text in the field. No handler is attached, so
            // nothing typed here reaches SendAnswerData.
            answerEditText.Text = "Hola";
        }

        /// <summary>
        /// A rendered row shows the saved answer again (any stored value other than "No" is
        /// checked), and the box's state is saved right away, so an untouched box stores "No". The
        /// handler sets the shared field from its own box before saving it.
        /// </summary>
        public void CheckBoxAction(View row, int position)
        {
            // Sets the shared field; with several check box rows, it holds whatever value was set
            // last.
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
            // Runs on every render, so scrolling a row back into view saves again the state just
            // restored from the model.
            SendAnswerData(position, cbAnswer.Checked ? "Yes" : "No");
        }

        public void MultipleOptionAction(View row, int position)
        {
            TextView show_answer = row.FindViewById<TextView>(Resource.Id.show_answer);
            if (model.answersDictionary.ContainsKey(position))
            {
                // Only the label changes; without a stored answer, the layout's own text stays.
                show_answer.Text = "cambiar >";
            }
        }

        /// <summary>
        /// Clicking star N shows stars 1 to N with bigstarf and the rest with bigstare, then saves
        /// N as text: star 3 saves "3". Rendering does not read a saved rating, so a redrawn row
        /// shows the layout's default stars.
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
        /// Only false has an effect, stopping the list's rows from taking focus; true leaves the
        /// current setting as it is.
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
