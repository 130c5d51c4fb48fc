/*
 * List adapter over the shared model's chatMessages, one row per message. GetView compares each
 * message's userID with the model's myUserID. Other users' messages use the left layout; the
 * user's own messages use the right layout, with a bubble tinted in the main color. Both layouts
 * show the sender's avatar, loaded from the message's imageName.
 */
using System;

using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content.Res;
using Android.Views;
using Android.Widget;
using FFImageLoading;
using FFImageLoading.Transformations;
using FFImageLoading.Views;
using FFImageLoading.Work;

namespace Zallabex.Droid
{
    public class NetworkingChatAdapter : BaseAdapter
    {
        Android.App.Activity context;
        /// <summary>
        /// Count reads chatMessages live, and NetworkingChatActivity calls NotifyDataSetChanged
        /// whenever that count changes between fetches.
        /// </summary>
        public NetworkingViewModel model = NetworkingViewModel.sharedInstance();


        public NetworkingChatAdapter(Android.App.Activity _context)
        {
            context = _context;
        }

        public override int Count => model.chatMessages.Count;

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }


        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;

            ChatMessage msg = model.chatMessages[position];
            if (msg.userID != model.myUserID)
            {

                if (view == null)
                {
                    // Inflated with attachToRoot false, so the row takes the list's layout
                    // parameters without being added to it here.
                    view = context.LayoutInflater.Inflate(Resource.Layout.ChatMessageLeftLayout, parent, false);
                }

                else if (!view.Equals(Resource.Layout.ChatMessageLeftLayout))
                {
                    view = context.LayoutInflater.Inflate(Resource.Layout.ChatMessageLeftLayout, parent, false);
                }

                TextView chatText = view.FindViewById<TextView>(Resource.Id.textMessage);

                chatText.Text = msg.message;

                ImageViewAsync userImageView = view.FindViewById<ImageViewAsync>(Resource.Id.imageView);

                var imageURL = CTKernel.imageStringURL(msg.imageName);

                // Only a null URL falls back to userDefaultImage. Any other value, an empty string
                // included, goes to the loader, which retries up to three times 200 ms apart.
                if (imageURL != null)
                {
                    ImageService.Instance.LoadUrl(imageURL)
                        .Transform(new CircleTransformation())
                        .Retry(3, 200)
                        .Into(userImageView);
                }
                else
                {
                    userImageView.SetImageResource(Resource.Drawable.userDefaultImage);
                }
            }
            else
            {
                if (view == null)
                {
                    view = context.LayoutInflater.Inflate(Resource.Layout.ChatMessageRightLayout, parent, false);
                }

                else if (!view.Equals(Resource.Layout.ChatMessageRightLayout))
                {
                    view = context.LayoutInflater.Inflate(Resource.Layout.ChatMessageRightLayout, parent, false);
                }

                // The plain color set first is replaced by the chat_left_message drawable. SrcAtop
                // paints the main color over that drawable's opaque pixels, so the bubble keeps
                // its shape.
                var bubbleLayout = view.FindViewById<RelativeLayout>(Resource.Id.layout);
                bubbleLayout.SetBackgroundColor(Colors.mainColor());
                var drawable = ResourcesCompat.GetDrawable(bubbleLayout.Resources, Resource.Drawable.chat_left_message, null);
                drawable.SetColorFilter(Colors.mainColor(), PorterDuff.Mode.SrcAtop);
                bubbleLayout.SetBackgroundDrawable(drawable);

                TextView chatText = view.FindViewById<TextView>(Resource.Id.textMessage);

                chatText.Text = msg.message;


                ImageViewAsync userImageView = view.FindViewById<ImageViewAsync>(Resource.Id.imageView);

                var imageURL = CTKernel.imageStringURL(msg.imageName);

                // Same fallback rule as for other users' messages: only null gets the default
                // image.
                if (imageURL != null)
                {
                    ImageService.Instance.LoadUrl(imageURL)
                        .Transform(new CircleTransformation())
                        .Retry(3, 200)
                        .Into(userImageView);
                }
                else
                {
                    userImageView.SetImageResource(Resource.Drawable.userDefaultImage);
                }
            }

            return view;
        }
    }
}
