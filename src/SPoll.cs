/*
 * Stores server poll rows, with a title, a start and end time, and hidden and kind flags, in the
 * local SPoll table. processFromServer inserts a status-1 row missing locally, updates a stored
 * status-1 row, and deletes a stored row with any other status. Times get a zero offset suffix
 * before CTKernel.timestampFromString parses them. getPollName reads the title back from the
 * store.
 */
using System;


using SQLite;
using System.Json;

namespace Zallabex
{
	public class SPoll : SEntity
	{
		[PrimaryKey]
		public int id{ get; set; }
		public string title{ get; set; }
		public DateTime start_time{ get; set; }
		public DateTime end_time{ get; set; }
		public int hidden{ get; set; }
		public int event_id{ get; set; }
		public int kind_id{ get; set; }

		public static void processFromServer(JsonValue row)
		{
			try{
				SPoll poll = IXSQLDataAccess.sharedInstance ().getObjectAt<SPoll> ((string)row ["id"]);
				int status = int.Parse ((string)row ["status"]);

				if (poll == null && status == 1) {
					newFromServer (row);
				} else if (poll != null && status == 1) {
					poll.updateFromServer (row);
				}else if (poll != null && status != 1) {
					poll.deleteFromServer<SPoll>(poll.id.ToString());
				}
			}catch(Exception ex){
				// A malformed row is logged and skipped.
				Console.WriteLine (string.Format("Exception occurred(processFromServer:SPoll) {0} {1}", ex.Message, ex.InnerException));
			}
		}

		public static bool newFromServer(JsonValue row)
		{
			SPoll poll = new SPoll ();
			poll.id = int.Parse ((string)row ["id"]);
			poll.title = (string)row ["title"];
			// The " +0000" suffix hands CTKernel.timestampFromString a zero-offset time; end_time
			// is handled the same way.
			poll.start_time = CTKernel.timestampFromString(((string)row ["start_time"])+" +0000");
			poll.end_time = CTKernel.timestampFromString(((string)row ["end_time"])+" +0000");
			// hidden and kind_id must be numeric text; otherwise int.Parse throws and the row is
			// dropped by the catch in processFromServer.
			poll.hidden = int.Parse ((string)row ["hidden"]);
			poll.kind_id = int.Parse ((string)row ["kind_id"]);
			poll.event_id = int.Parse ((string)row ["event_id"]);

			return IXSQLDataAccess.sharedInstance ().addNewObject (poll);
		}

		public bool updateFromServer(JsonValue row)
		{
			int updatesPerformed = 0;

			// event_id is not refreshed. The single write below happens only when the summed
			// updateField results are positive.
			updatesPerformed += updateField (this.title, (string)row ["title"], result => this.title = (string)result);
			updatesPerformed += updateField (this.start_time, CTKernel.timestampFromString(((string)row ["start_time"])+" +0000"), result => this.start_time = (DateTime)result);
			updatesPerformed += updateField (this.end_time, CTKernel.timestampFromString(((string)row ["end_time"])+" +0000"), result => this.end_time = (DateTime)result);
			updatesPerformed += updateField (this.hidden, int.Parse ((string)row ["hidden"]), result => this.hidden = (int)result);
			updatesPerformed += updateField (this.kind_id, int.Parse ((string)row ["kind_id"]), result => this.kind_id = (int)result);

			if (updatesPerformed > 0) {
				IXSQLDataAccess.sharedInstance ().updateObject (this);
			}

			return true;
		}

		/// <summary>
		/// Reloads the poll by its id rather than returning this.title, so the result reflects the
		/// stored row. It returns a single space when that row no longer exists.
		/// </summary>
		public string getPollName(){
			SPoll p = IXSQLDataAccess.sharedInstance ().getObjectAt<SPoll> (this.id);
			if (p != null) {
				return p.title;
			} else {
				return " ";
			}
		}
	}

}
