/*
 * Tests of Module1's file helpers and of frmMain's shell actions. The helpers covered are wildcard
 * path matching and unique file naming. The shell actions are revealing the backup folder and
 * gathering logs into a zip on the desktop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Ionic.Zip;
using Xunit;

namespace PreferenceManager.Tests
{
    public class ShellTests
    {
        [Fact]
        public void WildcardsMatchInFolderAndFileNamesAndAMissingFolderMatchesNothing()
        {
            using (TestHome home = new TestHome())
            {
                home.AddFile("Adobe/Premiere Pro/12.0/Layouts/a.xml");
                home.AddFile("Adobe/Premiere Pro/13.0/Layouts/b.xml");
                home.AddFile("Adobe/Premiere Pro/13.0/Layouts/c.txt");
                // A * in a folder name matches both 12.0 and 13.0, and *.xml leaves out c.txt;
                // results are sorted because their order is not fixed.
                ArrayList found = Module1.DRFilesMatchingWildcardPath(home.AppData + @"\Adobe\Premiere Pro\*\Layouts\*.xml");
                found.Sort();
                Assert.Equal(new[] { home.AppData + @"\Adobe\Premiere Pro\12.0\Layouts\a.xml", home.AppData + @"\Adobe\Premiere Pro\13.0\Layouts\b.xml" }, found.ToArray());
                // A missing folder in the pattern gives an empty list rather than an error.
                Assert.Empty(Module1.DRFilesMatchingWildcardPath(home.AppData + @"\Adobe\Missing\*\a.xml"));
            }
        }

        [Fact]
        public void UniqueNameIsThePathWhenFreeAndNumberedWhenTaken()
        {
            using (TestHome home = new TestHome())
            {
                string taken = home.AddFile("Backups/mine.pmc");
                Assert.Equal(home.AppData + "/Backups/other.pmc", Module1.DRUniqueNameForFile(home.AppData + "/Backups/other.pmc"));
                // A free path comes back unchanged; a taken "mine.pmc" becomes "mine 2.pmc".
                Assert.Equal(home.AppData + "/Backups/mine 2.pmc", Module1.DRUniqueNameForFile(taken));
            }
        }

        [Fact]
        public void RevealOpensTheBackupFolderInExplorer()
        {
            using (TestHome home = new TestHome())
            using (frmMain form = Ui.Start())
            {
                string log = home.Profile + "/explorer.log";
                // The test expects the launched explorer to write its argument and a newline to
                // the file named by EXPLORER_LOG.
                Environment.SetEnvironmentVariable("EXPLORER_LOG", log);
                Ui.Get<ToolStripMenuItem>(form, "revealInWindowsExplorerToolStripMenuItem").PerformClick();
                // Explorer runs as a separate process, so this polls for up to 50 × 100 ms, about
                // five seconds.
                for (int wait = 0; wait < 50 && !File.Exists(log); wait++)
                {
                    Thread.Sleep(100);
                }
                Assert.Equal(Ui.Get<string>(form, "preferenceManagerBackupDir") + "\n", File.ReadAllText(log));
            }
        }

        [Fact]
        public void GatherLogsZipsTheLogsOnTheDesktop()
        {
            using (TestHome home = new TestHome())
            {
                string zipPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "/Preference Manager Logs.zip";
                // Removes any zip left from an earlier run so the read below sees this run's file.
                File.Delete(zipPath);
                // A first run that is started and closed leaves a second log, so the zip must hold
                // exactly the .1 and .2 logs.
                Ui.Start().Close();
                using (frmMain form = Ui.Start())
                using (Dialogs dialogs = new Dialogs(Dialogs.Answer(DialogResult.OK)))
                {
                    Ui.Click(form, "gatherLogsToolStripMenuItem");
                    Assert.Equal(new[] { "Logs were successfully placed on your Desktop." }, dialogs.Shown);
                }
                using (ZipFile zip = ZipFile.Read(zipPath))
                {
                    List<string> names = new List<string>(zip.EntryFileNames);
                    names.Sort();
                    Assert.Equal(new[] { "Preference Manager.1.log", "Preference Manager.2.log" }, names);
                }
            }
        }
    }
}
