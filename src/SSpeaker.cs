/*
 * Local copy of a speaker row, kept in step with the server by processFromServer, which the sync
 * calls once for each returned JSON item. Row values arrive as strings and are parsed into the
 * typed properties. The speaker's sector name and conferences are looked up in the local store.
 */
using System;
using SQLite;
using System.Json;
using System.Collections.Generic;

namespace Zallabex
{
    public class SSpeaker:SEntity
    {
        [PrimaryKey]
        public int id { get; set; }
        public int sector_id { get; set; }
        public int hidden { get; set; }
        public string name{ get; set; }
        public string company{ get; set; }
        public string position{ get; set; }
        public string known_by{ get; set; }
        public string image_name{ get; set; }
        public int event_id { get; set; }

        /// <summary>
        /// A status of "1" means the row is live: an unknown speaker is inserted and a stored one
        /// is updated. Any other status deletes a stored speaker and is ignored for an unknown one.
        /// Errors are logged per row, so one malformed item does not stop the rest of the batch.
        /// </summary>
        public static void processFromServer(JsonValue row)
        {
            try{
                SSpeaker speaker = IXSQLDataAccess.sharedInstance().getObjectAt<SSpeaker>((string)row["id"]);
                int status = int.Parse((string)row["status"]);

                if (speaker == null && status == 1) {
                    SSpeaker.newFromServer(row);
                } else if (speaker != null && status == 1) {
                    speaker.updateFromServer(row);
                } else if (speaker != null && status != 1) {
                    speaker.deleteFromServer<SSpeaker>(speaker.id.ToString());
                }
            }
            catch(Exception ex){
                System.Console.WriteLine(string.Format("Exception occurred(processFromServer:SSpeaker) {0} {1}",ex.Message,ex.InnerException));
            }

        }

        public static Boolean newFromServer(JsonValue row)
        {
            SSpeaker speaker=new SSpeaker();
            speaker.id = int.Parse((string)row["id"]);

            // sector_id is parsed only when it is present and otherwise stays 0; hidden and
            // event_id are required and must parse as integers.
            if (row["sector_id"] != null) {
                speaker.sector_id = int.Parse((string)row["sector_id"]);
            }
            speaker.hidden = int.Parse((string)row["hidden"]);

            speaker.name = (string)row["name"];
            speaker.company = (string)row["company"];
            speaker.known_by = (string)row["known_by"];
            speaker.position = (string)row["position"];
            speaker.image_name = (string)row["image_name"];

            speaker.event_id = int.Parse((string)row["event_id"]);

            return IXSQLDataAccess.sharedInstance().addNewObject(speaker);
        }

        public Boolean updateFromServer(JsonValue row)
        {
            // Each updateField result is added to changeCount, and the row is written back once,
            // only when the sum is above zero. An update never changes event_id or id.
            int changeCount=0;
            if (row["sector_id"] != null) {
                changeCount += updateField(sector_id,int.Parse((string)row["sector_id"]),
                    delegate(object result) {
                        sector_id = (int)result;
                    });
            }
            changeCount += updateField(hidden,int.Parse((string)row["hidden"]),
                delegate(object result) {
                    hidden = (int)result;
                });

            changeCount += updateField(name,(string)row["name"],
                delegate(object result) {
                    name = (string)result;
                });
            changeCount += updateField(company,(string)row["company"],
                delegate(object result) {
                    company = (string)result;
                });
            changeCount += updateField(known_by,(string)row["known_by"],
                delegate(object result) {
                    known_by = (string)result;
                });
            changeCount += updateField(position,(string)row["position"],
                delegate(object result) {
                    position = (string)result;
                });
            changeCount += updateField(image_name,(string)row["image_name"],
                delegate(object result) {
                    image_name = (string)result;
                });

            if(changeCount>0)
            {
                IXSQLDataAccess.sharedInstance().updateObject(this);
            }
            return true;
        }

        /// <summary>
        /// Returns a single space instead of null when the sector is not stored locally.
        /// </summary>
        public string getSectorName()
        {
            SSector sector = IXSQLDataAccess.sharedInstance().getObjectAt<SSector>(sector_id);

            if (sector != null) {
                return sector.name;
            }
            return " ";
        }

        /// <summary>
        /// Follows the SSpeakerConference links for this speaker's id and returns the linked
        /// conferences ordered by start time, earliest first.
        /// </summary>
        public List<SConference> getChildConferences()
        {
            return IXSQLDataAccess.sharedInstance().getObjects<SConference>(
                "SELECT c.* FROM SConference as c LEFT JOIN SSpeakerConference as sc ON sc.conference_id = c.id WHERE sc.speaker_id = ? ORDER BY c.start_time ASC",
                new string[] { id.ToString() });
        }
    }
}
