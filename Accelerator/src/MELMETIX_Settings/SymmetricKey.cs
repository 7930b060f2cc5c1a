using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Accelerator.MELMETIX_Settings
{
    /// <summary>
    /// A symmetric key used for encryption.
    /// The key itself is derived from the supplied pass phrase.
    ///
    /// Each encryption includes a randomly generated initialization vector, and
    /// is therefore non-idempotent.
    /// </summary>
    public class SymmetricKey
    {
        private Aes _aes;
        private int _ivSize;

        /// <summary>
        /// Initializes the key, deriving it from the supplied <paramref
        /// name="passPhrase" />.
        /// </summary>
        /// <param name="passPhrase">the pass phrase</param>
        public SymmetricKey(string passPhrase)
        {
            _aes = Aes.Create();
            _ivSize = _aes.BlockSize / 8;

            // use a standard hash to turn the pass phrase into 32-bytes
            // (suitable for an AES symmetric key)
            var sha = SHA256.Create();
            _aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(passPhrase));
        }

        /// <summary>
        /// Encrypts the bytes using a randomly generated initialization vector,
        /// and then prepends the initialization vector to the ciphertext before returning.
        /// </summary>
        /// <param name="data">the data to encrypt</param>
        /// <returns>the encrypted data</returns>
        public byte[] EncryptData(byte[] data)
        {
            using (var m = new MemoryStream())
            {
                // ensure an IV is generated
                _aes.GenerateIV();

                // write IV to output stream
                m.Write(_aes.IV, 0, _aes.IV.Length);

                // now encrypt the data as usual
                using (var stream = new CryptoStream(
                    m, _aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    stream.Write(data, 0, data.Length);
                    stream.FlushFinalBlock();

                    return m.ToArray();
                }
            }
        }

        /// <summary>
        /// Performs a base-64 encryption using <see cref="EncryptData" />.
        /// </summary>
        /// <param name="clearText">the string to encrypt</param>
        /// <returns>the Base-64 encoded ciphertext</returns>
        public string EncryptStringBase64(string clearText)
        {
            return Convert.ToBase64String(
                EncryptData(Encoding.UTF8.GetBytes(clearText ?? string.Empty)));
        }

        /// <summary>
        /// Reverses <see cref="EncryptData" />: reads the initialization vector in front of the ciphertext.
        /// </summary>
        /// <param name="data">the initialization vector followed by the ciphertext</param>
        /// <returns>the decrypted data</returns>
        public byte[] DecryptData(byte[] data)
        {
            byte[] iv = new byte[_ivSize];
            Array.Copy(data, iv, _ivSize);
            _aes.IV = iv;
            using (var m = new MemoryStream())
            {
                using (var stream = new CryptoStream(
                    m, _aes.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    stream.Write(data, _ivSize, data.Length - _ivSize);
                    stream.FlushFinalBlock();

                    return m.ToArray();
                }
            }
        }

        /// <summary>
        /// Reverses <see cref="EncryptStringBase64" />.
        /// </summary>
        /// <param name="cipherText">the Base-64 encoded ciphertext</param>
        /// <returns>the clear text</returns>
        public string DecryptStringBase64(string cipherText)
        {
            return Encoding.UTF8.GetString(DecryptData(Convert.FromBase64String(cipherText)));
        }
    }
}
