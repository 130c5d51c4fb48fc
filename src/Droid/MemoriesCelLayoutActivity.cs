/*
 * Displays the MemoriesCelLayout layout as a portrait activity and attaches a handler to its menu
 * button. The same layout is also the row template used by the memories list adapter.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Zallabex.Droid
{
    [Activity(Label = "MemoriesCelLayoutActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MemoriesCelLayoutActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.MemoriesCelLayout);
            ImageButton menuBtn = FindViewById<ImageButton>(Resource.Id.menuButton);

            menuBtn.Click += delegate
            {
            };
        }
    }
}
