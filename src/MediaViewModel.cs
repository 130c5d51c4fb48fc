/*
 * Reads media items for the current event from the local database, and asks the web data layer to
 * synchronise the media table.
 */
using System.Collections.Generic;

namespace Zallabex
{
    public class MediaViewModel
    {

        public List<SMedia> mediaRows;

        public SMedia getMediaAt(string id)
        {
            if (id != null)
            {
                return IXSQLDataAccess.sharedInstance().getObjectAt<SMedia>(id);
            }
            return null;
        }

        public bool listMedia()
        {
            mediaRows = null;
            // Filters by IXWSDataAccess.eventID, so the result holds the current event's media;
            // true means at least one row came back.
            mediaRows = IXSQLDataAccess.sharedInstance().getObjects<SMedia>("SELECT * FROM SMedia WHERE event_id = ?", new string[1]
            {
        IXWSDataAccess.eventID
            });
            if (mediaRows.Count > 0)
            {
                return true;
            }
            return false;
        }

        public bool updateMediaData()
        {
            // Always reports success; the outcome of the synchronise call is not checked.
            IXWSDataAccess.sharedInstance().synchronizeEntity(typeof(SMedia), "media", true);
            return true;
        }
    }
}
