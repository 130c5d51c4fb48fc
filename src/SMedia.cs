/*
 * A media item stored in the local SQLite table, with an integer primary key id and an event id,
 * kept in step with server rows. processFromServer decides for each row whether to insert, update
 * or delete, based on the local lookup and the row's status field. It then hands off to
 * newFromServer or updateFromServer. Row values arrive as JSON strings, and numeric fields are
 * parsed with int.Parse.
 */
using SQLite;
using System;
using System.Json;

namespace Zallabex
{
    public class SMedia : SEntity
    {

        [PrimaryKey]
        public int id
        {
            get;
            set;
        }

        public string title_name
        {
            get;
            set;
        }

        public string image_name
        {
            get;
            set;
        }

        public string video_url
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
                // Looks up by the row's id string. A missing record with status 1 is created, and
                // an existing record with status 1 is updated. An existing record with any other
                // status is deleted, and a missing record with another status is ignored.
                SMedia media = IXSQLDataAccess.sharedInstance().getObjectAt<SMedia>((string)row["id"]);
                int status = int.Parse((string)row["status"]);
                if (media == null && status == 1)
                {
                    newFromServer(row);
                }
                else if (media != null && status == 1)
                {
                    media.updateFromServer(row);
                }
                else if (media != null && status != 1)
                {
                    media.deleteFromServer<SMedia>(Convert.ToString(media.id));
                }
            }
            catch (Exception ex)
            {
                // Parse and database failures are written to the console and the row is skipped.
                Console.WriteLine($"Exception occurred(processFromServer:SMedia) {ex.Message} {ex.InnerException}");
            }
        }

        public static bool newFromServer(JsonValue row)
        {
            SMedia media = new SMedia();
            media.id = int.Parse((string)row["id"]);
            media.title_name = (string)row["title_name"];
            // image_name and video_url are copied only when present and non-null; otherwise they
            // stay null.
            if (row.ContainsKey("image_name") && row["image_name"] != null)
            {
                media.image_name = (string)row["image_name"];
            }
            if (row.ContainsKey("video_url") && row["video_url"] != null)
            {
                media.video_url = (string)row["video_url"];
            }
            media.event_id = int.Parse((string)row["event_id"]);
            return IXSQLDataAccess.sharedInstance().addNewObject(media);
        }

        public bool updateFromServer(JsonValue row)
        {
            int updatesPerformed = 0;
            // title_name is read without a presence check, unlike the optional fields below.
            updatesPerformed += updateField(title_name, (string)row["title_name"], delegate (object result)
            {
                title_name = (string)result;
            });
            if (row.ContainsKey("image_name") && row["image_name"] != null)
            {
                updatesPerformed += updateField(image_name, (string)row["image_name"], delegate (object result)
                {
                    image_name = (string)result;
                });
            }
            if (row.ContainsKey("video_url") && row["video_url"] != null)
            {
                updatesPerformed += updateField(video_url, (string)row["video_url"], delegate (object result)
                {
                    video_url = (string)result;
                });
            }
            if (row.ContainsKey("event_id") && row["event_id"] != null)
            {
                updatesPerformed += updateField(event_id, (int)row["event_id"], delegate (object result)
                {
                    event_id = (int)result;
                });
            }
            // The record is written once, and only if at least one field reported a change.
            if (updatesPerformed > 0)
            {
                IXSQLDataAccess.sharedInstance().updateObject(this);
            }
            return true;
        }
    }
}
