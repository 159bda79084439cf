/*
 * Checks the update check against a local appcast. AppcastServer copies the stub appcast with its
 * version replaced and serves it with python3 on the port of the DRAppcastURL address. Each test
 * opens the window, then starts the server, and compares the texts of the dialogs shown by the
 * menu's update check, answering No. The last test runs without a server: the start-up check only
 * logs the failure, while the menu check reports it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace PreferenceManager.Tests
{
    /// <summary>
    /// Serves stubs/appcast/appcast.xml, at the given version, with python3's http.server on the
    /// port of the URL that the build put into the assembly's DRAppcastURL.
    /// </summary>
    sealed class AppcastServer : IDisposable
    {
        /// <summary>
        /// The python3 process; Dispose kills it and waits for it to exit.
        /// </summary>
        readonly Process server;

        public AppcastServer(TestHome home, string version)
        {
            Uri url = new Uri(((DRAppcastURLAttribute)Attribute.GetCustomAttribute(typeof(frmMain).Assembly, typeof(DRAppcastURLAttribute))).Appcast);
            // The address must point to this machine, or the program would never reach the local
            // server.
            Assert.Equal("127.0.0.1", url.Host);
            string stubs = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries' folder, one parent at a time, until it reaches a
            // folder that holds stubs/appcast.
            while (!Directory.Exists(Path.Combine(stubs, "stubs/appcast")))
            {
                stubs = Path.GetDirectoryName(stubs);
            }
            string folder = home.Profile + "/appcast";
            Directory.CreateDirectory(folder);
            File.WriteAllText(folder + "/" + Path.GetFileName(url.AbsolutePath), File.ReadAllText(Path.Combine(stubs, "stubs/appcast/appcast.xml")).Replace("1.1.0", version));
            // Standard error is redirected so that http.server's request log stays out of the test
            // output.
            server = Process.Start(new ProcessStartInfo("python3", string.Format("-m http.server {0} --bind 127.0.0.1 --directory \"{1}\"", url.Port, folder)) { UseShellExecute = false, RedirectStandardError = true });
            // Polls the port up to 100 times, 100 ms apart, about ten seconds, until a connection
            // succeeds; after that the assertion fails the test.
            for (int wait = 0; ; wait++)
            {
                try
                {
                    new TcpClient("127.0.0.1", url.Port).Close();
                    return;
                }
                catch (SocketException)
                {
                    Assert.True(wait < 100, "the appcast server did not start");
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            server.Kill();
            // Waiting for exit frees the port before the next test starts another server.
            server.WaitForExit();
        }
    }

    public class UpdateTests
    {
        /// <summary>
        /// Answers No so that no download begins, and returns the texts of the dialogs in the order
        /// they were shown.
        /// </summary>
        static string[] CheckFromTheMenu(frmMain form)
        {
            using (Dialogs dialogs = new Dialogs(Dialogs.Answer(DialogResult.No)))
            {
                Ui.Click(form, "checkForUpdateToolStripMenuItem");
                return dialogs.Shown.ToArray();
            }
        }

        [Fact]
        public void ANewerVersionInTheAppcastIsOffered()
        {
            using (TestHome home = new TestHome())
            using (frmMain form = Ui.Start())
            using (new AppcastServer(home, "1.1.0"))
            {
                Assert.Equal(new[] { "Version 1.1.0 of Preference Manager is available (you have 1.0.0.0). Would you like to download it now?" }, CheckFromTheMenu(form));
            }
        }

        [Fact]
        public void TheProgramsOwnVersionIsNotOffered()
        {
            using (TestHome home = new TestHome())
            using (frmMain form = Ui.Start())
            using (new AppcastServer(home, "1.0.0.0"))
            {
                Assert.Equal(new[] { "Preference Manager 1.0.0.0 is the latest version." }, CheckFromTheMenu(form));
            }
        }

        [Fact]
        public void WithNoServerTheStartCheckStaysQuietAndTheMenuSaysItFailed()
        {
            using (TestHome home = new TestHome())
            {
                frmMain form;
                // With no answers queued, the start-up check must show no dialog at all.
                using (Dialogs dialogs = new Dialogs())
                {
                    form = Ui.Start();
                    Assert.Empty(dialogs.Shown);
                }
                // The failed start-up check shows up only in the log.
                Assert.Contains("Update check failed", Ui.ReadLog(home));
                Assert.Equal(new[] { "Unable to check for updates. Please try again later." }, CheckFromTheMenu(form));
                // Disposed by hand, because the window has to outlive the Dialogs block above.
                form.Dispose();
            }
        }
    }
}
