// Stand-in for Xamarin.GooglePlayServices.Basement: Android.Gms.Common.GoogleApiAvailability and ConnectionResult.
using Android.Content;

namespace Android.Gms.Common
{
    public class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
    }

    // The device has Google Play services.
    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Context context)
        {
            return ConnectionResult.Success;
        }
    }
}
