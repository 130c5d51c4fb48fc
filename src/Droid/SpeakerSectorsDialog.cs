/*
 * Adapter that lists sector names, one row per SSector in the list passed to the constructor. Each
 * row is inflated from Speaker_Sectors_Dialog and shows the sector's name.
 */
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

using FFImageLoading;
using FFImageLoading.Transformations;
using System.Collections.Generic;

using Zallabex;

namespace Zallabex.Droid
{
    public class SpeakerSectorsDialog : BaseAdapter<SSector>
    {

        Android.App.Activity context;
        /// <summary>
        /// Held by reference, so changes the caller makes to the list appear once the adapter is
        /// told to refresh.
        /// </summary>
        List<SSector> list;

        public SpeakerSectorsDialog(Android.App.Activity _context, List<SSector> _list)
        {
            context = _context;
            list = _list;
        }
      
        public override SSector this[int position] 
        {
            get { return list[position]; }

        }
        public override int Count
        {
            get { return list.Count; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView; // re-use an existing view, if one is available
           
            if (view == null)
            {
                // Inflating with the parent and attachToRoot false applies the parent's layout
                // params without adding the row to it.
                view =  context.LayoutInflater.Inflate(Resource.Layout.Speaker_Sectors_Dialog, parent, false);
            }

            SSector item = this[position];
            var titleText = view.FindViewById<TextView>(Resource.Id.txtSectors);
            titleText.Text = item.name;

            return view;
        }

    }
}
