/*
 * Syncs server gallery image rows into the local SEventGalleryImage table. processFromServer
 * inserts a new status-1 row, updates a stored status-1 row, deletes a stored row with any other
 * status, and ignores the rest. Every field is a required key here: a missing key, or non-numeric
 * id, gallery_id, is_thumbnail or event_id text, throws. That exception is logged and the row
 * skipped.
 */
using System;


using SQLite;
using System.Json;

namespace Zallabex
{
	public class SEventGalleryImage : SEntity
	{
		[PrimaryKey]
		public int id{ get; set; }
		public int gallery_id{ get; set; }
		public string image_name{ get; set; }
		public string description{ get; set; }
		public string video_url{ get; set; }
		public string url{ get; set; }
		public int is_thumbnail{ get; set; }
		public int event_id{ get; set; }

		public static void processFromServer(JsonValue row)
		{
			try{
				SEventGalleryImage image = IXSQLDataAccess.sharedInstance ().getObjectAt<SEventGalleryImage> ((string)row ["id"]);
				int status = int.Parse ((string)row ["status"]);

				if (image == null && status == 1) {
					newFromServer (row);
				} else if (image != null && status == 1) {
					image.updateFromServer (row);
				}else if (image != null && status != 1) {
					image.deleteFromServer<SEventGalleryImage>(image.id.ToString());
				}
			}catch(Exception ex){
				// Errors stop only this row; nothing is rethrown.
				Console.WriteLine (string.Format("Exception occurred(processFromServer:SEventGalleryImage) {0} {1}", ex.Message, ex.InnerException));
			}
		}

		public static bool newFromServer(JsonValue row)
		{
			SEventGalleryImage image = new SEventGalleryImage ();
			image.id = int.Parse ((string)row ["id"]);
			image.gallery_id = int.Parse ((string)row ["gallery_id"]);
			image.image_name = (string)row ["image_name"];
			image.description = (string)row ["description"];
			image.video_url = (string)row ["video_url"];
			image.url = (string)row ["url"];
			// is_thumbnail is kept as an int parsed from the server text.
			image.is_thumbnail = int.Parse ((string)row ["is_thumbnail"]);
			image.event_id = int.Parse ((string)row ["event_id"]);

			return IXSQLDataAccess.sharedInstance ().addNewObject (image);
		}

		public bool updateFromServer(JsonValue row)
		{
			int updatesPerformed = 0;

			// gallery_id and is_thumbnail are parsed to int before updateField compares them with
			// the stored ints. A parse failure partway leaves earlier in-memory changes unsaved,
			// because the write below is never reached.
			updatesPerformed += updateField (this.gallery_id, int.Parse ((string)row ["gallery_id"]), result => this.gallery_id = (int)result);
			updatesPerformed += updateField (this.image_name, (string)row ["image_name"], result => this.image_name = (string)result);
			updatesPerformed += updateField (this.video_url, (string)row ["video_url"], result => this.video_url = (string)result);
			updatesPerformed += updateField (this.url, (string)row ["url"], result => this.url = (string)result);
			updatesPerformed += updateField (this.is_thumbnail, int.Parse ((string)row ["is_thumbnail"]), result => this.is_thumbnail = (int)result);
            updatesPerformed += updateField (this.description, (string)row ["description"], result => this.description = (string)result);

            // A single write covers every changed field; event_id stays as it was inserted.
            if (updatesPerformed > 0) {
				IXSQLDataAccess.sharedInstance ().updateObject (this);
			}


			return true;
		}

	}
}
