/*
 * Adapter that shows a fixed set of nine menu drawables as image views. Each position pairs the
 * drawable at that index with the sponsor at the same index from an AboutViewModel. That sponsor's
 * kind_id sets the size of the view.
 */
using System;


using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Zallabex.Droid
{
    public class ImageAdapter : BaseAdapter
    {
        Context context;
        /// <summary>
        /// Drawable ids in display order. Some entries repeat, and the length of the array is the
        /// item count.
        /// </summary>
        int[] imagesArray;
        AboutViewModel model = new AboutViewModel();
        public float itemCount;

        public ImageAdapter(Context c)
        {
            context = c;
            imagesArray = new int[] {Resource.Drawable.menu_user_icon , Resource.Drawable.menu_notification_icon,
                                        Resource.Drawable.menu_agenda_icon , Resource.Drawable.menu_about_icon, Resource.Drawable.menu_networking_icon,
                                        Resource.Drawable.fotoIcon, Resource.Drawable.menu_quizz_icon, Resource.Drawable.menu_user_icon,
                                        Resource.Drawable.menu_notification_icon};

        }

        public override int Count
        {
            get
            {
                // Reading Count also stores the item count in itemCount, 9 here.
                itemCount = imagesArray.Length;
                return imagesArray.Length;
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return 0;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ImageView imageView;


            // getAllSponsors is called for every row and indexed by position. It must return at
            // least as many sponsors as there are images, nine, or this index throws.
            SSponsor currentSponsor = model.getAllSponsors()[position];
  

            // A non-null convertView is cast to ImageView. The cast holds because GetView returns
            // an ImageView on every path.
            if (convertView == null)
            { 
                   imageView = new ImageView(context);
            }
            else
                imageView = (ImageView)convertView;
            // Size is set on every call, so a recycled view takes the size of the sponsor it
            // now shows. Kind 19 gets 200 px, kind 20 gets 100 px, and any other kind gets
            // 70 px.
            if (currentSponsor.kind_id == 19)
            {
                imageView.LayoutParameters = new AbsListView.LayoutParams(200, 200);
            }
            else if (currentSponsor.kind_id == 20)
            {
                imageView.LayoutParameters = new AbsListView.LayoutParams(100, 100);
            }
            else {
                imageView.LayoutParameters = new AbsListView.LayoutParams(70, 70);
            }
            // FitCenter keeps the drawable's aspect ratio inside the box. With 5 px of padding on
            // each side, a 70 px box leaves 60 px for the image.
            imageView.SetScaleType(ImageView.ScaleType.FitCenter);
            imageView.SetPadding(5, 5, 5, 5);

            imageView.SetImageResource(imagesArray[position]);

            return imageView;

        }

    }
}
