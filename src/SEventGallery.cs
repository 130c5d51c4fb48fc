/*
 * Applies server gallery rows to the local SEventGallery table. processFromServer picks insert,
 * update or delete from the stored copy and the row's status, and ignores rows that are absent
 * locally with a status other than 1. gallery_name, id and event_id are required keys, while
 * image_name, url and video_url are optional.
 */
using System;
using System.Json;

using SQLite;

namespace Zallabex
{
	public class SEventGallery : SEntity
	{
		[PrimaryKey]
		public int id{ get; set; }
		public string gallery_name{ get; set; }
		public string image_name{ get; set; }
		public string url{ get; set; }
		public string video_url{ get; set; }
		public int event_id{ get; set; }

		public static void processFromServer(JsonValue row)
		{
			try{
				SEventGallery gallery = IXSQLDataAccess.sharedInstance ().getObjectAt<SEventGallery> ((string)row ["id"]);
				int status = int.Parse ((string)row ["status"]);

				if (gallery == null && status == 1) {
					newFromServer (row);
				} else if (gallery != null && status == 1) {
					gallery.updateFromServer (row);
				}else if (gallery != null && status != 1) {
					gallery.deleteFromServer<SEventGallery>(gallery.id.ToString());
				}
			}catch(Exception ex){
				// A malformed row is logged and skipped rather than thrown to the caller.
				Console.WriteLine (string.Format("Exception occurred(processFromServer:SEventGallery) {0} {1}", ex.Message, ex.InnerException));
			}
		}

		public static bool newFromServer(JsonValue row)
		{
			SEventGallery gallery = new SEventGallery ();
			gallery.id = int.Parse ((string)row ["id"]);
			gallery.gallery_name = (string)row ["gallery_name"];

			// Optional fields are copied only when the key exists and its value is non-null;
			// otherwise they stay null in the new row.
			if (row.ContainsKey ("image_name") && row ["image_name"] != null) {
				gallery.image_name = (string)row ["image_name"];
			}

			if (row.ContainsKey ("url") && row ["url"] != null) {
				gallery.url = (string)row ["url"];
			}

			if (row.ContainsKey ("video_url") && row ["video_url"] != null) {
				gallery.video_url = (string)row ["video_url"];
			}
			gallery.event_id = int.Parse ((string)row ["event_id"]);

			return IXSQLDataAccess.sharedInstance ().addNewObject (gallery);
		}

		public bool updateFromServer(JsonValue row)
		{

			int updatesPerformed = 0;
			// gallery_name is required, so a missing key throws and the catch in processFromServer
			// handles it.
			updatesPerformed += updateField (this.gallery_name, (string)row ["gallery_name"], result => this.gallery_name = (string)result);

			// A missing or null optional field keeps the stored value, so the server cannot clear
			// these fields through this path.
			if (row.ContainsKey ("image_name") && row ["image_name"] != null) {
				updatesPerformed += updateField (this.image_name, (string)row ["image_name"], result => this.image_name = (string)result);
			}

			if (row.ContainsKey ("url") && row ["url"] != null) {
				updatesPerformed += updateField (this.url, (string)row ["url"], result => this.url = (string)result);
			}

			if (row.ContainsKey ("video_url") && row ["video_url"] != null) {
				updatesPerformed += updateField (this.video_url, (string)row ["video_url"], result => this.video_url = (string)result);
			}

			// Changed fields are saved in a single write; event_id is never refreshed.
			if (updatesPerformed > 0) {
				IXSQLDataAccess.sharedInstance ().updateObject (this);
			}

			return true;
		}
	}
}
