using System;
using SQLite;

namespace Zallabex
{
	/// <summary>
	/// A chat message, built either locally or from a server JSON row.
	/// </summary>
	public class ChatMessage
	{
		[PrimaryKey]
		public long id {get;set;}
		public string message {get;set;} = null; // Message body
		public string imageName {get;set;} = null; // Message image name
		public string userName {get;set;} = null;
		public string userID {get;set;} = null; // userid of the user sending message
		public DateTime timestamp {get;set;}  // timestamp of message
		public int status {get;set;} = 0; // status of message
		private SUser user = null; // Info about the user who sent the message

		public ChatMessage ()
		{
		}

		public ChatMessage (string message, string userID)
		{
			this.message = message;
			this.userID = userID;
		}

		/// <summary>
		/// last_update is read as UTC by adding " +0000". Any missing field makes its cast throw.
		/// </summary>
		public ChatMessage (System.Json.JsonValue messageRow){
			this.message = (string) messageRow ["message"];
			this.userID = (string) messageRow ["user_id"];				
			this.imageName = (string) messageRow ["image_name"];
			this.timestamp = CTKernel.timestampFromString ((string) messageRow["last_update"]+" +0000");
			this.id = (long) messageRow ["id"];
		}

		/// <summary>
		/// Looks up the sender in the local store once and caches the result. It returns null if
		/// the user is not synced.
		/// </summary>
		public SUser userRow(){
			if (user == null) {
				user = IXSQLDataAccess.sharedInstance().getObjectAt<SUser>(this.userID);
			}
			return user;
		}

	}
}
