/*
 * Edits one group chat: its title, its image and, through NewChatMemberActivity, its members.
 * OnCreate binds the views, fills the title and the member list from the view model, and calls
 * loadDatas, which also stores currentChat for the save handler. The picture button opens a bottom
 * dialog that starts either the camera (request 1) or the gallery picker (PickImageId).
 * OnActivityResult compresses the returned bitmap to PNG, uploads it with uploadGroupImage and
 * reloads. Saving or pressing back reopens GroupActivity for the same chat, and OnResume rebuilds
 * the member list.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Widget;
using Android.OS;
using Android.Runtime;
using System.Collections.Generic;
using FFImageLoading.Views;
using FFImageLoading;
using FFImageLoading.Transformations;
using Android.Support.V4.Content.Res;
using Android.Graphics;
using Android.Views;
using System.IO;
using Android.Provider;

namespace Zallabex.Droid
{
    [Activity(Label = "GroupEditActivity")]
    public class GroupEditActivity : Activity
    {
        string chatID;

        SChat currentChat;

        List<string> chatUsers;

        NetworkingViewModel model = NetworkingViewModel.sharedInstance();

        Button btnAddMember;
        Button btnpicture;
        Button btnSaveGroup;

        EditText etNameGroup;
        TextView tvMembers;
        ListView lvGroupChat;

        RelativeLayout menuBar, separator;

        ArrayAdapter adapter;
        /// <summary>
        /// Request code for the gallery picker. The camera uses the literal 1, and OnActivityResult
        /// tells the two results apart by these values.
        /// </summary>
        public static readonly int PickImageId = 2;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            chatID = Intent.GetStringExtra("chat_id");
            SetContentView(Resource.Layout.GroupEdit);
            menuBar = FindViewById<RelativeLayout>(Resource.Id.MenuBar);
            etNameGroup = FindViewById<EditText>(Resource.Id.NameGroupEdit);
            tvMembers = FindViewById<TextView>(Resource.Id.tvMembers);
            separator = FindViewById<RelativeLayout>(Resource.Id.separator);
            btnpicture = FindViewById<Button>(Resource.Id.ChatPictureEdit);

            btnAddMember = FindViewById<Button>(Resource.Id.AddNewMemberButton);
            // The add screen starts without finishing this one, so the user comes back here and
            // OnResume refreshes the members.
            btnAddMember.Click += delegate
            {
                Intent intent = new Intent(this, typeof(NewChatMemberActivity));
                intent.PutExtra("chat_id", chatID);
                StartActivity(intent);
            };

            btnSaveGroup = FindViewById<Button>(Resource.Id.SaveGroup);
            lvGroupChat = FindViewById<ListView>(Resource.Id.GroupMembersList);

            menuBar.SetBackgroundColor(Colors.mainColor());
            btnAddMember.SetBackgroundColor(Colors.mainColor());
            btnSaveGroup.SetBackgroundColor(Colors.mainColor());
            separator.SetBackgroundColor(Colors.mainColor());

            // This call must come before chatRow is read. loadDatas later overwrites the title
            // with currentChat.title when that chat is found.
            model.startChat(chatID);

            if (model.chatRow != null)
            {
                etNameGroup.Text = model.chatRow.title;
            }

            chatUsers = model.getChatGroupMembers(chatID);
            adapter = new ArrayAdapter<string>(this, Resource.Layout.list_items_userschat_group, chatUsers);
            lvGroupChat.Adapter = adapter;

            Android.Graphics.Drawables.Drawable profileDrawable = ResourcesCompat.GetDrawable(btnpicture.Resources, Resource.Drawable.icono_editchatprofile, null);

            profileDrawable.SetColorFilter(Colors.mainColor(), PorterDuff.Mode.SrcAtop);
            btnpicture.SetBackgroundDrawable(profileDrawable);
            // The save button ends up with the tinted icon as its background, which replaces the
            // main-color fill set above. Both buttons share one drawable instance.
            btnSaveGroup.SetBackgroundDrawable(profileDrawable);
            tvMembers.SetTextColor(Colors.mainColor());

            btnSaveGroup.Click += delegate
            {
                Dictionary<string, string> data = new Dictionary<string, string>();
                // The name needs at least four characters. "Team" (length 4) is sent; "Dev"
                // (length 3) gets the short-name toast and nothing is sent.
                if (etNameGroup.Text.Length > 3)
                {                    
                    data.Add("title", etNameGroup.Text);

                    // currentChat is whatever loadDatas last stored, so it is null if the chat was
                    // not found. The new title goes both into the data dictionary and in as its
                    // own argument.
                    if (model.updateGroup(data, currentChat,chatID, etNameGroup.Text))
                    {
                        Finish();
                        Toast.MakeText(this, "Grupo actualizado", ToastLength.Long).Show();
                        Intent intent = new Intent(this, typeof(GroupActivity));
                        intent.PutExtra("chat_id", chatID);
                        StartActivity(intent);
                    }
                    else
                    {
                        Toast.MakeText(this, "Error al actualizar grupo", ToastLength.Short).Show();
                    }
                }
                else
                {
                    Toast.MakeText(this, "Nombre muy corto", ToastLength.Short).Show();
                }
            };

            // Runs after the save handler is wired but before any click can arrive, so currentChat
            // is already loaded by the time save can be pressed.
            loadDatas();
            btnpicture.Click += Btnpicture_Click;

            FindViewById<ImageButton>(Resource.Id.Menu).Click += delegate
            {
                LateralMenu.sharedInstance().openDialog(this);
            };
        }

        void Btnpicture_Click(object sender, System.EventArgs e)
        {
            Dialog dialog = new Dialog(this);
            // NoTitle has to be requested before SetContentView; Android throws if it is requested
            // after the content is set.
            dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            dialog.SetContentView(Resource.Layout.profilePhotoAlertDialog);
            WindowManagerLayoutParams lp = dialog.Window.Attributes;
            lp.Title = null;
            // Bottom gravity places the dialog at the bottom edge of the screen.
            lp.Gravity = GravityFlags.Bottom;
            TextView galleryTitle = dialog.FindViewById<TextView>(Resource.Id.galleryTitle);
            TextView orTextView = dialog.FindViewById<TextView>(Resource.Id.orText);
            galleryTitle.SetTextColor(Colors.mainColor());
            orTextView.SetTextColor(Colors.mainColor());

            ListView list = (ListView)dialog.FindViewById(Resource.Id.galleryList);
            list.Adapter = new ProfilePhotoOptionsDialog(this);
            list.ItemClick += (object sender1, AdapterView.ItemClickEventArgs e2) =>
            {
                Intent intent;
                // Row 0 opens the camera and any other row opens the gallery. The dialog is
                // dismissed after either launch.
                if (e2.Position == 0)
                {
                    // ActionImageCapture without an output URI returns only a small thumbnail
                    // bitmap in the "data" extra, which OnActivityResult reads.
                    intent = new Intent(MediaStore.ActionImageCapture);
                    StartActivityForResult(intent, 1);
                }
                else
                {
                    intent = new Intent(Intent.ActionPick, MediaStore.Images.Media.ExternalContentUri);
                    StartActivityForResult(intent, PickImageId);
                }
                dialog.Dismiss();
            };
            Button cancelButton = (Button)dialog.FindViewById(Resource.Id.cancelButton);
            cancelButton.Click += delegate {
                dialog.Dismiss();
            };

            dialog.Window.SetBackgroundDrawableResource(Resource.Drawable.profilephotogallery_background);

            dialog.Show();
        }

        public void loadDatas()
        {
            currentChat = IXWSDataAccess.sharedInstance().getCurrentChat(chatID);
            if (currentChat != null)
            {
                etNameGroup.Text = currentChat.title;

                string chatImage = CTKernel.chatImageStringURL(currentChat.image_name);
                ImageViewAsync chatImageView = FindViewById<ImageViewAsync>(Resource.Id.imageProfileGroupEdit);
                if (chatImage != null && chatImage.Length > 0)
                {
                    ImageService.Instance.LoadUrl(chatImage)
                      .Transform(new CircleTransformation())
                      .Retry(3, 200)
                      .Into(chatImageView);
                }
                else
                {
                    chatImageView.SetImageResource(Resource.Drawable.icono_chats_naranja);
                }
            }
        }

        public override void OnBackPressed()
        {
            // Same as the save path: this screen closes and a new GroupActivity for the chat is
            // started.
            base.OnBackPressed();
            Finish();
            Intent intent = new Intent(this, typeof(GroupActivity));
            intent.PutExtra("chat_id", chatID);
            StartActivity(intent);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Cancelled or failed results skip the upload, but they still reach the loadDatas call
            // at the end of the method.
            if (resultCode == Result.Ok)
            {
                if (requestCode == 1)
                {
                    Bitmap thumbnail = (Bitmap)data.GetParcelableExtra("data");

                    byte[] imageBytes;
                    using (var stream = new MemoryStream())
                    {
                        // PNG is lossless, so the quality argument 0 has no effect on the output.
                        thumbnail.Compress(Bitmap.CompressFormat.Png, 0, stream);
                        imageBytes = stream.ToArray();
                        // The camera branch does not check the upload's boolean result, so it
                        // shows no toast. loadDatas runs here and again at the end of the method.
                        model.uploadGroupImage(imageBytes, chatID);
                        loadDatas();
                    }
                }
                else if (requestCode == GroupEditActivity.PickImageId) //Gallery
                {
                    // The gallery picker returns the content URI of the chosen image in data.Data.
                    if ((data != null) )
                    {
                        var uri = data.Data;
                        var bitmap = MediaStore.Images.Media.GetBitmap(ContentResolver, uri);
                        // Scales the image to exactly 240×240 with filtering off, so the aspect
                        // ratio is not kept. For example, a 4000×3000 photo is squashed to
                        // 240×240.
                        var bitmapScaled = Bitmap.CreateScaledBitmap(bitmap, 240, 240, false);

                        byte[] imageBytes;
                        using (var stream = new MemoryStream())
                        {
                            bitmapScaled.Compress(Bitmap.CompressFormat.Png, 0, stream);
                            imageBytes = stream.ToArray();

                            // Only the gallery branch tells the user the upload outcome with a
                            // toast.
                            if (model.uploadGroupImage(imageBytes,chatID))
                            {
                                Toast.MakeText(this, "Imagen actualizada", ToastLength.Short).Show();
                            }
                            else
                            {
                                Toast.MakeText(this, "Imagen no actualizada", ToastLength.Short).Show();
                            }
                        }
                    }
                }
            }
            // Runs for every result code and reloads currentChat. This refreshes the image and
            // also resets the name box to the stored title, so an unsaved edit there is replaced.
            loadDatas();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // OnResume also runs right after OnCreate, so on first show the list is built twice.
            // Later resumes pick up members added on the add-member screen.
            chatUsers = model.getChatGroupMembers(chatID);
            adapter = new ArrayAdapter<string>(this, Resource.Layout.list_items_userschat_group, chatUsers);
            lvGroupChat.Adapter = adapter;
            adapter.NotifyDataSetChanged();
        }
    }
}
