/*
 * Tests the main window's start-up, its About box and its Exit item, each inside a fresh TestHome
 * that is disposed when the test ends. The start test opens the window twice, because the checks
 * on log rotation need a log already left by an earlier run. The exit test also shows that closing
 * the window releases the log file.
 */
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace PreferenceManager.Tests
{
    public class StartTests
    {
        static readonly string[] APPS = { "Avid Media Composer", "Avid Symphony", "Adobe Premiere Pro", "Adobe After Effects" };

        [Fact]
        public void StartShowsThreeTabsListingTheApplicationsAndRotatesTheLog()
        {
            using (TestHome home = new TestHome())
            {
                // Starting and closing once first leaves a log behind, so the second start has one
                // to rotate into Preference Manager.2.log.
                Ui.Start().Close();
                using (frmMain form = Ui.Start())
                {
                    TabControl tabs = Ui.Get<TabControl>(form, "tabControlMain");
                    Assert.Equal(new[] { "Trash", "Backup", "Restore" }, new[] { tabs.TabPages[0].Text, tabs.TabPages[1].Text, tabs.TabPages[2].Text });
                    Assert.Equal(APPS, Ui.Titles(Ui.List(form, 0)));
                    Assert.Equal(APPS, Ui.Titles(Ui.List(form, 1)));
                    // In a fresh home the third tab lists nothing, while the first two list all
                    // four applications in APPS order.
                    Assert.Empty(Ui.Titles(Ui.List(form, 2)));
                    Assert.Contains("Creating application list...", Ui.ReadLog(home));
                    Assert.True(File.Exists(home.AppData + "/RalleNia/Logs/Preference Manager.2.log"));
                }
            }
        }

        [Fact]
        public void AboutShowsTheIconNameAndVersion()
        {
            using (TestHome home = new TestHome())
            using (frmMain form = Ui.Start())
            {
                Ui.Click(form, "aboutToolStripMenuItem");
                // The About window is expected to be the only form owned by the main window; the
                // cast fails if another form comes first.
                frmAbout about = (frmAbout)form.OwnedForms[0];
                Assert.Equal("Preference Manager", Ui.Get<Label>(about, "lblAppName").Text);
                Assert.Equal(typeof(frmMain).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion, Ui.Get<Label>(about, "lblVersion").Text);
                Assert.NotNull(Ui.Get<PictureBox>(about, "picIcon").Image);
            }
        }

        /// <summary>
        /// Mono's Application.Exit closes the windows without FormClosed, so the log is checked
        /// through the window's own close.
        /// </summary>
        [Fact]
        public void ExitClosesTheWindowAndClosingItClosesTheLog()
        {
            using (TestHome home = new TestHome())
            {
                // Not in a using block, because Exit must already dispose the window, as the next
                // assertion checks.
                frmMain form = Ui.Start();
                Ui.Click(form, "exitToolStripMenuItem");
                Assert.True(form.IsDisposed);
                Ui.Start().Close();
                // Opening with FileShare.None throws while any handle on this log is still open,
                // so the test passes only if closing the window released it.
                new FileStream(home.AppData + "/RalleNia/Logs/Preference Manager.1.log", FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
            }
        }
    }
}
