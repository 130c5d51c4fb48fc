/*
 * Holds the networking and chat state that screens share through one lazily created instance.
 * Listing first builds chatGroups from the local store, then rebuilds it after a background sync,
 * raising membersQueryFetch each time. startChat loads the chat row, fetches messages after
 * lastUpdatedID and starts an eight-second timer that keeps polling. Sends run on their own
 * threads, and each fetch or send raises chatQueryFetch. startChat does not reset the message list
 * or lastUpdatedID, so closeChat has to clear them between chats; listChatUsers does this. The
 * remaining methods post JSON for group members, titles and avatars.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Linq;


namespace Zallabex
{
	public class NetworkingViewModel
	{
		/// <summary>
		/// These start as no-op delegates so raising them never hits null. closeChat sets
		/// chatQueryFetch back to a no-op, so a new handler must be assigned before the next fetch.
		/// </summary>
		public EventHandler membersQueryFetch = ((sender, e) => {
		});
		public EventHandler chatQueryFetch = ((sender, e) => {
		});
		/// <summary>
		/// Holds up to two keys, "group" and "chat", each added only when its query returns a list;
		/// when both exist, section 0 is "group".
		/// </summary>
		public Dictionary<string,List<SChat>> chatGroups;

		//Datos del perfil actual
		public string chatID { get;set;}
		/// <summary>
		/// Set by startChat from the local store or, failing that, the server; closeChat clears it.
		/// </summary>
		public SChat chatRow {get;set;}
		/// <summary>
		/// Sent with every message. For group chats it is the user's first name, " a " and the chat
		/// title; otherwise it is the first and last name.
		/// </summary>
		public string chatFrom{get;set;}
		public int chatKind{get;set;}

		/// <summary>
		/// Filled by getMyUser from the web data access object.
		/// </summary>
		public string myUserID{ get; set;}
		/// <summary>
		/// Reloaded by getMyUser only when empty or when its id no longer matches myUserID.
		/// </summary>
		public SUser myUserRow{get;set;}

		/// <summary>
		/// Appended by the send thread and by fetches, including those from the timer; closeChat
		/// swaps in a new empty list.
		/// </summary>
		public List<ChatMessage> chatMessages = new List<ChatMessage> ();
		public Func<object, EventArgs, object> queryFetch{ get; internal set;}

		//Rutina de refresh.
		private Timer refreshTimer;
		/// <summary>
		/// sendMessage refuses to send until startChat sets this; closeChat clears it.
		/// </summary>
		private bool chatStarted = false;
		/// <summary>
		/// Sent as last_id with each fetch and advanced to the id of each processed message.
		/// closeChat resets it to 0, so the next chat fetches from the start.
		/// </summary>
		private long lastUpdatedID = 0;
		private static NetworkingViewModel instance;


		/// <summary>
		/// Creates the shared instance on the first call and returns that same object afterwards.
		/// </summary>
		public static NetworkingViewModel sharedInstance(){
			if (instance == null) {
				instance = new NetworkingViewModel ();	
			}
			return instance;
		}

		//Networking
		public SUser getUserAt(string id){
			if (id != null) {
				return IXSQLDataAccess.sharedInstance ().getObjectAt<SUser> (id);
			}
			return null;
		}

		/// <summary>
		/// Returns false and leaves myUserRow as it is when no user id is known; when a row is
		/// cached, myUserID must parse as an int for the comparison.
		/// </summary>
		public bool getMyUser(){
			myUserID = IXWSDataAccess.sharedInstance ().userID;
			if (myUserID == null) {
				return false;
			}
			if (myUserRow == null || myUserRow.id != int.Parse(myUserID)) {
				myUserRow = IXSQLDataAccess.sharedInstance ().getObjectAt<SUser> (myUserID);	
			}
			return true;
		}

		/// <summary>
		/// Closes any open chat first, shows the local chat rows at once, then refreshes them after
		/// a background sync; the result is always true.
		/// </summary>
		public bool listChatUsers(){
			if (chatID != null) {
				this.closeChat ();
			}
			this.getMyUser ();
			this.fetchChatRows ();
			this.threadedListChatUsers ();
			return true;
		}


		/// <summary>
		/// Lists users linked to the current event other than the signed-in user, ordered by id;
		/// only id, names and image are selected, so other SUser fields keep their defaults.
		/// </summary>
		public List<SUser> fetchChatUsers(){
			return IXSQLDataAccess.sharedInstance ().getObjects<SUser> (
				"SELECT a.id, a.first_name, a.last_name, a.image_name FROM suser as a LEFT JOIN suserevent as ae ON a.id = ae.user_id WHERE ae.event_id = ? AND a.id != ? ORDER BY a.id ASC",
				new string[]{ IXWSDataAccess.eventID ,IXWSDataAccess.sharedInstance().userID });
		}

		/// <summary>
		/// Adds one "?" per id so the ids are bound as parameters: for three ids placeholders is
		/// "?, ?, ?" and queryParams holds the event id, the own id, then the three ids in order.
		/// </summary>
		public List<SUser> fetchGroupChatUsers(string[] userIDs){
			List<string> queryParams = new List<string>{ IXWSDataAccess.eventID ,IXWSDataAccess.sharedInstance().userID };
			string placeholders = "";
			for (int i = 0; i < userIDs.Length; i++) {
				if (i == userIDs.Length - 1) {
					placeholders = placeholders + "?";
				} else {
					placeholders = placeholders + "?, ";
				}
				queryParams.Add (userIDs [i]);
			}

			return IXSQLDataAccess.sharedInstance ().getObjects<SUser> (
				"SELECT a.id, a.first_name, a.last_name, a.image_name FROM suser as a LEFT JOIN suserevent as ae ON a.id = ae.user_id WHERE ae.event_id = ? AND a.id != ? AND a.id not in ("+placeholders+") ORDER BY a.id ASC",
				queryParams.ToArray ());
		}

		/// <summary>
		/// Fills a new dictionary and assigns it at the end, so chatGroups changes in one step
		/// rather than while it is being filled.
		/// </summary>
		public void fetchChatRows(){
			Dictionary<string,List<SChat>> groups = new Dictionary<string,List<SChat>> ();
			string fetchChatRowsQuery = "SELECT * FROM SChat WHERE event_id = ? AND kind = 3 ORDER BY id ASC";

			var groupConvs = IXSQLDataAccess.sharedInstance ().getObjects<SChat> (fetchChatRowsQuery,
				new string[]{ IXWSDataAccess.eventID } );
			if (groupConvs != null) {
				// An empty result gets one placeholder row that has only a title, so the section
				// still shows a row; the placeholder's id keeps its default.
				if (groupConvs.Count == 0) {
					SChat groupPlaceholder = new SChat ();
					groupPlaceholder.title = "No se ha iniciado ninguna conversación grupal";
					groupConvs.Add (groupPlaceholder);
				}
				groups.Add ("group", groupConvs);
			}

			fetchChatRowsQuery = "SELECT * FROM SChat WHERE event_id = ? AND kind = 1 ORDER BY id ASC";
			var chatConvs = IXSQLDataAccess.sharedInstance ().getObjects<SChat> (fetchChatRowsQuery,
				new string[]{ IXWSDataAccess.eventID } );
			if (chatConvs != null) {
				if (chatConvs.Count == 0) {
					SChat chatPlaceholder = new SChat ();
					chatPlaceholder.title = "No hay conversaciones para mostrar";
					chatConvs.Add (chatPlaceholder);
				}
				groups.Add ("chat", chatConvs);
			}
			chatGroups = null;
			chatGroups = groups;
			// Raised whenever at least one query returned a list, even if that list holds only a
			// placeholder.
			if (chatGroups.Count () > 0) {
				membersQueryFetch(this,EventArgs.Empty);
			}
		}

		/// <summary>
		/// The thread synchronizes chat rows with false as the third argument and then rebuilds
		/// chatGroups, so membersQueryFetch fires on that background thread.
		/// </summary>
		public void threadedListChatUsers(){
			new System.Threading.Thread (new System.Threading.ThreadStart (() => {
				IXWSDataAccess.sharedInstance ().synchronizeEntity (typeof(SChat), "chat", false);
				this.fetchChatRows ();
			})).Start();
		}

		/// <summary>
		/// An out-of-range section returns null rather than throwing; chatGroups must already be
		/// built.
		/// </summary>
		public List<SChat> getChatGroupAtSection(int section){
			if (chatGroups.Keys.Count > section) {
				string groupKey = chatGroups.Keys.ToArray () [section];
				return chatGroups [groupKey];	
			}
			return null;
		}

		/// <summary>
		/// Looks in the local store first and falls back to the server. Any exception, including a
		/// null myUserRow, is logged and returns false.
		/// </summary>
		public bool startChat(string _chatID){
			try{
				this.chatID = _chatID;
				this.chatRow = IXSQLDataAccess.sharedInstance ().getObjectAt<SChat> (chatID);
				if (chatRow == null) {
					chatRow = this.fetchChatRow (_chatID);
				}
				if (chatRow != null) {
					getMyUser ();
					if (chatRow.kind == (int)SChat.kindType.KindGroup) {
						chatFrom = myUserRow.first_name + " a " + chatRow.title;
					} else {
						chatFrom = myUserRow.first_name + " " + myUserRow.last_name;
					}
					// Set before the first fetch, so a send made right after startChat returns is
					// accepted. That first fetch blocks the calling thread until the request
					// finishes.
					this.chatStarted = true;
					this.fetchNewMessages ();
					this.finishChatConnection ();

					return true;
				}
			}catch(Exception e){
				Console.WriteLine(string.Format("Exception occurred(startChat) {0} {1}", e.Message, e.InnerException));
			}
			return false;
		}

		/// <summary>
		/// The lookup after processing uses the chatID field, not _chatID, so the field must
		/// already hold the same id; startChat sets it before calling here.
		/// </summary>
		public SChat fetchChatRow(string _chatID){
			Dictionary<string, object> jsonObject = new Dictionary<string, object> { 
				{ "id", _chatID } 
			};
			string jsonDataString = CTKernel.jsonSerialize (jsonObject);
			Console.WriteLine (jsonDataString);
			var response = IXWSDataAccess.sharedInstance ().postJSONRequest ("api/chat/find", jsonDataString);
			if (response != null) {
				if (response.ContainsKey ("result")) {
					 bool result = (bool) response ["result"];
					if (result != false) {
						SChat.processFromServer (response ["response"]);
						return IXSQLDataAccess.sharedInstance().getObjectAt<SChat>(chatID);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Creates the timer only once; later calls while it exists do nothing. closeChat nulls it,
		/// so the next chat gets a fresh timer.
		/// </summary>
		public void finishChatConnection(){
			if (refreshTimer == null) {
				refreshTimer = new System.Timers.Timer (8000);
				// Elapsed runs on a thread-pool thread every 8000 ms, so fetches and
				// chatQueryFetch also run off the calling thread.
				refreshTimer.Elapsed += (sender, e) => {
					fetchNewMessages ();	
				};
				refreshTimer.Start ();	
			}
		}

		/// <summary>
		/// Stores the new chat through processFromServer, then returns its id from
		/// response["response"]["id"]. A false result, a missing key or any exception returns null.
		/// </summary>
		public string startChatWithUsers(List<SUser> users, string title, string clientID){
			try{
				List<int> userIDs = new List<int>();
				foreach(SUser user in users){
					userIDs.Add(user.id);
				}

				Dictionary<string, object> jsonObject = new Dictionary<string, object> {
					{"users", userIDs},
					{"title",title},
					{"client_id",clientID}
				};
				string jsonDataString = CTKernel.jsonSerialize (jsonObject);
				Console.WriteLine (jsonDataString);
				var response = IXWSDataAccess.sharedInstance ().postJSONRequest ("api/chat/create", jsonDataString);
				if (response != null) {
					if (response.ContainsKey ("result")) {
						bool result = (bool) response ["result"];
						if (result != false) {
							SChat.processFromServer (response ["response"]);
							return (string)response["response"]["id"];
						}
					}
				}  
			}catch(Exception e){
				Console.WriteLine(string.Format("Exception occurred(startChatWithUsers){0} {1}", e.Message, e.InnerException));
			}
			return null;
		}

		/// <summary>
		/// Each member becomes "first last". An empty member array gives an empty list, while no
		/// reply or no "result" key gives null.
		/// </summary>
		public List<string> getChatGroupMembers(string chatID){
			try{
				Dictionary<string, object> jsonObject = new Dictionary<string, object> { 
					{ "id", chatID } 
				};
				string jsonDataString = CTKernel.jsonSerialize (jsonObject);
				var response = IXWSDataAccess.sharedInstance ().postJSONRequest ("api/chat/chat_members", jsonDataString);
				if (response != null) {
					if (response.ContainsKey ("result")) {			
						var results = response ["result"];
						List<string> data = new List<string> ();
						for (int i = 0; i < results.Count; i++) {
							System.Json.JsonObject item = (System.Json.JsonObject)results [i];
							data.Add((string)item["first_name"]+" "+(string)item["last_name"]);
						}
						return data;
					}
				}
			}catch(Exception e){
				Console.WriteLine(string.Format("Exception occurred(getChatGroupMembers){0} {1}", e.Message, e.InnerException));
			}
			return null;
		}

		/// <summary>
		/// Sends the same request as getChatGroupMembers but keeps only first names.
		/// </summary>
		public List<string> getChatGroupMembersName(string chatID){
			try{
				Dictionary<string, object> jsonObject = new Dictionary<string, object> { 
					{ "id", chatID } 
				};
				string jsonDataString = CTKernel.jsonSerialize (jsonObject);
				var response = IXWSDataAccess.sharedInstance ().postJSONRequest ("api/chat/chat_members", jsonDataString);
				if (response != null) {
					if (response.ContainsKey ("result")) {			
						var results = response ["result"];
						List<string> data = new List<string> ();
						for (int i = 0; i < results.Count; i++) {
							System.Json.JsonObject item = (System.Json.JsonObject)results [i];
							data.Add(item["first_name"]);
						}
						return data;
					}
				}
			}catch(Exception e){
				Console.WriteLine(string.Format("Exception occurred(getChatGroupMembers){0} {1}", e.Message, e.InnerException));
			}
			return null;
		}

		/// <summary>
		/// The array has one slot per member, holding each member's id as the reply gives it.
		/// </summary>
		public string[] getUsersID(string chatID){
			try{
				Dictionary<string, object> jsonObject = new Dictionary<string, object> { 
					{ "id", chatID } 
				};
				string jsonDataString = CTKernel.jsonSerialize (jsonObject);
				var response = IXWSDataAccess.sharedInstance ().postJSONRequest ("api/chat/chat_members", jsonDataString);
				if (response != null) {
					if (response.ContainsKey ("result")) {			
						var results = response ["result"];
						string[] data = new string[results.Count];
						for (int i = 0; i < results.Count; i++) {
							System.Json.JsonObject item = (System.Json.JsonObject)results [i];
							data[i] = item["id"];
						}
						return data;
					}
				}
			}catch(Exception e){
				Console.WriteLine(string.Format("Exception occurred(getChatGroupMembers){0} {1}", e.Message, e.InnerException));
			}
			return null;
		}

		/// <summary>
		/// Returns the server's boolean result; a missing or null result, or an exception, gives
		/// false.
		/// </summary>
		public bool addMember(SUser user, string chatID, string clientID){
		  	try{
				Dictionary<string, object> jsonObject = new Dictionary<string, object> { 
					{ "user_id", user.id } ,
					{"chat_id",chatID},
					{ "client_id", clientID }
				};
				string jsonDataString = CTKernel.jsonSerialize (jsonObject);
				var response = IXWSDataAccess.sharedInstance ().postJSONRequest ("api/chat/add_member", jsonDataString);
				if (response != null) {
					if (response.ContainsKey ("result")) {			
						if (response ["result"] != null) {
							return (bool)response ["result"];	
						}
					}
				}
			}catch(Exception e){
				Console.WriteLine(string.Format("Exception occurred adding member", e.Message, e.InnerException));
			}
			return false;
		}

		/// <summary>
		/// Only the chat id is sent. A true result also deletes the chat row locally, so lists
		/// rebuilt afterwards leave it out.
		/// </summary>
		public bool deleteMember(string chatID){
			try{
				Dictionary<string, object> jsonObject = new Dictionary<string, object> { 
					{"chat_id",chatID}
				};
				string jsonDataString = CTKernel.jsonSerialize (jsonObject);
				var response = IXWSDataAccess.sharedInstance ().postJSONRequest ("api/chat/delete_member/", jsonDataString);
				if (response != null) {
					if (response.ContainsKey ("result")) {			
						if (response ["result"] != null) {
							System.Json.JsonValue result = response["result"];
							if ((bool)result) {
								IXSQLDataAccess.sharedInstance().deleteObjectAt<SChat>(chatID);
							}
							return (bool)result;
						}
					}
				}
			}catch(Exception e){
				Console.WriteLine(string.Format("Exception occurred deleting member", e.Message, e.InnerException));
			}
			return false;
		}
		//End Networking

		//Chat
		public void closeChat(){
			// Stops the polling timer before the state below is reset.
			if (refreshTimer != null) 
				refreshTimer.Stop ();
			refreshTimer = null;
			// A new list replaces the old one, so a reference a view still holds keeps the
			// previous chat's messages.
			chatMessages =null;
			chatMessages = new List<ChatMessage>();
			chatStarted = false;
			lastUpdatedID = 0;
			chatID = null;
			this.chatRow = null;
			this.chatFrom = null;
			// Dropping the handler detaches the previous screen; the next chat needs a new handler
			// assigned.
			chatQueryFetch = ((sender, e) => {
			});
		}

		/// <summary>
		/// Returns true once the send thread starts, not when the server accepts the message.
		/// </summary>
		public bool sendMessage(string message){
			if (chatStarted == true && chatID != null) {
				threadedSendMessage (message);
				return true;
			}

			return false;
		}

		/// <summary>
		/// The lambda reads chatID and chatFrom when the thread runs, not when sendMessage was
		/// called.
		/// </summary>
		private void threadedSendMessage(string message){
			new System.Threading.Thread (new System.Threading.ThreadStart (() => {
				Dictionary<string, object> jsonObject = new Dictionary<string, object> { 
					{ "chat_id", chatID } ,
					{"message",message},
					{"chat_from",chatFrom}
				};
				string jsonDataString = CTKernel.jsonSerialize (jsonObject);
				var response = IXWSDataAccess.sharedInstance ().postJSONRequest ("api/chat/send/", jsonDataString);
				if (response != null) {
					if (response.ContainsKey ("result") && (bool)response ["result"]) {
						
						ChatMessage messageRow = new ChatMessage (response ["response"]);
						// The id check stops a message that a poll already added from appearing
						// twice; lastUpdatedID moves only when the message is new.
						if (chatMessages.Where (existing => existing.id == messageRow.id ).Count() == 0) {
							chatMessages.Add (messageRow);
							lastUpdatedID = messageRow.id;
						}
						chatQueryFetch (this,EventArgs.Empty);
					}
				}
			})).Start();
		}

		/// <summary>
		/// A failed reply, or one with a false result, still raises chatQueryFetch, so the view
		/// refreshes with the current list.
		/// </summary>
		public void fetchNewMessages(){
			Dictionary<string, object> jsonObject = new Dictionary<string, object> { 
				{ "chat_id", chatID } ,
				{"last_id",lastUpdatedID}
			};
			string jsonDataString = CTKernel.jsonSerialize (jsonObject);
			var response = IXWSDataAccess.sharedInstance ().postJSONRequest ("api/chat/messages/", jsonDataString);
			if (response != null && response.ContainsKey ("result") && (bool)response ["result"]) {
				processMessages (response ["response"]);
			}else{
				chatQueryFetch (this,EventArgs.Empty);
			}
		}

		/// <summary>
		/// An empty batch skips the loop but still raises chatQueryFetch once.
		/// </summary>
		private void processMessages(System.Json.JsonValue messages){
			if (messages.Count > 0) {
				foreach (var mesg in messages) {
					ChatMessage message = new ChatMessage ((System.Json.JsonValue)mesg);
					// Duplicates are detected by id, so a message already added by the send is not
					// added again, while a repeat of the same text is kept.
					if (chatMessages.Where (existing => existing.id == message.id ).Count() == 0) {
						chatMessages.Add (message);
					}
					// This advances even for duplicates and ends at the last item's id: for a
					// batch with ids 10, 11 and 12 the next fetch sends last_id 12.
					lastUpdatedID = message.id;
				}
			}
			chatQueryFetch (this,EventArgs.Empty);
		}
		//End Chat

		//Group
		public bool updateGroup(Dictionary<string,string> groupData,SChat localChat,string chatID,string title){
			// Only chat_id and title are sent. groupData is applied to localChat only after a true
			// result, so the local row stays unchanged on failure.
			Dictionary<string, object> jsonObject = new Dictionary<string, object> { 
				{ "chat_id", chatID } ,
				{ "title", title}
			};
			string jsonDataString = CTKernel.jsonSerialize (jsonObject);
			var response = IXWSDataAccess.sharedInstance ().postJSONRequest ("api/chat/update_group/", jsonDataString);
			if(response != null){
				if(response.ContainsKey ("result")){
					bool result = (bool) response ["result"];
					if (result == true) {
						localChat.updateFromLocal (groupData);
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The image bytes go in the avatar_image field and the chat id in the URL path. Any
		/// "result" value is stored as that chat's new image name.
		/// </summary>
		public bool uploadGroupImage(byte[] imageData, string chatID){
			Dictionary<string, object> jsonObject = new Dictionary<string, object> ();
			jsonObject.Add ("avatar_image", imageData);
			var response = IXWSDataAccess.sharedInstance ().postImageRequest ("api/chat/upload_group_avatar/chat_id/"+chatID, jsonObject);
			if(response != null){
				if(response.ContainsKey ("result")){
					SChat.updateImageGroupName ((string)response ["result"],chatID);
					return true;
				}
			}
			return false;
		}

		//End Group


		public bool updateNetworkData(){
			// Users, user-event links and chats are synchronized in that order, then chatGroups is
			// rebuilt from the local store; the result is always true.
			IXWSDataAccess.sharedInstance ().synchronizeEntity (typeof(SUser), "user", true);
			IXWSDataAccess.sharedInstance ().synchronizeEntity (typeof(SUserEvent), "user_event", true);
			IXWSDataAccess.sharedInstance ().synchronizeEntity (typeof(SChat), "chat", true);
			this.fetchChatRows ();
			return true;
		}
	}
}
