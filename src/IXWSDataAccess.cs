/*
 * Keeps the app's session with the event server and copies server data into the local store. A
 * single shared instance loads the login state from CTKernel defaults, registers any push token
 * again when the user or the static eventID changes, and starts catalog syncs on background
 * threads. Each sync posts a last-update date and passes every returned row to the matching entity
 * type's static processFromServer. It then stores the new date and posts a CTKernel notification
 * when a batch ends. getJSONRequest, postJSONRequest and postRequest send their requests through
 * this class and return null on any failure instead of throwing.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using System.Collections.Generic;
using SQLite;
using System.Json;
using System.Net.Mail;
using System.Reflection;
using System.Threading;

namespace Zallabex
{
    public class IXWSDataAccess {

        // The user ID
        public string userID;

        /// <summary>
        /// The last push token received waits here, and loadMetadata registers it again once the
        /// session's user or event changes.
        /// </summary>
        private string deviceToken;
        private string deviceEventID;
        private string deviceUserID;

        /// <summary>
        /// Shared by every instance and read by RegisterViewModel; "0" is the selected event until
        /// SelectEventID replaces it.
        /// </summary>
        public static string eventID = "0";

        /// <summary>
        /// Only LAST_UPDATE_EVENT_KEY backs the per-table sync dates. The "event" table uses the
        /// key as it is, and every other table appends the event and the table name: event "5" and
        /// table "speaker" give LAST_UPDATE_EVENT_KEY_5_speaker.
        /// </summary>
        public const string LAST_UPDATE_EVENTS_KEY = "LAST_UPDATE_EVENTS_KEY";
        public const string LAST_UPDATE_EVENT_KEY = "LAST_UPDATE_EVENT_KEY";
        public const string LAST_UPDATE_USERS_KEY = "LAST_UPDATE_USERS_KEY";
        private string apiKey;

        public const string NOTIFICATION_SYNC_EVENTS_FINISHED = "NOTIFICATION_SYNC_EVENTS_FINISHED";
        public const string NOTIFICATION_SYNC_EVENT_FINISHED = "NOTIFICATION_SYNC_EVENT_FINISHED";

        public const string BaseURL = "http://img.eventhub.example/";
        /// <summary>
        /// Root of every API call. The ZALLABEX_SERVER environment variable overrides the built-in
        /// default, and paths are appended directly, so the value needs its trailing slash.
        /// </summary>
        private static readonly string BaseSecureURL = Environment.GetEnvironmentVariable("ZALLABEX_SERVER") ?? "https://eventhub.example/";

        public const string clientID = "16";
        /// <summary>
        /// loadMetadata parses this from the USER_LOGGED_IN default and sets it to 0 when that
        /// default is missing; setLoggedUserStatus changes it by rewriting the default.
        /// </summary>
        public int eventStatus;
        public const string eventTierID = "10";

        private static IXWSDataAccess instance;


        /// <summary>
        /// Creates the singleton lazily on the first call. Stored login state is loaded before the
        /// background event-list sync starts, so that sync can already send the API key.
        /// </summary>
        public static IXWSDataAccess sharedInstance ()
        {
            if(instance == null)
            {
                instance = new IXWSDataAccess();

                instance.loadMetadata();

                instance.synchronizeEventsCatalog();
            }
            return instance;

        }

        /// <summary>
        /// Rebuilds userID, apiKey and eventStatus from stored defaults, clearing them first so
        /// that a missing default leaves the session logged out. The API key is read only when
        /// USER_LOGGED_IN exists, and the user ID only when the API key exists, so after this call
        /// a null apiKey means a null userID. A stored status that is not numeric makes int.Parse
        /// throw.
        /// </summary>
        public void loadMetadata()
        {
            userID = null;
            apiKey = null;
            eventStatus = 0;

            object user_logged_in = CTKernel.getDefaults(CTKernel.USER_LOGGED_IN(),false);
            if(user_logged_in!=null && eventID!=null)
            {
                eventStatus = int.Parse(user_logged_in.ToString());

                object api_key = CTKernel.getDefaults(CTKernel.USER_API_KEY(),true);
                if(api_key!=null)
                {
                    apiKey = api_key.ToString();

                    if(CTKernel.getDefaults(CTKernel.USER_ID_KEY(),true)!=null)
                    {
                        userID = CTKernel.getDefaults(CTKernel.USER_ID_KEY(),true).ToString();
                    }
                }
            }

            // Registers the token of an earlier registerPushToken call again, now that the session
            // may have changed.
            if(deviceToken!=null)
            {
                registerPushToken(deviceToken);
            }
		}

        /// <summary>
        /// Accepts a login or registration reply only when it carries api_key; a reply without it
        /// changes nothing. The user ID, API key and info.event_status are stored as defaults
        /// before loadMetadata runs, so the new key is in use when the user sync starts.
        /// </summary>
        public void loadUserFromServer(JsonValue userRow)
        {
            if(userRow != null && userRow.ContainsKey("api_key"))
            {
                CTKernel.setDefaults(CTKernel.USER_ID_KEY(), (string)userRow["info"]["id"], true);
                CTKernel.setDefaults(CTKernel.USER_API_KEY(), (string)userRow["api_key"], true);
                CTKernel.setDefaults(CTKernel.USER_LOGGED_IN(), (string)userRow["info"]["event_status"], false);

                SUser.processFromServer(userRow["info"]);
                loadMetadata();
                synchronizeUsersCatalog();
            }
        }

        /// <summary>
        /// Ignored while no user is logged in. Otherwise the status is stored as the USER_LOGGED_IN
        /// default and the session is reloaded, so eventStatus reflects it.
        /// </summary>
        internal void setLoggedUserStatus(int status)
        {
            if (userID != null)
            {
                CTKernel.setDefaults(CTKernel.USER_LOGGED_IN(), status.ToString(), false);
                loadMetadata();
            }
        }

        public void registerPushToken(string pushToken)
        {
            // Because && binds tighter than ||, this posts when a session with an API key has a
            // user that differs from the last registered one, or when a non-null event differs
            // from the last registered event. Example: the first call at startup has eventID "0"
            // and deviceEventID null, so it posts even before login.
            if(apiKey != null && userID != deviceUserID || eventID != null && eventID != deviceEventID)
            {
                System.Console.WriteLine("ApiKey:" + pushToken);
                // The user and event are recorded before posting, so later calls for the same pair
                // skip the post whether or not this one succeeds.
                deviceUserID = userID;
                deviceEventID = eventID;
                this.deviceToken = pushToken;

                string parameters = CTKernel.jsonSerialize(
                    new Dictionary<string,Object>()
                    {
                        {"token", pushToken},
                        {"event_id", eventID},
                        {"client_id", clientID},
                        {"bundle_id", CTKernel.getBundleIdentifier()},
                        {"os_kind",CTKernel.getOSKind()},
                    }
                );

                JsonValue response = postJSONRequest("api/notifications/add_device", parameters);

                if(response == null)
                {
                    System.Console.WriteLine("Error registering push token");
                    return;
                }
            }
            else
            {
                // With nothing changed the token is only kept, so a later loadMetadata can
                // register it.
                this.deviceToken = pushToken;
            }
        }

        /// <summary>
        /// Runs the event-list sync on a new thread so that callers, sharedInstance included,
        /// return at once; NOTIFICATION_SYNC_EVENTS_FINISHED signals the end.
        /// </summary>
        public void synchronizeEventsCatalog()
        {
            new Thread(() => 
            {
               synchronizeThreadedEventsCatalog(false);
            }).Start();
        }

        void synchronizeThreadedEventsCatalog(bool cleanDB)
        {
            try{
                synchronizeEntity(typeof(SEvent),"event",false);
                // synchronizeEntity catches its own exceptions, so this notification is posted
                // even when the request failed and nothing was stored.
                CTKernel.postNotification(NOTIFICATION_SYNC_EVENTS_FINISHED);
            } catch(System.Exception ex){
                System.Console.WriteLine(string.Format("Exception occurred{0} {1}",ex.Message,ex.InnerException));
            }
        }

        /// <summary>
        /// Changes the event for the whole app and reloads the session, so a stored push token is
        /// registered for the new event. It then fetches that event's catalogs in the background;
        /// passing null skips the fetch.
        /// </summary>
        public void SelectEventID(string event_id)
        {
            IXWSDataAccess.eventID = event_id;

            loadMetadata();

            if(IXWSDataAccess.eventID != null)
            {
                synchronizeEventCatalog();
            }
        }

        /// <summary>
        /// Reads the local store only, so the result is whatever the last sync saved for the
        /// selected event.
        /// </summary>
        public SEvent getCurrentEvent()
        {
            return IXSQLDataAccess.sharedInstance().getObjectAt<SEvent>(eventID);
        }

        public SChat getCurrentChat(string chatID)
        {
            return IXSQLDataAccess.sharedInstance().getObjectAt<SChat>(chatID);
        }

        /// <summary>
        /// NOTIFICATION_SYNC_EVENT_FINISHED marks the end of the catalog tables, not of the user
        /// sync that may run after them.
        /// </summary>
        public void synchronizeEventCatalog()
        {
            new Thread(() => 
            {
                synchronizeThreadedEventCatalog();
            }).Start();
        }

        void synchronizeThreadedEventCatalog()
        {
            try{
                // The tables are fetched one after another on this thread, in this order, each
                // under the current event's own last-update key.
                synchronizeEntity(typeof(SConference),"conference",false);
                synchronizeEntity(typeof(SConferenceKind),"conference_kind",false);
                synchronizeEntity(typeof(SSpeaker),"speaker",false);
                synchronizeEntity(typeof(SSector),"sector",false);
                synchronizeEntity(typeof(SSponsor),"sponsor",false);
                synchronizeEntity(typeof(SPoll),"poll",false);
                synchronizeEntity(typeof(SPollQuestion),"poll_question",false);
                synchronizeEntity(typeof(SEventTier),"event_tier",false);
                synchronizeEntity(typeof(SPaymentMethod),"payment_method",false);
                synchronizeEntity(typeof(SEventGallery),"event_gallery",false);
                synchronizeEntity(typeof(SEventGalleryImage),"event_gallery_image",false);
                synchronizeEntity(typeof(SBlog),"blog",false);
                synchronizeEntity(typeof(SSpeakerConference),"speaker_conference",false);
                synchronizeEntity(typeof(SMedia),"media",false);
                    
            CTKernel.postNotification(NOTIFICATION_SYNC_EVENT_FINISHED);
            }
            catch(System.Exception ex){
                System.Console.WriteLine(string.Format("Exception occurred(synchronizeThreadedEventCatalog) {0} {1}",ex.Message,ex.InnerException));
            }

            // Users are synced only when a session with an API key is loaded, and only after the
            // finished notification has been posted.
            if(apiKey != null)
            {
                synchronizeThreadedUsers();
            }
        }

        /// <summary>
        /// Incremental sync. It requests only rows changed since the stored date and then records
        /// the time taken just before the request, so that rows changed while it runs are fetched
        /// again next time. One sync runs at a time, so a clean resync on the UI thread cannot
        /// take the date that a background sync of the same table stores meanwhile. The event is
        /// read once, so a sync still running when another event is selected stores its date
        /// under the event it fetched.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void synchronizeEntity(Type entity, String table, bool cleanDB)
        {
            try
            {
                String syncEventID = eventID;
                // A clean run empties the local table and resets the stored date to the 2000
                // baseline, so the request below fetches every row again.
                if(cleanDB)
                {
                    IXSQLDataAccess.sharedInstance().cleanEntity(entity);
                    setLastSynchronizationDate(table, syncEventID, null);
                }

                String last_update = getLastSynchronizationDate(table, syncEventID);
                string requestSyncDate = CTKernel.stringFromTimestamp(DateTime.Now);

                string parameters = CTKernel.jsonSerialize(
                    new Dictionary<string,Object>()
                    {
                        {"last_update", last_update},
                        {"event_id",syncEventID},
                        {"client_id",clientID},
                    }
                );

                System.Console.WriteLine("Getting "+table+" data: " + parameters);

                string path;

                // Maps the table to its endpoint. "event" goes to api/events/, "user" and
                // "user_event" to api/devices/sync_ plus the table, "chat" to api/chat/sync, and
                // any other name to api/catalog/sync_ plus the table, so "poll_question" becomes
                // api/catalog/sync_poll_question.
                switch (table) {
                case "event":
                    path = "api/events/";
                    break;

                case "user":
                case "user_event":
                    path = "api/devices/sync_" + table;
                    break;
                case "chat":
                    path = "api/chat/sync";
                    break;

                default:
                    path = "api/catalog/sync_" + table;
                    break;
                }

                JsonValue response = postJSONRequest(path,parameters);

                if (response != null && response.ContainsKey("response"))
                {
                    foreach (JsonValue item in response["response"])
                    {
                        // Each item goes by reflection, with a null target, to the entity type's
                        // static processFromServer. The type must declare a public
                        // processFromServer; otherwise GetMethod returns null, and the exception
                        // ends this table's sync before the date is saved.
                        entity.GetMethod("processFromServer").Invoke(null,new object[] { item});
                    }
                    // Reached only when the reply has a "response" member. A failed or malformed
                    // reply keeps the old date, so the next run asks for the same range again.
                    setLastSynchronizationDate(table, syncEventID, requestSyncDate);
                }
            }
            catch(Exception ex)
            {
                System.Console.WriteLine(string.Format("Exceptions occurred {0}: {1} {2}",table,ex.Message,ex.InnerException));
            }
        }

        /// <summary>
        /// Returns the stored date for a table, or the fixed baseline of 2000-01-01 01:00 UTC when
        /// none is stored, so that a first sync asks for everything. The "event" table shares one
        /// key across all events, while every other table has one key per event.
        /// </summary>
        string getLastSynchronizationDate(String table, String syncEventID)
        {
            object date;

            if (table == "event") 
            {
                date = CTKernel.getDefaults(LAST_UPDATE_EVENT_KEY,false);
            } 
            else
            {
                date = CTKernel.getDefaults(LAST_UPDATE_EVENT_KEY+"_"+syncEventID+"_"+table,false);
            }

            if(date == null)
                return CTKernel.stringFromTimestamp(new DateTime(2000,1,1,1,0,0,DateTimeKind.Utc));
            else
                return date.ToString();
        }

        /// <summary>
        /// Chooses the key the same way getLastSynchronizationDate does. A null date is stored as
        /// the same 2000 baseline, which is how a clean resync discards its progress.
        /// </summary>
        void setLastSynchronizationDate(String table, String syncEventID, String requestSyncDate)
        {
            if(requestSyncDate == null)
                requestSyncDate = CTKernel.stringFromTimestamp(new DateTime(2000,1,1,1,0,0,DateTimeKind.Utc));

            if (table == "event") 
            {
                CTKernel.setDefaults(LAST_UPDATE_EVENT_KEY, requestSyncDate,false);
            }
            else
            {
                CTKernel.setDefaults(LAST_UPDATE_EVENT_KEY+"_"+syncEventID+"_"+table, requestSyncDate,false);
            }
        }


        public void synchronizeUsersCatalog()
        {
            System.Console.WriteLine("synchronizeUsersCatalog");

            new Thread(() => 
            {
                synchronizeThreadedUsers();
            }).Start();
        }

        /// <summary>
        /// Syncs both user tables on the calling thread, user before user_event.
        /// synchronizeThreadedEventCatalog calls this directly, and synchronizeUsersCatalog wraps
        /// it in a new thread.
        /// </summary>
        void synchronizeThreadedUsers()
        {
            try {
                synchronizeEntity(typeof(SUser), "user", false);
                synchronizeEntity(typeof(SUserEvent), "user_event",false);
            } catch (System.Exception ex) {
                System.Console.WriteLine(string.Format("Exception occurred(synchronizeThreadedUsers) {0} {1}", ex.Message, ex.InnerException));
            }
        }

        /// <summary>
        /// Reads a per-event users date stored under LAST_UPDATE_USERS_KEY plus the event ID, such
        /// as LAST_UPDATE_USERS_KEY_5, and falls back to the same 2000 baseline.
        /// </summary>
        string getLastSynchronizationUsersDate()
        {
            object date = CTKernel.getDefaults(LAST_UPDATE_USERS_KEY+"_"+eventID,false);

            if(date == null)
                return CTKernel.stringFromTimestamp(new DateTime(2000,1,1,1,0,0,DateTimeKind.Utc));
            else
                return date.ToString();
        }

        /// <summary>
        /// Sends a GET to the server path, with the API key header when a session is loaded. Any
        /// failure, including an HTTP error status or a body that does not parse, yields null.
        /// </summary>
        public JsonValue getJSONRequest(string path)
        {
            try
            {
                HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(BaseSecureURL+path);

                req.Method = "GET";

                req.ContentType = "application/json";
                req.Accept = "application/json";

                if(apiKey != null)
                {
                    req.Headers.Add("X-API-KEY",apiKey);
                }

                req.KeepAlive=true;
                return getJSONResults(req);
            }
            catch(Exception exception) 
            {
                Console.WriteLine(exception.Message);
            }
            return null;
        }

        /// <summary>
        /// Sends the parameters string unchanged as the body, so callers must pass JSON that is
        /// already serialized. Returns the parsed reply, or null on any failure.
        /// </summary>
        public JsonValue postJSONRequest(string path, string parameters)
        {
            try
            {
                HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(BaseSecureURL+path);

                req.Method = "POST";
                req.ContentType = "application/json";
                req.Accept = "application/json";

                if(apiKey != null)
                {
                    req.Headers.Add("X-API-KEY",apiKey);
                }

                req.KeepAlive=true;

                // Add all parameters into the connection

                using (Stream s = req.GetRequestStream()) {
                    using (StreamWriter sw = new System.IO.StreamWriter(s)) { 
                        sw.Write(parameters);
                        sw.Close();
                    }
                }

                return getJSONResults(req);
            }
            catch(Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
            return null;
        }

        public JsonValue postImageRequest(string path, Dictionary<string, Object> postParameters)
        {

            // The first boundary 

            string boundary = "-----------------------------28947758029299";

            // Get the byte stream from the dictionary body

            byte[] formData = GetImageMultipartFormData(postParameters, boundary,"png");

            // Unlike the other request helpers this one has no catch, so exceptions while building
            // or writing the body reach the caller. Failures in the response still yield null from
            // getJSONResults.
            HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(BaseSecureURL+path);


            req.Method = "POST";

            // The content length is the exact byte count of the assembled form, set before the
            // request stream is opened.
            req.ContentLength = formData.Length;

            req.ContentType = "multipart/form-data; boundary=" + boundary;

            req.Accept = "application/json";

            if(apiKey != null)
            {
                req.Headers.Add("X-API-KEY",apiKey);
            }
            req.KeepAlive=true;


            // Add all parameters into the connection

            using (Stream reqStream = req.GetRequestStream()) {
                reqStream.Write(formData, 0, formData.Length);
                reqStream.Close();
            }

            return getJSONResults(req);
        }

        /// <summary>
        /// Posts raw text to an absolute URL with the caller's content type and no API key header.
        /// Returns the reply body as text, or null on failure.
        /// </summary>
        public string postRequest(string url, string contentType, string parameters)
        {
            try
            {
                HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(url);

                req.Method = "POST";
                req.ContentType = contentType;
                req.KeepAlive=true;

                // Add all parameters into the connection

                using (Stream s = req.GetRequestStream()) {
                    using (StreamWriter sw = new System.IO.StreamWriter(s)) { 
                        sw.Write(parameters);
                        sw.Close();
                    }
                }

                return getResults(req);
            }
            catch(Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
            return null;
        }

        /// <summary>
        /// Reads the whole response body as text; on any error it logs the error and returns null.
        /// </summary>
        string getResults(HttpWebRequest req)
        {
            try{
                req.GetResponse();

                StreamReader reader=new StreamReader(req.GetResponse().GetResponseStream());

                string body = reader.ReadToEnd();

                reader.Close();

                return body;
            } catch(System.Exception ex){
                // An HTTP error status comes with its response, which is closed to free the connection.
                if(ex is WebException && ((WebException)ex).Response != null)
                {
                    ((WebException)ex).Response.Close();
                }
                System.Console.WriteLine(string.Format("Exception occurred{0} {1}",ex.Message,ex.InnerException));
            }
            return null;
        }



        /// <summary>
        /// Parses the response body with JsonValue.Load. On failure it logs whatever is left of the
        /// body when a reader was opened, then returns null.
        /// </summary>
        JsonValue getJSONResults(HttpWebRequest req)
        {
            StreamReader reader=null;
            try{
                req.GetResponse();

                reader=new StreamReader(req.GetResponse().GetResponseStream());
                JsonValue value = JsonValue.Load(reader);

                reader.ReadLine();

                reader.Close();

                return value;
            } catch(System.Exception ex){
                if(reader!=null)
                {
                    System.Console.WriteLine(reader.ReadToEnd());
                    reader.Close();
                }
                // An HTTP error status comes with its response, which is closed to free the connection.
                if(ex is WebException && ((WebException)ex).Response != null)
                {
                    ((WebException)ex).Response.Close();
                }
                System.Console.WriteLine(string.Format("Exception occurred{0} {1}",ex.Message,ex.InnerException));
            }
            return null;
        }

        // Genera un multi-part form con una imagen
        public byte[] GetImageMultipartFormData(Dictionary<string, object> postParameters, string boundary,string imageKind)
        {
            // Builds a multipart/form-data body in memory, part by part in dictionary order. Each
            // byte[] value becomes a file part named after its key, with imageKind as the
            // extension, and every other value becomes a text field in its string form. Example:
            // {"user_id": 7, "photo": bytes} with "png" gives a field user_id holding 7, then a
            // file part named photo.png, then the closing boundary ending in "--".
            Stream formDataStream = new MemoryStream();

            foreach (KeyValuePair<string, object> param in postParameters)
            {
                if (param.Value is byte[])
                {
                    byte[] byteArray = param.Value as byte[];

                    // Beginning
                    string postData = string.Format(
                        "--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}.{3}\";\r\nContent-Type: application/octet-stream\r\n\r\n",
                        boundary,
                        param.Key,
                        param.Key,
                        imageKind
                    );

                    byte[] postBytes = Encoding.UTF8.GetBytes(postData);
                    formDataStream.Write(postBytes, 0, postBytes.Length);

                    formDataStream.Write(byteArray, 0, byteArray.Length);

                    formDataStream.Write(Encoding.UTF8.GetBytes("\r\n"), 0, 2);
                }
                else
                {
                    string postData = string.Format(
                        "--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n",
                        boundary,
                        param.Key,
                        param.Value);

                    byte[] postBytes = Encoding.UTF8.GetBytes(postData);
                    formDataStream.Write(postBytes, 0, postBytes.Length);
                }
            }



            string footer = "--" + boundary + "--\r\n";

            formDataStream.Write(Encoding.UTF8.GetBytes(footer), 0, footer.Length);


            // Rewinds the stream before copying, so the whole body from the first part to the
            // footer lands in the returned array.
            formDataStream.Position = 0;
            byte[] formData = new byte[formDataStream.Length];
            formDataStream.Read(formData, 0, formData.Length);
            formDataStream.Close();

            return formData;
        }
    }
}
