/*
 * Mirrors user-to-event links from the server with insert and delete only. A status-1 row missing
 * locally is inserted, and a stored row whose status is not 1 is deleted. Any other combination,
 * including a stored row with status 1, is left as it is. Non-numeric id, user_id or event_id text
 * throws, and that exception is logged and the row skipped.
 */
using System;


using SQLite;
using System.Json;

namespace Zallabex
{
	public class SUserEvent : SEntity
	{
		[PrimaryKey]
		public int id { get; set; }
		public int user_id { get; set; }
		public int event_id { get; set; }

		public static void processFromServer(JsonValue row)
		{
			try
			{
				string id = (string)row["id"];
				SUserEvent userEvent = IXSQLDataAccess.sharedInstance().getObjectAt<SUserEvent>(id);
				int status = int.Parse((string)row["status"]);

				if (userEvent == null && status == 1)
				{
					newFromServer(row);
				}
				else if (userEvent != null && status != 1)
				{
					userEvent.deleteFromServer<SUserEvent>(userEvent.id.ToString());
				}
			}
			catch (Exception ex)
			{
				// Logs the failure and drops this row without rethrowing.
				Console.WriteLine(string.Format("Exception occurred(processFromServer:SUserEvent) {0} {1}", ex.Message, ex.InnerException));
			}
		}

		public static bool newFromServer(JsonValue row)
		{
			SUserEvent userEvent = new SUserEvent();
			
			userEvent.id = int.Parse((string)row["id"]);
			userEvent.user_id = int.Parse((string)row["user_id"]);
			userEvent.event_id = int.Parse((string)row["event_id"]);

			return IXSQLDataAccess.sharedInstance().addNewObject(userEvent);
		}
	}
}
