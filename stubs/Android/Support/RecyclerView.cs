// Stand-in for Xamarin.Android.Support.v7.RecyclerView: Android.Support.V7.Widget.RecyclerView
// (Adapter, ViewHolder, LayoutManager, OnScrollListener) and LinearLayoutManager.
using System.Collections.Generic;
using Android.Content;
using Android.Views;

namespace Android.Support.V7.Widget
{
    public class RecyclerView : ViewGroup
    {
        public const int ScrollStateDragging = 1;
        public const int ScrollStateSettling = 2;

        readonly List<OnScrollListener> scrollListeners = new List<OnScrollListener>();
        Adapter adapter;
        LayoutManager layoutManager;

        // The items on screen, by position.
        internal readonly List<ViewHolder> Holders = new List<ViewHolder>();

        public RecyclerView(Context context) : base(context)
        {
        }

        public void SetAdapter(Adapter adapter)
        {
            if (this.adapter != null)
            {
                this.adapter.Changed -= RequestLayout;
            }
            this.adapter = adapter;
            if (adapter != null)
            {
                adapter.Changed += RequestLayout;
            }
            RequestLayout();
        }

        public void SetLayoutManager(LayoutManager layout)
        {
            layoutManager = layout;
            RequestLayout();
        }

        public void AddOnScrollListener(OnScrollListener listener)
        {
            scrollListeners.Add(listener);
        }

        /// <summary>
        /// Empty here: nothing scrolls and no OnScrollListener is ever called, whereas RecyclerView
        /// scrolls to the position and reports it to its scroll listeners.
        /// </summary>
        public void SmoothScrollToPosition(int position)
        {
        }

        // Without a layout manager a RecyclerView shows nothing, as on Android.
        internal override void Layout()
        {
            RemoveAllViews();
            Holders.Clear();
            if (adapter == null || layoutManager == null)
            {
                return;
            }
            int count = adapter.ItemCount;
            // Unlike RecyclerView, which binds only the items in view and reuses holders, each
            // layout creates and binds a new holder for every item, always with view type 0.
            for (int position = 0; position < count; position++)
            {
                var holder = adapter.OnCreateViewHolder(this, 0);
                holder.Position = position;
                adapter.OnBindViewHolder(holder, position);
                AddView(holder.ItemView);
                Holders.Add(holder);
            }
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal event System.Action Changed;

            public abstract int ItemCount { get; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public void NotifyDataSetChanged()
            {
                Changed?.Invoke();
            }
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            internal readonly Android.Views.View ItemView;
            internal int Position = -1;

            public ViewHolder(Android.Views.View itemView)
            {
                ItemView = itemView;
            }

            public int LayoutPosition
            {
                get { return Position; }
            }
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
        }

        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy)
            {
            }

            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState)
            {
            }
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        /// <summary>
        /// orientation and reverseLayout are ignored here, while LinearLayoutManager lays the items
        /// out by them.
        /// </summary>
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
        }
    }
}
