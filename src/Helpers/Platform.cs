/*
 * Returns the Android device's ANDROID_ID from secure settings, read through the application
 * context's content resolver.
 */
using Android.App;
using Android.Content;
using Android.Provider;

namespace Analitico.Helpers
{
    internal static class Platform
    {
        internal static string GetDeviceSerial()
        {
            var deviceId = Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, Settings.Secure.AndroidId);
            return deviceId;
        }
    }
}
