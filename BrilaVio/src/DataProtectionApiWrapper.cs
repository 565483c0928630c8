/*
 * Extension methods turn a string into base64 text protected with the Windows Data Protection API,
 * and back again. Text is encoded as UTF-16 on both sides, so Decrypt returns exactly what Encrypt
 * took, and no extra entropy is passed.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace BrilaVio
{
    public static class DataProtectionApiWrapper
    {
        /// <summary>
        /// Machine scope lets any account on this computer unprotect the data, but text protected
        /// on another machine cannot be decrypted here.
        /// </summary>
        private const DataProtectionScope Scope = DataProtectionScope.LocalMachine;

        public static string Encrypt(this string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException(nameof(text));
            }

            return Convert.ToBase64String(ProtectedData.Protect(Encoding.Unicode.GetBytes(text), null, Scope));
        }

        public static string Decrypt(this string cipher)
        {
            if (cipher == null)
            {
                throw new ArgumentNullException(nameof(cipher));
            }

            // Altered bytes or a cipher made on another machine raise CryptographicException,
            // which is rethrown as FormatException with the original kept as the inner exception.
            try
            {
                var clear = ProtectedData.Unprotect(Convert.FromBase64String(cipher), null, Scope);
                return Encoding.Unicode.GetString(clear);
            }
            catch (CryptographicException ex)
            {
                throw new FormatException("The provided cipher is not a valid base64 string.", ex);
            }
        }
    }
}
