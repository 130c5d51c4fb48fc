// Stand-in for Android's activity manager: the back stack, launches, results, ClearTop, and the
// intents that go to other apps (browser, mail, phone, camera, gallery).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;

namespace Android.Host
{
    internal static class ActivityManager
    {
        sealed class Launch
        {
            public Context From;
            public Intent Intent;
            public int RequestCode;
        }

        // A camera or gallery request waiting for the device's answer.
        internal sealed class ExternalRequest
        {
            public Activity Caller;
            public int RequestCode;
            public string Kind;
        }

        static readonly List<Launch> pending = new List<Launch>();
        static bool scheduled;
        static Activity resumed;

        // Bottom first; only touched on the UI thread.
        internal static readonly List<Activity> Stack = new List<Activity>();

        internal static ExternalRequest Request;

        internal static Activity Top
        {
            get
            {
                lock (pending)
                {
                    return Stack.LastOrDefault(a => !a.Finishing);
                }
            }
        }

        internal static string LabelOf(Type type)
        {
            var attribute = type.GetCustomAttribute<ActivityAttribute>();
            return attribute != null && attribute.Label != null ? attribute.Label : type.Name;
        }

        internal static void Start(Context from, Intent intent, int requestCode)
        {
            if (intent.Component == null)
            {
                // An intent without a component never reaches the app's own activities here,
                // unlike Android, which matches implicit intents against the intent filters of
                // every installed app, including this one.
                OtherApp(from as Activity, intent, requestCode);
                return;
            }
            if (!typeof(Activity).IsAssignableFrom(intent.Component))
            {
                // This stub throws InvalidOperationException; Android throws
                // ActivityNotFoundException when the explicit class cannot be found.
                throw new InvalidOperationException("Unable to find explicit activity class " + intent.Component.FullName);
            }
            lock (pending)
            {
                pending.Add(new Launch { From = from, Intent = intent, RequestCode = requestCode });
            }
            Schedule();
        }

        internal static void Schedule()
        {
            lock (pending)
            {
                if (scheduled)
                {
                    return;
                }
                scheduled = true;
            }
            UiThread.Main.Post(Update);
        }

        static void Update()
        {
            lock (pending)
            {
                scheduled = false;
            }
            while (true)
            {
                foreach (var finished in Stack.Where(a => a.Finishing).Reverse().ToList())
                {
                    Destroy(finished);
                }
                Launch launch;
                lock (pending)
                {
                    if (pending.Count == 0)
                    {
                        break;
                    }
                    launch = pending[0];
                    pending.RemoveAt(0);
                }
                Create(launch);
            }
            var top = Top;
            if (top != null && top != resumed && Request == null)
            {
                resumed = top;
                Os.Guard(top.PerformResume);
            }
        }

        static void Create(Launch launch)
        {
            Type type = launch.Intent.Component;
            if ((launch.Intent.Flags & ActivityFlags.ClearTop) != 0)
            {
                int index = Stack.FindLastIndex(a => a.GetType() == type && !a.Finishing);
                if (index >= 0)
                {
                    foreach (var cleared in Stack.Skip(index).Reverse().ToList())
                    {
                        cleared.Finishing = true;
                        Destroy(cleared);
                    }
                }
            }
            Activity activity;
            try
            {
                activity = (Activity)Activator.CreateInstance(type);
            }
            catch (Exception e)
            {
                Os.Crash(e is TargetInvocationException invocation ? invocation.InnerException : e);
                return;
            }
            activity.Attach(launch.Intent, launch.From as Activity, launch.RequestCode);
            lock (pending)
            {
                Stack.Add(activity);
            }
            resumed = null;
            Os.Guard(() => activity.PerformCreate());
        }

        static void Destroy(Activity activity)
        {
            lock (pending)
            {
                Stack.Remove(activity);
            }
            if (resumed == activity)
            {
                resumed = null;
            }
            lock (Os.Dialogs)
            {
                Os.Dialogs.RemoveAll(d => d.Owner == activity);
            }
            if (Request != null && Request.Caller == activity)
            {
                Request = null;
            }
            var caller = activity.ResultTo;
            if (caller != null && activity.RequestCode >= 0 && Stack.Contains(caller) && !caller.Finishing)
            {
                Os.Guard(() => caller.DeliverResult(activity.RequestCode, activity.ResultCode, activity.ResultData));
            }
        }

        static void OtherApp(Activity caller, Intent intent, int requestCode)
        {
            if (requestCode >= 0 && caller != null && (intent.Action == Provider.MediaStore.ActionImageCapture || intent.Action == Intent.ActionPick))
            {
                string kind = intent.Action == Intent.ActionPick ? "gallery" : "camera";
                Request = new ExternalRequest { Caller = caller, RequestCode = requestCode, Kind = kind };
                resumed = null;
                return;
            }
            Os.Event("opens: " + intent.Describe());
            if (requestCode >= 0 && caller != null)
            {
                // Other apps answer at once with Canceled on the next UI turn, whereas on Android
                // the result arrives only when the other app finishes and may carry data.
                UiThread.Main.Post(() => caller.DeliverResult(requestCode, Result.Canceled, null));
            }
        }

        // The device answers the pending camera or gallery request with a picture file, or cancels it (file null).
        internal static void Answer(string file)
        {
            var request = Request;
            if (request == null)
            {
                throw new InvalidOperationException("no camera or gallery request is waiting");
            }
            Intent data = null;
            if (file != null)
            {
                string path = Path.GetFullPath(file);
                if (!File.Exists(path))
                {
                    throw new FileNotFoundException("no such file: " + file);
                }
                data = new Intent();
                if (request.Kind == "camera")
                {
                    data.PutExtra("data", Graphics.BitmapFactory.DecodeFile(path, null));
                }
                else
                {
                    data.SetData(Net.Uri.Parse("file://" + path));
                }
            }
            Request = null;
            Os.Guard(() => request.Caller.DeliverResult(request.RequestCode, file != null ? Result.Ok : Result.Canceled, data));
            Schedule();
        }

        internal static void Reset()
        {
            lock (pending)
            {
                pending.Clear();
                Stack.Clear();
                scheduled = false;
            }
            resumed = null;
            Request = null;
        }
    }
}
