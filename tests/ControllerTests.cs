/*
 * Starts a local FTP(S) server through StandIn for each test and connects CaoManagedProvController
 * with the option string from StandIn.Option. The tests check the TLS choices, option parsing, the
 * root listing and the Raw command. Disposing StandIn disconnects every controller it connected
 * and then stops the server. The last test writes to and removes from HKEY_CLASSES_ROOT through
 * ProviderInstaller.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace CaoProv.FTPS.Tests
{
    public class ControllerTests
    {
        [Fact]
        public void ConnectsOverFtpsAndDisconnects()
        {
            using (var standIn = new StandIn())
            {
                var controller = new CaoManagedProvController();
                // Option appends its argument directly after ReferencePath, which is why the extra
                // options in these tests begin with a comma.
                controller.Connect("test", standIn.Option());
                controller.Disconnect();
            }
        }

        [Fact]
        public void RefusesAServerCertificateThatIsNotTrusted()
        {
            using (var standIn = new StandIn("untrusted.pem"))
            {
                // The server presents untrusted.pem, and the connect is expected to fail.
                Assert.ThrowsAny<Exception>(() => standIn.Connect());
            }
        }

        [Fact]
        public void ReachesATls10OnlyServerOnlyWhenSecurityProtocolAsksForIt()
        {
            using (var standIn = new StandIn("server.pem", "TLSv1"))
            {
                // Against a server that speaks only TLS 1.0, the default connect must fail, while
                // SecurityProtocol=2 lets the same server answer a listing.
                Assert.ThrowsAny<Exception>(() => standIn.Connect());
                Assert.NotEmpty((string[])standIn.Connect(",SecurityProtocol=2").get_FileNames(""));
            }
        }

        [Theory]
        [InlineData(",Port=x", typeof(FormatException))]
        [InlineData(",Passive=maybe", typeof(FormatException))]
        [InlineData(",Ssl=yes", typeof(FormatException))]
        [InlineData(",SecurityProtocol=24", typeof(ArgumentException))]
        [InlineData(",SecurityProtocol=0", typeof(ArgumentException))]
        public void BadOptionValueFailsTheConnect(string option, Type exception)
        {
            using (var standIn = new StandIn())
            {
                // Assert.Throws needs the exact exception type, so a non-numeric Port must raise
                // FormatException itself and not a subclass.
                Assert.Throws(exception, () => standIn.Connect(option));
            }
        }

        [Theory]
        [InlineData(",Passive=True")]
        [InlineData(",Passive=False")]
        [InlineData(",SecurityProtocol=12")]
        public void ReachesTheServerWith(string option)
        {
            using (var standIn = new StandIn())
            {
                standIn.Put("a.txt");
                Assert.Contains("a.txt", (string[])standIn.Connect(option).get_FileNames(""));
            }
        }

        [Fact]
        public void ReachesAPlainFtpServerWithSslFalse()
        {
            // A null certificate starts the server without TLS, which is reachable only with
            // Ssl=False.
            using (var standIn = new StandIn(null))
            {
                standIn.Put("a.txt");
                Assert.Contains("a.txt", (string[])standIn.Connect(",Ssl=False").get_FileNames(""));
            }
        }

        [Fact]
        public void FileNamesListsTheRootFirstThenTheNames()
        {
            using (var standIn = new StandIn())
            {
                standIn.Put("a.txt");
                standIn.Put("sub/b.txt");
                var names = (string[])standIn.Connect().get_FileNames("");
                // The controller's list begins with "/" and then gives the top-level names in no
                // set order. "sub" appears, but b.txt inside it does not.
                Assert.Equal("/", names[0]);
                Assert.Equal(new[] { "a.txt", "sub" }, names.Skip(1).OrderBy(name => name));
            }
        }

        [Fact]
        public void RawSendsACommandAndReturnsSuccessAndMessage()
        {
            using (var standIn = new StandIn())
            {
                var controller = standIn.Connect();
                // Raw returns [success, reply text] and does not throw. An unknown command gives
                // false in the first slot.
                Assert.Equal(new object[] { true, "\"/\" is the current directory." }, (object[])controller.Execute("Raw", "PWD"));
                Assert.Equal(false, ((object[])controller.Execute("Raw", "NOSUCH"))[0]);
            }
        }

        [Fact]
        public void CommitRegistersTheProgIdAndUninstallRemovesIt()
        {
            var installer = new ProviderInstaller();
            installer.Commit(new Hashtable());
            using (var key = Registry.ClassesRoot.OpenSubKey("CaoProv.FTPS\\CLSID"))
            {
                // Commit is expected to map the ProgId CaoProv.FTPS to the controller's GUID in
                // braced "B" form, and Uninstall to remove the ProgId key.
                Assert.Equal(typeof(CaoManagedProvController).GUID.ToString("B"), key.GetValue(""));
            }

            installer.Uninstall(new Hashtable());
            Assert.Null(Registry.ClassesRoot.OpenSubKey("CaoProv.FTPS"));
        }
    }
}
