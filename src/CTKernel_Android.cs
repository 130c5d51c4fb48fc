/*
 * Provides Android-side helpers for the rest of the app: creating the two data-access singletons,
 * JSON conversion, per-event preference keys, reads and writes to the default shared preferences,
 * UTC date formatting and parsing, and media URL building. The preference helpers store small
 * values such as the sync timestamps that IXSQLDataAccess resets. The key helpers keep those
 * values separate per event by appending the current IXWSDataAccess.eventID. IXDataAccess is a
 * lazily created shared instance.
 */
using System;
using System.Collections.Generic;
using Android.Preferences;
using Android.Content;
using Android.App;
using Zallabex.Droid;

namespace Zallabex {
    public class CTKernel {

        public CTKernel() { }
        public static void startUp ()
        {
            // Creating the SQL singleton runs its constructor, which calls initDB, so the local
            // database is checked and migrated here before anything else uses it.
            IXSQLDataAccess.sharedInstance();
            IXWSDataAccess.sharedInstance();
        }
        public static object getBundleIdentifier()
        {
            return "com.bravario.zallabex.belbemex";
        }

        public static String getOSKind()
        {
            return "2";
        }

        public static string jsonSerialize(Object values)
        {
            return Droid.SimpleJson.SerializeObject(values);
        }

        public static Object jsonDeserialize(string values)
        {
            return Droid.SimpleJson.DeserializeObject(values);
        }

        public static String USER_API_KEY()
        {
            // The key ends in the current event id, so with eventID 7 this yields USER_API_KEY_7
            // and each event keeps its own stored value; reads and writes must happen under the
            // same eventID.
            return "USER_API_KEY_" + IXWSDataAccess.eventID;
        }

        public static String USER_ID_KEY()
        {
            return "USER_ID_KEY_" + IXWSDataAccess.eventID;
        }


        public static String USER_LOGGED_IN()
        {
            return "USER_LOGGED_IN_" + IXWSDataAccess.eventID;
        }
        

        public static Object getDefaults (String key, bool encrypted)
        {
            
            // A missing key and a stored empty string both come back as null, so an empty value
            // cannot be told apart from no value.
            string valor = PreferenceManager.GetDefaultSharedPreferences(Application.Context).GetString(key, "");
            if (valor == "")
            {
                return null;
            }

            return valor;
        }
        public static bool setDefaults(String key, String value, bool encrypted)
        {
            try
            {
                ISharedPreferencesEditor editor = PreferenceManager.GetDefaultSharedPreferences(Application.Context).Edit();

                editor.PutString(key, value);
                // Apply updates the in-memory preferences at once and writes to disk in the
                // background, so true means the change was queued, not that it is already on disk.
                editor.Apply();
            }
            catch (Exception e)
            {
                Console.WriteLine("An error occurred: '{0}'", e);
                return false;
            }
                

            return true;
        }
        public static bool removeDefaults(String key, bool encrypted)
        {
            try
            {
                ISharedPreferencesEditor editor = PreferenceManager.GetDefaultSharedPreferences(Application.Context).Edit();
                editor.Remove(key);
                editor.Apply();
            }
            catch (Exception e)
            {
                Console.WriteLine("An error occurred: '{0}'", e);
                return false;
            }

           return true;
        }
        public static void postNotification (String key)
        {
           
        }

        public static string stringFromTimestamp (DateTime date)
        {
            // The value is converted to UTC first, so the literal +0000 suffix matches it; 1 Jan
            // 2000 01:00 UTC gives 2000-01-01 01:00:00 +0000.
            return date.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss +0000");
        }
        public static DateTime timestampFromString (String dateString)
        {
            DateTime _date;
            // The TryParse result is not checked: an unparseable string leaves _date at
            // DateTime.MinValue, and that value is converted and returned.
            DateTime.TryParse(dateString, out _date);
            return _date.ToUniversalTime();
        }
        public static String stringFromDate (DateTime date)
        {
            return date.ToUniversalTime().ToString("dd ' de ' MMMM");
        }
        public static string imageStringURL (string imageName)
        {
            // Null and names shorter than two characters give null instead of a URL; otherwise the
            // base comes from the ZALLABEX_SERVER variable, or the fallback when that is unset,
            // and must end with a slash, as in base + media/photo.jpg.
            if (imageName == null || imageName.Length < 2)
                return null;
            return (Environment.GetEnvironmentVariable("ZALLABEX_SERVER") ?? "http://img.media-host.example/") + "media/" + imageName;
        }

        public static string chatImageStringURL(string imageName)
        {
            if (imageName == null || imageName.Length < 2)
                return null;
            return (Environment.GetEnvironmentVariable("ZALLABEX_SERVER") ?? "http://img.media-host.example/") + "media/chat_avatar/" + imageName;
        }
    }
    public class IXDataAccess {
        public IXDataAccess(){}


        private static IXDataAccess instance;
        public static IXDataAccess sharedInstance ()
        {
            if (instance == null)
            {
                instance = new IXDataAccess();
            }
            return instance;
        }
    }
  
}
