/*
 * Tests for ZipCompressor, each run in its own folder taken from the inherited folder field, with
 * PathOf building paths inside it. Single files, directory trees (with and without a password),
 * overwrite handling, entries whose names climb out of the target, and missing sources are each
 * zipped or unzipped. The results are then checked on disk, or by reading the archive with
 * SharpZipLib's ZipFile.
 */
using System;
using System.IO;
using System.Linq;
using DalvaRix.IO;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace DalvaRix.Tests
{
    public class ZipCompressorTests : TempFolderTests
    {
        private string PathOf(params string[] parts)
        {
            // The base folder is put first, so PathOf("out", "a.txt") gives <folder>/out/a.txt.
            return Path.Combine(new[] { folder }.Concat(parts).ToArray());
        }

        [Fact]
        public void ZipFile_UnZip_GivesTheFileBackUnderItsOwnName()
        {
            File.WriteAllText(PathOf("a.txt"), "单个文件");
            ZipCompressor.ZipFile(PathOf("a.txt"), PathOf("one.zip"));
            // The same file is zipped a second time with two extra numeric arguments; both
            // archives must unzip to the same text.
            ZipCompressor.ZipFile(PathOf("a.txt"), PathOf("chunked.zip"), 9, 3);

            ZipCompressor.UnZip(PathOf("one.zip"), PathOf("out"), null, true);
            ZipCompressor.UnZip(PathOf("chunked.zip"), PathOf("out2"), null, true);

            // The extracted folder holds only a.txt at its root, so a zipped file is stored under
            // its bare name with no folder path.
            Assert.Equal(new[] { PathOf("out", "a.txt") }, Directory.GetFileSystemEntries(PathOf("out")));
            Assert.Equal("单个文件", File.ReadAllText(PathOf("out", "a.txt")));
            Assert.Equal("单个文件", File.ReadAllText(PathOf("out2", "a.txt")));
        }

        [Fact]
        public void ZipDirectory_WithPassword_UnZip_GivesTheSameTree()
        {
            Directory.CreateDirectory(PathOf("src", "sub"));
            File.WriteAllText(PathOf("src", "a.txt"), "A");
            File.WriteAllText(PathOf("src", "sub", "b.txt"), "B");

            ZipCompressor.ZipDirectory(PathOf("src"), PathOf("dir.zip"), "pw");
            using (var zip = new ZipFile(PathOf("dir.zip")))
            {
                // Entry names start with the source folder's own name ("src/") and include
                // separate folder entries. They are sorted ordinally before comparing because the
                // order inside the archive is not part of the check.
                Assert.Equal(new[] { "src/", "src/a.txt", "src/sub/", "src/sub/b.txt" }, zip.Cast<ZipEntry>().Select(e => e.Name).OrderBy(n => n, StringComparer.Ordinal));
                Assert.True(zip.Cast<ZipEntry>().Where(e => e.IsFile).All(e => e.IsCrypted));
            }
            ZipCompressor.UnZip(PathOf("dir.zip"), PathOf("out"), "pw", true);

            Assert.Equal("A", File.ReadAllText(PathOf("out", "src", "a.txt")));
            Assert.Equal("B", File.ReadAllText(PathOf("out", "src", "sub", "b.txt")));
            // Exactly two files come out, so the folder entries produce directories only.
            Assert.Equal(2, Directory.GetFiles(PathOf("out"), "*", SearchOption.AllDirectories).Length);

            ZipCompressor.ZipDirectory(PathOf("src"), PathOf("plain.zip"), null);
            // The archive was made with a null password, and unzipping it with an empty-string
            // password still succeeds.
            ZipCompressor.UnZip(PathOf("plain.zip"), PathOf("plain"), "", true);
            Assert.Equal("B", File.ReadAllText(PathOf("plain", "src", "sub", "b.txt")));
        }

        [Fact]
        public void UnZip_KeepsExistingFilesUnlessOverWrite()
        {
            File.WriteAllText(PathOf("a.txt"), "new");
            ZipCompressor.ZipFile(PathOf("a.txt"), PathOf("one.zip"));
            Directory.CreateDirectory(PathOf("out"));
            File.WriteAllText(PathOf("out", "a.txt"), "old");

            // With overwrite false, the existing "old" file is left in place; the second call,
            // with true, replaces it.
            ZipCompressor.UnZip(PathOf("one.zip"), PathOf("out"), null, false);
            Assert.Equal("old", File.ReadAllText(PathOf("out", "a.txt")));

            ZipCompressor.UnZip(PathOf("one.zip"), PathOf("out"), null, true);
            Assert.Equal("new", File.ReadAllText(PathOf("out", "a.txt")));
        }

        [Fact]
        public void UnZip_SkipsEntriesOutsideTheTarget()
        {
            // The archive is written with SharpZipLib directly so that it can hold an entry named
            // "../x.txt", which would resolve to a path beside the target folder.
            using (var stream = new ZipOutputStream(File.Create(PathOf("evil.zip"))))
            {
                foreach (string name in new[] { "../x.txt", "inside.txt" })
                {
                    stream.PutNextEntry(new ZipEntry(name));
                    stream.Write(new byte[] { 65 }, 0, 1);
                }
            }
            Directory.CreateDirectory(PathOf("target"));

            ZipCompressor.UnZip(PathOf("evil.zip"), PathOf("target"), null, true);

            // x.txt would have landed in the parent folder; it must be absent while the entry
            // inside the target is still extracted.
            Assert.False(File.Exists(PathOf("x.txt")));
            Assert.True(File.Exists(PathOf("target", "inside.txt")));
        }

        [Fact]
        public void MissingSources_Throw()
        {
            Assert.Throws<FileNotFoundException>(() => ZipCompressor.ZipFile(PathOf("none.txt"), PathOf("none.zip")));
            // A failed ZipFile call must not leave a partial archive behind.
            Assert.False(File.Exists(PathOf("none.zip")));
            Assert.Throws<DirectoryNotFoundException>(() => ZipCompressor.ZipDirectory(PathOf("none"), PathOf("none.zip"), null));
            Assert.Throws<FileNotFoundException>(() => ZipCompressor.UnZip(PathOf("none.zip"), PathOf("out"), null, true));
        }
    }
}
