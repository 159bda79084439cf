/*
 * Checks that trashing deletes only the preference files of the ticked application. Files of
 * another application and the folder of modified workspaces stay. It then checks the prompts that
 * a second trash by the button shows.
 */
using System.Collections;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace PreferenceManager.Tests
{
    public class TrashTests
    {
        [Fact]
        public void TrashSendsOnlyTheTickedApplicationsPreferencesAway()
        {
            using (TestHome home = new TestHome())
            {
                string premiere = home.AddFile("Adobe/Premiere Pro/13.0/Adobe Premiere Pro Prefs");
                string prefs = home.AddFile("Adobe/After Effects/16.0/Adobe After Effects 16.0 Prefs");
                string prefsText = home.AddFile("Adobe/After Effects/16.0/Adobe After Effects 16.0-x64 Prefs.txt");
                string workspace = home.AddFile("Adobe/After Effects/16.0/ModifiedWorkspaces/Mine.xml");
                using (frmMain form = Ui.Start())
                {
                    Ui.ClickCheckBox(Ui.List(form, 0), 2);
                    // TrashSelectedItems gets its argument through this array, so a count written
                    // back by the method shows up in args[0]; here 2, the two After Effects prefs
                    // files.
                    object[] args = { 0 };
                    Assert.True((bool)Ui.Call(form, "TrashSelectedItems", args));
                    Assert.Equal(2, args[0]);
                    Assert.False(File.Exists(prefs) || File.Exists(prefsText));
                    // The workspace file sits under the same 16.0 folder as the deleted prefs yet
                    // must survive.
                    Assert.True(File.Exists(premiere) && File.Exists(workspace));

                    // The answers are given in order: Yes to the confirmation, then OK to the
                    // notice; the first trash already removed the matching files, so this run
                    // finds none.
                    using (Dialogs dialogs = new Dialogs(Dialogs.Answer(DialogResult.Yes), Dialogs.Answer(DialogResult.OK)))
                    {
                        Ui.Get<Button>(form, "buttonAction").PerformClick();
                        Assert.Equal(new[] { "Are you sure you want to trash the selected items?", "There were no files to delete." }, dialogs.Shown);
                    }
                }
            }
        }
    }
}
