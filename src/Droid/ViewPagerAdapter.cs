/*
 * Binds an event's "about" screens into an Android ViewPager and shows its sponsors in a
 * horizontal list. ViewPagerAdapter inflates one layout per page and reloads the current event and
 * sponsor list from its AboutViewModel each time a page is built. It then fills page 0 through
 * LoadWelcome and page 1 through LoadSponsors; any other page is only inflated. LoadSponsors picks
 * a banner sponsor and hands the sponsor list to SponsorsAdapter. A tap on a sponsor cell goes
 * from SponsorCellHolder's listener to SponsorsAdapter.ItemClick and then to OnItemClick, which
 * opens SponsorDetailActivity.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V4.View;
using FFImageLoading.Transformations;
using FFImageLoading;
using FFImageLoading.Views;
using PhotoViewBinding;
using FFImageLoading.Extensions;
using Android.Gms.Maps.Model;
using Android.Locations;
using Android.Telephony;
using Android.Net;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using System.Linq;
using Android.Util;

namespace Zallabex.Droid
{
    /// <summary>
    /// The page count comes from the layouts array, and page content comes from the shared
    /// AboutViewModel and the eventRow field.
    /// </summary>
    class ViewPagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        Context context;
        int[] layouts;
        /// <summary>
        /// Set to the same event as currentEvent on every InstantiateItem call; the click handlers
        /// read this field when the tap happens, not when the page is bound.
        /// </summary>
        SEvent eventRow;
        SEvent currentEvent;
        /// <summary>
        /// Index into the sponsor list of the banner sponsor; LoadSponsors resets it on each call.
        /// </summary>
        int bannerIndex = 0;
        /// <summary>
        /// Each entry in layouts is the layout resource for the page at that index, so Count equals
        /// layouts.Length.
        /// </summary>
        public ViewPagerAdapter (Context context, int[] layouts)
        {
            this.context = context;
            this.layouts = layouts;
        }
        /// <summary>
        /// Passed as the activity argument to every SponsorsAdapter this pager creates.
        /// </summary>
        AboutUsPagerActivity parentcontroller = new AboutUsPagerActivity();
        public override int Count{
            get{
                return this.layouts.Length;
            }
        }
        /// <summary>
        /// The cast assumes each page's root view is a LinearLayout, as InstantiateItem returns the
        /// inflated root; any other root type throws InvalidCastException here and in DestroyItem.
        /// </summary>
        public override bool IsViewFromObject (View view, Java.Lang.Object obj)
        {
            return view == (LinearLayout)obj;
        }
        AboutViewModel model = new AboutViewModel();
        /// <summary>
        /// The view is added to the container before binding. The event and sponsors are fetched on
        /// every call, so each page built reflects the model's state at that moment.
        /// </summary>
        public override Java.Lang.Object InstantiateItem (ViewGroup container, int position)
        {
            View aboutView = LayoutInflater.From(context).Inflate(this.layouts[position], container, false);
            container.AddView(aboutView);
            currentEvent = model.getEvent();
            eventRow = currentEvent;
            model.fetchSponsors();
           
            // Positions other than 0 and 1 return the inflated layout unchanged.
            if (position == 0)
            {
                LoadWelcome(aboutView);
            }
            if (position == 1)
            {
                LoadSponsors(aboutView);
            }

            return aboutView;
        }

        public void LoadWelcome(View view){
            TextView welcomeTv = view.FindViewById<TextView>(Resource.Id.aboutWelcome);
            ImageViewAsync HeadImage = view.FindViewById<ImageViewAsync>(Resource.Id.aboutHeadImg);
            Button fbButton = view.FindViewById<Button>(Resource.Id.aboutFbBtn);
            Button linkedInButton = view.FindViewById<Button>(Resource.Id.aboutLinkinBtn);
            Button xButton = view.FindViewById<Button>(Resource.Id.aboutXBtn);
            Button webButton = view.FindViewById<Button>(Resource.Id.aboutWebBtn);
            TextView aboutText = view.FindViewById<TextView>(Resource.Id.aboutText);

            // A null event name still gives "Bienvenido a " with nothing after it.
            welcomeTv.Text = "Bienvenido a " + eventRow.name;  

            //Load Images
            String stringUrl = CTKernel.imageStringURL(this.eventRow.about_us_image_name);
            // If no image URL is available, the header shows the bundled default photo,
            // fit-centered. Otherwise the remote image is center-cropped, retried up to 3 times
            // 200 ms apart, and cached in both memory and disk.
            if (!string.IsNullOrEmpty(stringUrl))
            {
               HeadImage.SetScaleType(ImageView.ScaleType.CenterCrop);
               ImageService.Instance.LoadUrl(stringUrl)
                                .Retry(3, 200)
                .WithCache(FFImageLoading.Cache.CacheType.All)
                .Into(HeadImage);
            }
            else
            {
               HeadImage.SetScaleType(ImageView.ScaleType.FitCenter);
          
               HeadImage.SetImageResource(Resource.Drawable.default_photo);
            }
            aboutText.Text = this.eventRow.description;
            // Each call inflates a fresh view, so these handlers are attached once per page
            // instance.
            fbButton.Click += (a, c) =>
            {
                
                if (this.eventRow.contact_facebook != null && this.eventRow.contact_facebook != "" && this.eventRow.contact_facebook.StartsWith("http", StringComparison.Ordinal))
                {
                    
                        var uri = Android.Net.Uri.Parse(this.eventRow.contact_facebook);
                        var intent = new Intent(Intent.ActionView, uri);
                        context.StartActivity(intent);
                }
            };

            linkedInButton.Click += (a, c) =>
            {
                if (this.eventRow.contact_linkedin != null && this.eventRow.contact_linkedin != "" && this.eventRow.contact_linkedin.StartsWith("http", StringComparison.Ordinal))
                {
                    var uri = Android.Net.Uri.Parse(this.eventRow.contact_linkedin);
                    var intent = new Intent(Intent.ActionView, uri);
                    context.StartActivity(intent);
                }

            };
            xButton.Click += (a, c) =>
            {
                if (this.eventRow.contact_twitter != null && this.eventRow.contact_twitter != "" && this.eventRow.contact_twitter.StartsWith("http", StringComparison.Ordinal))
                {
                    var uri = Android.Net.Uri.Parse(this.eventRow.contact_twitter);
                    var intent = new Intent(Intent.ActionView, uri);
                    context.StartActivity(intent);
                }
            };
            webButton.Click += (a, c) =>
            {
                if (this.eventRow.web_page_url != null && this.eventRow.web_page_url != "" && this.eventRow.web_page_url.StartsWith("http", StringComparison.Ordinal))
                {
                    var uri = Android.Net.Uri.Parse(this.eventRow.web_page_url);
                    var intent = new Intent(Intent.ActionView, uri);
                    context.StartActivity(intent);
                }
            };
        }

        /// <summary>
        /// Expects page 1's layout to hold the sponsor list, the banner image and the detail
        /// buttons; every view looked up here must exist, or the property set on it throws.
        /// </summary>
        public void LoadSponsors(View view){
            TextView infoLbl = view.FindViewById<TextView>(Resource.Id.nooffers);
            TextView aboutTextLbl = view.FindViewById<TextView>(Resource.Id.aboutTextLbl);
            RecyclerView mRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.aboutList);
            Button sponsorDetailButton = view.FindViewById<Button>(Resource.Id.black_menu_sponsorDetails);
            ImageViewAsync headerImage = view.FindViewById<ImageViewAsync>(Resource.Id.header_sponsor);
            aboutTextLbl.Text = eventRow.name;
            Button moreInfoButton = view.FindViewById<Button>(Resource.Id.black_global_sponsorDetails);
            moreInfoButton.Visibility = ViewStates.Visible;
            infoLbl.Text = "Es posible gracias a:";

            model.fetchSponsors();
            // This list also backs the RecyclerView, and OnItemClick indexes into getAllSponsors
            // again by position.
            List<SSponsor> sponsorsList = model.getAllSponsors();

            if (sponsorsList.Count > 0)
            {
                SSponsor sponsorRow;
                // Picks the first sponsor with the lowest priority value; ties keep the earlier
                // index. For example, priorities [3, 1, 1, 2] give bannerIndex 1.
                int minPriority = sponsorsList[0].priority;
                bannerIndex = 0;
                for (int i = 1; i < sponsorsList.Count; i++)
                {
                    if (sponsorsList[i].priority < minPriority)
                    {
                        minPriority = sponsorsList[i].priority;
                        bannerIndex = i;
                    }
                }

                // Captured by the detail-button handler below, so that button always refers to
                // this banner sponsor.
                sponsorRow = sponsorsList[bannerIndex];

                String sponsorImage = CTKernel.imageStringURL(sponsorRow.image_name);
                
                if (!string.IsNullOrEmpty(sponsorImage))
                {
                    ImageService.Instance.LoadUrl(sponsorImage)
                                    .Retry(3, 200)
                                    .WithCache(FFImageLoading.Cache.CacheType.All)
                                    .Into(headerImage);
                }
                else
                {
                    // With no banner URL, the header only changes its scale type and no image is
                    // loaded.
                    headerImage.SetScaleType(ImageView.ScaleType.FitCenter);
                }

                //click button - shows details of the sponsor
                sponsorDetailButton.Click += (a, c) =>
                {
                    // The URL only decides whether the tap does anything; the detail screen
                    // receives the sponsor id as a string extra named "sponsor_id".
                    if (sponsorRow.sponsor_url != null && sponsorRow.sponsor_url != "" && sponsorRow.sponsor_url.StartsWith("http", StringComparison.Ordinal))
                    {
                        var intent = new Intent(context, (typeof(SponsorDetailActivity)));
                        intent.PutExtra("sponsor_id",
                               sponsorRow.id.ToString());
                        context.StartActivity(intent);
                    }
                };
                moreInfoButton.Click += (a, c) =>
                {
                    if (this.eventRow.web_page_url != null && this.eventRow.web_page_url != "" && this.eventRow.web_page_url.StartsWith("http", StringComparison.Ordinal))
                    {
                        var uri = Android.Net.Uri.Parse(this.eventRow.web_page_url);
                        var intent = new Intent(Intent.ActionView, uri);
                        context.StartActivity(intent);
                    }
                };


                if (sponsorsList.Count > 0)
                {
                    // The adapter gets the same list instance that was used to pick the banner.
                    SponsorsAdapter adapter = new SponsorsAdapter(this.parentcontroller, sponsorsList, context);
                    mRecyclerView.SetAdapter(adapter);
                    LinearLayoutManager layoutManager = new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false);
                    mRecyclerView.SetLayoutManager(layoutManager);
                    // Cell taps arrive here as positions within the adapter's list.
                    adapter.ItemClick += OnItemClick;
                }
                
            }
            else
            {
                // The "nooffers" label is reused to show the empty-state message, and the sponsor
                // views are hidden.
                infoLbl.Text = "No hay contenidos para mostrar en esta sección";
                infoLbl.Visibility = ViewStates.Visible;
                aboutTextLbl.Visibility = ViewStates.Gone;
                mRecyclerView.Visibility = ViewStates.Gone;
                sponsorDetailButton.Visibility = ViewStates.Gone;
                headerImage.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Re-reads the list from the model and indexes it by the tapped position. This relies on
        /// getAllSponsors returning the same order and count that the adapter was bound with.
        /// </summary>
        void OnItemClick(object sender, int position)
        {
            List<SSponsor> sponsorsList = model.getAllSponsors();
            if (sponsorsList.Count > 0)
            {
                SSponsor sponsor = sponsorsList[position];
              
                // Uses the same "http" prefix rule as the banner button, and passes only the
                // sponsor id on.
                if (sponsor.sponsor_url != null && sponsor.sponsor_url != "" && sponsor.sponsor_url.StartsWith("http", StringComparison.Ordinal))
                {
                    var intent = new Intent(context, (typeof(SponsorDetailActivity)));
                    intent.PutExtra("sponsor_id",
                           sponsor.id.ToString());
                    context.StartActivity(intent);
                }
            }
        }

        public override void DestroyItem (ViewGroup container, int position, Java.Lang.Object view)
        {
            // Undoes the AddView done in InstantiateItem; the cast has the same LinearLayout
            // requirement as IsViewFromObject.
            container.RemoveView ((LinearLayout)view);
        }
    }

    //RECYCLE VIEW SPONSORS

    public class SponsorCellHolder : RecyclerView.ViewHolder
    {
        public ImageViewAsync imageView { get; private set; }
        public Button button { get; private set; }

        /// <summary>
        /// Finds the cell's image and "learn more" button in the SponsorCell layout.
        /// </summary>
        public SponsorCellHolder(View itemView, Action<int> listener)
            : base(itemView)
        {
            imageView = itemView.FindViewById<ImageViewAsync>(Resource.Id.mainSponsorImage);
            button = itemView.FindViewById<Button>(Resource.Id.sponsor_learn_more_btn);
            // LayoutPosition is read when the tap happens, so a recycled holder reports its
            // current position rather than the one it was created for.
            button.Click += (sender, e) => listener(base.LayoutPosition);
        }
    }

    /// <summary>
    /// Shows one SponsorCell per entry of the given list and raises ItemClick with the position of
    /// a tapped button.
    /// </summary>
    public class SponsorsAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Its int argument is the adapter position of the tapped cell.
        /// </summary>
        public event EventHandler<int> ItemClick;
        List<SSponsor> sponsorsList;
        Activity activity;
        Context context;
        SSponsor sponsorRow;
        public SponsorsAdapter
            ( Activity activity, List<SSponsor> sponsors, Context context)
        {
            sponsorsList = sponsors;
            this.activity = activity;
            this.context = context;
        }
        /// <summary>
        /// Every holder routes its button taps through OnClick, so all cells share one ItemClick
        /// event.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new SponsorCellHolder
                (LayoutInflater.From(parent.Context).Inflate(Resource.Layout.SponsorCell, parent, false),OnClick)
                ;

        }

        /// <summary>
        /// Only the sponsor image is bound here; it is loaded with one retry after 200 ms.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {

            SSponsor sponsorRow = sponsorsList[position];

            String sponsorImage = CTKernel.imageStringURL(sponsorRow.image_name);
           

            // The `as` cast yields null for any holder not made by OnCreateViewHolder, so this
            // adapter only works with its own holders.
            SponsorCellHolder sponsorHolder = holder as SponsorCellHolder;
            ImageService.Instance.LoadUrl(sponsorImage)
                            .Retry(1, 200)
                            .Into(sponsorHolder.imageView);

        }
        void OnClick(int position)
        {
            
            // With no subscriber, a tap is dropped.
            if (ItemClick != null)
            {

                ItemClick(this, position);
            }
        }

        /// <summary>
        /// Tracks the list passed in at construction; changes to that list appear only after the
        /// RecyclerView is told to refresh.
        /// </summary>
        public override int ItemCount {
            get { return sponsorsList.Count; }
        }
    }
}
