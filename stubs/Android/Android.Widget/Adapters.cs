// Stand-in for Mono.Android: Android.Widget adapters (IListAdapter, BaseAdapter, BaseAdapter<T>,
// ArrayAdapter, IExpandableListAdapter, BaseExpandableListAdapter).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Host;
using Android.Views;

namespace Android.Widget
{
    public interface IListAdapter
    {
        int Count { get; }

        Java.Lang.Object GetItem(int position);

        long GetItemId(int position);

        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        internal event Action Changed;

        public abstract int Count { get; }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public void NotifyDataSetChanged()
        {
            Changed?.Invoke();
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position)
        {
            return new Java.Lang.Object { Value = this[position] };
        }
    }

    public class ArrayAdapter : BaseAdapter
    {
        readonly Context context;
        readonly int resource;
        readonly Func<int> count;
        readonly Func<int, object> item;

        internal ArrayAdapter(Context context, int resource, Func<int> count, Func<int, object> item)
        {
            this.context = context;
            this.resource = resource;
            this.count = count;
            this.item = item;
        }

        public override int Count
        {
            get { return count(); }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return new Java.Lang.Object { Value = item(position) };
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView ?? LayoutLoader.Load(context, resource);
            if (!(view is TextView text))
            {
                // This throws InvalidOperationException, where Android raises
                // IllegalStateException with this message.
                throw new InvalidOperationException("ArrayAdapter requires the resource ID to be a TextView");
            }
            object value = item(position);
            // A null item shows as "null" here, while Android's ArrayAdapter throws a
            // NullPointerException on it.
            text.Text = value == null ? "null" : value.ToString();
            return view;
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects)
            : base(context, textViewResourceId, () => objects.Count, position => objects[position])
        {
        }
    }

    public interface IExpandableListAdapter
    {
        int GroupCount { get; }

        bool HasStableIds { get; }

        Java.Lang.Object GetChild(int groupPosition, int childPosition);

        long GetChildId(int groupPosition, int childPosition);

        int GetChildrenCount(int groupPosition);

        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);

        Java.Lang.Object GetGroup(int groupPosition);

        long GetGroupId(int groupPosition);

        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);

        bool IsChildSelectable(int groupPosition, int childPosition);
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
    {
        internal event Action Changed;

        public abstract int GroupCount { get; }

        public abstract bool HasStableIds { get; }

        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);

        public abstract long GetChildId(int groupPosition, int childPosition);

        public abstract int GetChildrenCount(int groupPosition);

        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);

        public abstract Java.Lang.Object GetGroup(int groupPosition);

        public abstract long GetGroupId(int groupPosition);

        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);

        public abstract bool IsChildSelectable(int groupPosition, int childPosition);

        public void NotifyDataSetChanged()
        {
            Changed?.Invoke();
        }
    }
}
