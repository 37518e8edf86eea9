/*
 * Tests the DES and TripleDES helpers. The checks cover text and bytes round-tripping with the
 * same key, the format and length of the output, the MD5 helper, and which empty inputs or
 * wrong-length keys are refused.
 */
using System;
using System.Linq;
using System.Text;
using DalvaRix.Crypto;
using Xunit;

namespace DalvaRix.Tests
{
    public class DESCryptorTests
    {
        [Fact]
        public void EncryptToHex_DecryptBack()
        {
            string cipher = DESCryptor.Encrypt("加密 text", "abcd1234");
            // The cipher must be 32 uppercase hex characters, which is 16 bytes, or two 8-byte DES
            // blocks, for this input.
            Assert.Matches("^([0-9A-F]{2}){16}$", cipher);
            // Changing a single key character must change the cipher text.
            Assert.NotEqual(cipher, DESCryptor.Encrypt("加密 text", "abcd1235"));
            Assert.Equal("加密 text", DESCryptor.Decrypt(cipher, "abcd1234"));
        }

        [Fact]
        public void EmptyDataAndKeysNotOf8Characters_AreRefused()
        {
            Assert.Throws<ArgumentNullException>(() => DESCryptor.Encrypt("", "abcd1234"));
            // DES keys must be exactly 8 characters: 7 here and 9 in the Decrypt case below are
            // both refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => DESCryptor.Encrypt("text", "abcd123"));
            Assert.Throws<ArgumentException>(() => DESCryptor.Decrypt("", "abcd1234"));
            Assert.Throws<ArgumentException>(() => DESCryptor.Decrypt("00", "abcd12345"));
        }
    }

    public class TripleDESCryptorTests
    {
        [Fact]
        public void StringsAndBytes_RoundTrip()
        {
            string cipher = TripleDESCryptor.Encrypt("三重 DES", "key");
            // The Base64 cipher decodes to 16 bytes, two 8-byte blocks. A key of only three
            // characters is accepted here, unlike the DES helper.
            Assert.Equal(16, Convert.FromBase64String(cipher).Length);
            Assert.Equal("三重 DES", TripleDESCryptor.Decrypt(cipher, "key"));
            Assert.Equal("三重 DES", TripleDESCryptor.Decrypt(cipher, "key", Encoding.UTF8));

            byte[] data = Enumerable.Range(0, 20).Select(i => (byte)i).ToArray();
            byte[] key = { 1, 2, 3 };
            // 20 bytes of data come back as 24, padded up to the next multiple of the 8-byte
            // block.
            byte[] encrypted = TripleDESCryptor.Encrypt(data, key);
            Assert.Equal(24, encrypted.Length);
            Assert.Equal(data, TripleDESCryptor.Decrypt(encrypted, key));
        }

        [Fact]
        public void MakeMD5_HashesTheData()
        {
            // The expected value is the standard MD5 digest of "abc", compared as hex with the
            // dashes removed.
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", BitConverter.ToString(TripleDESCryptor.MakeMD5(Encoding.ASCII.GetBytes("abc"))).Replace("-", ""));
        }

        [Fact]
        public void EmptyDataOrKey_AreRefused()
        {
            Assert.Throws<ArgumentNullException>(() => TripleDESCryptor.Encrypt("", "key"));
            Assert.Throws<ArgumentNullException>(() => TripleDESCryptor.Encrypt("text", null));
            Assert.Throws<ArgumentNullException>(() => TripleDESCryptor.Decrypt("", "key"));
            Assert.Throws<ArgumentNullException>(() => TripleDESCryptor.Decrypt(null, new byte[1]));
        }
    }
}
