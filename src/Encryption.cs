using System;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Objects;
using PELTELOR.ElreVia.Commands;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Project;
using PELTELOR.ElreVia.InfoObject;
using PELTELOR.ElreVia.Core.View;
using PELTELOR.ElreVia.Core.Device;
using ELREVIA.Engine;
using System.Diagnostics.CodeAnalysis;
using PELTELOR.ElreVia.MessageService;

namespace PELTELOR.ElreVia.Frame
{
    public class Encryption
    {
        #region Methods

        /// <summary>
        /// Encrypt a bytes source and save to a bytes array in specific Key and IV
        /// </summary>
        /// <param name="clearText">Bytes source</param>
        /// <param name="Key">Key</param>
        /// <param name="IV">IV</param>
        /// <returns>return encrypted bytes array</returns>
        static byte[] EncryptString(byte[] clearText, byte[] Key, byte[] IV)
        {
            MemoryStream ms = new MemoryStream();
            Rijndael alg = Rijndael.Create();
            alg.Key = Key;
            alg.IV = IV;
            CryptoStream cs = new CryptoStream(ms,
                alg.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(clearText, 0, clearText.Length);
            // Closing the crypto stream writes the final padded block; reading the buffer before
            // this would lose the tail.
            cs.Close();
            return ms.ToArray();
        }

        /// <summary>
        /// Encrypt a string with a key and bytes array
        /// </summary>
        /// <param name="clearText">string source</param>
        /// <param name="Password">Key which used to encryption </param>
        /// <returns>return encryption source and save to a base64 string</returns>
        internal static string EncryptString(string clearText, string Password)
        {
            // Null or empty input yields an empty string, so an empty result cannot be told apart
            // from empty input.
            if (string.IsNullOrEmpty(clearText))
            {
                return string.Empty;
            }

            try
            {
                // UTF-16 gives two bytes per character. With padding to 16-byte blocks, "abc" (6
                // bytes) becomes 16 bytes, which is 24 Base64 characters.
                byte[] clearBytes = System.Text.Encoding.Unicode.GetBytes(clearText);
                // Decryption must use the same password and the same salt bytes, or it derives a
                // different key.
                PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, 
                    // Initial the derivation value
                    new byte[] { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c });
                // The key (32 bytes) is taken before the IV (16 bytes) from one derivation stream.
                // Swapping the two calls changes both values and breaks reading data written
                // earlier.
                byte[] KEY = pdb.GetBytes(32);
                byte[] IV = pdb.GetBytes(16);
                return Convert.ToBase64String(EncryptString(clearBytes, KEY, IV));
            }
            catch (Exception)
            {
                // Any failure returns an empty string instead of throwing.
                return string.Empty;
            }
        }

        /// <summary>
        /// Decrypt a bytes array and save to a bytes array in specific Key and IV
        /// </summary>
        /// <param name="cipherData">Bytes source</param>
        /// <param name="Key">Key</param>
        /// <param name="IV">IV</param>
        /// <returns>return decrypted bytes array</returns>
        static byte[] DecryptString(byte[] cipherData, byte[] Key, byte[] IV)
        {
            MemoryStream ms = new MemoryStream();
            Rijndael alg = Rijndael.Create();
            alg.Key = Key;
            alg.IV = IV;
            CryptoStream cs = new CryptoStream(ms,
                alg.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(cipherData, 0, cipherData.Length);
            cs.Close();
            return ms.ToArray();
        }

        /// <summary>
        /// Decrypt a base64 string with a key
        /// </summary>
        /// <param name="cipherText">string source</param>
        /// <param name="Password">Key which used to decryption </param>
        /// <returns>return decryption string and save to a string</returns>
        internal static string DecryptString(string cipherText, string Password)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return string.Empty;
            }
            try
            {
                // Invalid Base64, a wrong password or bad padding all end in the catch below and
                // give an empty string.
                byte[] cipherBytes = Convert.FromBase64String(cipherText);
                PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password,
                    // Initial the derivation value
                    new byte[] { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c });
                byte[] KEY = pdb.GetBytes(32);
                byte[] IV = pdb.GetBytes(16);
                byte[] clearBytes = DecryptString(cipherBytes, KEY, IV);
                // Must match the UTF-16 encoding used when encrypting.
                return System.Text.Encoding.Unicode.GetString(clearBytes);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        #endregion
    }
}
