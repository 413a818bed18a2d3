using System;
using System.Linq;

namespace MeltaVex.Mail
{
    internal static class Text
    {
        private const string Chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        private static readonly Random random = new Random();

        /// <summary>
        /// Random alphanumeric string, e.g. the hash of a download link.
        /// </summary>
        public static string RandomString(int length)
        {
            lock (random)
                return new string(Enumerable.Range(0, length).Select(i => Chars[random.Next(Chars.Length)]).ToArray());
        }
    }
}
