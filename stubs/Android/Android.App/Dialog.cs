// Stand-in for Mono.Android: Android.App.Dialog, AlertDialog (+ Builder), ProgressDialog and ProgressDialogStyle.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Host;
using Android.Views;

namespace Android.App
{
    public enum ProgressDialogStyle
    {
        Spinner = 0,
        Horizontal = 1
    }

    public class Dialog : Java.Lang.Object
    {
        internal readonly Context Owner;
        internal readonly ViewGroup Content;
        internal bool Showing;
        internal bool Cancelable = true;

        public Dialog(Context context)
        {
            Owner = context;
            Content = new ViewGroup(context);
        }

        public Window Window { get; } = new Window();

        // Text the device shows for the dialog besides its views.
        internal virtual string Heading
        {
            get { return null; }
        }

        internal virtual string Message
        {
            get { return null; }
        }

        internal virtual IList<string> Buttons
        {
            get { return new string[0]; }
        }

        /// <summary>
        /// Returns true for any id and records nothing; Android's returns whether the feature is
        /// supported and throws once content has been set.
        /// </summary>
        public bool RequestWindowFeature(int featureId)
        {
            return true;
        }

        public void SetContentView(int layoutResID)
        {
            Content.RemoveAllViews();
            Content.AddView(LayoutInflater.From(Owner).Inflate(layoutResID, null));
        }

        public void SetCancelable(bool flag)
        {
            Cancelable = flag;
        }

        public T FindViewById<T>(int id) where T : View
        {
            return Content.FindViewById<T>(id);
        }

        public View FindViewById(int id)
        {
            return Content.FindViewById(id);
        }

        public void Show()
        {
            lock (Os.Dialogs)
            {
                Os.Dialogs.Remove(this);
                Os.Dialogs.Add(this);
            }
            Showing = true;
        }

        public void Hide()
        {
            Showing = false;
        }

        public void Dismiss()
        {
            Showing = false;
            lock (Os.Dialogs)
            {
                Os.Dialogs.Remove(this);
            }
        }

        /// <summary>
        /// Only dismisses; Android's Cancel first calls the dialog's cancel listener, which this
        /// stub cannot register.
        /// </summary>
        public void Cancel()
        {
            Dismiss();
        }

        // The device presses one of the dialog's buttons.
        internal virtual void Press(string label)
        {
            throw new InvalidOperationException("the dialog has no button \"" + label + "\"");
        }
    }

    public class AlertDialog : Dialog
    {
        internal string title;
        internal string message;
        internal readonly List<DialogButton> buttons = new List<DialogButton>();

        internal AlertDialog(Context context) : base(context)
        {
        }

        internal override string Heading
        {
            get { return title; }
        }

        internal override string Message
        {
            get { return message; }
        }

        internal override IList<string> Buttons
        {
            get { return buttons.ConvertAll(b => b.Label); }
        }

        public void SetMessage(string message)
        {
            this.message = message;
        }

        // Positive is which = -1, negative -2; the dialog closes after the handler, as on Android.
        internal override void Press(string label)
        {
            var button = buttons.Find(b => b.Label == label) ?? buttons.Find(b => string.Equals(b.Label, label, StringComparison.OrdinalIgnoreCase));
            if (button == null)
            {
                base.Press(label);
            }
            try
            {
                button.Handler?.Invoke(this, new DialogClickEventArgs(button.Which));
            }
            finally
            {
                Dismiss();
            }
        }

        public class Builder : Java.Lang.Object
        {
            readonly Context context;
            string title;
            string message;
            bool cancelable = true;
            View view;
            DialogButton positive;
            DialogButton negative;

            public Builder(Context context)
            {
                this.context = context;
            }

            public Builder SetTitle(string title)
            {
                this.title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                this.message = message;
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                this.cancelable = cancelable;
                return this;
            }

            public Builder SetView(View view)
            {
                this.view = view;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                positive = new DialogButton { Label = text, Which = -1, Handler = handler };
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                negative = new DialogButton { Label = text, Which = -2, Handler = handler };
                return this;
            }

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(context) { title = title, message = message };
                dialog.SetCancelable(cancelable);
                if (positive != null)
                {
                    dialog.buttons.Add(positive);
                }
                if (negative != null)
                {
                    dialog.buttons.Add(negative);
                }
                if (view != null)
                {
                    dialog.Content.AddView(view);
                }
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }

    internal sealed class DialogButton
    {
        public string Label;
        public int Which;
        public EventHandler<DialogClickEventArgs> Handler;
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context)
        {
        }

        public bool Indeterminate { get; set; }

        /// <summary>
        /// Ignores the style, so Horizontal looks the same as Spinner here, while on Android
        /// Horizontal shows a progress bar with numbers.
        /// </summary>
        public void SetProgressStyle(ProgressDialogStyle style)
        {
        }
    }
}
