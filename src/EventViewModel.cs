/*
 * Reads events from the local store, not limited to the current event, and asks the server to
 * synchronize event rows.
 */
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Linq;

using SQLite;
using System.Json;

namespace Zallabex
{
	public class EventViewModel
	{
		public List<SEvent> eventRows; 
		public EventViewModel ()
		{	
		}

		public SEvent getEventAt(string id){
			if (id == null)
				return null;

			return IXSQLDataAccess.sharedInstance ().getObjectAt<SEvent> (id);
		}


		public bool listEvents(){
			// Events are sorted by start date, earliest first.
			eventRows = IXSQLDataAccess.sharedInstance ().getObjects<SEvent> ("SELECT * FROM SEvent  ORDER BY start_date ASC");
			if(eventRows != null && eventRows.Count > 0){
				return true;
			}
			// When there are no rows, eventRows becomes an empty list, so callers can still
			// iterate it after a false result.
			eventRows = new List<SEvent>();
			return false;
		}

		public List<SEvent> getEvent(){
			// Returns every stored event, unsorted.
			return IXSQLDataAccess.sharedInstance ().getObjects<SEvent> ("select * from SEvent ");
		}

		public bool updateEventData(){
			IXWSDataAccess.sharedInstance().synchronizeEntity( typeof(SEvent), "event", true);
			return true;
		}
	}
}
