/*
 * A list adapter for sectors with an extra "Ninguno" row in front, so each list position is
 * shifted by one against the sector list.
 */
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Zallabex.Droid
{
	public class ProfileSectorOptionsDialog : BaseAdapter<SSector>{

		Activity context;
		List<SSector> list;

		public ProfileSectorOptionsDialog(Activity _context,List<SSector> _list) {
			context = _context;
			list = _list;
		}
			
		public override int Count
		{
			get
			{
				// The count is one more than the number of sectors, for the leading row: three
				// sectors give a count of 4.
				return list.Count + 1;
			}
		}

		public override SSector this[int position]
		{
			get
			{
				// Position 0 is the no-sector row and yields null; position 2, for example,
				// returns list[1].
				if (position == 0)
					return null;

				return list [position - 1];
			}
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View view = convertView;
			if (view == null) {
				view = context.LayoutInflater.Inflate(Resource.Layout.ProfilePhotoOptionsCell, parent, false);
			}

			TextView nameLabel = view.FindViewById<TextView>(Resource.Id.profilePhotoOptionsCellName);
			if (position == 0)
				nameLabel.Text = "Ninguno";
			else {
				var sector = this [position];
				nameLabel.Text = sector.name;
			}
			return view;
		}
	}
}
