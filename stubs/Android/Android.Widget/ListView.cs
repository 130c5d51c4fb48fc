// Stand-in for Mono.Android: Android.Widget.AdapterView, AbsListView, ListView, ExpandableListView
// and ChoiceMode. Lists ask their adapter for every row in the layout pass and rebuild on
// NotifyDataSetChanged; the device taps rows by their position.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Host;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum ChoiceMode
    {
        None = 0,
        Single = 1,
        Multiple = 2
    }

    public class AdapterView : ViewGroup
    {
        // The rows on screen with their position labels ("3", or "1.2" for an expandable child).
        internal readonly List<KeyValuePair<string, View>> Rows = new List<KeyValuePair<string, View>>();

        public AdapterView(Context context) : base(context)
        {
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public virtual int Count
        {
            get { return 0; }
        }

        internal void AddRow(string label, View row)
        {
            if (row == null)
            {
                throw new NullReferenceException("The adapter returned a null view for row " + label);
            }
            AddView(row);
            Rows.Add(new KeyValuePair<string, View>(label, row));
        }

        internal void ClearRows()
        {
            RemoveAllViews();
            Rows.Clear();
        }

        // The user taps the row at index in Rows.
        internal virtual void TapRow(int index)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(index));
        }

        public class ItemClickEventArgs : EventArgs
        {
            internal ItemClickEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }
    }

    public class AbsListView : AdapterView
    {
        readonly SparseBooleanArray checkedPositions = new SparseBooleanArray();

        public AbsListView(Context context) : base(context)
        {
        }

        public ChoiceMode ChoiceMode { get; set; }

        public SparseBooleanArray CheckedItemPositions
        {
            // Returns a copy, so changes to it do not reach the list; Android hands back the
            // list's own live array.
            get { return ChoiceMode == ChoiceMode.None ? null : checkedPositions.Copy(); }
        }

        public void SetItemChecked(int position, bool value)
        {
            if (ChoiceMode == ChoiceMode.Single && value)
            {
                checkedPositions.Clear();
            }
            if (ChoiceMode != ChoiceMode.None)
            {
                checkedPositions.Put(position, value);
            }
        }

        internal bool IsItemChecked(int position)
        {
            return ChoiceMode != ChoiceMode.None && checkedPositions.Get(position);
        }

        internal void ClearChoices()
        {
            checkedPositions.Clear();
        }

        /// <summary>
        /// Does nothing here; Android scrolls the list until the position comes into view.
        /// </summary>
        public void SmoothScrollToPosition(int position)
        {
        }

        internal override void TapRow(int index)
        {
            if (ChoiceMode == ChoiceMode.Multiple)
            {
                SetItemChecked(index, !IsItemChecked(index));
            }
            else if (ChoiceMode == ChoiceMode.Single)
            {
                SetItemChecked(index, true);
            }
            base.TapRow(index);
        }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public class ListView : AbsListView
    {
        readonly List<View> headers = new List<View>();
        readonly HashSet<View> unselectableHeaders = new HashSet<View>();
        IListAdapter adapter;

        public ListView(Context context) : base(context)
        {
        }

        public IListAdapter Adapter
        {
            get { return adapter; }
            set
            {
                if (adapter is BaseAdapter previous)
                {
                    previous.Changed -= RequestLayout;
                }
                adapter = value;
                if (adapter is BaseAdapter next)
                {
                    next.Changed += RequestLayout;
                }
                ClearChoices();
                RequestLayout();
            }
        }

        public override int Count
        {
            get { return headers.Count + (adapter == null ? 0 : adapter.Count); }
        }

        public void AddHeaderView(View v)
        {
            AddHeaderView(v, null, true);
        }

        // A header that is not selectable takes no taps.
        public void AddHeaderView(View v, Java.Lang.Object data, bool isSelectable)
        {
            headers.Add(v);
            if (!isSelectable)
            {
                unselectableHeaders.Add(v);
            }
            RequestLayout();
        }

        internal override void TapRow(int index)
        {
            if (index < headers.Count && unselectableHeaders.Contains(headers[index]))
            {
                return;
            }
            base.TapRow(index);
        }

        internal override void Layout()
        {
            ClearRows();
            foreach (var header in headers)
            {
                AddRow(Rows.Count.ToString(), header);
            }
            int count = adapter == null ? 0 : adapter.Count;
            for (int position = 0; position < count; position++)
            {
                // convertView is always null here, so adapters never get a recycled row to reuse
                // as they do on Android.
                AddRow((headers.Count + position).ToString(), adapter.GetView(position, null, this));
            }
        }
    }

    public class ExpandableListView : ListView
    {
        readonly HashSet<int> expanded = new HashSet<int>();
        IExpandableListAdapter expandableAdapter;

        public ExpandableListView(Context context) : base(context)
        {
        }

        public event EventHandler<ChildClickEventArgs> ChildClick;

        public override int Count
        {
            get
            {
                int count = 0;
                for (int group = 0; expandableAdapter != null && group < expandableAdapter.GroupCount; group++)
                {
                    count += 1 + (expanded.Contains(group) ? expandableAdapter.GetChildrenCount(group) : 0);
                }
                return count;
            }
        }

        public void SetAdapter(IExpandableListAdapter adapter)
        {
            if (expandableAdapter is BaseExpandableListAdapter previous)
            {
                previous.Changed -= RequestLayout;
            }
            expandableAdapter = adapter;
            if (adapter is BaseExpandableListAdapter next)
            {
                next.Changed += RequestLayout;
            }
            expanded.Clear();
            RequestLayout();
        }

        public bool ExpandGroup(int groupPos)
        {
            bool added = expanded.Add(groupPos);
            RequestLayout();
            return added;
        }

        internal override void Layout()
        {
            // Headers added through AddHeaderView are left out of these rows, while Android shows
            // them above the groups.
            ClearRows();
            int groups = expandableAdapter == null ? 0 : expandableAdapter.GroupCount;
            for (int group = 0; group < groups; group++)
            {
                bool isExpanded = expanded.Contains(group);
                AddRow(group.ToString(), expandableAdapter.GetGroupView(group, isExpanded, null, this));
                int children = isExpanded ? expandableAdapter.GetChildrenCount(group) : 0;
                for (int child = 0; child < children; child++)
                {
                    AddRow(group + "." + child, expandableAdapter.GetChildView(group, child, child == children - 1, null, this));
                }
            }
        }

        // A group row opens or closes the group; a child row raises ChildClick.
        internal override void TapRow(int index)
        {
            // Android first offers a group tap to a GroupClick handler that can stop the toggle;
            // this stub has no such event.
            string[] label = Rows[index].Key.Split('.');
            int group = int.Parse(label[0]);
            if (label.Length == 1)
            {
                if (!expanded.Remove(group))
                {
                    expanded.Add(group);
                }
                RequestLayout();
                return;
            }
            int child = int.Parse(label[1]);
            if (expandableAdapter.IsChildSelectable(group, child))
            {
                ChildClick?.Invoke(this, new ChildClickEventArgs(group, child));
            }
        }

        public class ChildClickEventArgs : EventArgs
        {
            internal ChildClickEventArgs(int groupPosition, int childPosition)
            {
                GroupPosition = groupPosition;
                ChildPosition = childPosition;
            }

            public int GroupPosition { get; }

            public int ChildPosition { get; }
        }
    }
}
