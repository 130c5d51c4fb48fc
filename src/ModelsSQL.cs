/*
 * Maps server JSON rows onto local SQLite tables for sectors, conferences, conference kinds and
 * chats, and also declares a table of integer version counters. Each entity's static
 * processFromServer looks up the row's id locally. Depending on the row's status, it then inserts
 * the row through newFromServer, refreshes it through updateFromServer, or deletes it through the
 * shared SEntity.deleteFromServer. Updates go field by field through SEntity.updateField, which
 * counts changes so the database write happens only when something differed. All storage goes
 * through the shared IXSQLDataAccess instance, and conferences also read their speakers and kinds
 * from it through joins.
 */
using System;
using System.Collections.Generic;
using SQLite;
using Android.Graphics;
using System.Json;
using FFImageLoading;
using FFImageLoading.Work;
using FFImageLoading.Transformations;

namespace Zallabex
{
	/// <summary>
	/// A table row with an auto-increment key and one integer column named after each entity table.
	/// No method in this file reads or writes these columns.
	/// </summary>
	public class SControl
	{
		[PrimaryKey, AutoIncrement]
		public int ID { get; set; }
		public int version { get; set; }
		public int schema_version { get; set; }
		public int chat_version { get; set; }
		public int conference_version { get; set; }
		public int conference_kind_version { get; set; }
		public int sector_version { get; set; }
		public int speaker_version { get; set; }
		public int user_version { get; set; }
		public int user_event_version { get; set; }
		public int event_version { get; set; }
		public int sponsor_version { get; set; }
		public int poll_version { get; set; }
		public int poll_question_version { get; set; }
		public int event_tier_version { get; set; }
		public int payment_method_version { get; set; }
		public int event_gallery_version { get; set; }
		public int event_gallery_image_version { get; set; }
		public int blog_version { get; set; }
		public int speaker_conference_version { get; set; }
		public int media_version { get; set; }
	}

	public class SSector : SEntity
	{
		/// <summary>
		/// The id comes from the server row, so this key is assigned by the server, not
		/// auto-incremented.
		/// </summary>
		[PrimaryKey]
		public int id { get; set; }
		public String name { get; set; }
		public int event_id { get; set; }

		/// <summary>
		/// Status 1 means the row should exist: it is inserted when no local row is found,
		/// otherwise updated. Any other status deletes an existing row, and a row that is neither
		/// stored nor active is ignored. Errors such as a missing or non-numeric status key are
		/// caught and logged, so a bad row only ends this call.
		/// </summary>
		public static new void processFromServer(JsonValue row)
		{
			try
			{
				// The id is read as a string for the keyed lookup, and a null result is treated as
				// no local row.
				SSector sector = IXSQLDataAccess.sharedInstance().getObjectAt<SSector>((String)row["id"]);
				int status = int.Parse(row["status"]);
				if (sector == null && status == 1){
					SSector.newFromServer(row);
				} else if (sector!=null && status == 1){
					sector.updateFromServer(row);
				} else if (sector!=null && status != 1){
					sector.deleteFromServer<SSector>(sector.id.ToString());
				}	
			}
			catch (Exception ex)
			{
				System.Console.WriteLine(String.Format("Exception occurred(processFromServer:SSector) {0} {1}", ex.Message, ex.InnerException));
			}
		}

		public static Boolean newFromServer(JsonValue row)
		{
			SSector sector = new SSector();
			// The id and event_id are required; int.Parse throws when they are missing or not
			// numeric, and processFromServer's handler catches the exception.
			sector.id = int.Parse(row["id"]);
			sector.name = row["name"];
			sector.event_id = int.Parse(row["event_id"]);
			return IXSQLDataAccess.sharedInstance().addNewObject(sector);
		}

		public Boolean updateFromServer(JsonValue row)
		{
			int updateCount = 0;
			// Only the name is refreshed; event_id keeps the value from the first insert.
			updateCount += updateField(this.name, (String)row["name"], (result)=>{ this.name = (String)result;});
			// Skipping the write when nothing changed avoids a database update for every unchanged
			// row the server sends again.
			if (updateCount > 0)
			{
				IXSQLDataAccess.sharedInstance().updateObject(this);
			}
			// Returns true whether or not a write happened.
			return true;
		}
	}

	public class SConference : SEntity
	{
		/// <summary>
		/// Conference row. no_review and review_submitted are 0/1 flags that the review list
		/// queries filter on.
		/// </summary>
		[PrimaryKey]
		public int id { get; set; }
		public int speaker_id { get; set; }
		public int kind_id { get; set; }
		public int no_review { get; set; }
		public String title { get; set; }
		public DateTime start_time { get; set; }
		public DateTime end_time { get; set; }
		public String place { get; set; }
		public String summary { get; set; }
		public String image_name { get; set; }
		public int asked_question { get; set; }
		public int review_submitted { get; set; }
		public int event_id { get; set; }

