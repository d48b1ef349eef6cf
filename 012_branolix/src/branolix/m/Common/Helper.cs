using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using branolix.Localization.Wpf;

namespace branolix.m.Common
{
    /// <summary>
    /// Small helpers of the apps: the UI language, an id of this machine, an MD5 of a text and
    /// the encryption of stored secrets (e.g. the mail checker's password).
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// The UI language, as its two-letter code ("de") or its full name ("de-CH").
        /// </summary>
        public static string GetLanguage(bool twoLetter)
        {
            return twoLetter ? CultureManager.UICulture.TwoLetterISOLanguageName : CultureManager.UICulture.Name;
        }

        /// <summary>
        /// The MD5 of the first active network adapter's address and the machine name.
        /// </summary>
        public static string GetHardwareId()
        {
            var adapter = NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
            return ((adapter != null ? adapter.GetPhysicalAddress().ToString() : "") + Environment.MachineName).ToMD5();
        }

        /// <summary>
        /// The MD5 of the text's UTF-8 bytes, as 32 lower-case hex digits.
        /// </summary>
        public static string ToMD5(this string text)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
        }

        /// <summary>
        /// AES of the text, keyed by the password's SHA-256 and the iv's MD5, as Base64. An empty
        /// text stays empty.
        /// </summary>
        public static string Encrypt(string text, string password, string iv)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            using (var aes = CreateAes(password, iv))
            using (var encryptor = aes.CreateEncryptor())
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        public static string Decrypt(string text, string password, string iv)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            using (var aes = CreateAes(password, iv))
            using (var decryptor = aes.CreateDecryptor())
            {
                var bytes = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        private static Aes CreateAes(string password, string iv)
        {
            var aes = Aes.Create();
            using (var sha = SHA256.Create())
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(password));
            using (var md5 = MD5.Create())
                aes.IV = md5.ComputeHash(Encoding.UTF8.GetBytes(iv));
            return aes;
        }
    }
}
