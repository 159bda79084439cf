/*
 * Checks the Options dialog against the registry. Cancel leaves "backupDirectory" unset, while OK
 * stores the typed folder and makes frmMain list the backups found there.
 */
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace PreferenceManager.Tests
{
    public class OptionsTests
    {
        static frmOptions Open(frmMain form)
        {
            Ui.Click(form, "optionsToolStripMenuItem");
            // The dialog opened from the menu is owned by frmMain, and the newest owned form is
            // last.
            return (frmOptions)form.OwnedForms[form.OwnedForms.Length - 1];
        }

        static object StoredFolder()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\RalleNia\\Preference Manager"))
            {
                // Returns null when no folder has been stored.
                return key.GetValue("backupDirectory");
            }
        }

        [Fact]
        public void OkStoresTheChosenFolderAndRelistsWhileCancelKeepsTheOldOne()
        {
            using (TestHome home = new TestHome())
            using (frmMain form = Ui.Start())
            {
                string folder = home.Profile + "/Elsewhere";
                BackupTests.WindowsBackup(folder + "/win.pmc");
                frmOptions options = Open(form);
                // On opening, the dialog shows the folder frmMain is already using.
                Assert.Equal(Ui.Get<string>(form, "preferenceManagerBackupDir"), Ui.Get<TextBox>(options, "textBoxBackupDirectory").Text);
                Ui.Get<TextBox>(options, "textBoxBackupDirectory").Text = folder;
                Ui.Get<Button>(options, "buttonCancel").PerformClick();
                Assert.Null(StoredFolder());

                options = Open(form);
                Ui.Get<TextBox>(options, "textBoxBackupDirectory").Text = folder;
                Ui.Get<Button>(options, "buttonOK").PerformClick();
                Assert.Equal(folder, StoredFolder());
                // Only the win backup placed in the new folder is listed, so the form reloaded
                // from the stored path.
                Assert.Equal(new[] { "win" }, Ui.Titles(Ui.List(form, 2)));
                // Resets the stored folder through Ui before the test ends.
                Ui.SetBackupFolder(null);
            }
        }
    }
}
