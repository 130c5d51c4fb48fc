/*
 * Fills the gallery list rows with each gallery's name and a cover image. For every row shown,
 * GetView asks the model for that gallery's images and picks the cover. It then loads the cover by
 * URL or falls back to a bundled background.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using FFImageLoading;
using System.Collections.Generic;
using System.Linq;

namespace Zallabex.Droid
{
    class MemoriesListAdapter : BaseAdapter<string>
    {
        List<SEventGallery> galleries;
        EventGalleryViewModel model = new EventGalleryViewModel();
        Context nContext;

        public MemoriesListAdapter(Context context, List<SEventGallery> _galleries)
        {
            galleries = _galleries;
            nContext = context;
        }

        public override int Count { get { return galleries.Count; } }

        public override long GetItemId(int position)
        {
            return position;
        }
        /// <summary>
        /// Indexing yields the gallery name, while GetView reads the full gallery records.
        /// </summary>
        public override string this[int position]
        {
            get { return galleries[position].gallery_name; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View row = convertView;

            if (row == null)
            {
                row = LayoutInflater.From(nContext).Inflate(Resource.Layout.MemoriesCelLayout, null, false);
            }
            TextView textView = row.FindViewById<TextView>(Resource.Id.eventNameTextView);
            FFImageLoading.Views.ImageViewAsync imgView = row.FindViewById<FFImageLoading.Views.ImageViewAsync>(Resource.Id.row_imageView);
            SEventGallery gallery = galleries[position];

            // This query runs every time a row is bound, including rebinds while scrolling.
            List<SEventGalleryImage> images = model.listEventGalleryImages(gallery.id.ToString());
            string imgName = "";
            // The cover is the first image flagged is_thumbnail == 1, else the first image, else
            // an empty name. Example: flags 0, 1, 1 pick the second image; flags 0, 0 pick the
            // first; a null or empty list leaves the name empty.
            if (images != null) {
                for (int i = 0; i < images.Count(); i++) {
                    if (images[i].is_thumbnail == 1) {
                        imgName = images[i].image_name;
                        break;
                    }
                }
                if (imgName == "" && images.Count() > 0) {
                    imgName = images[0].image_name;
                }
            }
           

            textView.Text = gallery.gallery_name;

            string imgUrl = CTKernel.imageStringURL(imgName);

            // A usable URL is shown center-cropped with up to three retries 200 ms apart.
            // Otherwise the bundled background is fitted inside the view.
            if(imgUrl !=null && imgUrl.Length>0){
                imgView.SetScaleType(ImageView.ScaleType.CenterCrop);
                ImageService.Instance.LoadUrl(imgUrl).Retry(3, 200).Into(imgView);
            }
            else{
                imgView.SetScaleType(ImageView.ScaleType.FitCenter);
                imgView.SetImageResource(Resource.Drawable.background);
            }
            return row;
        }
    }
}
