/*
 * Turns strings into Base64 TripleDES ciphertext and back. Both methods derive the same key from
 * an MD5 hash of a fixed passphrase and use the same ECB mode and PKCS7 padding, so text from
 * Encrypt decrypts only while these settings match in both.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Serialize {
    public class Utility {
        /// <summary>
        /// Encrypts the specified string using the TripleDES encryption algorithm
        /// </summary>
        /// <param name="toEncrypt">The string to encrypt</param>
        /// <returns>The encrypted string value</returns>
        public static string Encrypt(string toEncrypt) {
            byte[] key;
            // Encoding.UTF8.GetBytes throws ArgumentNullException on a null input.
            byte[] bytes = Encoding.UTF8.GetBytes(toEncrypt);
            string passphrase = "REPLACE_WITH_PASSPHRASE";
            MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
            // MD5 yields 16 bytes, which TripleDES accepts as a two-part key; no IV is set because
            // ECB does not use one.
            key = hashmd5.ComputeHash(Encoding.UTF8.GetBytes(passphrase));
            hashmd5.Clear();
            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
            tdes.Key = key;
            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.PKCS7;

            ICryptoTransform cTransform = tdes.CreateEncryptor();
            // PKCS7 pads to the 8-byte block, so a 5-byte string becomes 8 cipher bytes and an
            // 8-byte one becomes 16.
            byte[] resultArray = cTransform.TransformFinalBlock(bytes, 0, bytes.Length);
            tdes.Clear();
            // Base64 lets the binary output be stored as text; for example, 8 bytes encode to 12
            // characters.
            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        /// <summary>
        /// DeCrypts the specified string using the TripleDES DeCryption algorithm
        /// </summary>
        /// <param name="cipherString">The string to DeCrypt</param>
        /// <returns>The decrypted string value</returns>
        public static string Decrypt(string cipherString) {
            byte[] key;
            // Throws FormatException on input that is not valid Base64, before any key work.
            byte[] bytes = Convert.FromBase64String(cipherString);
            string passphrase = "REPLACE_WITH_PASSPHRASE";
            MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
            key = hashmd5.ComputeHash(Encoding.UTF8.GetBytes(passphrase));
            hashmd5.Clear();

            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
            tdes.Key = key;
            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.PKCS7;

            ICryptoTransform cTransform = tdes.CreateDecryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(bytes, 0, bytes.Length);
            tdes.Clear();
            // Uses UTF-8 to match the encoding Encrypt applied to the plaintext.
            return Encoding.UTF8.GetString(resultArray);
        }
    }
}
