// Stand-in for Android's Application.Context and Settings.Secure: the only setting read is the
// Android id, given here as a stable id of this machine (from /etc/machine-id, else its name).
using System.Security.Cryptography;
using System.Text;
using Android.Content;

namespace Android.Content
{
    public class ContentResolver { }

    public class Context
    {
        public ContentResolver ContentResolver { get; } = new();
    }
}

namespace Android.App
{
    public class Application
    {
        public static Context Context { get; } = new();
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>
            /// Like a device's Android id: 16 hex digits that stay the same on this machine.
            /// </summary>
            public static string GetString(ContentResolver resolver, string name)
            {
                if (name != AndroidId)
                    return null;
                string machine = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(machine));
                return Convert.ToHexString(hash, 0, 8).ToLowerInvariant();
            }
        }
    }
}
