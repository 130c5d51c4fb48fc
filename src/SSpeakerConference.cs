/*
 * A link row tying a speaker to a conference within an event, stored locally with an integer
 * primary key and synchronised from server rows. processFromServer chooses insert, update or
 * delete from the row's status and whether its id already exists locally. Any exception is logged
 * and swallowed.
 */
using SQLite;
using System;
using System.Json;

namespace Zallabex
{
    public class SSpeakerConference : SEntity
    {

        [PrimaryKey]
        public int id
        {
            get;
            set;
        }

        public int speaker_id
        {
            get;
            set;
        }

        public int conference_id
        {
            get;
            set;
        }

        public int event_id
        {
            get;
            set;
        }

        public static void processFromServer(JsonValue row)
        {
            try
            {
                SSpeakerConference link = IXSQLDataAccess.sharedInstance().getObjectAt<SSpeakerConference>((string)row["id"]);
                // For example, status "1" with no local record inserts, status "0" with a local
                // record deletes it, and status "0" with no record does nothing.
                int status = int.Parse((string)row["status"]);
                if (link == null && status == 1)
                {
                    newFromServer(row);
                }
                else if (link != null && status == 1)
                {
                    link.updateFromServer(row);
                }
                else if (link != null && status != 1)
                {
                    link.deleteFromServer<SSpeakerConference>(Convert.ToString(link.id));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Exception occurred(processFromServer:SSpeakerConference) {ex.Message} {ex.InnerException}");
            }
        }

        public static bool newFromServer(JsonValue row)
        {
            SSpeakerConference link = new SSpeakerConference();
            link.id = int.Parse((string)row["id"]);
            // All four ids are parsed from strings, so a missing or non-numeric value throws and
            // the row is not stored.
            link.conference_id = int.Parse((string)row["conference_id"]);
            link.event_id = int.Parse((string)row["event_id"]);
            link.speaker_id = int.Parse((string)row["speaker_id"]);
            return IXSQLDataAccess.sharedInstance().addNewObject(link);
        }

        public bool updateFromServer(JsonValue row)
        {
            int updatesPerformed = 0;
            // Only speaker_id and conference_id are compared, and the record is written once if
            // either differs.
            updatesPerformed += updateField(speaker_id, int.Parse((string)row["speaker_id"]), delegate (object result)
            {
                speaker_id = (int)result;
            });
            updatesPerformed += updateField(conference_id, int.Parse((string)row["conference_id"]), delegate (object result)
            {
                conference_id = (int)result;
            });
            if (updatesPerformed > 0)
            {
                IXSQLDataAccess.sharedInstance().updateObject(this);
            }
            return true;
        }
    }
}
