// Stand-in for Mono.Android: Android.Widget.TextView, Button, EditText and CheckBox.
using Android.Content;
using Android.Graphics;
using Android.Host;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        // A CheckedTextView row (shows the list's check state).
        internal bool Checkable;
        internal Color? TextColor;

        public TextView(Context context) : base(context)
        {
        }

        string text = "";

        public string Text
        {
            get { return text; }
            // A null value is stored as an empty string, so Text never returns null.
            set { text = value ?? ""; }
        }

        public void SetTextColor(Color color)
        {
            TextColor = color;
        }

        public void SetText(int resid)
        {
            Text = ResourceTable.GetString(resid);
        }

        public void SetText(string text, BufferType type)
        {
            // The buffer type is ignored here, whereas Android uses it to choose whether the text
            // is kept as a Spannable or an Editable.
            Text = text;
        }

        public enum BufferType
        {
            Normal,
            Spannable,
            Editable
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class CheckBox : Button
    {
        public CheckBox(Context context) : base(context)
        {
        }

        public bool Checked { get; set; }

        // A tap toggles the box, then the click listeners run.
        internal override void PerformClick()
        {
            Checked = !Checked;
            base.PerformClick();
        }
    }
}
