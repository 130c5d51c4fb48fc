/*
 * Feeds a list of speaker name strings to an Android list view, one row per string, with each item
 * id equal to its position and each name drawn in the app's main color.
 */
using System;

using Android.Content;
using Android.Support.V4.View;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using FFImageLoading;
using FFImageLoading.Transformations;

namespace Zallabex.Droid
{
	class ConferenceSpeakersAdapter: BaseAdapter<string>
	{
		List<String> speakers;
		Context nContext;

		public ConferenceSpeakersAdapter(Context context, List<String> _speakers) {
			speakers = _speakers;
			nContext = context;
		}

		public override int Count
		{
			get
			{
				return speakers.Count;
			}
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		public override string this[int position]
		{
			get {
				return speakers[position];
			}
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			// A new row is inflated with no parent on every call and convertView is not reused, so
			// each call returns a fresh row holding the name at that index.
			View row = LayoutInflater.From(nContext).Inflate(Resource.Layout.SpeakerRow, null);
			TextView textNames = row.FindViewById<TextView>(Resource.Id.textView_search_with);
			textNames.SetTextColor(Colors.mainColor());
			textNames.Text = speakers[position];
			return row;
		}
	}
}