		/// <summary>
		/// Uses the same status dispatch as SSector: 1 inserts or updates, any other status deletes
		/// an existing row, and errors are only logged.
		/// </summary>
		public static new void processFromServer(JsonValue row)
		{
			try{
				SConference conference = IXSQLDataAccess.sharedInstance().getObjectAt<SConference>((String)row["id"]);
				int status = int.Parse(row["status"]);
				if (conference == null && status == 1){
					SConference.newFromServer(row);
				} else if (conference!=null && status == 1){
					conference.updateFromServer(row);
				} else if (conference!=null && status != 1){
					conference.deleteFromServer<SConference>(conference.id.ToString());
				}	
			}
			catch (Exception ex)
			{
				System.Console.WriteLine(String.Format("Exception occurred(processFromServer:SConference) {0} {1}", ex.Message, ex.InnerException));
			}
		}

		public static Boolean newFromServer(JsonValue row)
		{
			SConference conference = new SConference();
			conference.id = int.Parse(row["id"]);
			// speaker_id, kind_id, image_name and event_id are optional. Each is set only when its
			// key exists and is not JSON null; otherwise it keeps its default of 0 or null.
			if (row.ContainsKey("speaker_id") && row["speaker_id"]!=null) conference.speaker_id = int.Parse(row["speaker_id"]);
			if (row.ContainsKey("kind_id") && row["kind_id"]!=null) conference.kind_id = int.Parse(row["kind_id"]);
			conference.no_review = int.Parse(row["no_review"]);
			conference.title = row["title"];
			conference.place = row["place"];
			conference.summary = row["summary"];
			if (row.ContainsKey("image_name") && row["image_name"]!=null) conference.image_name = row["image_name"];
			// The server's time text gets " +0000" appended before parsing, so the parser always
			// sees an explicit zero offset.
			conference.start_time = CTKernel.timestampFromString(row["start_time"]+" +0000");
			conference.end_time = CTKernel.timestampFromString(row["end_time"]+" +0000");
			if (row.ContainsKey("event_id") && row["event_id"]!=null) conference.event_id = int.Parse(row["event_id"]);
			return IXSQLDataAccess.sharedInstance().addNewObject(conference);
		}

		public Boolean updateFromServer(JsonValue row)
		{
			int updateCount = 0;
			// Refreshes the same fields as the insert except id and event_id. An optional key that
			// is missing leaves the stored value as it is, rather than clearing it.
			if (row.ContainsKey("speaker_id") && row["speaker_id"]!=null) updateCount += updateField(this.speaker_id, int.Parse(row["speaker_id"]), (result)=>{ this.speaker_id = (int)result;});
			if (row.ContainsKey("kind_id") && row["kind_id"]!=null) updateCount += updateField(this.kind_id, int.Parse(row["kind_id"]), (result)=>{ this.kind_id = (int)result;});
			updateCount += updateField(this.no_review, int.Parse(row["no_review"]), (result)=>{ this.no_review = (int)result;});
			updateCount += updateField(this.title, (String)row["title"], (result)=>{ this.title = (String)result;});
			updateCount += updateField(this.place, (String)row["place"], (result)=>{ this.place = (String)result;});
			updateCount += updateField(this.summary, (String)row["summary"], (result)=>{ this.summary = (String)result;});
			if (row.ContainsKey("image_name") && row["image_name"]!=null) updateCount += updateField(this.image_name, (String)row["image_name"], (result)=>{ this.image_name = (String)result;});
			// Times are compared as DateTime values after the same " +0000" parsing, so an
			// unchanged time does not count as a change.
			updateCount += updateField(this.start_time, CTKernel.timestampFromString(row["start_time"]+" +0000"), (result)=>{ this.start_time = (DateTime)result;});
			updateCount += updateField(this.end_time, CTKernel.timestampFromString(row["end_time"]+" +0000"), (result)=>{ this.end_time = (DateTime)result;});
			if (updateCount > 0)
			{
				IXSQLDataAccess.sharedInstance().updateObject(this);
			}
			return true;
		}

		public String getKindName()
		{
			// Looks up the kind by kind_id. When no kind row matches, the method returns a single
			// space.
			SConferenceKind conferenceKind = IXSQLDataAccess.sharedInstance().getObjectAt<SConferenceKind>(this.kind_id);
			if (conferenceKind != null){
				return conferenceKind.name;
			}
			return " ";
		}

