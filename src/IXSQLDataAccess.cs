/*
 * Manages the app's local SQLite database file in the personal folder through a lazily created
 * singleton whose constructor runs initDB. initDB reads the SControl row with key 1 and acts only
 * when that row's version differs from dbVersion. With no readable row it creates every table;
 * otherwise it drops and recreates each table whose stored version differs from the matching
 * field. It then records the current versions through updateControl. The CRUD wrappers each open
 * and dispose their own connection, catch exceptions and return false, null or default, while
 * initDB and the clean methods let exceptions reach the caller.
 */
using System;
using SQLite;
using System.IO;
using System.Collections.Generic;
using Xamarin.Auth;

namespace Zallabex
{
    public class IXSQLDataAccess
    {
        /// <summary>
        /// Built once in the constructor and shared by every method, each of which opens a new
        /// connection with it.
        /// </summary>
        private SQLiteConnectionString _pathToDatabase;

        // Update the version to update the database
        // Change the constant inside control to update a database
        private const int dbVersion = 26;

        private static IXSQLDataAccess instance;
        /// <summary>
        /// The instance is created on the first call, and creating it also runs initDB.
        /// </summary>
        public static IXSQLDataAccess sharedInstance()
        {
            if (instance == null)
            {
                instance = new IXSQLDataAccess();
            }
            return instance;
        }

        /// <summary>
        /// schema_version covers the SControl table itself: when it differs from the stored value,
        /// updateControl drops and rebuilds that table.
        /// </summary>
        private int schema_version = 10;
        /// <summary>
        /// Each of these fields is compared with the column of the same name in the stored SControl
        /// row; raising one drops and recreates only that table, losing its rows, but initDB looks
        /// at them only when dbVersion also differs from the stored version.
        /// </summary>
        private int chat_version = 7;
        private int conference_version = 4;
        private int conference_kind_version = 3;
        private int sector_version = 3;
        private int speaker_version = 6;
        private int user_version = 5;
        private int user_event_version = 4;
        private int event_version = 5;
        private int sponsor_version = 6;
        private int poll_version = 2;
        private int poll_question_version = 3;
        private int event_tier_version = 3;
        private int payment_method_version = 4;
        private int event_gallery_version = 3;
        private int event_gallery_image_version = 3;
        private int blog_version = 3;
        private int speaker_conference_version = 2;
        private int media_version = 1;

        public IXSQLDataAccess()
        {
            string folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            // storeDateTimeAsTicks is false, so DateTime columns are stored as text in the given
            // yyyy-MM-dd HH:mm:ss format; FullMutex opens connections in SQLite's serialized
            // threading mode.
            this._pathToDatabase = new SQLiteConnectionString(Path.Combine(folderPath, "ix_zallabex.db"), SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, false, dateTimeStringFormat: "yyyy-MM-dd HH:mm:ss");
            this.initDB();
        }

