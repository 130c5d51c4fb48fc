// Stand-in for Xamarin.Android.Support.v4: Android.Support.V4.View.ViewPager and PagerAdapter.
// (Android.Views.View is written in full: inside this namespace "View" would name the namespace.)
using System.Collections.Generic;
using Android.Content;
using Android.Views;

namespace Android.Support.V4.View
{
    public class ViewPager : ViewGroup
    {
        readonly List<IOnPageChangeListener> listeners = new List<IOnPageChangeListener>();
        readonly List<Java.Lang.Object> pages = new List<Java.Lang.Object>();
        PagerAdapter adapter;

        internal int CurrentItem;

        public ViewPager(Context context) : base(context)
        {
        }

        public PagerAdapter Adapter
        {
            get { return adapter; }
            set
            {
                foreach (var page in pages.ToArray())
                {
                    adapter.DestroyItem(this, pages.IndexOf(page), page);
                }
                pages.Clear();
                adapter = value;
                CurrentItem = 0;
                RequestLayout();
            }
        }

        internal int PageCount
        {
            get { return pages.Count; }
        }

        public void AddOnPageChangeListener(IOnPageChangeListener listener)
        {
            listeners.Add(listener);
        }

        // Every page is instantiated (the device shows one at a time).
        internal override void Layout()
        {
            // Pages are made once per adapter and then kept, even if Count changes, while
            // ViewPager holds only the pages within its offscreen limit of the current one.
            if (adapter == null || pages.Count > 0)
            {
                return;
            }
            int count = adapter.Count;
            for (int position = 0; position < count; position++)
            {
                pages.Add(adapter.InstantiateItem(this, position));
            }
        }

        // True when the child view belongs to the page on screen.
        internal bool IsOnScreen(Android.Views.View child)
        {
            return CurrentItem < pages.Count && adapter.IsViewFromObject(child, pages[CurrentItem]);
        }

        // The user swipes to the page.
        internal void Select(int position)
        {
            // Only OnPageSelected is called; a swipe on ViewPager also reports OnPageScrolled and
            // OnPageScrollStateChanged to its listeners.
            CurrentItem = position;
            foreach (var listener in listeners.ToArray())
            {
                listener.OnPageSelected(position);
            }
        }

        public interface IOnPageChangeListener
        {
            void OnPageScrollStateChanged(int state);

            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);

            void OnPageSelected(int position);
        }
    }

    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }

        public abstract bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object);

        public abstract Java.Lang.Object InstantiateItem(ViewGroup container, int position);

        public abstract void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object);
    }
}
