using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace KBpActivBD.Tests
{
    /// <summary>
    /// Runs the stand-in server of stubs/KBpActivServer with Mono on a free loopback port and
    /// keeps the lines it prints.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        public const string Password = "secreto";
        public readonly int Port = FreePort();
        private readonly List<string> log = new List<string>();
        private Process process;

        public StandInServer()
        {
            Start();
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Starts the server and returns once it listens.
        /// </summary>
        public void Start()
        {
            // The server's output folder mirrors this project's, under the same configuration.
            string exe = Path.Combine(AppContext.BaseDirectory.Replace(Path.Combine("tests", "KBpActivBD.Tests"), Path.Combine("stubs", "KBpActivServer")).Replace("net10.0", "net48"), "KBpActivServer.exe");
            var start = new ProcessStartInfo("mono") { RedirectStandardOutput = true };
            start.ArgumentList.Add(exe);
            start.ArgumentList.Add(Port.ToString());
            start.ArgumentList.Add(Password);
            var listening = new TaskCompletionSource<bool>();
            process = Process.Start(start);
            process.OutputDataReceived += (sender, e) =>
            {
                lock (log)
                {
                    if (e.Data != null && e.Data.StartsWith("KBpActivServer listening")) listening.TrySetResult(true);
                    log.Add(e.Data);
                }
            };
            process.BeginOutputReadLine();
            Assert.True(listening.Task.Wait(TimeSpan.FromSeconds(30)), "the stand-in server did not start");
        }

        public void Kill()
        {
            process.Kill();
            process.WaitForExit();
            lock (log) log.Clear();
        }

        /// <summary>
        /// Whether the server printed this line, waiting a little for it.
        /// </summary>
        public bool Logged(string line)
        {
            for (int i = 0; i < 50; i++)
            {
                lock (log) if (log.Contains(line)) return true;
                Thread.Sleep(100);
            }
            return false;
        }

        /// <summary>
        /// A KBpActiv pointed at this server, not logged in.
        /// </summary>
        public KBpActiv Connected()
        {
            var app = new KBpActiv();
            app.Set_Appserver("localhost:" + Port, "KBpActivWCF");
            return app;
        }

        /// <summary>
        /// A KBpActiv pointed at this server, logged in as user.
        /// </summary>
        public KBpActiv LoggedIn(string user = "ana")
        {
            var app = Connected();
            Assert.Equal(0, app.ProgramLogin(new object[] { user, Password }, out _, out _));
            return app;
        }

        public void Dispose()
        {
            Kill();
        }
    }
}
