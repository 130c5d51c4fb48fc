// Stand-in for Mono.Android: Android.App.Activity, Result and the [Activity] attribute.
using System;
using Android.Content;
using Android.Content.PM;
using Android.Host;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public bool MainLauncher { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }

        public Type ParentActivity { get; set; }
    }

    public class Activity : Context
    {
        ViewGroup content;

        internal bool Finishing;
        internal Activity ResultTo;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;

        public Intent Intent { get; private set; }

        public string Title
        {
            get { return ActivityManager.LabelOf(GetType()); }
        }

        public LayoutInflater LayoutInflater
        {
            get { return LayoutInflater.From(this); }
        }

        // The window's content: the root the layout set by SetContentView hangs from.
        internal ViewGroup Content
        {
            get { return content ?? (content = new ViewGroup(this)); }
        }

        internal void Attach(Intent intent, Activity resultTo, int requestCode)
        {
            Intent = intent;
            ResultTo = resultTo;
            RequestCode = requestCode;
        }

        internal void PerformCreate()
        {
            // Always passes a null bundle; Android passes the saved state when it recreates an
            // activity.
            OnCreate(null);
        }

        internal void PerformResume()
        {
            OnResume();
        }

        internal void DeliverResult(int requestCode, Result resultCode, Intent data)
        {
            OnActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Internal in this stub, while Android's SetResult is public and called by the activity
        /// itself.
        /// </summary>
        internal void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public void SetContentView(int layoutResID)
        {
            Content.RemoveAllViews();
            Content.AddView(LayoutInflater.Inflate(layoutResID, null));
        }

        public T FindViewById<T>(int id) where T : View
        {
            return Content.FindViewById<T>(id);
        }

        public View FindViewById(int id)
        {
            return Content.FindViewById(id);
        }

        public void RunOnUiThread(Action action)
        {
            UiThread.Main.Run(action);
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            ActivityManager.Start(this, intent, requestCode);
        }

        public void Finish()
        {
            if (Finishing)
            {
                return;
            }
            Finishing = true;
            ActivityManager.Schedule();
        }
    }
}
