// Stand-in for the Android system around the app: its data folder, the device's log of what it
// showed (toasts, other apps, crashes), the notification tray and the open dialogs.
using System;
using System.Collections.Generic;
using System.IO;

namespace Android.Host
{
    internal static class Os
    {
        static readonly List<string> events = new List<string>();
        static string dataDir;

        internal static readonly List<App.Dialog> Dialogs = new List<App.Dialog>();
        internal static readonly List<App.Notification> Tray = new List<App.Notification>();

        // The app's private folder (shared preferences, device token); Personal points here too.
        internal static string DataDir
        {
            get { return dataDir ?? Environment.GetFolderPath(Environment.SpecialFolder.Personal); }
            set { dataDir = value; }
        }

        internal static void Event(string text)
        {
            lock (events)
            {
                events.Add(text);
            }
        }

        // Returns what the device showed since the last call and forgets it.
        internal static List<string> TakeEvents()
        {
            lock (events)
            {
                var taken = new List<string>(events);
                events.Clear();
                return taken;
            }
        }

        // Runs app code; an exception is logged like a crash and the device goes on.
        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Crash(e);
            }
        }

        internal static void Crash(Exception e)
        {
            Console.Error.WriteLine("FATAL EXCEPTION: " + System.Threading.Thread.CurrentThread.Name);
            Console.Error.WriteLine(e);
            Event("crash: " + e.GetType().FullName + ": " + e.Message);
        }

        internal static string DeviceToken
        {
            get
            {
                string file = Path.Combine(DataDir, "device-token");
                lock (events)
                {
                    if (!File.Exists(file))
                    {
                        Directory.CreateDirectory(DataDir);
                        File.WriteAllText(file, Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N"));
                    }
                    return File.ReadAllText(file).Trim();
                }
            }
        }

        internal static void Reset(string folder)
        {
            DataDir = folder;
            UiThread.Main.Invoke(() =>
            {
                UiThread.Main.Clear();
                ActivityManager.Reset();
                lock (Dialogs)
                {
                    Dialogs.Clear();
                }
                lock (Tray)
                {
                    Tray.Clear();
                }
                Views.View.Focused = null;
            }, TimeSpan.FromSeconds(30));
            TakeEvents();
        }

        // The dialog on screen: the last one shown by the top activity (or by a non-activity context).
        internal static App.Dialog TopDialog
        {
            get
            {
                var top = ActivityManager.Top;
                lock (Dialogs)
                {
                    for (int i = Dialogs.Count - 1; i >= 0; i--)
                    {
                        var dialog = Dialogs[i];
                        if (dialog.Showing && (dialog.Owner == top || !(dialog.Owner is App.Activity)))
                        {
                            return dialog;
                        }
                    }
                }
                return null;
            }
        }
    }
}
