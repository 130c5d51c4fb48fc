// Stand-in for Mono.Android: Android.Views.View, ViewStates and the view event args.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public class View : Java.Lang.Object
    {
        // The view holding the focus (one window is active at a time on the device).
        internal static View Focused;

        internal int Id;
        internal string Kind;
        internal ViewGroup Parent;
        internal Color? BackgroundColor;
        internal Drawable BackgroundDrawable;

        public View(Context context)
        {
            Context = context;
            Kind = GetType().Name;
        }

        public Context Context { get; }

        public Resources Resources
        {
            get { return Context != null ? Context.Resources : Resources.Shared; }
        }

        public ViewStates Visibility { get; set; }

        public bool Enabled { get; set; } = true;

        public Java.Lang.Object Tag { get; set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public Drawable Background
        {
            get { return BackgroundDrawable; }
            set { SetBackgroundDrawable(value); }
        }

        public event EventHandler Click;

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public event EventHandler<ScrollChangeEventArgs> ScrollChange;

        public void SetBackgroundColor(Color color)
        {
            BackgroundColor = color;
            BackgroundDrawable = null;
        }

        public void SetBackgroundResource(int resid)
        {
            SetBackgroundDrawable(resid == 0 ? null : new Drawable(resid));
        }

        public void SetBackgroundDrawable(Drawable background)
        {
            BackgroundDrawable = background;
            BackgroundColor = null;
        }

        /// <summary>
        /// Does nothing here; Android stores the padding and uses it in layout.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom)
        {
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)FindViewById(id);
        }

        public View FindViewById(int id)
        {
            return id == 0 ? null : Find(id);
        }

        internal virtual View Find(int id)
        {
            return Id == id ? this : null;
        }

        /// <summary>
        /// Always succeeds here, even for a hidden or disabled view, whereas Android's RequestFocus
        /// returns false when the view cannot take focus.
        /// </summary>
        public bool RequestFocus()
        {
            if (Focused == this)
            {
                return true;
            }
            var previous = Focused;
            Focused = this;
            // Focus belongs to a window: the view focused in another window keeps it there.
            if (previous != null && previous.Root == Root)
            {
                previous.FocusChange?.Invoke(previous, new FocusChangeEventArgs(false));
            }
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
            return true;
        }

        public void ClearFocus()
        {
            if (Focused != this)
            {
                return;
            }
            Focused = null;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(false));
        }

        // The user taps the view.
        internal virtual void PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }

        internal bool Clickable
        {
            get { return Click != null; }
        }

        internal void RaiseScrollChange()
        {
            ScrollChange?.Invoke(this, new ScrollChangeEventArgs());
        }

        internal View Root
        {
            get
            {
                View view = this;
                while (view.Parent != null)
                {
                    view = view.Parent;
                }
                return view;
            }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; }
        }

        public class ScrollChangeEventArgs : EventArgs
        {
        }
    }
}
