/*
 * Pop-up screen showing the image of the sponsor with the lowest priority number. OnCreate scans
 * every sponsor from the model for the smallest priority. It builds that sponsor's image URL and
 * loads it with FFImageLoading, retrying and caching. The accept button finishes the screen.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using FFImageLoading;
using FFImageLoading.Cache;
using FFImageLoading.Views;

namespace Zallabex.Droid
{
    [Activity(Label = "SponsorPopActivity",ScreenOrientation = ScreenOrientation.Portrait)]
    public class SponsorPopActivity:Activity
    {
        AboutViewModel model = new AboutViewModel();
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.SponsorPop);

            var txtTitle = this.FindViewById<TextView>(Resource.Id.content);

            var sponsorImage =this.FindViewById<ImageViewAsync>(Resource.Id.destacadoImage);

            var btnAccept = this.FindViewById<Button>(Resource.Id.botonAceptar);

            var sponsors = model.getAllSponsors();

            // The scan starts from the first sponsor, so the list must have at least one entry; an
            // empty list throws here.
            int minPriority = sponsors[0].priority;
            int index = 0;
            var count = sponsors.Count;

            for (int i = 1; i < count; i++)
            {
                // Strict less-than keeps the first sponsor on ties. For example, priorities 3, 1,
                // 1 pick index 1.
                if (sponsors[i].priority < minPriority)
                {
                    minPriority = sponsors[i].priority;
                    index = i;
                }
            }

            var imageUrl = CTKernel.imageStringURL(sponsors[index].image_name);

            if (!string.IsNullOrEmpty(imageUrl))
            {
                // CenterCrop fills the view when an image will load. Without a URL, FitCenter is
                // set and nothing is loaded.
                sponsorImage.SetScaleType(ImageView.ScaleType.CenterCrop);
                // Up to 3 retries, 200 ms apart, with both memory and disk caching.
                ImageService.Instance.LoadUrl(imageUrl).Retry(3,200).WithCache(CacheType.All).Into(sponsorImage);
            }
            else
            {
                sponsorImage.SetScaleType(ImageView.ScaleType.FitCenter);
            }

            btnAccept.Click += delegate
            {
                this.Finish();
            };
        }
    }
}
