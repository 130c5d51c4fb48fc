/*
 * Receives Firebase Cloud Messaging messages and turns their data payload into a tappable local
 * notification. getActivity maps the payload's kind, event_id and action_id to an Intent for the
 * chat, event menu, blog detail or poll screen, and when it returns null nothing is posted. Every
 * data entry is then copied onto that Intent as an extra. The Intent is wrapped in a one-shot
 * PendingIntent behind a notification that dismisses itself when tapped.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Media;
using Firebase.Messaging;
using Android.Support.V4.Content;
using Zallabex;
using Zallabex.Droid;
namespace FCMClient
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        const string TAG = "MyFirebaseMsgService";

        // Every incoming message is turned into a local notification here; the notification body
        // (none for a data-only message) and the data payload are both forwarded.
        public override void OnMessageReceived(RemoteMessage message)
        {

            RemoteMessage.Notification notification = message.GetNotification();
            IDictionary<string, string> data = message.Data;
            SendNotification(notification != null ? notification.Body : null, data);
        }

        void SendNotification(string messageBody, IDictionary<string, string> messageData)
        {
            // The dictionary indexer throws KeyNotFoundException when kind, event_id or action_id
            // is absent from the payload, so such a message posts nothing.
            Intent intent = getActivity(this, messageData["kind"], messageData["event_id"], messageData["action_id"]);

            if (intent == null)
            {
                return;
            }

            intent.AddFlags(ActivityFlags.ClearTop);
            // Copying runs after getActivity, so a payload entry with the same name as one of its
            // extras, such as event_id, overwrites that extra.
            foreach (var key in messageData.Keys)
            {
                intent.PutExtra(key, messageData[key]);
            }

            // OneShot lets this PendingIntent be sent only once; the request code is 0 for every
            // message.
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot);

            var notificationBuilder = new Notification.Builder(this)
                .SetSmallIcon(Resource.Drawable.ic_stat_ic_notification)
                .SetContentTitle("Mexico Business Event")
                .SetContentText(messageBody)
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent);

            var notificationManager = NotificationManager.FromContext(this);

            // The notification id is always 0, so each new message replaces the notification
            // currently shown instead of adding another.
            notificationManager.Notify(0, notificationBuilder.Build());
        }
        // Public and static so the same payload values can be turned into an Intent elsewhere; any
        // kind other than the four handled ones returns null.
        public static Intent getActivity(Context context, string kind, string event_id, string action_id)
        {
            switch (kind)
            {
                case "1":
                    // A chat message for the chat that NetworkingViewModel reports as open
                    // produces no Intent, and so no notification.
                    if (NetworkingViewModel.sharedInstance().chatID == action_id)
                    {
                        return null;
                    }
                    Intent chat = new Intent(context, typeof(NetworkingChatActivity));
                    chat.AddFlags(ActivityFlags.ClearTop);
                    chat.PutExtra("event_id", event_id);
                    chat.PutExtra("chat_id", action_id);
                    return chat;
                case "2":
                    Intent evento = new Intent(context, typeof(MainMenuViewActivity));
                    evento.AddFlags(ActivityFlags.ClearTop);
                    // The selected event is switched as soon as the message is handled, not when
                    // the notification is tapped.
                    IXWSDataAccess.sharedInstance().SelectEventID(event_id);
                    evento.PutExtra("eventID", event_id);
                    evento.PutExtra("isPrincipal", 1);
                    evento.PutExtra("is_notification", true);
                    return evento;
                case "3":
                    Intent blog = new Intent(context, typeof(BlogDetaiLayoutActivity));
                    blog.AddFlags(ActivityFlags.ClearTop);
                    blog.PutExtra("event_id", event_id);
                    blog.PutExtra("blog_id", action_id);
                    blog.PutExtra("is_notification", true);
                    return blog;
                case "4":
                    Intent encuesta = new Intent(context, typeof(PollQuestionsActivity));
                    encuesta.AddFlags(ActivityFlags.ClearTop);
                    encuesta.PutExtra("event_id", event_id);
                    encuesta.PutExtra("poll_id", action_id);
                    encuesta.PutExtra("sender_number", 3);
                    encuesta.PutExtra("is_notification", true);
                    return encuesta;
                default:
                    return null;
            }
        }
    }
}
