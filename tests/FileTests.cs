/*
 * Covers the file objects that AddFile returns from the controller or from a directory object. The
 * tests check opening and @Create, the Path option, the transfer Mode, the properties and Refresh,
 * reading and writing Value, and the calls a file or a directory refuses. Files are written
 * straight into StandIn.Root, and the results are checked against that folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;

namespace CaoProv.FTPS.Tests
{
    public class FileTests
    {
        [Fact]
        public void OpensAnExistingNameAndRefusesAMissingOneWithoutCreate()
        {
            using (var standIn = new StandIn())
            {
                standIn.Put("a.txt", "abc");
                var controller = standIn.Connect();
                Assert.Equal("abc", controller.AddFile("a.txt", "").Value);
                // Opening a missing name without @Create is expected to fail with HRESULT
                // 0x80110002, not to create the file.
                var missing = Assert.Throws<COMException>(() => controller.AddFile("none.txt", ""));
                Assert.Equal(unchecked((int)0x80110002), missing.ErrorCode);
            }
        }

        [Fact]
        public void PathOptionSetsTheRootAndANestedObjectReadsInsideItsDirectory()
        {
            using (var standIn = new StandIn())
            {
                standIn.Put("top/sub/in.txt", "x");
                var controller = standIn.Connect();
                // Path chooses the folder the name is looked up in. A directory object opened from
                // another resolves its own names inside itself, so top then sub reaches in.txt.
                Assert.Equal("x", controller.AddFile("in.txt", "Path=/top/sub").Value);
                var nested = controller.AddFile("top", "").AddFile("sub", "");
                Assert.Equal(new[] { "in.txt" }, (string[])nested.get_FileNames(""));
                Assert.Equal("x", nested.AddFile("in.txt", "").Value);
            }
        }

        [Theory]
        [InlineData("f", "@Create=File", 128)]
        [InlineData("d.txt", "@Create=Directory", 16)]
        [InlineData("x.txt", "@Create", 128)]
        [InlineData("x", "@Create", 16)]
        public void CreatesOnOpen(string name, string option, int attribute)
        {
            using (var standIn = new StandIn())
            {
                Assert.Equal(attribute, standIn.Connect().AddFile(name, option).Attribute);
                string path = Path.Combine(standIn.Root, name);
                Assert.True(attribute == 128 ? File.Exists(path) : Directory.Exists(path));
            }
        }

        [Theory]
        [InlineData("Mode=7")]
        [InlineData("Mode=Text")]
        public void ModeWithAnUndefinedValueIsRefused(string option)
        {
            using (var standIn = new StandIn())
            {
                standIn.Put("a.txt");
                // An unknown number (7) and an unknown name (Text) are both rejected with
                // ArgumentException when the file is opened.
                Assert.Throws<ArgumentException>(() => standIn.Connect().AddFile("a.txt", option));
            }
        }

        [Fact]
        public void FilePropertiesAndRefresh()
        {
            using (var standIn = new StandIn())
            {
                string path = standIn.Put("sub/a.txt", "abc");
                var file = standIn.Connect().AddFile("sub", "").AddFile("a.txt", "");
                Assert.Equal(128, file.Attribute);
                Assert.Equal(".txt", file.Type);
                Assert.Equal(3, file.Size);
                // The time is compared within a one-second tolerance, not exactly.
                Assert.Equal(File.GetLastWriteTime(path), (DateTime)file.DateLastModified, TimeSpan.FromSeconds(1));
                // Path gives the folder that holds the file ("/sub"), not the file's own path.
                Assert.Equal("/sub", file.Path);

                File.WriteAllText(path, "abcdef");
                // Refresh is executed after the file is rewritten behind the provider's back, and
                // Size is then expected to show 6 bytes.
                file.Execute("Refresh", null);
                Assert.Equal(6, file.Size);
            }
        }

        [Fact]
        public void DirectoryRefusesTypeSizeDateAndValue()
        {
            using (var standIn = new StandIn())
            {
                standIn.Put("sub/a.txt");
                var directory = standIn.Connect().AddFile("sub", "");
                Assert.Equal(16, directory.Attribute);
                // A directory reports Attribute 16 but refuses Type, Size, DateLastModified and
                // Value, both reading and writing.
                Assert.Throws<NotSupportedException>(() => directory.Type);
                Assert.Throws<NotSupportedException>(() => directory.Size);
                Assert.Throws<NotSupportedException>(() => directory.DateLastModified);
                Assert.Throws<NotSupportedException>(() => directory.Value);
                Assert.Throws<NotSupportedException>(() => directory.Value = "x");
            }
        }

        /// <summary>
        /// Every case stores "A\nB". With an empty option, .txt reads as text with "\r\n" and .bin
        /// as raw bytes; a Mode option overrides the choice made from the extension.
        /// </summary>
        [Theory]
        [InlineData("a.txt", "", "A\r\nB")]
        [InlineData("a.bin", "", new byte[] { 65, 10, 66 })]
        [InlineData("a.txt", "Mode=Binary", new byte[] { 65, 10, 66 })]
        [InlineData("a.bin", "Mode=ASCII", "A\r\nB")]
        public void ValueGetsTextInAsciiOrBytes(string name, string option, object expected)
        {
            using (var standIn = new StandIn())
            {
                standIn.Put(name, "A\nB");
                Assert.Equal(expected, standIn.Connect().AddFile(name, option).Value);
            }
        }

        [Fact]
        public void ValuePutOverwritesWithTextBytesOrAScalar()
        {
            using (var standIn = new StandIn())
            {
                string path = standIn.Put("a.bin", "0123456789");
                var file = standIn.Connect().AddFile("a.bin", "");
                // Each assignment replaces the whole 10-character content: a string is written as
                // text, a byte array as those bytes, and the scalar 65 as the single byte 65.
                file.Value = "hello";
                Assert.Equal("hello", File.ReadAllText(path));
                file.Value = new byte[] { 1, 2, 3 };
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(path));
                file.Value = 65;
                Assert.Equal(new byte[] { 65 }, File.ReadAllBytes(path));
            }
        }

        [Fact]
        public void DirectoryFileNamesListsTheNamesInside()
        {
            using (var standIn = new StandIn())
            {
                standIn.Put("sub/a.txt");
                standIn.Put("sub/deep/b.txt");
                var names = (string[])standIn.Connect().AddFile("sub", "").get_FileNames("");
                // Unlike the controller's list, a directory lists only the names inside it, with
                // no "/" entry, and it does not list deep's contents.
                Assert.Equal(new[] { "a.txt", "deep" }, names.OrderBy(name => name));
            }
        }

        [Fact]
        public void FileRefusesFileNamesUploadAndRaw()
        {
            using (var standIn = new StandIn())
            {
                standIn.Put("a.txt");
                var file = standIn.Connect().AddFile("a.txt", "");
                // A plain file refuses listing, Upload and Raw with NotSupportedException; the Raw
                // test on a directory is in TransferTests.
                Assert.Throws<NotSupportedException>(() => file.get_FileNames(""));
                Assert.Throws<NotSupportedException>(() => file.Execute("Upload", "a.txt"));
                Assert.Throws<NotSupportedException>(() => file.Execute("Raw", "PWD"));
            }
        }
    }
}
