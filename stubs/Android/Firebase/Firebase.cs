// Stand-in for Xamarin.Firebase.Messaging and Xamarin.Firebase.Iid: FirebaseMessagingService,
// RemoteMessage and FirebaseInstanceId. (No member or top-level type here may be named
// Notification: the app's service means Android.App.Notification by that name.)
using System.Collections.Generic;
using Android.App;
using Android.Host;

namespace Firebase.Messaging
{
    public abstract class FirebaseMessagingService : Service
    {
        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }
    }

    public class RemoteMessage : Java.Lang.Object
    {
        readonly Notification notification;

        internal RemoteMessage(Notification notification, IDictionary<string, string> data)
        {
            this.notification = notification;
            Data = data;
        }

        public IDictionary<string, string> Data { get; }

        // Null when the message carries no notification part.
        public Notification GetNotification()
        {
            return notification;
        }

        public class Notification : Java.Lang.Object
        {
            internal Notification(string title, string body)
            {
                Title = title;
                Body = body;
            }

            public string Title { get; }

            public string Body { get; }
        }
    }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        // The device's registration token (kept in the app's data folder).
        public string Token
        {
            get { return Os.DeviceToken; }
        }
    }
}