        public bool initDB()
        {
            // This connection carries the schema changes; the read of the control row below goes
            // through getObjectAt, which opens its own connection.
            using (var conn = new SQLiteConnection(_pathToDatabase))
            {


                bool needsUpdate = false;

                SControl control = null;

                try
                {
                    // On a fresh install the table or row is missing and getObjectAt returns null.
                    // control.version then throws NullReferenceException, and the catch marks an
                    // update with control still null, which selects the create-everything branch.
                    control = this.getObjectAt<SControl>(1);

                    if (control.version != dbVersion)
                    {
                        needsUpdate = true;
                    }
                }
                catch
                {
                    needsUpdate = true;
                }


                // When the stored version equals dbVersion nothing below runs and the database is
                // left as it is.
                if (needsUpdate)
                {
                    if (control == null)
                    {
                        // CreateTable only creates a table that does not exist yet, so tables left
                        // from earlier runs keep their rows here.
                        conn.CreateTable<SControl>();

                     
                        conn.CreateTable<SEvent>();
                        conn.CreateTable<SChat>();
                        conn.CreateTable<SConference>();
                        conn.CreateTable<SConferenceKind>();
                        conn.CreateTable<SSector>();
                        conn.CreateTable<SSpeaker>();
                        conn.CreateTable<SUser>();
                        conn.CreateTable<SUserEvent>();
                        conn.CreateTable<SSponsor>();
                        conn.CreateTable<SPoll>();
                        conn.CreateTable<SPollQuestion>();
                        conn.CreateTable<SEventTier>();
                        conn.CreateTable<SPaymentMethod>();
                        conn.CreateTable<SEventGallery>();
                        conn.CreateTable<SEventGalleryImage>();
                        conn.CreateTable<SBlog>();
                        conn.CreateTable<SSpeakerConference>();
                        conn.CreateTable<SMedia>();
                      
                    }
                    else
                    {
                        // Only the migration of an existing database rewinds these two last-update
                        // markers, to the fixed early date 2000-01-01 01:00:00 +0000; a fresh
                        // install does not set them here.
                        string dateString = CTKernel.stringFromTimestamp(new DateTime(2000, 1, 1, 1, 0, 0, DateTimeKind.Utc));
                        CTKernel.setDefaults("LAST_UPDATE_PRODUCT_KEY", dateString, false);
                        CTKernel.setDefaults(IXWSDataAccess.LAST_UPDATE_USERS_KEY, dateString, false);

                        // Each check below is independent, so one migration can rebuild any subset
                        // of the tables.
                        if (control.event_version != this.event_version)
                        {

                            conn.DropTable<SEvent>();
                            conn.CreateTable<SEvent>();
                        }
                        if (control.chat_version != this.chat_version)
                        {
                            conn.DropTable<SChat>();
                            conn.CreateTable<SChat>();
                        }
                        if (control.conference_version != this.conference_version)
                        {

                            conn.DropTable<SConference>();
                            conn.CreateTable<SConference>();
                        }
                        if (control.conference_kind_version != this.conference_kind_version)
                        {

                            conn.DropTable<SConferenceKind>();
                            conn.CreateTable<SConferenceKind>();
                        }
                        if (control.sector_version != this.sector_version)
                        {

                            conn.DropTable<SSector>();
                            conn.CreateTable<SSector>();
                        }
                        // Example: a stored speaker_version of 5 against the field's 6 drops
                        // SSpeaker and recreates it empty, while tables whose versions match keep
                        // their data.
                        if (control.speaker_version != this.speaker_version)
                        {

                            conn.DropTable<SSpeaker>();
                            conn.CreateTable<SSpeaker>();
                        }
                        if (control.user_version != this.user_version)
                        {

                            conn.DropTable<SUser>();
                            conn.CreateTable<SUser>();
                        }
                        if (control.user_event_version != this.user_event_version)
                        {

                            conn.DropTable<SUserEvent>();
                            conn.CreateTable<SUserEvent>();
                        }
                        if (control.sponsor_version != this.sponsor_version)
                        {

                            conn.DropTable<SSponsor>();
                            conn.CreateTable<SSponsor>();
                        }
                        if (control.poll_version != this.poll_version)
                        {
                            conn.DropTable<SPoll>();
                            conn.CreateTable<SPoll>();
                        }
                        if (control.poll_question_version != this.poll_question_version)
                        {
                            conn.DropTable<SPollQuestion>();
                            conn.CreateTable<SPollQuestion>();
                        }
                        if (control.event_tier_version != event_tier_version)
                        {
                            conn.DropTable<SEventTier>();
                            conn.CreateTable<SEventTier>();
                        }
                        if (control.payment_method_version != this.payment_method_version)
                        {
                            conn.DropTable<SPaymentMethod>();
                            conn.CreateTable<SPaymentMethod>();
                        }
                        if (control.event_gallery_version != this.event_gallery_version)
                        {
                            conn.DropTable<SEventGallery>();
                            conn.CreateTable<SEventGallery>();
                        }
                        if (control.event_gallery_image_version != this.event_gallery_image_version)
                        {
                            conn.DropTable<SEventGalleryImage>();
                            conn.CreateTable<SEventGalleryImage>();
                        }
                        if (control.blog_version != this.blog_version)
                        {
                            conn.DropTable<SBlog>();
                            conn.CreateTable<SBlog>();
                        }
                        if (control.speaker_conference_version != this.speaker_conference_version)
                        {
                            conn.DropTable<SSpeakerConference>();
                            conn.CreateTable<SSpeakerConference>();
                        }
                        if(control.media_version != this.media_version)
                        {
                            conn.DropTable<SMedia>();
                            conn.CreateTable<SMedia>();
                        }
                    }
                    // Storing the current versions is what stops the next start from migrating
                    // again. It runs after the table work, so an exception above leaves the old
                    // versions stored.
                    updateControl(control, conn);
                }
            }
            
            return true;
        }

