/*
 * xUnit tests that drive frmMain through backing up, restoring, renaming, importing and opening
 * .pmc files inside a temporary TestHome. Each test lays out files under the fake profile, starts
 * the form and works its controls through the Ui helpers. Scripted Dialogs handle each window as
 * it opens and record what each one showed, in order. The assertions then check those records, the
 * list rows and the zip or restored files on disk. WindowsBackup is also used by OptionsTests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Ionic.Zip;
using Xunit;

namespace PreferenceManager.Tests
{
    public class BackupTests
    {
        /// <summary>
        /// The Premiere Pro 13.0 roaming folder as the backup stores it, so files the tests add
        /// under home AppData for Premiere land under this prefix.
        /// </summary>
        const string ROAMING = "Files/Users/user/AppData/Roaming/Adobe/Premiere Pro/13.0/";

        /// <summary>
        /// A backup as the program writes it: a key and array in Settings.xml for each app with
        /// files, a string in it for each such pref item, and each file under Files/ at its path
        /// without the drive and with the profile folder named "user".
        /// </summary>
        internal static string WindowsBackup(string path)
        {
            // Creates the parent first so Save also works for folders that do not exist yet, such
            // as Downloads or Elsewhere.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (ZipFile zip = new ZipFile())
            {
                // Items are named by their titles, "Preferences" and "Column Settings", not by
                // their file names.
                zip.AddEntry("Settings.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><dict><key>Adobe Premiere Pro</key><array><string>Preferences</string><string>Column Settings</string></array></dict>");
                // Two entries of 2048 zero bytes each: the Restore list shows the backup row as "4
                // KB" and each item row as "2 KB".
                zip.AddEntry(ROAMING + "Adobe Premiere Pro Prefs", new byte[2048]);
                zip.AddEntry(ROAMING + "Media Browser Column Settings", new byte[2048]);
                zip.Save(path);
            }
            return path;
        }

        /// <summary>
        /// The same action button works on whichever tab is current: the tests trash from tab 0,
        /// back up from tab 1 and restore from tab 2.
        /// </summary>
        static void Press(frmMain form)
        {
            Ui.Get<Button>(form, "buttonAction").PerformClick();
        }

        /// <summary>
        /// Invokes ListView's protected OnBeforeLabelEdit or OnAfterLabelEdit on the inner list
        /// through reflection, so the attached label-edit handlers run as if the user had edited; a
        /// handler can set CancelEdit on the arguments.
        /// </summary>
        static void EditLabel(ListViewEx.ListViewEx list, string handler, LabelEditEventArgs edit)
        {
            typeof(ListView).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list.listView, new object[] { edit });
        }

        /// <summary>Clears After Effects on the Backup tab and backs the rest up as "mine".</summary>
        static void BackUpAllButAfterEffects(frmMain form)
        {
            // Toggles the check box of row 3 in the collapsed Backup list, the After Effects row;
            // the first test confirms After Effects is left out.
            Ui.ClickCheckBox(Ui.List(form, 1), 3);
            // Handler for the first dialog, the backup-name prompt: it types "mine", so the file
            // becomes mine.pmc in the backups folder.
            Action<Form> name = f =>
            {
                Ui.Get<TextBox>(f, "textBoxbackupName").Text = "mine";
                Ui.Get<Button>(f, "buttonBackup").PerformClick();
            };
            using (Dialogs dialogs = new Dialogs(name, Dialogs.Answer(DialogResult.OK)))
            {
                Press(form);
                // Matching both dialogs exactly also proves that no error box appeared in between.
                Assert.Equal(new[] { "Backup Name", "Backup successful." }, dialogs.Shown);
            }
        }

        /// <summary>
        /// Only the Premiere prefs file exists, so Settings.xml lists just "Preferences" for
        /// Premiere, showing that items without files are left out. The 3000-byte file keeps its
        /// full size inside the zip.
        /// </summary>
        [Fact]
        public void BackupZipsTheTickedItemsAndSelectsTheNewBackup()
        {
            using (TestHome home = new TestHome())
            {
                home.AddFile("Adobe/Premiere Pro/13.0/Adobe Premiere Pro Prefs", 3000);
                home.AddFile("Adobe/After Effects/16.0/Adobe After Effects 16.0 Prefs");
                using (frmMain form = Ui.Start())
                {
                    BackUpAllButAfterEffects(form);
                    // After a backup the form switches to the Restore tab (index 2) and selects
                    // the new backup by name.
                    Assert.Equal(2, Ui.Get<TabControl>(form, "tabControlMain").SelectedIndex);
                    Assert.Equal("mine", Ui.Get<ListViewEx.ListViewEx>(form, "listViewExRestoreItems").listView.SelectedItems[0].Text);
                }
                using (ZipFile zip = ZipFile.Read(home.Backups + "/mine.pmc"))
                {
                    string settings = new StreamReader(zip["Settings.xml"].OpenReader()).ReadToEnd();
                    Assert.Contains("<key>Adobe Premiere Pro</key><array><string>Preferences</string></array>", settings);
                    Assert.DoesNotContain("After Effects", settings);
                    Assert.Equal(3000, zip[ROAMING + "Adobe Premiere Pro Prefs"].UncompressedSize);
                }
            }
        }

        [Fact]
        public void RestoreListsEachBackupWithItsAppsDatesAndSizes()
        {
            using (TestHome home = new TestHome())
            {
                string backup = WindowsBackup(home.Backups + "/win.pmc");
                home.AddFile("Adobe/Premiere Pro/13.0/Adobe Premiere Pro Prefs");
                home.AddFile("Adobe/Premiere Pro/13.0/Media Browser Column Settings");
                using (frmMain form = Ui.Start())
                {
                    ListViewEx.ListViewEx restore = Ui.List(form, 2);
                    // Row 0 opens the backup "win", then row 1 opens its app, giving four rows.
                    Ui.ClickArrow(restore, 0);
                    Ui.ClickArrow(restore, 1);
                    Assert.Equal(new[] { "win", "Adobe Premiere Pro", "Preferences", "Column Settings" }, Ui.Titles(restore));
                    ListViewItem.ListViewSubItemCollection row = restore.listView.Items[0].SubItems;
                    // The backup row's date is the zip's last-write date, and its size is the two
                    // 2048-byte entries, "4 KB".
                    Assert.Equal(new[] { File.GetLastWriteTime(backup).Date.ToLongDateString(), "4 KB" }, new[] { row[1].Text, row[2].Text });
                    row = restore.listView.Items[2].SubItems;
                    Assert.Equal(new[] { DateTime.Now.Date.ToLongDateString(), "2 KB" }, new[] { row[1].Text, row[2].Text });
                    // After a reload the file can be opened exclusively, so the form holds no
                    // handle on the backup once it has listed it.
                    form.reloadBackupPath();
                    File.Open(backup, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
                }
            }
        }

        [Fact]
        public void RestoreWritesBackTheTickedItemsOfABackupMadeHere()
        {
            using (TestHome home = new TestHome())
            {
                string prefs = home.AddFile("Adobe/Premiere Pro/13.0/Adobe Premiere Pro Prefs");
                byte[] content = new byte[3000];
                // Seed 7 makes the 3000 bytes the same on every run, so the restored file can be
                // compared byte for byte.
                new Random(7).NextBytes(content);
                File.WriteAllBytes(prefs, content);
                string columns = home.AddFile("Adobe/Premiere Pro/13.0/Media Browser Column Settings");
                using (frmMain form = Ui.Start())
                {
                    BackUpAllButAfterEffects(form);
                    // Called only to switch to the Trash tab; the returned list is not needed.
                    Ui.List(form, 0);
                    using (Dialogs dialogs = new Dialogs(Dialogs.Answer(DialogResult.Yes), Dialogs.Answer(DialogResult.OK)))
                    {
                        Press(form);
                        // Trashing shows a confirmation first (Yes) and then this message; the
                        // prefs file is then gone.
                        Assert.Equal("Preferences were trashed successfully.", dialogs.Shown[1]);
                    }
                    Assert.False(File.Exists(prefs));
                    // A different 5000-byte file stands in the way, so the check at the end proves
                    // it was overwritten.
                    File.WriteAllBytes(prefs, new byte[5000]);

                    ListViewEx.ListViewEx restore = Ui.List(form, 2);
                    Ui.ClickArrow(restore, 0);
                    Ui.ClickArrow(restore, 1);
                    // 3000 bytes show as "2 KB", so sizes are whole kilobytes rounded down.
                    Assert.Equal("2 KB", restore.listView.Items[2].SubItems[2].Text);
                    // Unticks Column Settings so it is not restored; the file is deleted and must
                    // still be missing at the end.
                    Ui.ClickCheckBox(restore, 3);
                    File.Delete(columns);
                    restore.listView.Items[0].Selected = true;
                    // Holding prefs open with FileShare.None makes the first restore fail; the
                    // second runs after the handle is released and must succeed despite the
                    // earlier failure.
                    using (File.Open(prefs, FileMode.Open, FileAccess.Read, FileShare.None))
                    using (Dialogs dialogs = new Dialogs(Dialogs.Answer(DialogResult.Yes), Dialogs.Answer(DialogResult.OK)))
                    {
                        Press(form);
                        Assert.Equal("Restore failed. Please try again.", dialogs.Shown[1]);
                    }
                    using (Dialogs dialogs = new Dialogs(Dialogs.Answer(DialogResult.Yes), Dialogs.Answer(DialogResult.OK)))
                    {
                        Press(form);
                        Assert.Equal(new[] { "Are you sure you wish to restore this backup?", "The backup was successfully restored." }, dialogs.Shown);
                    }
                }
                Assert.Equal(content, File.ReadAllBytes(prefs));
                Assert.False(File.Exists(columns));
            }
        }

        [Fact]
        public void RestoreFromAUserRowAsksToRestoreItsBackup()
        {
            using (TestHome home = new TestHome())
            {
                // Adds a user folder for alice so the Avid pref item gets a user child row.
                ListTests.AddAvidUsers(home, "alice");
                Directory.CreateDirectory(home.Backups);
                using (ZipFile zip = new ZipFile())
                {
                    zip.AddEntry("Settings.xml", "<dict><key>Avid Media Composer</key><array><string>Preferences</string></array></dict>");
                    zip.AddEntry("Files/Users/Public/Documents/Avid Media Composer/Avid Users/alice/alice Settings.avs", new byte[10]);
                    zip.Save(home.Backups + "/avid.pmc");
                }
                using (frmMain form = Ui.Start())
                {
                    ListViewEx.ListViewEx restore = Ui.List(form, 2);
                    Ui.ClickArrow(restore, 0);
                    Ui.ClickArrow(restore, 1);
                    // Opens backup, app and pref item in turn, so row 3 is the user alice.
                    Ui.ClickArrow(restore, 2);
                    Assert.Equal("alice", restore.listView.Items[3].Text);
                    restore.listView.Items[3].Selected = true;
                    using (Dialogs dialogs = new Dialogs(Dialogs.Answer(DialogResult.No)))
                    {
                        // A user row still leads to the question about the whole backup; answering
                        // No ends the flow with no further dialog.
                        Press(form);
                        Assert.Equal(new[] { "Are you sure you wish to restore this backup?" }, dialogs.Shown);
                    }
                }
            }
        }

        [Fact]
        public void EditingABackupLabelRenamesItsFileWhileAppRowsRefuseTheEdit()
        {
            using (TestHome home = new TestHome())
            {
                WindowsBackup(home.Backups + "/win.pmc");
                using (frmMain form = Ui.Start())
                {
                    ListViewEx.ListViewEx restore = Ui.List(form, 2);
                    // Renaming row 0, the backup itself, renames its file on disk, leaving only
                    // renamed.pmc.
                    EditLabel(restore, "OnAfterLabelEdit", new LabelEditEventArgs(0, "renamed"));
                    Assert.Equal(new[] { home.Backups + "/renamed.pmc" }, Directory.GetFiles(home.Backups));

                    Ui.ClickArrow(restore, 0);
                    LabelEditEventArgs appEdit = new LabelEditEventArgs(1);
                    // Row 1 is now the app row, and its edit is refused before it starts.
                    EditLabel(restore, "OnBeforeLabelEdit", appEdit);
                    Assert.True(appEdit.CancelEdit);
                }
            }
        }

        [Fact]
        public void ImportCopiesTheChosenBackupUnderAFreeNameAndListsIt()
        {
            using (TestHome home = new TestHome())
            {
                string backup = WindowsBackup(home.Backups + "/win.pmc");
                using (frmMain form = Ui.Start())
                {
                    Action<Form> choose = f =>
                    {
                        foreach (Control control in f.Controls)
                        {
                            // The file-name box of the Open dialog is its only editable combo box.
                            if (control.GetType() == typeof(ComboBox) && ((ComboBox)control).DropDownStyle == ComboBoxStyle.DropDown)
                            {
                                control.Text = backup;
                            }
                        }
                        foreach (Control control in f.Controls)
                        {
                            if (control is Button && control.Text == "Open")
                            {
                                ((Button)control).PerformClick();
                            }
                        }
                    };
                    // The first handler fills in the Open dialog; OK then dismisses the success
                    // message.
                    using (Dialogs dialogs = new Dialogs(choose, Dialogs.Answer(DialogResult.OK)))
                    {
                        Ui.Click(form, "importBackupToolStripMenuItem");
                        Assert.Equal(new[] { "Open", "Backups successfully imported" }, dialogs.Shown);
                    }
                    List<string> titles = Ui.Titles(Ui.List(form, 2));
                    titles.Sort();
                    // win.pmc already exists in the backups folder, so the import is copied as
                    // "win 2"; the titles are sorted because list order is not what is checked
                    // here.
                    Assert.Equal(new[] { "win", "win 2" }, titles);
                }
            }
        }

        [Fact]
        public void OpeningAPmcImportsItAndRestoresItOnYes()
        {
            using (TestHome home = new TestHome())
            {
                string opened = WindowsBackup(home.Profile + "/Downloads/win.pmc");
                // Dialogs is set up before the form so it catches the question raised while the
                // form is shown.
                using (Dialogs dialogs = new Dialogs(Dialogs.Answer(DialogResult.Yes), Dialogs.Answer(DialogResult.OK)))
                using (frmMain form = new frmMain())
                {
                    // The opened file must be set before Show, because showing the form imports
                    // it, asks about restoring, and on Yes restores it and selects the Restore
                    // tab.
                    form.SetOpenedFile(opened);
                    form.Show();
                    Assert.Equal(new[] { "Would you like to restore the backup 'win'?", "The backup was successfully restored." }, dialogs.Shown);
                    Assert.Equal(2, Ui.Get<TabControl>(form, "tabControlMain").SelectedIndex);
                }
                Assert.True(File.Exists(home.Backups + "/win.pmc"));
                // The prefs entry under ROAMING is written back to the same path under the test
                // AppData.
                Assert.True(File.Exists(home.AppData + "/Adobe/Premiere Pro/13.0/Adobe Premiere Pro Prefs"));
            }
        }
    }
}
