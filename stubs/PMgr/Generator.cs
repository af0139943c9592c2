// Stand-in for the maker's PMgr key generator: a six-digit code from the identifier and the hour it
// is given, so the same identifier gives the same code for the whole of that hour.
using System.Security.Cryptography;
using System.Text;

namespace PMgr
{
    public static class Generator
    {
        public static string GTP4A(string identifier, DateTime dateTime)
        {
            byte[] key = Encoding.UTF8.GetBytes(identifier ?? string.Empty);
            byte[] hour = Encoding.UTF8.GetBytes(dateTime.ToString("yyyyMMddHH"));
            byte[] hash = HMACSHA256.HashData(key, hour);
            uint number = BitConverter.ToUInt32(hash, 0);
            return (number % 1000000).ToString("D6");
        }
    }
}
