/*
 * Binds a list of sponsors to a recycler view, and each holder shows the sponsor's image loaded
 * from its URL. Button taps come back through OnClick and go out as ItemClick with the row
 * position.
 */
using Android.Support.V7.Widget;
using Android.Views;
using FFImageLoading;
using System;
using System.Collections.Generic;
using Android.App;
using Zallabex.Droid;

namespace Zallabex.Droid
{
    public class MainMenuSponsorsAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;
        List<SSponsor> sponsorsList;
        Activity activity;

        public MainMenuSponsorsAdapter(Activity _activity, List<SSponsor> sponsors)
        {
            sponsorsList = sponsors;
            activity = _activity;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // OnClick becomes each holder's listener, linking the holder's button to this
            // adapter's event.
            return new MainMenuImageHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.LateralMenuDialogSponsorsLayout, parent, false), OnClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            SSponsor sponsor = sponsorsList[position];
            var sponsorHolder = holder as MainMenuImageHolder;
            // One retry, 200 ms after a failed load.
            ImageService.Instance.LoadUrl(CTKernel.imageStringURL(sponsor.image_name)).Retry(1, 200).Into(sponsorHolder.imageView);
        }
        /// <summary>
        /// Raises ItemClick only when something is subscribed; otherwise the tap is dropped.
        /// </summary>
        void OnClick(int position)
        {
            if (ItemClick != null)
                ItemClick(this, position);
        }

        public override int ItemCount
        {
            get { return sponsorsList.Count; }
        }
    }
}
