using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using FFImageLoading;
using FFImageLoading.Transformations;
using FFImageLoading.Views;
using FFImageLoading.Work;
using Java.Lang;

namespace Zallabex.Droid
{
    /// <summary>
    /// Expandable list of chat sections taken from model.chatGroups. Section order is the
    /// dictionary's key order, and rows come from getChatGroupAtSection. The model must be assigned
    /// before the list is attached.
    /// </summary>
    public class NetworkingAdapter : BaseExpandableListAdapter
    {
        public NetworkingViewModel model;
        Activity context;

        public NetworkingAdapter(Activity _context)
        {
            context = _context;
        }

        public override int GroupCount => model.chatGroups.Count;

        public override bool HasStableIds => true;

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            // A null chatGroups gives an empty section instead of throwing.
            if (model.chatGroups == null)
            {
                return 0;
            }
            return model.getChatGroupAtSection(groupPosition).Count;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            View view = convertView;
            SChat chat = model.getChatGroupAtSection(groupPosition)[childPosition];

            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.ExpandableListCellRow, null);
            }
            TextView txtTitle = (TextView)view.FindViewById(Resource.Id.txtTitle);
            ImageViewAsync photoImageView = view.FindViewById<ImageViewAsync>(Resource.Id.imgPhoto);
            TextView txtMessage = view.FindViewById<TextView>(Resource.Id.txtMessage);
            TextView positionOrganizer = view.FindViewById<TextView>(Resource.Id.txtOrganizer);

            // A row with id 0 and no image shows only its title. The photo and message views are
            // hidden and the position line emptied; other rows show them again, since a recycled
            // view may come from a title-only row.
            if (chat.id.Equals(0) && chat.image_name == null)
            {
                photoImageView.Visibility = Android.Views.ViewStates.Gone;
                txtMessage.Visibility = Android.Views.ViewStates.Gone;
                positionOrganizer.Text = "";
                txtTitle.Text = chat.title;
            }
            else
            {
                photoImageView.Visibility = Android.Views.ViewStates.Visible;
                txtMessage.Visibility = Android.Views.ViewStates.Visible;
                // Only KindChat rows fill the position line, with the same two-space prefix as the
                // description; other kinds empty it.
                if (chat.kind == (int)SChat.kindType.KindChat)
                {
                    positionOrganizer.Text = "  " + chat.position;
                }
                else
                {
                    positionOrganizer.Text = "";
                }
                
                txtTitle.Text = chat.title;
                txtMessage.Text = "  " + chat.description;


                string imageURL;
                // KindGroup chats build their image URL through the chat-image builder. All other
                // kinds use the user-image builder.
                if (chat.kind == (int)SChat.kindType.KindGroup)
                {
                    imageURL = CTKernel.chatImageStringURL(chat.image_name);
                }
                else
                {
                    imageURL = CTKernel.imageStringURL(chat.image_name);
                }
                // A null or empty URL falls back to the default photo icon. Loads are
                // circle-cropped and retried up to 3 times, 200 ms apart.
                if (!string.IsNullOrEmpty(imageURL))
                {
                    ImageService.Instance.LoadUrl(imageURL)
                                         .Transform(new CircleTransformation())
                                         .Retry(3, 200)
                                         .Into(photoImageView);
                }
                else
                {
                    photoImageView.SetImageResource(Resource.Drawable.fotoIcon);
                }
            }
            return view;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return null;
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            View view = convertView;

            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.ExpandableListGroup, null);
            }

            LinearLayout linearLayout = view.FindViewById<LinearLayout>(Resource.Id.linearLayout);
            // Colored on every bind, so recycled headers also get the theme color.
            linearLayout.SetBackgroundColor(Colors.mainColor());

            // The key is found by position in key order. Headers match the rows only while
            // GroupCount and getChatGroupAtSection use the same order. A key other than "chat" or
            // "group" keeps whatever title the view already had.
            string sectionKey = model.chatGroups.Keys.ToArray()[groupPosition];
            if (sectionKey == "chat")
            {
                view.FindViewById<TextView>(Resource.Id.txtTitle).Text = "Últimas Conversaciones";
            }
            else if (sectionKey == "group")
            {
                view.FindViewById<TextView>(Resource.Id.txtTitle).Text = "Conversaciones Grupales";
            }

            return view;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            // Placeholder rows (id 0) only say that the list is empty and open no chat.
            return model.getChatGroupAtSection(groupPosition)[childPosition].id != 0;
        }
    }
}
