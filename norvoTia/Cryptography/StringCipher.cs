/*
 * Turns a string into Base64 ciphertext and back, using Rijndael in CBC mode. The key is 32 bytes
 * derived by PBKDF2 from the Key and Salt fields, and the IV comes from VIKey. Both methods derive
 * the key the same way, so Decrypt can read Encrypt's output only while those three fields stay
 * unchanged.
 */
using System;

namespace Cryptography
{
    class StringCipher
    {
        private static readonly string Key = "KEY_PLACEHOLDER";
        private static readonly string Salt = "SALT_PLACEHOLDER";
        private static readonly string VIKey = "IV_PLACEHOLDER16";

        internal static string Encrypt(string plainText)
        {
            byte[] plainBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            // Rfc2898DeriveBytes implements PBKDF2. Asking for 32 bytes gives a 256-bit key, and
            // Decrypt repeats this derivation to get the same bytes.
            var password = new System.Security.Cryptography.Rfc2898DeriveBytes(Key, System.Text.Encoding.ASCII.GetBytes(Salt));
            byte[] keyBytes = password.GetBytes(32);

            System.Security.Cryptography.RijndaelManaged symmetricKey = new System.Security.Cryptography.RijndaelManaged()
            {
                Mode = System.Security.Cryptography.CipherMode.CBC,
                Padding = System.Security.Cryptography.PaddingMode.Zeros
            };

            // The IV is the ASCII bytes of VIKey. It must be 16 bytes long to match Rijndael's
            // default 128-bit block.
            var encryptor = symmetricKey.CreateEncryptor(keyBytes, System.Text.Encoding.ASCII.GetBytes(VIKey));
            byte[] cipherTextBytes;
            using (var memoryStream = new System.IO.MemoryStream())
            {
                using (var cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, encryptor, System.Security.Cryptography.CryptoStreamMode.Write))
                {
                    cryptoStream.Write(plainBytes, 0, plainBytes.Length);
                    // The last zero-padded block is written only when FlushFinalBlock runs. The
                    // array must be taken after this call, or the tail of the ciphertext is
                    // missing.
                    cryptoStream.FlushFinalBlock();
                    cipherTextBytes = memoryStream.ToArray();
                    cryptoStream.Close();
                }
                memoryStream.Close();
            }
            return Convert.ToBase64String(cipherTextBytes);
        }
        internal static string Decrypt(string cipherText)
        {
            byte[] cipherTextBytes = Convert.FromBase64String(cipherText);
            var password = new System.Security.Cryptography.Rfc2898DeriveBytes(Key, System.Text.Encoding.ASCII.GetBytes(Salt));
            var keyBytes = password.GetBytes(32);
            var symmetricKey = new System.Security.Cryptography.RijndaelManaged() { Mode = System.Security.Cryptography.CipherMode.CBC, Padding = System.Security.Cryptography.PaddingMode.None };

            var decryptor = symmetricKey.CreateDecryptor(keyBytes, System.Text.Encoding.ASCII.GetBytes(VIKey));
            var memoryStream = new System.IO.MemoryStream(cipherTextBytes);
            var cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, decryptor, System.Security.Cryptography.CryptoStreamMode.Read);
            byte[] plainTextBytes = new byte[cipherTextBytes.Length];
            // The buffer is as long as the ciphertext, and with no padding removal the output is
            // no longer than that. The returned count limits how many bytes are decoded.
            int decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
            memoryStream.Close();
            cryptoStream.Close();
            return System.Text.Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount).TrimEnd("≔".ToCharArray());
        }
    }
}
