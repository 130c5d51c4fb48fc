using SQLite;
using System;
using System.Json;

namespace Zallabex
{
    /// <summary>
    /// Link row between a speaker and a conference, kept in step with the server by
    /// processFromServer.
    /// </summary>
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

        /// <summary>
        /// Status 1 means the row is live: it is created if absent and updated if present; any
        /// other status deletes a local row, and is ignored when none exists.
        /// </summary>
        public static void processFromServer(JsonValue row)
        {
            try
            {
                SSpeakerConference objectAt = IXSQLDataAccess.sharedInstance().getObjectAt<SSpeakerConference>((string)row["id"]);
                // A missing or non-numeric status throws; the catch below only logs it, so that
                // row is skipped and the sync goes on.
                int num = int.Parse((string)row["status"]);
                if (objectAt == null && num == 1)
                {
                    newFromServer(row);
                }
                else if (objectAt != null && num == 1)
                {
                    objectAt.updateFromServer(row);
                }
                else if (objectAt != null && num != 1)
                {
                    objectAt.deleteFromServer<SSpeakerConference>(Convert.ToString(objectAt.id));
                }
            }
            catch (Exception ex)
            {
                string str = $"Exception occurred(processFromServer:SSpeakerConference) {ex.Message} {ex.InnerException}";
                Console.WriteLine(str);
            }
        }

        public static bool newFromServer(JsonValue row)
        {
            SSpeakerConference obj = new SSpeakerConference();
            obj.id = int.Parse((string)row["id"]);
            obj.conference_id = int.Parse((string)row["conference_id"]);
            obj.event_id = int.Parse((string)row["event_id"]);
            obj.speaker_id = int.Parse((string)row["speaker_id"]);
            bool result = IXSQLDataAccess.sharedInstance().addNewObject(obj);
            return result;
        }

        /// <summary>
        /// Only speaker and conference are refreshed; id and event_id stay as first inserted. The
        /// object is written back only when at least one field changed.
        /// </summary>
        public bool updateFromServer(JsonValue row)
        {
            int num = 0;
            num += updateField(speaker_id, int.Parse((string)row["speaker_id"]), delegate (object result)
            {
                speaker_id = (int)result;
            });
            num += updateField(conference_id, int.Parse((string)row["conference_id"]), delegate (object result)
            {
                conference_id = (int)result;
            });
            if (num > 0)
            {
                IXSQLDataAccess.sharedInstance().updateObject(this);
            }
            return true;
        }
    }
}
