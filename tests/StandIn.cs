using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace CaoProv.FTPS.Tests
{
    /// <summary>
    /// Runs the FTP(S) stand-in (stubs/ftpserver.py) on a port it picks with a temporary root folder,
    /// beside a temporary local folder for the provider's ReferencePath.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        private static readonly string Stubs = FindStubs();
        private static readonly Lazy<string> Certificates = new Lazy<string>(MakeCertificates);

        public readonly string Root = NewFolder();
        public readonly string Local = NewFolder();
        private readonly int port;
        private readonly List<CaoManagedProvController> connected = new List<CaoManagedProvController>();
        private readonly Process server;

        /// <param name="certificate">server.pem (trusted), untrusted.pem, or null for plain FTP</param>
        /// <param name="tlsVersion">TLSv1 for a server that speaks TLS 1.0 alone</param>
        public StandIn(string certificate = "server.pem", string tlsVersion = null)
        {
            string arguments = $"{Stubs}/ftpserver.py 0 {Root} u p";
            if (certificate != null)
            {
                arguments += $" {Certificates.Value}/{certificate} {tlsVersion}";
            }
            server = Process.Start(new ProcessStartInfo("/usr/bin/python3", arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            server.BeginErrorReadLine();
            // The server binds a free port itself and prints it once it listens.
            port = int.Parse(server.StandardOutput.ReadLine());
        }

        public string Option(string option = "")
        {
            return $"Server=localhost,User=u,Password=p,Port={port},ReferencePath={Local}{option}";
        }

        /// <summary>
        /// Connects a controller, which Dispose disconnects before it stops the server.
        /// </summary>
        public CaoManagedProvController Connect(string option = "")
        {
            var controller = new CaoManagedProvController();
            controller.Connect("test", Option(option));
            connected.Add(controller);
            return controller;
        }

        /// <summary>
        /// Writes a file under the server's root folder, making its folders.
        /// </summary>
        public string Put(string name, string text = "")
        {
            string path = Path.Combine(Root, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        public void Dispose()
        {
            connected.ForEach(controller => controller.Disconnect());
            server.Kill();
            server.WaitForExit();
            Directory.Delete(Root, true);
            Directory.Delete(Local, true);
        }

        private static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }

        private static string FindStubs()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(folder, "stubs", "ftpserver.py")))
            {
                folder = Path.GetDirectoryName(folder.TrimEnd('/'));
            }
            return Path.Combine(folder, "stubs");
        }

        private static string MakeCertificates()
        {
            string folder = Path.Combine(Stubs, "certs");
            Process.Start(new ProcessStartInfo("sh", $"{Stubs}/certs.sh {folder}") { UseShellExecute = false }).WaitForExit();
            return folder;
        }
    }
}