		public String getSpeakerTitle()
		{
			// Counts the speakers linked through SSpeakerConference: one gives "Ponencia", two or
			// more give "Panel", and none gives a single space. Only the name column is selected,
			// because only the count is used.
			List<SSpeaker> speakers = IXSQLDataAccess.sharedInstance().getObjects<SSpeaker>("SELECT SSpeaker.name FROM SSpeaker LEFT JOIN SSpeakerConference on SSpeaker.id = SSpeakerConference.speaker_id Where SSpeakerConference.conference_id = ? ", id);
			if (speakers.Count == 1){
				return "Ponencia";
			} else if (speakers.Count > 1) {
				return "Panel";
			}
			return " ";
		}

		public String getConferenceKind()
		{
			// The join yields this conference's kind. The first row's name is returned, or an
			// empty string when there is none, unlike getKindName's single space.
			List<SConferenceKind> kinds = IXSQLDataAccess.sharedInstance().getObjects<SConferenceKind>("SELECT * FROM SConferenceKind JOIN SConference ON SConference.kind_id = SConferenceKind.id WHERE SConference.id= ? ", id);
			if (kinds.Count > 0){
				return kinds[0].name;
			}
			return "";  
		}	

		public List<SSpeaker> getSpeakers()
		{
			// Speakers come through the link table, so the conference's own speaker_id is not
			// consulted here.
			return IXSQLDataAccess.sharedInstance().getObjects<SSpeaker>("SELECT SSpeaker.* FROM SSpeaker LEFT JOIN SSpeakerConference on SSpeaker.id = SSpeakerConference.speaker_id Where SSpeakerConference.conference_id = ? ", this.id);
		}
	}

	public class SConferenceKind : SEntity
	{
		[PrimaryKey]
		public int id { get; set; }
		public String name { get; set; }
		public int event_id { get; set; }

		public static new void processFromServer(JsonValue row)
		{
			try{
				SConferenceKind conferenceKind = IXSQLDataAccess.sharedInstance().getObjectAt<SConferenceKind>((String)row["id"]);
				int status = int.Parse(row["status"]);
				if (conferenceKind == null && status == 1){
					SConferenceKind.newFromServer(row);
				} else if (conferenceKind!=null && status == 1){
					conferenceKind.updateFromServer(row);
				} else if (conferenceKind!=null && status != 1){
					conferenceKind.deleteFromServer<SConferenceKind>(conferenceKind.id.ToString());
				}	
			}
			catch (Exception ex)
			{
				System.Console.WriteLine(String.Format("Exception occurred(processFromServer:SConferenceKind) {0} {1}", ex.Message, ex.InnerException));
			}
		}

		public static Boolean newFromServer(JsonValue row)
		{
			SConferenceKind conferenceKind = new SConferenceKind();
			conferenceKind.id = int.Parse(row["id"]);
			// The server sends the kind's name under "kind_name", both here and in
			// updateFromServer.
			conferenceKind.name = row["kind_name"];
			conferenceKind.event_id = int.Parse(row["event_id"]);
			return IXSQLDataAccess.sharedInstance().addNewObject(conferenceKind);
		}

		public Boolean updateFromServer(JsonValue row)
		{
			int updateCount = 0;
			updateCount += updateField(this.name, (String)row["kind_name"], (result)=>{ this.name = (String)result;});
			if (updateCount > 0)
			{
				IXSQLDataAccess.sharedInstance().updateObject(this);
			}
			return true;
		}
	}

	public class SChat : SEntity
	{
		[PrimaryKey]	
		public int id { get; set; }
		public String title { get; set; }
		public String image_name { get; set; }
		/// <summary>
		/// kind is stored as a plain int. kindType names its values, and a cast is needed to
		/// compare the two.
		/// </summary>
		public int kind { get; set; }
		/// <summary>
		/// 1 marks a one-to-one chat and 3 marks a group.
		/// </summary>
		public enum kindType { KindChat = 1, KindGroup = 3 }
		public String description { get; set; }
		public String position { get; set; }
		public int event_id { get; set; }
		public Boolean authorized { get; set; }
		public DateTime lastMessage { get; set; }


		public static new void processFromServer(JsonValue row)
		{
			try{
				SChat chat = IXSQLDataAccess.sharedInstance().getObjectAt<SChat>((String)row["id"]);
				int status = int.Parse(row["status"]);
				if (chat == null && status == 1){
					SChat.newFromServer(row);
				} else if (chat!=null && status == 1){
					chat.updateFromServer(row);
				} else if (chat!=null && status != 1){
					chat.deleteFromServer<SChat>(chat.id.ToString());
				}	
			}
			catch (Exception ex)
			{
				System.Console.WriteLine(String.Format("Exception occurred(processFromServer:SChat) {0} {1}", ex.Message, ex.InnerException));
			}
		}

