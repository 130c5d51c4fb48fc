/*
 * Serves the check-in list view one row per social-network name, inflating a CheckInCell row on
 * each GetView call and setting its text from the list at that position.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using Zallabex.Droid;

namespace FlyMore_Drukkenguyon_Methode_Conferences.Droid
{
    /// <summary>
    /// Adapter over the names of the social networks offered for check-in.
    /// </summary>
    class ChekInAdapter : BaseAdapter<string>
    {
        /// <summary>
        /// Kept by reference, so Count and each row read the caller's list as it is at the moment
        /// of the call.
        /// </summary>
        List<string> socialNetworks;
        Activity context;

        public ChekInAdapter(Activity _context, List<string> _socialNetworks)
        {
            context = _context;
            socialNetworks = _socialNetworks;
        }

        public override int Count
        {
            get
            {
                return socialNetworks.Count;
            }
        }

        /// <summary>
        /// Ids are just positions, so a row's id changes when the list is reordered.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override string this[int position]
        {
            get
            {
                return socialNetworks[position];
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View row = context.LayoutInflater.Inflate(Resource.Layout.CheckInCell, null);
            row.FindViewById<TextView>(Resource.Id.checkInText).Text = socialNetworks[position];
            return row;
        }
    }
}
