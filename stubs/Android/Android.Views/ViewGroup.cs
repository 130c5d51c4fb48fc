// Stand-in for Mono.Android: Android.Views.ViewGroup, its LayoutParams and DescendantFocusability.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Host;

namespace Android.Views
{
    public enum DescendantFocusability
    {
        BeforeDescendants = 131072,
        AfterDescendants = 262144,
        BlockDescendants = 393216
    }

    public class ViewGroup : View
    {
        internal readonly List<View> Children = new List<View>();
        bool layoutRequested;

        public ViewGroup(Context context) : base(context)
        {
        }

        /// <summary>
        /// Only stored here; it does not change how focus moves, as it does on Android.
        /// </summary>
        public DescendantFocusability DescendantFocusability { get; set; }

        public void AddView(View child)
        {
            if (child.Parent != null)
            {
                // This throws InvalidOperationException, where Android raises
                // IllegalStateException with this message.
                throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            }
            child.Parent = this;
            Children.Add(child);
        }

        public void RemoveView(View view)
        {
            if (Children.Remove(view))
            {
                view.Parent = null;
            }
        }

        public void RemoveAllViews()
        {
            foreach (var child in Children)
            {
                child.Parent = null;
            }
            Children.Clear();
        }

        internal override View Find(int id)
        {
            if (Id == id)
            {
                return this;
            }
            foreach (var child in Children.ToArray())
            {
                var found = child.Find(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        // Lists lay out their rows in a later UI-thread message, as Android's layout pass does.
        internal void RequestLayout()
        {
            if (layoutRequested)
            {
                return;
            }
            layoutRequested = true;
            UiThread.Main.Post(() =>
            {
                layoutRequested = false;
                Layout();
            });
        }

        internal virtual void Layout()
        {
        }

        public class LayoutParams : Java.Lang.Object
        {
            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            internal int Width { get; }

            internal int Height { get; }
        }
    }
}