		public static Boolean newFromServer(JsonValue row)
		{
			// id, kind and event_id are required. The text fields are copied only when their key
			// is present, so a missing key leaves the field null.
			SChat chat = new SChat();
			chat.id = int.Parse(row["id"]);
			chat.kind = int.Parse(row["kind"]);
			chat.event_id = int.Parse(row["event_id"]);
			if (row.ContainsKey("description")) chat.description = row["description"];
			if (row.ContainsKey("position")) chat.position = row["position"];
			if (row.ContainsKey("image_name")) chat.image_name = row["image_name"];
			if (row.ContainsKey("title")) chat.title = row["title"];
			return IXSQLDataAccess.sharedInstance().addNewObject(chat);
		}

		/// <summary>
		/// title and the other text fields change only when their key is present.
		/// </summary>
		public Boolean updateFromServer(JsonValue row)
		{
			int updateCount = 0;
			// kind is required on every server update. A missing key throws before any field
			// changes, and the exception is logged by processFromServer.
			updateCount += updateField(this.kind, int.Parse(row["kind"]), (result)=>{ this.kind = (int)result;});
			if (row.ContainsKey("title")) updateCount += updateField(this.title, (String)row["title"], (result)=>{ this.title = (String)result;});
			if (row.ContainsKey("description")) updateCount += updateField(this.description, (String)row["description"], (result)=>{ this.description = (String)result;});
			if (row.ContainsKey("position")) updateCount += updateField(this.position, (String)row["position"], (result)=>{ this.position = (String)result;});
			if (row.ContainsKey("image_name")) updateCount += updateField(this.image_name, (String)row["image_name"], (result)=>{ this.image_name = (String)result;});
			if (updateCount > 0)
			{
				IXSQLDataAccess.sharedInstance().updateObject(this);
			}
			return true;
		}

		/// <summary>
		/// Applies edits made on the device from string pairs. Every key is optional, and kind is
		/// parsed from text, for example "3" becomes 3.
		/// </summary>
		public Boolean updateFromLocal(Dictionary<String, String> row)
		{
			int updateCount = 0;
			if (row.ContainsKey("title")) updateCount += updateField(this.title, row["title"], (result)=>{ this.title = (String)result;});
			if (row.ContainsKey("image_name")) updateCount += updateField(this.image_name, row["image_name"], (result)=>{ this.image_name = (String)result;});
			if (row.ContainsKey("kind")) updateCount += updateField(this.kind, int.Parse(row["kind"]), (result)=>{ this.kind = (int)result;});
			if (row.ContainsKey("description")) updateCount += updateField(this.description, row["description"], (result)=>{ this.description = (String)result;});
			if (row.ContainsKey("position")) updateCount += updateField(this.position, row["position"], (result)=>{ this.position = (String)result;});
			if (updateCount > 0)
			{
				IXSQLDataAccess.sharedInstance().updateObject(this);
			}
			return true;
		}

		/// <summary>
		/// Fetches the chat through IXWSDataAccess.getCurrentChat rather than the SQL store. It
		/// then sets the new image name and writes without comparing, so the write happens even
		/// when the name is unchanged.
		/// </summary>
		public static void updateImageGroupName(String image_name, String chatID)
		{
			SChat chat = IXWSDataAccess.sharedInstance().getCurrentChat(chatID);
			chat.image_name = image_name;
			IXSQLDataAccess.sharedInstance().updateObject(chat);
		}
	}

	/// <summary>
	/// Base class for synced entities; it supplies change counting and delete by id.
	/// </summary>
	public class SEntity 
	{
		/// <summary>
		/// Compares with Object.Equals, so boxed ints and DateTimes compare by value and two nulls
		/// count as equal. Example: original "Room A" and value "Room B" calls setValue("Room B")
		/// and returns 1; equal values return 0 and leave the field alone. The setter is a lambda,
		/// so one method serves fields of any type.
		/// </summary>
		public int updateField(object original, object value, Action<object> setValue)
		{
			if (!Object.Equals(original, value))
			{
				setValue(value);
				return 1;
			}
			else
			{
				return 0;
			}
		}
		/// <summary>
		/// Deletes by string id through the data access layer. T needs a parameterless constructor
		/// to satisfy that generic call.
		/// </summary>
		public Boolean deleteFromServer<T>(String id) where T : new()
		{
			return IXSQLDataAccess.sharedInstance().deleteObjectAt<T>(id);
		}
	}
}
