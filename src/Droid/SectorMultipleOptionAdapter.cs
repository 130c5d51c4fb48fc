/*
 * Shows a list of SSector items as rows holding each sector's name. Count, the indexer and GetView
 * all read options by position.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Zallabex.Droid
{
	class SectorMultipleOptionAdapter : BaseAdapter<string>
	{
		private List<SSector> options;
		private Context nContext;
		private string answer;
		public RegisterActivity registerActivity { get; set; }

		private Dictionary<int, string> answersDictionary = new Dictionary<int, string>();

		public SectorMultipleOptionAdapter(Context context, List<SSector> _options)
		{
			options = _options;
			nContext = context;
		}

		public override int Count
		{
			get { return options.Count; }
		}

		public override long GetItemId(int position)
		{
			// The position is the item ID, so IDs follow list order rather than the sector itself.
			return position;
		}

		public override string this[int position]
		{
			get { return options[position].name; }
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			// Every call inflates a new row, so nothing from convertView carries over between
			// rows.
			View view = LayoutInflater.From(nContext).Inflate(Resource.Layout.FilterSpinnerDropDownItem, null);

			TextView sectorNameTextView = view.FindViewById<TextView>(Resource.Id.filterNameTextView);

			sectorNameTextView.Text = options[position].name;

			return view;
		}
	}
}
