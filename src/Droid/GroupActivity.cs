/*
 * Shows a read-only view of one group chat, chosen by the "chat_id" intent extra: its title, its
 * member list and its circular image, with the accents drawn in Colors.mainColor(). OnCreate binds
 * the views, calls model.startChat before reading model.chatRow for the title, fills the list from
 * getChatGroupMembers, and then calls loadDatas for the image. The edit button, the leave button
 * and the back key each finish this screen and open another one, passing chat_id along when the
 * target screen needs it.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Widget;
using Android.OS;
using System.Collections.Generic;
using FFImageLoading.Views;
using FFImageLoading;
using FFImageLoading.Transformations;
using Android.Support.V4.Content.Res;
using Android.Graphics;
using Android.Views;

namespace Zallabex.Droid
{
    [Activity(Label = "GroupActivity")]
    public class GroupActivity : Activity
    {
        /// <summary>
        /// Chat id from the launching intent. It is forwarded to the edit screen and to the chat
        /// screen opened on back.
        /// </summary>
        string chatID;

        List<string> chatUsers;

        ArrayAdapter adapter;

        SChat currentChat;

        NetworkingViewModel model = NetworkingViewModel.sharedInstance();

        Button btnEditGroup;
        Button btnLeaveGroup;

        ListView lvGroupChat;

        ImageViewAsync chatImageView;
        TextView tvNameGroup, tvMembers;

        RelativeLayout menuBar, separator;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            chatID = Intent.GetStringExtra("chat_id");
            SetContentView(Resource.Layout.Group);
            menuBar = FindViewById<RelativeLayout>(Resource.Id.MenuBar);
            btnEditGroup = FindViewById<Button>(Resource.Id.EditGroupButton);
            lvGroupChat = FindViewById<ListView>(Resource.Id.GroupMembersList);
            tvNameGroup = FindViewById<TextView>(Resource.Id.NameGroupChat);
            tvMembers = FindViewById<TextView>(Resource.Id.tvMembers);
            separator = FindViewById<RelativeLayout>(Resource.Id.separator);
            btnLeaveGroup = FindViewById<Button>(Resource.Id.LeaveGroup);

            // startChat runs before chatRow is read below, so the title belongs to this chat. When
            // chatRow is null, the title view keeps its layout text.
            model.startChat(chatID);

            if (model.chatRow != null)
            {
                tvNameGroup.Text = model.chatRow.title;
            }

            chatUsers = model.getChatGroupMembers(chatID);
            // Each member becomes one plain string row, drawn with the list_items_userschat_group
            // layout.
            adapter = new ArrayAdapter<string>(this, Resource.Layout.list_items_userschat_group, chatUsers);
            lvGroupChat.Adapter = adapter;

            Android.Graphics.Drawables.Drawable profileDrawable = ResourcesCompat.GetDrawable(btnEditGroup.Resources, Resource.Drawable.icono_editchatprofile, null);

            // SrcAtop keeps the icon's alpha shape and paints its visible pixels in the main
            // color, so the edit icon matches the theme.
            profileDrawable.SetColorFilter(Colors.mainColor(), PorterDuff.Mode.SrcAtop);
            btnEditGroup.SetBackgroundDrawable(profileDrawable);

            btnLeaveGroup.SetBackgroundColor(Colors.mainColor());
            menuBar.SetBackgroundColor(Colors.mainColor());
            separator.SetBackgroundColor(Colors.mainColor());
            tvMembers.SetTextColor(Colors.mainColor());

            loadDatas();

            //Eventos botones
            btnEditGroup.Click += delegate
            {
                // This screen is finished before the editor opens. The editor's save and back
                // paths start a fresh GroupActivity instead of returning to this one.
                Finish();
                Intent intent = new Intent(this, typeof(GroupEditActivity));
                intent.PutExtra("chat_id", chatID);
                StartActivity(intent);
            };

            btnLeaveGroup.Click += delegate
            {
                // When deleteMember returns false, the user stays on this screen and sees an error
                // toast.
                if (model.deleteMember(chatID))
                {
                    Finish();
                    Intent networkingIntent = new Intent(this, typeof(NetworkingActivity));
                    // ClearTop brings an existing NetworkingActivity in the back stack to the
                    // front and closes the screens above it, instead of stacking another copy.
                    networkingIntent.AddFlags(ActivityFlags.ClearTop);
                    StartActivity(networkingIntent);

                }
                else
                {
                    Toast.MakeText(this, "Error al abandonar grupo", ToastLength.Short).Show();
                }
            };
                        
            FindViewById<ImageButton>(Resource.Id.Menu).Click += delegate
            {
                LateralMenu.sharedInstance().openDialog(this);
            };
        }

        public void loadDatas()
        {
            // Reads the chat again from the data-access singleton. If it is null, the image view
            // is left as the layout drew it.
            currentChat = IXWSDataAccess.sharedInstance().getCurrentChat(chatID);
            if (currentChat!=null)
            {
                string chatImage = CTKernel.chatImageStringURL(currentChat.image_name);
                chatImageView = FindViewById<ImageViewAsync>(Resource.Id.imageProfileGroup);

                if (chatImage != null && chatImage.Length > 0)
                {
                    // Retry(3, 200) makes up to three more attempts, 200 ms apart, before giving
                    // up. CircleTransformation crops the loaded image to a circle.
                    ImageService.Instance.LoadUrl(chatImage)
                      .Transform(new CircleTransformation())
                      .Retry(3, 200)
                      .Into(chatImageView);
                }
                else
                {
                    // A null or empty URL falls back to the bundled chat icon.
                    chatImageView.SetImageResource(Resource.Drawable.icono_chats_naranja);        
                }
            }
        }


        public override void OnBackPressed()
        {
            // base.OnBackPressed already finishes the activity. The chat screen for the same
            // chat_id is then started explicitly, so back always lands on that chat.
            base.OnBackPressed();
            Finish();
            Intent intent = new Intent(this, typeof(NetworkingChatActivity));
            intent.PutExtra("chat_id", chatID);

            StartActivity(intent);
        }
    }
}
