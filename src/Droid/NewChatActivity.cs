/*
 * Lets the user check one or more people in a multiple-choice list and start a conversation with
 * them. OnCreate fills the list from model.fetchChatUsers, keeping chatUsers in the same order as
 * the adapter's rows so getSelectedUsers can map checked positions back to users. Exactly one
 * checked user starts a chat at once; any other count first asks for a group title through
 * showInputDialog. Both paths end in threadedCreateConversation, which calls the model off the UI
 * thread and opens NetworkingChatActivity when it gets an ID back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Zallabex.Droid
{
	[Activity(Label = "NewChatActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class NewChatActivity : Activity
	{
		/// <summary>
		/// Shared model instance; a successful creation writes chatID onto it for other screens to
		/// read.
		/// </summary>
		NetworkingViewModel model = NetworkingViewModel.sharedInstance();

		/// <summary>
		/// Index i here is the same person as row i in the list, which getSelectedUsers relies on.
		/// </summary>
		List<SUser> chatUsers;

		Button sendButton;

		List<SUser> selectedUsers;

		ListView usersList;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.NewChat);
			usersList = FindViewById<ListView>(Resource.Id.usersListView);

			this.sendButton = (Button)FindViewById(Resource.Id.newChatSendButton);

			RelativeLayout topBar = FindViewById<RelativeLayout>(Resource.Id.LLtop);

			ImageButton menuButton = (ImageButton)FindViewById(Resource.Id.hamburguerMenu);
			menuButton.Click += delegate
			{
				LateralMenu.sharedInstance().openDialog(this);
			};

			topBar.SetBackgroundColor(Colors.mainColor());
			sendButton.SetBackgroundColor(Colors.mainColor());

			// Names are added in chatUsers order, so adapter position and list index stay aligned.
			chatUsers = model.fetchChatUsers();
			List<string> usersNames = new List<string>();
			foreach (SUser user in chatUsers)
			{
				usersNames.Add(user.first_name + " " + user.last_name);
			}
			ArrayAdapter<string> adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItemMultipleChoice, usersNames);
			usersList.ChoiceMode = ChoiceMode.Multiple;
			usersList.Adapter = adapter;
			// Relabels the button on every tap: more than one checked gives the group label, zero
			// or one gives the chat label.
			usersList.ItemClick += (sender, e) =>
			{
				try
				{
					selectedUsers = getSelectedUsers(usersList.CheckedItemPositions);
					if (selectedUsers.Count() > 1)
					{
						this.sendButton.SetText(Resource.String.createGroup_button);
					}
					else
					{
						this.sendButton.SetText(Resource.String.createChat_button);
					}
				}
				catch (Exception)
				{

				}
			};

			sendButton.Click += delegate
			{
				selectedUsers = getSelectedUsers(usersList.CheckedItemPositions);
				// A single user gets a chat with a null title; zero or two or more users go
				// through the title dialog.
				if (selectedUsers.Count() == 1)
				{
					this.threadedCreateConversation(selectedUsers, null, IXWSDataAccess.clientID);
				}
				else
				{
					this.showInputDialog(selectedUsers);
				}
			};
		}

		void showInputDialog(List<SUser> selectedUsers)
		{
			View messageView = LayoutInflater.From(this).Inflate(Resource.Layout.AlertInput, null, false);
			AlertDialog.Builder builder = new AlertDialog.Builder(this);
			builder.SetView(messageView);

			EditText input = (EditText)messageView.FindViewById(Resource.Id.alertInputEditText);

			builder.SetNegativeButton("Cancelar", (sender, e) => {
				((AlertDialog)sender).Cancel();
			});

			builder.SetPositiveButton("Crear", (sender, e) => {
				// The title must be at least three characters, so "Ana" creates a conversation but
				// "Al" does not, and the dialog still closes.
				if(input.Text.Length > 2)
				{
					this.threadedCreateConversation(selectedUsers, input.Text, IXWSDataAccess.clientID);
				}
			});


			builder.Create().Show();
		}

		void threadedCreateConversation(List<SUser> users, string title, string clientID)
		{
			ProgressDialog progress = new ProgressDialog(this);
			progress.Indeterminate = true;
			progress.SetProgressStyle(ProgressDialogStyle.Spinner);
			progress.SetMessage("Creando conversación...");
			// The spinner can't be dismissed, which blocks the screen until the request returns.
			progress.SetCancelable(false);
			progress.Show();
			// The model call runs on a background thread; every view change is posted back through
			// RunOnUiThread.
			Thread thread = new Thread(() =>
			{
				string response = model.startChatWithUsers(users, title, clientID);

				if (response != null)
				{
					// The ID is stored on the shared model and also passed as the "chat_id" extra.
					this.model.chatID = response;
					RunOnUiThread(() => {
						progress.Dismiss();
						Finish();
						Intent chatIntent = new Intent(this, typeof(NetworkingChatActivity));
						chatIntent.PutExtra("chat_id", response);
						this.StartActivity(chatIntent);
					});
				}
				else
				{
					// A null response only closes the spinner. The screen stays open with the
					// selection kept.
					RunOnUiThread(() => progress.Dismiss());
				}
			});
			thread.Start();
		}

		List<SUser> getSelectedUsers(Android.Util.SparseBooleanArray selectedRows)
		{
			List<SUser> users = new List<SUser>();

			for (int i = 0; i < chatUsers.Count; i++)
			{
				// Unchecked positions read false, so checking rows 0 and 2 returns chatUsers[0]
				// and chatUsers[2].
				if (selectedRows.Get(i))
				{
					users.Add(chatUsers[i]);
				}
			}
			return users;
		}

		public override void OnBackPressed()
		{
			base.OnBackPressed();
			Finish();
		}
	}
}
