/*
 * Tests moving data between the server root and the ReferencePath folder, StandIn.Local, with
 * Execute("Download") and Execute("Upload"). They also cover Copy, Move and Delete on file and
 * directory objects. The tests check where names land, how the overwrite flag and "Overwrite="
 * option decide between keeping a file and taking a numbered name, and which operations fail with
 * HRESULT 0x80110003. Each test builds its files in Root or Local, runs the calls, and reads the
 * folders back.
 */
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

namespace CaoProv.FTPS.Tests
{
    public class TransferTests
    {
        [Fact]
        public void DownloadsADirectoryTreeToTheReferenceFolderInItsTransferMode()
        {
            using (var standIn = new StandIn())
            {
                standIn.Put("sub/deep/d.txt", "d\n");
                standIn.Put("sub/deep/d.bin", "b\n");
                var directory = standIn.Connect().AddFile("sub", "");
                // An empty target downloads the directory under its own name into Local, keeping
                // its tree, so the files land in sub/deep.
                directory.Execute("Download", "");
                // Auto takes ".txt" as text, which the server sends in ASCII with "\r\n".
                string text = Path.Combine(standIn.Local, "sub/deep/d.txt");
                string binary = Path.Combine(standIn.Local, "sub/deep/d.bin");
                Assert.Equal("d\r\n", File.ReadAllText(text));
                // d.bin is transferred as binary, so its "\n" arrives unchanged.
                Assert.Equal("b\n", File.ReadAllText(binary));

                // Without overwrite, a local file is kept and the rest still comes down.
                File.WriteAllText(text, "old");
                File.Delete(binary);
                // The parameter has the [path, overwrite] form that Program's Parameter builds
                // from "path,false". An empty path again targets the Local root.
                directory.Execute("Download", new object[] { "", false });
                Assert.Equal("old", File.ReadAllText(text));
                Assert.Equal("b\n", File.ReadAllText(binary));
            }
        }

        [Fact]
        public void DownloadsAFileIntoAFolderPathAndWithoutOverwriteKeepsTheLocalFile()
        {
            using (var standIn = new StandIn())
            {
                standIn.Put("a.txt", "new");
                var file = standIn.Connect().AddFile("a.txt", "");
                // A trailing "/" names a folder: the file keeps its name and arrives as out/a.txt.
                file.Execute("Download", "out/");
                Assert.Equal("new", File.ReadAllText(Path.Combine(standIn.Local, "out/a.txt")));

                string kept = Path.Combine(standIn.Local, "kept.txt");
                File.WriteAllText(kept, "old");
                // A name without a trailing "/" is the target file itself. With overwrite false,
                // the existing "old" content stays.
                file.Execute("Download", new object[] { "kept.txt", false });
                Assert.Equal("old", File.ReadAllText(kept));
            }
        }

        [Fact]
        public void UploadsAFileAndADirectoryTreeIntoADirectory()
        {
            using (var standIn = new StandIn())
            {
                standIn.Put("sub/x.txt");
                File.WriteAllText(Path.Combine(standIn.Local, "up.txt"), "u");
                Directory.CreateDirectory(Path.Combine(standIn.Local, "tree/deep"));
                File.WriteAllText(Path.Combine(standIn.Local, "tree/deep/t.txt"), "t");
                var directory = standIn.Connect().AddFile("sub", "");
                // Upload paths are relative to Local. A single file and a whole folder both land
                // inside the directory that Execute is called on.
                directory.Execute("Upload", "up.txt");
                directory.Execute("Upload", "tree");
                Assert.Equal("u", File.ReadAllText(Path.Combine(standIn.Root, "sub/up.txt")));
                Assert.Equal("t", File.ReadAllText(Path.Combine(standIn.Root, "sub/tree/deep/t.txt")));
            }
        }

        [Fact]
        public void RawOnADirectoryRunsInThatDirectory()
        {
            using (var standIn = new StandIn())
            {
                standIn.Put("sub/x.txt");
                var result = (object[])standIn.Connect().AddFile("sub", "").Execute("Raw", "PWD");
                // Raw on a directory object runs with that directory as the server's current
                // directory, so PWD reports "/sub".
                Assert.Equal(new object[] { true, "\"/sub\" is the current directory." }, result);
            }
        }

