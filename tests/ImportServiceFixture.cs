/*
 * Starts the local import service executable once for each test class that uses this fixture, and
 * points the shared settings at it. The constructor picks a free port, starts the process in its
 * own temporary folder and waits for its first output line. Only then does it rewrite
 * importServiceUrl, so the tests can call it. Dispose kills the process and deletes the folder,
 * which the tests may read, for example messages.log.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

// The tests share Properties.Settings.Default, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SVWebImport.Tests
{
    /// <summary>
    /// Starts the replacement import service on a free loopback port and points the settings at it.
    /// </summary>
    public class ImportServiceFixture : IDisposable
    {
        private readonly Process Service;
        public readonly string WorkingFolder = Path.Combine(Path.GetTempPath(), "svservice-" + Guid.NewGuid().ToString("N"));

        public ImportServiceFixture()
        {
            // Binding to port 0 makes the OS choose a free port. The probe listener is stopped
            // right away so the service can bind that port itself.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            Directory.CreateDirectory(WorkingFolder);
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ImportService.exe");
            // Under Mono the program is run through the mono command, with the quoted exe path
            // ahead of the port argument.
            bool mono = Type.GetType("Mono.Runtime") != null;
            Service = Process.Start(new ProcessStartInfo(mono ? "mono" : exe, (mono ? "\"" + exe + "\" " : "") + port)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = WorkingFolder
            });
            // Blocks until the service writes its first line. The content of that line is ignored.
            Service.StandardOutput.ReadLine();

            DesktopWebUiV2.Properties.Settings.Default.importServiceUrl = "http://127.0.0.1:" + port + "/api/1.0";
        }

        public void Dispose()
        {
            // The code waits for the process to exit so its working folder is no longer in use
            // when it is deleted recursively.
            Service.Kill();
            Service.WaitForExit();
            Directory.Delete(WorkingFolder, true);
        }
    }
}
