// Stand-in for Mono.Android: Android.App.Notification (+ Builder), NotificationManager, PendingIntent
// and PendingIntentFlags. Notifications land in the device's tray; tapping one sends its PendingIntent.
using System;
using Android.Content;
using Android.Host;

namespace Android.App
{
    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 1073741824
    }

    public class PendingIntent : Java.Lang.Object
    {
        readonly Context context;
        readonly Intent intent;
        readonly PendingIntentFlags flags;
        bool sent;

        PendingIntent(Context context, Intent intent, PendingIntentFlags flags)
        {
            this.context = context;
            this.intent = intent;
            this.flags = flags;
        }

        /// <summary>
        /// Ignores requestCode and returns a new object on every call; Android hands back one
        /// shared PendingIntent for an equal intent and request code.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(context, intent, flags);
        }

        internal void Send()
        {
            if (sent && (flags & PendingIntentFlags.OneShot) != 0)
            {
                // Android reports a second send of a one-shot intent with
                // PendingIntent.CanceledException rather than InvalidOperationException.
                throw new InvalidOperationException("the PendingIntent was one-shot and has already been sent");
            }
            sent = true;
            context.StartActivity(intent);
        }
    }

    public class Notification : Java.Lang.Object
    {
        internal int Id;
        internal int Icon;
        internal string Title;
        internal string Text;
        internal bool AutoCancel;
        internal PendingIntent ContentIntent;

        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();

            public Builder(Context context)
            {
            }

            public Builder SetSmallIcon(int icon)
            {
                notification.Icon = icon;
                return this;
            }

            public Builder SetContentTitle(string title)
            {
                notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.Text = text;
                return this;
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                notification.AutoCancel = autoCancel;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                notification.ContentIntent = intent;
                return this;
            }

            public Notification Build()
            {
                return new Notification
                {
                    Icon = notification.Icon,
                    Title = notification.Title,
                    Text = notification.Text,
                    AutoCancel = notification.AutoCancel,
                    ContentIntent = notification.ContentIntent
                };
            }
        }
    }

    public class NotificationManager : Java.Lang.Object
    {
        static readonly NotificationManager instance = new NotificationManager();

        public static NotificationManager FromContext(Context context)
        {
            return instance;
        }

        // A notification with the same id replaces the one in the tray.
        public void Notify(int id, Notification notification)
        {
            notification.Id = id;
            lock (Os.Tray)
            {
                int index = Os.Tray.FindIndex(n => n.Id == id);
                if (index >= 0)
                {
                    Os.Tray[index] = notification;
                }
                else
                {
                    Os.Tray.Add(notification);
                }
            }
        }

        // The user taps the notification at index in the tray.
        internal static void Tap(int index)
        {
            Notification notification;
            lock (Os.Tray)
            {
                if (index < 0 || index >= Os.Tray.Count)
                {
                    throw new ArgumentOutOfRangeException(nameof(index), "no notification " + index + " in the tray");
                }
                notification = Os.Tray[index];
                if (notification.AutoCancel)
                {
                    Os.Tray.RemoveAt(index);
                }
            }
            notification.ContentIntent?.Send();
        }
    }
}
