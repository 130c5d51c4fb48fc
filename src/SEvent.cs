/*
 * Maps an event from server JSON onto a local SQLite row keyed by id. processFromServer chooses
 * insert, update or delete from the row's status and whether a local copy exists. newFromServer
 * copies every column, and updateFromServer compares each column through SEntity's updateField and
 * saves only when something changed. Server timestamps are parsed with " +0000" appended, so they
 * carry a zero UTC offset.
 */
using System;


namespace Zallabex
{
	public class SEvent : SEntity
	{
		/// <summary>
		/// getObjectAt looks rows up by this key, passed as a string.
		/// </summary>
		[SQLite.PrimaryKey]
		public int id {
			get; set;
		}
		public DateTime start_date{
			get; set;
		}
		public DateTime end_date{
			get; set;
		}
		public string name{
			get; set;
		}
		public string description{
			get; set;
		}
		public string event_image_name{
			get; set;
		}
		public string about_us_image_name{
			get; set;
		}
		public string web_page_url{
			get; set;
		}
		public string contact_facebook{
			get; set;
		}
		public string contact_twitter{
			get; set;
		}
		public string contact_youtube{
			get; set;
		}
		public string contact_linkedin{
			get; set;
		}
		public string place_name{
			get; set;
		}
		public string place_description{
			get; set;
		}
		public string place_image_name{
			get; set;
		}
		public string place_url{
			get; set;
		}
		public string hex_color{
			get; set;
		}
		public string map_image_name
		{
			get; set;
		}
		public string ad_image_name
		{
			get; set;
		}

		/// <summary>
		/// Status 1 inserts the row when there is no local copy and updates it when there is. Any
		/// other status deletes an existing copy and does nothing when there is none. Exceptions,
		/// for instance from a non-numeric id or status, are logged here and not passed to the
		/// caller.
		/// </summary>
		public static void processFromServer(System.Json.JsonValue row){
			try{
				SEvent eventRow = IXSQLDataAccess.sharedInstance ().getObjectAt<SEvent> ((string)row ["id"]);
				// A null status skips the row without any local change.
				if (row ["status"] != null) {
					int status = int.Parse ((string)row ["status"]);
					if (eventRow == null && status == 1) {
							SEvent.newFromServer (row);
					}else if(eventRow != null && status == 1){
						eventRow.updateFromServer (row);
					}else if(eventRow != null && status != 1){
						eventRow.deleteFromServer<SEvent> (eventRow.id.ToString());
					}

				}
			}catch(Exception e){
				Console.WriteLine(string.Format("Exception occurred(processFromServer:SEvent) {0} {1}", e.Message, e.InnerException));
			}
		}

		/// <summary>
		/// The id must be a numeric string, since int.Parse throws otherwise. The return value is
		/// whatever addNewObject reports.
		/// </summary>
		public static bool newFromServer(System.Json.JsonValue row){
			SEvent eventRow = new SEvent();
			eventRow.id = int.Parse ((string)row ["id"]);
			// Appending " +0000" makes the stored time the server's text read at a zero offset.
			eventRow.start_date = CTKernel.timestampFromString ((string) row["start_date"]+" +0000");
			eventRow.end_date = CTKernel.timestampFromString ((string) row["end_date"]+" +0000");
			eventRow.name = (string)row ["name"];
			eventRow.description = (string)row ["description"];
			eventRow.event_image_name = (string)row ["event_image_name"];
			eventRow.about_us_image_name = (string)row ["about_us_image_name"];
			eventRow.web_page_url = (string)row ["web_page_url"];
			eventRow.contact_facebook = (string)row ["contact_facebook"];
			eventRow.contact_twitter = (string)row ["contact_twitter"];
			eventRow.contact_youtube = (string)row ["contact_youtube"];
			eventRow.contact_linkedin = (string)row ["contact_linkedin"];
			eventRow.place_name = (string)row ["place_name"];
			eventRow.place_description = (string)row ["place_description"];
			eventRow.place_image_name = (string)row ["place_image_name"];
			eventRow.place_url = (string)row ["place_url"];
			eventRow.hex_color = (string)row["hex_color"];
			eventRow.map_image_name = (string)row ["map_image_name"];
			eventRow.ad_image_name = (string)row ["ad_image_name"];

			return IXSQLDataAccess.sharedInstance ().addNewObject (eventRow);
		}

		/// <summary>
		/// Each updateField call gets the current value, the server value and a setter, and their
		/// returned values are summed; id is never compared. The method returns true whether or not
		/// anything changed.
		/// </summary>
		public bool updateFromServer(System.Json.JsonValue row){
			int updatesPerformed = 0;

			updatesPerformed += this.updateField(this.start_date,CTKernel.timestampFromString ((string) row["start_date"]+" +0000"),(object result) => this.start_date = (DateTime) result);
			updatesPerformed += this.updateField(this.end_date,CTKernel.timestampFromString ((string) row["end_date"]+" +0000"),(object result) => this.end_date = (DateTime) result);
			updatesPerformed += this.updateField(this.name,(string) row["name"],(object result) => this.name = (string) result);
			updatesPerformed += this.updateField(this.description,(string) row["description"],(object result) => this.description = (string) result);
			updatesPerformed += this.updateField(this.event_image_name,(string) row["event_image_name"],(object result) => this.event_image_name = (string) result);
			updatesPerformed += this.updateField(this.about_us_image_name,(string) row["about_us_image_name"],(object result) => this.about_us_image_name = (string) result);
			updatesPerformed += this.updateField(this.web_page_url,(string) row["web_page_url"],(object result) => this.web_page_url = (string) result);
			updatesPerformed += this.updateField(this.contact_facebook,(string) row["contact_facebook"],(object result) => this.contact_facebook = (string) result);
			updatesPerformed += this.updateField(this.contact_twitter,(string) row["contact_twitter"],(object result) => this.contact_twitter = (string) result);
			updatesPerformed += this.updateField(this.contact_youtube,(string) row["contact_youtube"],(object result) => this.contact_youtube = (string) result);
			updatesPerformed += this.updateField(this.contact_linkedin,(string) row["contact_linkedin"],(object result) => this.contact_linkedin = (string) result);
			updatesPerformed += this.updateField(this.place_name,(string) row["place_name"],(object result) => this.place_name = (string) result);
			updatesPerformed += this.updateField(this.place_description,(string) row["place_description"],(object result) => this.place_description = (string) result);
			updatesPerformed += this.updateField(this.place_image_name,(string) row["place_image_name"],(object result) => this.place_image_name = (string) result);
			updatesPerformed += this.updateField(this.place_url,(string) row["place_url"],(object result) => this.place_url = (string) result);
			updatesPerformed += this.updateField(this.hex_color,(string) row["hex_color"],(object result) => this.hex_color = (string) result);
			updatesPerformed += this.updateField(this.map_image_name,(string) row["map_image_name"],(object result) => this.map_image_name = (string) result);
			updatesPerformed += this.updateField(this.ad_image_name,(string) row["ad_image_name"],(object result) => this.ad_image_name = (string) result);

			// One save covers all changed fields; when the sum is zero, nothing is written.
			if (updatesPerformed > 0) {
				IXSQLDataAccess.sharedInstance ().updateObject (this);
			}
			return true;
		}
	}
}