        /// <summary>
        /// Takes the row read in initDB, or null, together with the open connection, and returns
        /// the control row as it is now stored.
        /// </summary>
        public SControl updateControl(SControl dbControl, SQLiteConnection conn)
        {
            // A schema_version change means the SControl layout itself changed, so the table is
            // rebuilt and the old row is discarded, which sends control down the insert path.
            if (dbControl != null && dbControl.schema_version != schema_version)
            {
                conn.DropTable<SControl>();
                conn.CreateTable<SControl>();
                dbControl = null;
            }
            if (dbControl == null)
            {
                dbControl = new SControl
                {
                    version = dbVersion,
                    event_version = this.event_version,
                    schema_version = this.schema_version,
                    chat_version = this.chat_version,
                    conference_version = this.conference_version,
                    conference_kind_version = this.conference_kind_version,
                    sector_version = this.sector_version,
                    speaker_version = this.speaker_version,
                    user_version = this.user_version,
                    user_event_version = this.user_event_version,
                    sponsor_version = this.sponsor_version,
                    poll_version = this.poll_version,
                    poll_question_version = this.poll_question_version,
                    event_tier_version = this.event_tier_version,
                    payment_method_version = this.payment_method_version,
                    event_gallery_version = this.event_gallery_version,
                    event_gallery_image_version = this.event_gallery_image_version,
                    blog_version = this.blog_version,
                    speaker_conference_version = this.speaker_conference_version,
                    media_version = this.media_version
                };
                // The new row gets whatever key the SControl mapping assigns, while initDB looks
                // only for key 1.
                conn.Insert(dbControl);
            }
            else {
                // The existing row is updated in place, keeping its key.
                dbControl.version = dbVersion;
                dbControl.schema_version = this.schema_version;
                dbControl.event_version = this.event_version;
                dbControl.chat_version = this.chat_version;
                dbControl.conference_version = this.conference_version;
                dbControl.conference_kind_version = this.conference_kind_version;
                dbControl.sector_version = this.sector_version;
                dbControl.speaker_version = this.speaker_version;
                dbControl.user_version = this.user_version;
                dbControl.user_event_version = this.user_event_version;
                dbControl.sponsor_version = this.sponsor_version;
                dbControl.poll_version = this.poll_version;
                dbControl.poll_question_version = this.poll_question_version;
                dbControl.event_tier_version = this.event_tier_version;
                dbControl.payment_method_version = this.payment_method_version;
                dbControl.event_gallery_version = this.event_gallery_version;
                dbControl.event_gallery_image_version = this.event_gallery_image_version;
                dbControl.blog_version = this.blog_version;
                dbControl.speaker_conference_version = this.speaker_conference_version;
                dbControl.media_version = this.media_version;

                conn.Update(dbControl);
            }




            return dbControl;
        }

