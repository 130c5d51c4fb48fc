/*
 * A list adapter for the two photo-source choices, camera first and gallery second;
 * ProfileEditActivity maps position 0 to the camera and any other position to the gallery.
 */
using System;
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
	public class ProfilePhotoOptionsDialog : BaseAdapter<List<String>>{

		Activity context;
		List<String> options;

		public ProfilePhotoOptionsDialog(Activity _context) {
			context = _context;
			options = new List<string> () {"Cámara","Galería" };
		}
			
		public override int Count
		{
			get
			{
				return options.Count;
			}
		}

		public override List<String> this[int position]
		{
			get
			{
				return options;
			}
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View view = convertView;
			// Rows are reused: a null convertView inflates a new cell, and otherwise the old cell
			// only has its text replaced.
			if (view == null) {
				view = context.LayoutInflater.Inflate(Resource.Layout.ProfilePhotoOptionsCell, parent, false);
			}

			TextView nameLabel = view.FindViewById<TextView>(Resource.Id.profilePhotoOptionsCellName);
			nameLabel.Text = options [position];

			return view;
		}
	}
}
