/*
 * Runs each library feature once as a demonstration. The command-line words, or a default
 * greeting, are DES-encrypted and decrypted with one fixed key, then written as readme.txt into a
 * temporary folder that is zipped with a password and unzipped again. A two-row DataTable is
 * printed as JSON, and the text is cached for a minute and read back. Each step prints its result,
 * so the decrypted and unzipped text should both match the input.
 */
using System;
using System.Data;
using System.IO;
using DalvaRix.Caching;
using DalvaRix.Crypto;
using DalvaRix.IO;
using DalvaRix.Json;

namespace DalvaRix.Example
{
    /// <summary>
    /// 示例：加密解密命令行给出的文字，压缩并解压一个文件夹，输出 DataTable 的 JSON，缓存一个有过期时间的值
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            string text = args.Length > 0 ? string.Join(" ", args) : "Hello, DalvaRix";
            string cipher = DESCryptor.Encrypt(text, "12345678");
            Console.WriteLine("DES encrypted: " + cipher);
            Console.WriteLine("DES decrypted: " + DESCryptor.Decrypt(cipher, "12345678"));

            // The folders under the system temp path are reused on later runs, and CreateDirectory
            // does nothing when docs already exists.
            string work = Path.Combine(Path.GetTempPath(), "DalvaRix.Example");
            string source = Path.Combine(work, "docs");
            Directory.CreateDirectory(source);
            File.WriteAllText(Path.Combine(source, "readme.txt"), text);
            ZipCompressor.ZipDirectory(source, Path.Combine(work, "docs.zip"), "secret");
            ZipCompressor.UnZip(Path.Combine(work, "docs.zip"), Path.Combine(work, "out"), "secret", true);
            // Reading out/docs/readme.txt relies on the archive keeping the docs folder name in
            // its entry paths.
            Console.WriteLine("Unzipped: " + File.ReadAllText(Path.Combine(work, "out", "docs", "readme.txt")));

            DataTable table = new DataTable();
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("Name", typeof(string));
            table.Rows.Add(1, "apple");
            table.Rows.Add(2, "pear");
            Console.WriteLine("JSON: " + JSerializer.Serialize(table));

            // The using block disposes the cache right after the value is read back.
            using (ObjectCache<string> cache = new ObjectCache<string>())
            {
                cache.Set("greeting", text, DateTime.Now.AddMinutes(1));
                Console.WriteLine("Cached: " + cache.Get("greeting"));
            }
        }
    }
}