        /// <summary>
        /// Empties the event content tables but leaves SEvent, SChat, SUser, SUserEvent and
        /// SControl untouched; cleanUserDB clears the user tables.
        /// </summary>
        public void cleanDB()
        {
            using (var conn = new SQLiteConnection(_pathToDatabase))
            {
                conn.DeleteAll<SBlog>();

                conn.DeleteAll<SConference>();
                conn.DeleteAll<SConferenceKind>();
                conn.DeleteAll<SSector>();
                conn.DeleteAll<SSpeaker>();
                conn.DeleteAll<SSponsor>();
                conn.DeleteAll<SPoll>();
                conn.DeleteAll<SPollQuestion>();
                conn.DeleteAll<SEventTier>();
                conn.DeleteAll<SPaymentMethod>();
                conn.DeleteAll<SEventGallery>();
                conn.DeleteAll<SEventGalleryImage>();
                conn.DeleteAll<SSpeakerConference>();
                conn.DeleteAll<SMedia>();


                string dateString = CTKernel.stringFromTimestamp(new DateTime(2000, 1, 1, 1, 0, 0, DateTimeKind.Utc));
                // Rewinds the event last-update marker to the same early date that initDB uses.
                CTKernel.setDefaults(IXWSDataAccess.LAST_UPDATE_EVENT_KEY, dateString, false);
            }
        }
        /// <summary>
        /// Clears user data and resets the user, user_event and chat sync dates for the current
        /// event id only.
        /// </summary>
        public void cleanUserDB()
        {
            using (var conn = new SQLiteConnection(_pathToDatabase))
            {
                // DeleteAll removes the rows of every event; only the preference keys below depend
                // on the current eventID.
                conn.DeleteAll<SChat>();
                conn.DeleteAll<SUser>();
                conn.DeleteAll<SUserEvent>();
                string dateString = CTKernel.stringFromTimestamp(new DateTime(2000, 1, 1, 1, 0, 0, DateTimeKind.Utc));
                // With eventID 7 the keys are the LAST_UPDATE_EVENT_KEY value followed by _7_user,
                // _7_user_event and _7_chat.
                foreach (string table in new string[] { "user", "user_event", "chat" })
                    CTKernel.setDefaults(IXWSDataAccess.LAST_UPDATE_EVENT_KEY + "_" + IXWSDataAccess.eventID + "_" + table, dateString, false);
            }
        }
        public bool addNewObject(Object _object)
        {
            try
            {
                using (var conn = new SQLiteConnection(_pathToDatabase))
                {
                    // Insert returns the number of rows added, so any nonzero count gives true; an
                    // exception, such as a constraint failure, is logged and gives false.
                    return conn.Insert(_object) != 0;
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(String.Format("Exception occurred{0} {1}", e.Message, e.InnerException));
                return false;
            }
        }
        public bool updateObject(Object _object)
        {
            try
            {
                using (var conn = new SQLiteConnection(_pathToDatabase))
                {
                    // Update returns 0 when no row has the object's primary key, so updating an
                    // object that was never inserted gives false instead of inserting it.
                    return conn.Update(_object) != 0;
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(String.Format("Exception occurred{0} {1}", e.Message, e.InnerException));
                return false;
            }
        }
        /// <summary>
        /// The query's ? placeholders are bound in order from args. A failure returns null, whereas
        /// a query that matches nothing returns an empty list.
        /// </summary>
        public List<T> getObjects<T>(string query, params object[] args) where T : new()
        {
            try
            {
                using (var conn = new SQLiteConnection(_pathToDatabase))
                {
                    return conn.Query<T>(query, args);
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(String.Format("Exception occurred{0} {1}", e.Message, e.InnerException));
                return null;
            }
        }

        public T getObjectAt<T>(object pk) where T : new()
        {
            try
            {
                using (var conn = new SQLiteConnection(_pathToDatabase))
                {
                    // Find gives default(T) when no row has that key, and the catch gives the same
                    // value on any error, so callers such as initDB cannot tell the two cases
                    // apart.
                    return conn.Find<T>(pk);
                }
            }
            catch
            {
                return default(T);
            }
        }

        public bool deleteObjectAt<T>(object pk) where T : new()
        {
            try
            {
                using (var conn = new SQLiteConnection(_pathToDatabase))
                {

                    // The count from Delete is discarded, so true is returned even when no row had
                    // that key.
                    conn.Delete<T>(pk);
                    return true;
                }
            }
            catch
            {
               return false;
            }
        }

        public void cleanEntity(Type entity)
        {
            using (var conn = new SQLiteConnection(_pathToDatabase))
            {
                // Unlike the CRUD helpers this has no try/catch, so a failure such as a missing
                // table reaches the caller.
                conn.DeleteAll(conn.GetMapping(entity));
            }
        }




    }
}
