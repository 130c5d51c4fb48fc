/*
 * Reads event tiers from the local store: one by id, all tiers of the current event, or those
 * active at a given date.
 */
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Linq;

using SQLite;
using System.Json;

namespace Zallabex
{
	public class EventTierViewModel
	{

		public Dictionary<string, List< SEventTier>> tierGroups;

		public EventTierViewModel()
		{
		}

		public SEventTier getEventTierAt(string id){
			if (id == null)
				return null;

			return IXSQLDataAccess.sharedInstance ().getObjectAt<SEventTier> (id);
		}

		public  List<SEventTier> getAllTiers(){

			return IXSQLDataAccess.sharedInstance ().getObjects<SEventTier> ("select * from SEventTier WHERE event_id = ?", new string[] {IXWSDataAccess.eventID});
		}

		public  List<SEventTier> getCurrentTier(string date){

			// Both bounds are strict, so a tier whose start_date or end_date equals date is left
			// out. Overlapping tiers may all be returned, and the list can be empty.
			return IXSQLDataAccess.sharedInstance ().getObjects<SEventTier> ("select * from SEventTier WHERE event_id = ? AND start_date < ? AND end_date > ?", new string[] { IXWSDataAccess.eventID, date,date});

		}

	}
}
