/*
 * Keeps local sponsor rows in step with server JSON, routing each row by status and local presence
 * to insert, update or delete as SEvent does. priority may be absent or null and then becomes 0.
 * event_id is written only on insert, and updates compare seven fields.
 */
using System;


namespace Zallabex
{
	public class SSponsor : SEntity
	{
		[SQLite.PrimaryKey]
		public int id {
			get; set;
		}
		public string sponsor_name{
			get; set;
		}
		public int kind_id{
			get; set;
		}
		public string image_name{
			get; set;
		}
		public string description{
			get; set;
		}
		public string sponsor_url{
			get; set;
		}
		public string kind_name{
			get; set;
		}
		public int priority{
			get; set;
		}
		public int event_id{
			get; set;
		}

		/// <summary>
		/// Status is parsed without a null check. A value int.Parse cannot read throws and is
		/// logged by the catch, leaving the local row unchanged.
		/// </summary>
		public static void processFromServer(System.Json.JsonValue row){
			try{
				SSponsor sponsor = IXSQLDataAccess.sharedInstance ().getObjectAt<SSponsor> ((string)row ["id"]);
				int status = int.Parse ((string)row ["status"]);
				if (sponsor == null && status == 1) {
					SSponsor.newFromServer (row);
				}else if(sponsor != null && status == 1){
					sponsor.updateFromServer (row);
				}else if(sponsor != null && status != 1){
					sponsor.deleteFromServer<SSponsor> (sponsor.id.ToString());
				}
			}catch(Exception e){
				Console.WriteLine(string.Format("Exception occurred(processFromServer:SSponsor) {0} {1}", e.Message, e.InnerException));
			}
		}

		public static bool newFromServer(System.Json.JsonValue row){
			SSponsor sponsor = new SSponsor();

			sponsor.id = int.Parse ((string)row ["id"]);
			sponsor.sponsor_name = (string)row ["sponsor_name"];
			sponsor.kind_id = int.Parse ((string)row ["kind_id"]);
			sponsor.image_name = (string)row ["image_name"];
			sponsor.description = (string)row ["description"];
			sponsor.sponsor_url = (string)row ["sponsor_url"];
			sponsor.kind_name = (string)row ["kind_name"];

			// A missing key and a null value both give priority 0; any other value must parse as
			// an int.
			if (!row.ContainsKey ("priority") || row ["priority"] == null) {
				sponsor.priority = 0;
			} else {
				sponsor.priority = int.Parse ((string)row ["priority"]);
			}

			sponsor.event_id = int.Parse ((string)row ["event_id"]);

			return IXSQLDataAccess.sharedInstance ().addNewObject (sponsor);
		}

		/// <summary>
		/// id and event_id are not compared, so only sponsor_name, kind_id, image_name,
		/// sponsor_url, description, kind_name and priority can change an existing row.
		/// </summary>
		public bool updateFromServer(System.Json.JsonValue row){
			int updatesPerformed = 0;

			updatesPerformed += this.updateField(this.sponsor_name,(string) row["sponsor_name"],(object result) => this.sponsor_name = (string) result);
			updatesPerformed += this.updateField(this.kind_id,int.Parse((string) row["kind_id"]),(object result) => this.kind_id = (int) result);
			updatesPerformed += this.updateField(this.image_name,(string) row["image_name"],(object result) => this.image_name = (string) result);
			updatesPerformed += this.updateField(this.sponsor_url,(string) row["sponsor_url"],(object result) => this.sponsor_url = (string) result);
			updatesPerformed += this.updateField(this.description,(string) row["description"],(object result) => this.description = (string) result);
			updatesPerformed += this.updateField(this.kind_name,(string) row["kind_name"],(object result) => this.kind_name = (string) result);
			// Uses the same fallback as newFromServer, so a priority that later disappears from
			// the JSON resets the stored value to 0.
			updatesPerformed += this.updateField(this.priority,!row.ContainsKey("priority") || row["priority"] == null ? 0 : int.Parse((string) row["priority"]),(object result) => this.priority = (int) result);

			if (updatesPerformed > 0) {
				IXSQLDataAccess.sharedInstance ().updateObject (this);
			}
			return true;
		}
	}
}
