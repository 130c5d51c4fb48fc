/*
 * Chat screen for one conversation, chosen by the chat_id extra. OnCreate may first select an
 * event from event_id, then wires the send and menu buttons and attaches a message adapter over
 * the shared NetworkingViewModel. It registers the fetch callback and only then starts the chat.
 * The header shows the chat title and, for group chats, a comma-separated member list and a tap
 * through to GroupActivity; loadDatas adds the header image. Back closes the chat on the model and
 * returns to NetworkingActivity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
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
    [Activity(Label = "NetworkingChatActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class NetworkingChatActivity : Activity
    {
        /// <summary>
        /// Same shared instance as in NetworkingActivity and NetworkingChatAdapter, so the
        /// messages, the current chat row and the fetch callback are shared between these screens.
        /// </summary>
        NetworkingViewModel model = NetworkingViewModel.sharedInstance();
        NetworkingChatAdapter listAdapter;
        SChat currentChat;

        string chatID;
        bool isGroup;
        EditText etMessageChat; // the edittext where the user puts the message
		ListView lvChatOneToOne;
        Button imbSendMessageChat; // the button which allows the user to send the message
        /// <summary>
        /// Starts at 0, so the first fetch that brings any messages refreshes the list.
        /// </summary>
        int numOfMessages = 0;

        TextView chatName;
        TextView groupMembers;
        TextView userName;
        ImageViewAsync chatImageView;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.NetworkingChatLayout);

            string eventID = this.Intent.GetStringExtra("event_id");
            // The event is selected before the chat is started or looked up, so every later call
            // in OnCreate runs after that selection.
            if (eventID != null)
            {
                IXWSDataAccess.sharedInstance().SelectEventID(eventID);
            }

            chatID = this.Intent.GetStringExtra("chat_id");

            etMessageChat = (EditText)FindViewById(Resource.Id.etMessageChat);
            imbSendMessageChat = (Button)FindViewById(Resource.Id.imbSendMessageChat);
            // Runs before getChatGroupMembersName is read further down to build the member list.
            model.getChatGroupMembers(chatID);

            var toolbar = (RelativeLayout)FindViewById(Resource.Id.toolbar);

            var chatUser = (RelativeLayout)FindViewById(Resource.Id.chatUser);
            chatName = (TextView)FindViewById(Resource.Id.chatName);
            groupMembers = (TextView)FindViewById(Resource.Id.groupMembers);
            userName = (TextView)FindViewById(Resource.Id.userName);

            toolbar.SetBackgroundColor(Colors.mainColor());
            imbSendMessageChat.SetTextColor(Colors.mainColor());

            // Empty input only clears the box. A sent message clears it; when the chat is not
            // connected a notice is shown and the typed message stays.
            imbSendMessageChat.Click += delegate //Click function to send message
            {
                string messageText = etMessageChat.Text;

                if (messageText.Length > 0)
                {

                    if (!model.sendMessage(messageText))
                    {
                        Toast.MakeText(this, "Desconectado.", ToastLength.Short).Show();
                    }
                    else
                    {
                        etMessageChat.Text = "";
                    }
                }
                else
                {
                    etMessageChat.Text = "";
                }
            };

            ImageButton lateralMenu = (ImageButton)FindViewById(Resource.Id.lateralMenu);
            lateralMenu.Click += delegate
            {
                LateralMenu.sharedInstance().openDialog(this);
            };

            // The adapter is attached before the fetch callback and startChat. The first
            // NotifyDataSetChanged therefore always has a list to refresh.
            listAdapter = new NetworkingChatAdapter(this);

            lvChatOneToOne = (ListView)FindViewById(Resource.Id.lvChatOneToOne);
            lvChatOneToOne.Adapter = listAdapter;

            // On each fetch the list is refreshed only when the message count has changed.
            // numOfMessages holds the last count seen. Assigned rather than added, so only the
            // newest chat screen is updated and earlier ones are not kept by the shared model.
            model.chatQueryFetch = (object sender, EventArgs e) =>
            {
                RunOnUiThread(() =>
                {
                    if (numOfMessages != model.chatMessages.Count)
                    {
                        listAdapter.NotifyDataSetChanged();
                        numOfMessages = model.chatMessages.Count;
                    }

                    lvChatOneToOne.SmoothScrollToPosition(model.chatMessages.Count); // scrolls to the current message

                });
            };
            // Started after chatQueryFetch is assigned, so a fetch that arrives right away already
            // finds this screen's handler.
            model.startChat(chatID);

            // With no chat row, both title views keep their layout text.
            if(model.chatRow != null)
            {
                userName.Text = model.chatRow.title;
                chatName.Text = model.chatRow.title;
            }

            Console.WriteLine(chatID);
            currentChat = IXWSDataAccess.sharedInstance().getCurrentChat(chatID);

            isGroup = false;

            // Only the group kind counts as a group. Every other kind, and a chat that could not
            // be loaded (for example when no one is logged in), is handled as one-to-one.
            if (currentChat != null && currentChat.kind == (int)SChat.kindType.KindGroup)
            {
                isGroup = true;
            }

            if (isGroup)
            {
                List<string> chatGroupMembers = model.getChatGroupMembersName(chatID);


                // Names are appended to whatever text groupMembers already holds, with ", "
                // between them and none after the last. Members A, B and C give "A, B, C".
                for (int i = 0; i < chatGroupMembers.Count; i++)
                {
                    if (i == chatGroupMembers.Count-1)
                        groupMembers.Text += chatGroupMembers[i];
                    else
                        groupMembers.Text += chatGroupMembers[i] + ", ";

                }

                // Only group chats make the header tappable. A tap opens GroupActivity for the
                // same chat_id.
                chatUser.Click += delegate
                {
                    var intent = new Intent(this, typeof(GroupActivity));
                    intent.PutExtra("chat_id", chatID);
                    StartActivity(intent);
                };
            }

            loadDatas();
        }

        /// <summary>
        /// With no current chat, nothing changes. A group chat hides userName and takes its image
        /// from the chat-image builder; any other kind hides chatName and uses the user-image
        /// builder. A null or empty URL shows fotoIcon. Otherwise the image is loaded
        /// circle-cropped, with up to three retries 200 ms apart.
        /// </summary>
        public void loadDatas()
        {
            if (currentChat != null)
            {
                string imageURL;
                if (currentChat.kind == (int)SChat.kindType.KindGroup)
                {
                    userName.Visibility = ViewStates.Gone;
                    imageURL = CTKernel.chatImageStringURL(currentChat.image_name);
                }
                else
                {
                    chatName.Visibility = ViewStates.Gone;
                    imageURL = CTKernel.imageStringURL(currentChat.image_name);
                }

                chatImageView = FindViewById<ImageViewAsync>(Resource.Id.chatImageView);
                if (imageURL != null && imageURL.Length > 0)
                {
                    ImageService.Instance.LoadUrl(imageURL)
                                         
                                         .Transform(new CircleTransformation())
                                         .Retry(3, 200)
                                         .Into(chatImageView);
                }
                else
                {
                    chatImageView.SetImageResource(Resource.Drawable.fotoIcon);
                }

            }

        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            // closeChat runs after base.OnBackPressed. ClearTop brings back an existing
            // NetworkingActivity and closes the screens above it rather than stacking another
            // copy.
            model.closeChat();
            Intent intent = new Intent(this, typeof(NetworkingActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
            Finish();
        }
    }
}
