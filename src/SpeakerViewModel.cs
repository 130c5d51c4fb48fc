/*
 * Lists the current event's speakers from the local database and groups them by the first letter
 * of their name for a sectioned list. speakerGroups holds the groups between a call to
 * listSpeakersAtSector and later calls to getGroupAtSection. The class also reads sectors and asks
 * the web access layer to resync speakers.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Zallabex
{
	public class SpeakerViewModel
	{
		public Dictionary<String, List<SSpeaker>> speakerGroups;
		public SpeakerViewModel()
		{
		}
		public SSpeaker getSpeakerAt(String id)
		{
			if (id != null)
			{
				return IXSQLDataAccess.sharedInstance().getObjectAt<SSpeaker>(id);
			}
			else
			{
				return null;
			}
		}

		public Boolean listSpeakersAtSector(int sector)
		{
			speakerGroups = null;
			speakerGroups = new Dictionary<string, List<SSpeaker>>();
			var queryParams = new String[]{IXWSDataAccess.eventID};
			List<SSpeaker> speakerRows;

			// A negative sector lists all non-hidden speakers. Otherwise only that sector's
			// speakers are listed, hidden ones included, and both lists are sorted by name.
			if (sector < 0)
			{
				speakerRows = IXSQLDataAccess.sharedInstance().getObjects<SSpeaker>("SELECT * FROM SSpeaker WHERE hidden = 0 AND event_id = ? ORDER BY name ASC", queryParams);
			}
			else
			{
				speakerRows = IXSQLDataAccess.sharedInstance().getObjects<SSpeaker>("SELECT * FROM SSpeaker WHERE sector_id = ? " +
				                                                                    "AND event_id = ? ORDER BY name ASC", new[]{((sector).ToString()), IXWSDataAccess.eventID});	
			}

			if (speakerRows != null)
			{
				foreach (SSpeaker row in speakerRows)
				{
					// A name needs at least two characters to be grouped, so a one-letter name is
					// left out. Initials are case-sensitive, so "a" and "A" form separate groups.
					if ((row).name.Length > 1){
						var initial = row.name.Substring(0, 1);

						List<SSpeaker> speakerList;
						if (speakerGroups.ContainsKey(initial))
						{
							speakerList = speakerGroups[initial];
						}
						else
						{
							speakerList = new List<SSpeaker>();
							speakerGroups.Add(initial, speakerList);
						}
						speakerList.Add(row);
					}

				}
				return true;
			}

			return false;
		}

		public List<SSpeaker> getGroupAtSection(int section){
			// section indexes the keys in the dictionary's enumeration order, and an index outside
			// the number of groups throws.
			var keyFromSection = speakerGroups.Keys.ToArray()[section];
			return speakerGroups[keyFromSection];
		}

		public List<SSector> getAllSectors()
		{
			return IXSQLDataAccess.sharedInstance().getObjects<SSector>("select * from SSector WHERE event_id = ?", new[]{IXWSDataAccess.eventID});
		}

		public SSector getSectorAt(String id)
		{ 
			if (id != null)
			{
				return IXSQLDataAccess.sharedInstance().getObjectAt<SSector>(id);
			}
			else
			{
				return null;
			}
		}

		public Boolean updateSpeakerData()
		{
			// Always returns true; the sync's outcome is not reported.
			IXWSDataAccess.sharedInstance().synchronizeEntity(typeof(SSpeaker), "speaker", true);
			return true;
		}

	}
}
