/*
 * These methods encrypt and decrypt with TripleDES in ECB mode, and the key they use is the
 * 16-byte MD5 hash of the caller's key bytes. The string overloads sit on top of the byte
 * overloads: Encrypt encodes data and key with Encoding.Default and returns Base64, while Decrypt
 * decodes the Base64 and uses the same encoding unless the caller passes another one. A string
 * round-trips only when the key bytes, and so the MD5 key, are the same on both sides.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace DalvaRix.Crypto
{
    /// <summary>
    /// 使用TripleDES算法（ECB模式）加密和解密数据，密钥经MD5散列后使用。
    /// </summary>
    public class TripleDESCryptor
    {
        #region Decrypt
        /// <summary>
        /// 解密数据
        /// </summary>
        /// <param name="data">要解密的数据</param>
        /// <param name="key">密钥</param>
        /// <returns>已被解密的数据</returns>
        public static string Decrypt(string data, string key)
        {
            if (string.IsNullOrEmpty(data))
            {
                throw new ArgumentNullException("data");
            }

            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }

            // Using Encoding.Default matches Encrypt(string, string), which encodes both data and
            // key with it.
            return Decrypt(data, key, Encoding.Default);
        }

        /// <summary>
        /// 解密数据
        /// </summary>
        /// <param name="data">要解密的数据</param>
        /// <param name="key">密钥</param>
        /// <param name="encoding">字符编码方式</param>
        /// <returns>已被解密的数据</returns>
        public static string Decrypt(string data, string key, Encoding encoding)
        {
            if (string.IsNullOrEmpty(data))
            {
                throw new ArgumentNullException("data");
            }

            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }

            // Text that is not valid Base64 throws FormatException before any decryption happens.
            byte[] arrData = Convert.FromBase64String(data);
            // The key is hashed from these bytes, so an encoding other than the one used to
            // encrypt gives a different key and the decryption fails or returns wrong text.
            byte[] keyMake = encoding.GetBytes(key);
            return encoding.GetString(Decrypt(arrData, keyMake));
        }

        /// <summary>
        /// 解密数据
        /// </summary>
        /// <param name="arrData">要解密的数据</param>
        /// <param name="key">密钥</param>
        /// <returns>已被解密的数据</returns>
        public static byte[] Decrypt(byte[] arrData, byte[] key)
        {
            if (arrData == null)
            {
                throw new ArgumentNullException("arrData");
            }
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            using (var tcsp = new TripleDESCryptoServiceProvider())
            {
                // MD5 always yields 16 bytes, a two-key TripleDES length, so a key of any length
                // can be used.
                tcsp.Key = MakeMD5(key);
                // ECB uses no IV, so the key is the only setting that must match Encrypt(byte[],
                // byte[]).
                tcsp.Mode = CipherMode.ECB;
                // TransformFinalBlock decrypts all blocks and removes the padding in one call, and
                // wrong key bytes usually surface here as CryptographicException.
                return tcsp.CreateDecryptor().TransformFinalBlock(arrData, 0, arrData.Length);
            }
        }
        #endregion

        #region Encrypt

        /// <summary>
        /// 加密数据
        /// </summary>
        /// <param name="data">要加密数据</param>
        /// <param name="key">密钥</param>
        /// <returns>已被 BASE64 编码至字符串的已被加密的数据</returns>
        public static string Encrypt(string data, string key)
        {
            if (string.IsNullOrEmpty(data))
            {
                throw new ArgumentNullException("data");
            }
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }

            byte[] arrData = Encoding.Default.GetBytes(data);
            byte[] keyMake = Encoding.Default.GetBytes(key);

            // For example, 10 data bytes pad to 16 ciphertext bytes, which encode to 24 Base64
            // characters.
            return Convert.ToBase64String(Encrypt(arrData, keyMake));
        }

        /// <summary>
        /// 加密数据
        /// </summary>
        /// <param name="data">要加密的数据</param>
        /// <param name="key">密钥</param>
        /// <returns>已被加密的数据</returns>
        public static byte[] Encrypt(byte[] data, byte[] key)
        {
            using (var tcsp = new TripleDESCryptoServiceProvider())
            {
                // This key and the mode must stay the same as in Decrypt(byte[], byte[]), or data
                // encrypted here cannot be read back.
                tcsp.Key = MakeMD5(key);
                tcsp.Mode = CipherMode.ECB;

                // The default PKCS7 padding adds 1 to 8 bytes, so the output is a multiple of 8
                // and always longer than the input.
                return tcsp.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
            }
        }

        /// <summary>
        /// 计算数据的MD5散列值。
        /// </summary>
        /// <param name="data">要进行哈希计算的数据</param>
        /// <returns>数据的加密散列值。</returns>
        public static byte[] MakeMD5(byte[] data)
        {
            using (var m5 = new MD5CryptoServiceProvider())
            {
                // ComputeHash returns 16 bytes for any input length, including an empty array.
                return m5.ComputeHash(data);
            }
        }

        #endregion
    }
}
