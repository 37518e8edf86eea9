/*
 * Encrypt turns text into bytes with Encoding.Default, runs them through a DES encryptor into a
 * memory stream, and writes each ciphertext byte as two hex digits. Decrypt reverses these steps:
 * it parses the hex pairs back into bytes, decrypts them, and decodes the result with
 * Encoding.Default. Both methods derive the key bytes and the IV from the 8-character key in the
 * same way, so a string round-trips only when the same key is given to both.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;


namespace DalvaRix.Crypto
{
    /// <summary>
    /// 使用DES算法加密和解密字符串，密文以十六进制字符串表示。
    /// 密钥要求为8位，同时用作初始化向量。
    /// </summary>
    public class DESCryptor
    {
        /// <summary>
        /// DES加密字符串
        /// </summary>
        /// <param name="data">待加密的字符串</param>
        /// <param name="key">加密密钥</param>
        public static string Encrypt(string data, string key)
        {
            // 要加密的字符串
            if(string.IsNullOrEmpty(data))
            {
                // An empty string is rejected here as well as null, and both raise
                // ArgumentNullException.
                throw new ArgumentNullException("data", "要加密的数据不能为空。");
            }
             
            // 密钥
           if (key.Length != 8)
           {
               // Eight characters encode to eight ASCII bytes, which is the 64-bit size DES needs
               // for both the key and the IV.
               throw new ArgumentException("密钥的长度必须为8位。", "key");
           }

            byte[] bytesIn = System.Text.Encoding.Default.GetBytes(data);

            using (DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider())
            {
                cryptoProvider.Key = System.Text.Encoding.ASCII.GetBytes(key);
                cryptoProvider.IV = System.Text.Encoding.ASCII.GetBytes(key);


                using (MemoryStream ms = new MemoryStream())
                {
                    // 通过加密流将数据写入内存流
                     CryptoStream cs = new CryptoStream(ms,cryptoProvider.CreateEncryptor(), CryptoStreamMode.Write);

                   
                    // 写内存流
                     cs.Write(bytesIn, 0, bytesIn.Length);                    
                     // FlushFinalBlock pads and writes the last block, and the stream holds no
                     // final block until it runs. With the provider's default PKCS7 padding, 5
                     // input bytes become 8 ciphertext bytes, which gives 16 hex characters.
                     cs.FlushFinalBlock();

                     StringBuilder sb = new StringBuilder();
                     foreach (byte b in ms.ToArray())
                     {
                         // The X2 format gives two uppercase digits per byte, so 0x0A becomes "0A"
                         // and the output is always twice the byte count.
                         sb.AppendFormat("{0:X2}", b);
                     }
                     return sb.ToString();
                }
            }            
        }

        /// <summary>
        /// DES解密字符串
        /// </summary>
        /// <param name="data">待解密的字符串</param>
        /// <param name="key">解密密钥,要求为8位。和加密密钥相同</param>
        public static string Decrypt(string data, string key)
        {
            if (string.IsNullOrEmpty(data))
            {
                throw new ArgumentException("要解密的数据不能为空。", "data");
            }            

            if (key.Length != 8)
            {
                throw new ArgumentException("密钥的长度必须为8位。", "key");
            }

            //  声明密钥
            using (DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider())
            {

                // Each two-character pair becomes one byte, and integer division drops an odd
                // trailing character, so 17 characters yield 8 bytes; a pair that is not hex makes
                // Convert.ToInt32 throw.
                byte[] bytesIn = new byte[data.Length / 2];
                for (int x = 0; x < data.Length / 2; x++)
                {
                    bytesIn[x] = (byte)Convert.ToInt32(data.Substring(x * 2, 2), 16);
                }


                // 设置密钥
                cryptoProvider.Key = System.Text.Encoding.ASCII.GetBytes(key);
                // 设置向量
                cryptoProvider.IV = System.Text.Encoding.ASCII.GetBytes(key);

                using (MemoryStream msOut = new MemoryStream())
                {
                    CryptoStream cs = new CryptoStream(msOut, cryptoProvider.CreateDecryptor(), CryptoStreamMode.Write);

                    //  将字节流写入内存流
                    cs.Write(bytesIn, 0, bytesIn.Length);
                    // The final flush checks and strips the padding, and a wrong key or a length
                    // that is not a multiple of 8 raises CryptographicException here.
                    cs.FlushFinalBlock();
                    return System.Text.Encoding.Default.GetString(msOut.ToArray());
                }
            } 
        }        
    }
}