        [Fact]
        public void CopiesAFileKeepingItsNameAndADirectoryUnderANewName()
        {
            using (var standIn = new StandIn())
            {
                standIn.Put("a.txt", "a");
                standIn.Put("tree/deep/t.txt", "t");
                standIn.Put("sub/x.txt");
                var controller = standIn.Connect();
                // "sub/" keeps the source name and gives sub/a.txt, while "copy" renames the tree.
                // Unlike Download, Copy takes overwrite as option text.
                controller.AddFile("a.txt", "").Copy("sub/", "");
                controller.AddFile("tree", "").Copy("copy", "Overwrite=true");
                Assert.Equal("a", File.ReadAllText(Path.Combine(standIn.Root, "sub/a.txt")));
                Assert.Equal("t", File.ReadAllText(Path.Combine(standIn.Root, "copy/deep/t.txt")));
                // Copy leaves the source in place; Move in the next test removes it.
                Assert.True(File.Exists(Path.Combine(standIn.Root, "a.txt")));
            }
        }

        [Fact]
        public void MovesAFileAndRemovesTheSource()
        {
            using (var standIn = new StandIn())
            {
                standIn.Put("a.txt", "a");
                standIn.Put("sub/x.txt");
                standIn.Connect().AddFile("a.txt", "").Move("sub/b.txt", "");
                Assert.Equal("a", File.ReadAllText(Path.Combine(standIn.Root, "sub/b.txt")));
                Assert.False(File.Exists(Path.Combine(standIn.Root, "a.txt")));
            }
        }

        [Fact]
        public void UploadCopyAndMoveWithoutOverwriteGiveANumberedName()
        {
            using (var standIn = new StandIn())
            {
                standIn.Put("a.txt", "a");
                standIn.Put("b.txt", "b");
                standIn.Put("sub/a.txt");
                standIn.Put("sub/b.txt");
                standIn.Put("sub/up.txt");
                File.WriteAllText(Path.Combine(standIn.Local, "up.txt"), "u");
                var controller = standIn.Connect();
                controller.AddFile("sub", "").Execute("Upload", new object[] { "up.txt", false });
                controller.AddFile("a.txt", "").Copy("sub/", "Overwrite=false");
                controller.AddFile("b.txt", "").Move("sub/", "Overwrite=false");
                // Each clash without overwrite adds 1 before the extension: up.txt becomes
                // up1.txt, and a.txt and b.txt become a1.txt and b1.txt. The Move still removes
                // b.txt.
                Assert.Equal("u", File.ReadAllText(Path.Combine(standIn.Root, "sub/up1.txt")));
                Assert.Equal("a", File.ReadAllText(Path.Combine(standIn.Root, "sub/a1.txt")));
                Assert.Equal("b", File.ReadAllText(Path.Combine(standIn.Root, "sub/b1.txt")));
                Assert.False(File.Exists(Path.Combine(standIn.Root, "b.txt")));
            }
        }

        [Fact]
        public void CopyIntoItsOwnSubdirectoryAndMoveOntoItselfAreRefused()
        {
            using (var standIn = new StandIn())
            {
                standIn.Put("sub/x.txt");
                standIn.Put("a.txt", "a");
                var controller = standIn.Connect();
                // Copying a directory into its own subdirectory fails with 0x80110003 before
                // anything is created.
                var copy = Assert.Throws<COMException>(() => controller.AddFile("sub", "").Copy("sub/y", ""));
                Assert.Equal(unchecked((int)0x80110003), copy.ErrorCode);
                Assert.False(Directory.Exists(Path.Combine(standIn.Root, "sub/y")));

                // Moving a file onto itself fails with an IOException, not a COMException, and
                // leaves its content intact.
                Assert.Throws<IOException>(() => controller.AddFile("a.txt", "").Move("a.txt", ""));
                Assert.Equal("a", File.ReadAllText(Path.Combine(standIn.Root, "a.txt")));
            }
        }

        [Fact]
        public void CopyAndMoveOfTheRootAreRefused()
        {
            using (var standIn = new StandIn())
            {
                // "/" opens the root as a directory object; Copy and Move of it fail with
                // 0x80110003.
                var root = standIn.Connect().AddFile("/", "");
                Assert.Equal(unchecked((int)0x80110003), Assert.Throws<COMException>(() => root.Copy("x", "")).ErrorCode);
                Assert.Equal(unchecked((int)0x80110003), Assert.Throws<COMException>(() => root.Move("x", "")).ErrorCode);
            }
        }

        [Fact]
        public void DeletesAFileAndADirectoryTree()
        {
            using (var standIn = new StandIn())
            {
                standIn.Put("a.txt");
                standIn.Put("sub/deep/d.txt");
                var controller = standIn.Connect();
                controller.AddFile("a.txt", "").Delete("");
                // Delete on a directory removes the whole tree, including the nested deep/d.txt.
                controller.AddFile("sub", "").Delete("");
                Assert.False(File.Exists(Path.Combine(standIn.Root, "a.txt")));
                Assert.False(Directory.Exists(Path.Combine(standIn.Root, "sub")));
            }
        }
    }
}
