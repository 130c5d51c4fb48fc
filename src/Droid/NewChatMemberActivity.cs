/*
 * Lets the user pick one or more people from a multi-choice list and add them to the chat named by
 * the "chat_id" extra. OnCreate gets user ids with getUsersID, turns them into SUser records with
 * fetchGroupChatUsers, and shows "first last" names in the same order, so list positions index
 * chatUsers directly. Row clicks relabel the bottom button. The button reads the checked rows
 * through getSelectedUsers and calls addMember for each selected user. showInputDialog and
 * threadedCreateConversation ask for a title, create a new conversation on a worker thread and
 * open it.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Zallabex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Views;
using Android.Content;

namespace Zallabex.Droid
{
    [Activity(Label = "NewChatMemberActivity",ScreenOrientation = ScreenOrientation.Portrait)]
    public class NewChatMemberActivity : Activity
    {
        /// <summary>
        /// Candidate users. Their order matches the list rows, and getSelectedUsers relies on that.
        /// </summary>
        List<SUser> chatUsers;
        NetworkingViewModel model = NetworkingViewModel.sharedInstance();
        Button sendButton;
        List<SUser> selectedUsers;
        ListView usersList;
        string chatID;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.NewChat);

            chatID = Intent.GetStringExtra("chat_id");

            usersList = this.FindViewById<ListView>(Resource.Id.usersList);
            sendButton = FindViewById<Button>(Resource.Id.createButton);
            var headerBar = this.FindViewById<RelativeLayout>(Resource.Id.MenuBar);

            FindViewById<ImageButton>(Resource.Id.Menu).Click += delegate
            {
                LateralMenu.sharedInstance().openDialog(this);
            };

            headerBar.SetBackgroundColor(Colors.mainColor());
            sendButton.SetBackgroundColor(Colors.mainColor());

            //Boton inferior cambia de texto cuando el usuario cambia la seleccion de la lista de miembros
            sendButton.Text = "Agregar miembro";

            string[] usersID = new string[model.getUsersID(chatID).Length];
            // The second call's result replaces the array sized by the first, so usersID holds
            // exactly what getUsersID returned.
            usersID = model.getUsersID(chatID);

            chatUsers = model.fetchGroupChatUsers(usersID);
            var chatUsersNames = new List<string>();
            foreach (SUser user in chatUsers)
            {
                chatUsersNames.Add(user.first_name + " " + user.last_name);
            }

            var adapter = new ArrayAdapter<string>(this, Resource.Layout.userslist_item, chatUsersNames);

            // Multiple choice lets several rows stay checked, and CheckedItemPositions reports all
            // of them.
            usersList.ChoiceMode = ChoiceMode.Multiple;
            usersList.Adapter = adapter;

            //Evento de cada seleccion que se hace en la lista de miembros
            usersList.ItemClick += (sender, e) => {
                try
                {
                    // The selection is recomputed from the list's checked state on every click.
                    // Zero or one selected rows keep the singular label; two or more switch it to
                    // the plural.
                    selectedUsers = getSelectedUsers(usersList.CheckedItemPositions);

                    if (selectedUsers.Count() <= 1)
                    {
                        sendButton.Text = "Agregar miembro";
                    }
                    else
                    {
                        sendButton.Text = "Agregar miembros";
                    }

                }
                catch (Exception) { }
            };

            sendButton.Click += (sender, e) =>
            {
                // Holds the result of the addMember calls. In the multi-user branch it stays true
                // only when every call succeeded, so one failed addition picks the error toast.
                bool added = false;
                selectedUsers = getSelectedUsers(usersList.CheckedItemPositions);
                // With zero rows selected, control falls to the last branch, which shows the
                // prompt toast and makes no call.
                if (selectedUsers.Count() == 1)
                {
                    added = model.addMember(selectedUsers[0],chatID,IXWSDataAccess.clientID);

                    if (added)
                    {
                        Finish();
                        Toast.MakeText(this, "Miembro agregado", ToastLength.Short).Show();
                    }
                    else
                    {
                        Toast.MakeText(this, "Error al agregar", ToastLength.Short).Show();
                    }

                }
                else if(selectedUsers.Count() > 1)
                {

                    added = true;
                    for (int x = 0; x < selectedUsers.Count(); x++)
                    {
                        SUser user =  selectedUsers[x];
                        // addMember is evaluated before &&, so it runs for every selected user
                        // even after an earlier failure. For example, results true, false, true
                        // make all three calls and leave added false.
                        added = model.addMember(user, chatID, IXWSDataAccess.clientID) && added;
                    }
                    if (added)
                    {
                        Finish();
                        Toast.MakeText(this, "Miembros agregados", ToastLength.Short).Show();
                    }
                    else
                    {
                        Toast.MakeText(this, "Error al agregar", ToastLength.Short).Show();
                    }
                }
                else
                {
                    Toast.MakeText(this, "Selecciona algún miembro", ToastLength.Short).Show();
                }
            };
        }

        void showInputDialog(List<SUser> selectedUsers)
        {
            var view = LayoutInflater.From(this).Inflate(Resource.Layout.CreateChatAlert, null, false);

            var builder = new AlertDialog.Builder(this);
            builder.SetView(view);

            var editText = view.FindViewById<EditText>(Resource.Id.editchat);

            builder.SetNegativeButton("Cancelar", (sender, e) => {
                ((AlertDialog)sender).Cancel();
            });

            builder.SetPositiveButton("Crear", (sender, e) => {
                // A title needs at least three characters. Shorter text closes the dialog without
                // creating anything.
                if (editText.Text.Length > 2)
                {
                    threadedCreateConversation(selectedUsers, editText.Text);
                }
            });

            var dialog = builder.Create();

            dialog.Show();
        }

        void threadedCreateConversation(List<SUser> users, string title)
        {
            ProgressDialog progress = new ProgressDialog(this);
            progress.Indeterminate = true;
            progress.SetProgressStyle(ProgressDialogStyle.Spinner);
            progress.SetMessage("Creando conversación...");
            // The spinner cannot be cancelled, so the user cannot dismiss it while the worker
            // thread waits on startChatWithUsers.
            progress.SetCancelable(false);
            progress.Show();

            var thread = new Thread(new ThreadStart(() =>
            {

                // If the result is null, the spinner is closed and no navigation happens.
                var result = model.startChatWithUsers(users, title, IXWSDataAccess.clientID);
                if (result != null)
                {
                    // Stores the new chat id on the shared view model from the worker thread,
                    // before switching to the UI thread.
                    model.chatID = result;

                    // Closing the dialog and starting the activity must happen on the UI thread,
                    // since this code runs on a worker thread.
                    RunOnUiThread(() =>
                    {
                        progress.Dismiss();
                        Finish();
                        Intent intent = new Intent(this, typeof(NetworkingChatActivity));
                        // Opens the new chat with the id returned by startChatWithUsers. This
                        // screen is finished first, so back does not return to it.
                        intent.PutExtra("chat_id", result);

                        StartActivity(intent);
                    });
                }
                else
                {
                    RunOnUiThread(() => progress.Dismiss());
                }

            }));
            thread.Start();
        }

        List<SUser> getSelectedUsers(Android.Util.SparseBooleanArray selectedRows)
        {
            var users = new List<SUser>();
            for (int i = 0; i < chatUsers.Count; i++)
            {
                // SparseBooleanArray.Get returns false for positions never touched and for rows
                // that were unchecked, so only rows checked right now are taken. For example, with
                // rows 0 and 2 checked out of three users, users 0 and 2 are returned.
                if (selectedRows.Get(i))
                {
                    users.Add(chatUsers[i]);
                }
            }
            return users;
        }

        public override void OnBackPressed()
        {
            // base.OnBackPressed already finishes the activity, so back simply closes this screen
            // and starts no other.
            base.OnBackPressed();
            Finish();
        }
    }
}
