/*
 * Tests of the tree-shaped ListViewEx on the Trash and Backup tabs, and of the control on its own.
 * They cover opening and closing rows with arrows, ticks spreading down to open children, the
 * mixed state on parents and the header's select-all. Avid user folders added through AddAvidUsers
 * give pref items child rows, so the tree has depth. A tick value is 1 for ticked, 0 for clear and
 * -1 for mixed, and the tests check that rows and model objects agree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ListViewEx;
using Xunit;

namespace PreferenceManager.Tests
{
    public class ListTests
    {
        /// <summary>
        /// Avid users live in the public documents folder, which mono leaves empty, so the program
        /// looks for the relative folder "Avid Media Composer\Avid Users" in the current folder;
        /// mono does not map a relative backslash path, so the folder's name holds the backslash.
        /// </summary>
        internal static void AddAvidUsers(TestHome home, params string[] users)
        {
            // Changes the process-wide current folder, so the program's relative lookup finds
            // these user folders.
            Environment.CurrentDirectory = home.Profile;
            foreach (string user in users)
            {
                // The backslash part is a single folder name on mono, and the forward slash
                // separates the user's folder inside it.
                Directory.CreateDirectory(@"Avid Media Composer\Avid Users/" + user);
            }
        }

        /// <summary>
        /// Reads the Checked value of each row currently in the list, top to bottom; children of
        /// closed rows are not included.
        /// </summary>
        static int[] Ticks(ListViewEx.ListViewEx list)
        {
            List<int> ticks = new List<int>();
            for (int i = 0; i < list.listView.Items.Count; i++)
            {
                ticks.Add(Ui.Row(list, i).Checked);
            }
            return ticks.ToArray();
        }

        [Fact]
        public void ArrowsOpenAndCloseRows()
        {
            using (TestHome home = new TestHome())
            {
                AddAvidUsers(home, "alice");
                Directory.CreateDirectory(@"Avid Symphony\Avid Users/alice");
                using (frmMain form = Ui.Start())
                {
                    // Entry 1 of the trash app list is Avid Symphony; its first pref item holds
                    // the Symphony users, with IDs "symphonyUser" plus the user name.
                    DRPrefItem symphonyPrefs = (DRPrefItem)((DRApp)Ui.Get<ArrayList>(form, "DRTrashAppList")[1]).GetPrefItems()[0];
                    Assert.Equal("symphonyUseralice", ((DRPrefItem)symphonyPrefs.GetSymphonyUsers()[0]).GetID());
                    ListViewEx.ListViewEx trash = Ui.List(form, 0);
                    Ui.ClickArrow(trash, 0);
                    // On the Trash tab a user is a direct child of its app.
                    Assert.Equal(new[] { "Avid Media Composer", "alice", "Avid Symphony" }, Ui.Titles(trash).GetRange(0, 3));
                    Ui.ClickArrow(trash, 0);
                    Assert.Equal(4, trash.listView.Items.Count);

                    ListViewEx.ListViewEx backup = Ui.List(form, 1);
                    Ui.ClickArrow(backup, 0);
                    Ui.ClickArrow(backup, 1);
                    // On the Backup tab the users sit one level deeper, under the "Preferences"
                    // item.
                    Assert.Equal(new[] { "Avid Media Composer", "Preferences", "alice", "Avid Symphony" }, Ui.Titles(backup).GetRange(0, 4));
                    Ui.ClickArrow(backup, 0);
                    Assert.Equal(4, backup.listView.Items.Count);
                }
            }
        }

        [Fact]
        public void TickingARowTicksItsOpenChildrenAndMarksItsParentsMixed()
        {
            using (TestHome home = new TestHome())
            {
                AddAvidUsers(home, "alice", "bob");
                using (frmMain form = Ui.Start())
                {
                    ListViewEx.ListViewEx backup = Ui.List(form, 1);
                    Ui.ClickArrow(backup, 0);
                    Ui.ClickArrow(backup, 1);
                    Ui.ClickCheckBox(backup, 2);
                    // The rows were ticked, so the click clears alice (row 2) while bob (row 3)
                    // stays at 1, and the app and Preferences rows above both become mixed (-1).
                    Assert.Equal(new[] { -1, -1, 0, 1 }, Ticks(backup).Take(4));
                    Assert.Equal(-1, ((DRApp)Ui.Row(backup, 0).UserData).IsChecked());
                    Assert.Equal(0, ((DRPrefItem)Ui.Row(backup, 2).UserData).IsChecked());

                    // Clicking a mixed row ticks it and everything below it; the next click clears
                    // them all.
                    Ui.ClickCheckBox(backup, 0);
                    Assert.Equal(new[] { 1, 1, 1, 1 }, Ticks(backup).Take(4));
                    Assert.Equal(1, ((DRPrefItem)Ui.Row(backup, 2).UserData).IsChecked());

                    Ui.ClickCheckBox(backup, 0);
                    Assert.Equal(new[] { 0, 0, 0, 0 }, Ticks(backup).Take(4));
                    Assert.Equal(0, ((DRApp)Ui.Row(backup, 0).UserData).IsChecked());
                }
            }
        }

        /// <summary>
        /// The list control on its own, with a tree whose first child is open: a tick on the root
        /// reaches the children after that child's rows too.
        /// </summary>
        [Fact]
        public void TickingARowReachesTheChildrenAfterAnOpenFirstChild()
        {
            // Root has children a and b, and a has a1 and a2; opening root and then a puts a's
            // rows between a and b.
            Dictionary<object, string[]> tree = new Dictionary<object, string[]> { { "root", new[] { "a", "b" } }, { "a", new[] { "a1", "a2" } } };
            using (Form host = new Form())
            {
                ListViewEx.ListViewEx list = new ListViewEx.ListViewEx { Dock = DockStyle.Fill };
                host.Controls.Add(list);
                list.ListViewExImageList = new ImageList();
                // One blank image, so the icon index 0 returned for every node exists.
                list.ListViewExImageList.Images.Add(new System.Drawing.Bitmap(16, 16));
                list.textGetterDelegate = node => (string)node;
                list.iconGetterDelegate = node => 0;
                list.checkBoxDisplayGetterDelegate = node => true;
                // The state getter always returns 0 and the setter ignores changes, so the
                // expected 1s come from the rows' own Checked values.
                list.checkBoxStateGetterDelegate = node => 0;
                list.checkBoxStateSetterDelegate = delegate { };
                list.haveChildGetterDelegate = node => tree.ContainsKey(node);
                list.childGetterDelegate = node => tree.ContainsKey(node) ? new ArrayList(tree[node]) : null;
                list.ListViewExColumnCollection = new List<ColumnHeader> { new ColumnHeader { Width = 300 } };
                list.ListViewExRootCollection = new ArrayList { "root" };
                host.Show();
                Ui.ClickArrow(list, 0);
                Ui.ClickArrow(list, 1);
                Assert.Equal(new[] { "root", "a", "a1", "a2", "b" }, Ui.Titles(list));
                Ui.ClickCheckBox(list, 0);
                // Row 4, b, is ticked as well, so the tick walks past a1 and a2 to reach the
                // root's later children.
                Assert.Equal(new[] { 1, 1, 1, 1, 1 }, Ticks(list));
            }
        }

        /// <summary>
        /// Windows hands a click on the header's check box to the header's window procedure, which
        /// ListViewEx replaces; the user32 stand-in does the same for a sent WM_LBUTTONDOWN. The
        /// columns are assigned a second time first, which must not replace it again.
        /// </summary>
        [Fact]
        public void SelectAllOpensEveryRowUnderItsParentAndTicksThenClearsThem()
        {
            using (TestHome home = new TestHome())
            {
                AddAvidUsers(home, "alice", "bob");
                using (frmMain form = Ui.Start())
                {
                    ListViewEx.ListViewEx backup = Ui.List(form, 1);
                    // Changes one tick first so the rows do not all start in the same state.
                    Ui.ClickCheckBox(backup, 2);
                    backup.ListViewExColumnCollection = backup.ListViewExColumnCollection;
                    // LVM_GETHEADER returns the handle of the list's header control.
                    IntPtr header = Win32.SendMessage(backup.listView.Handle, Win32.LVM_GETHEADER, IntPtr.Zero, IntPtr.Zero);

                    // lParam packs y into the high word and x into the low word: (5 << 16) | 5 is
                    // the point x=5, y=5 in the header.
                    Win32.SendMessage(header, Win32.WM_LBUTTONDOWN, IntPtr.Zero, (IntPtr)((5 << 16) | 5));
                    // Every row under every parent is now open.
                    Assert.Equal(18, backup.listView.Items.Count);
                    for (int i = 0; i < backup.listView.Items.Count; i++)
                    {
                        ListViewExGroup row = Ui.Row(backup, i);
                        Assert.Equal(1, row.Checked);
                        Assert.Equal(1, row.UserData is DRApp ? ((DRApp)row.UserData).IsChecked() : ((DRPrefItem)row.UserData).IsChecked());
                        if (row.Parent != null)
                        {
                            int parent = ((ListViewItem)row.Parent).Index;
                            // Each child's parent row holds the model parent, and every row
                            // between the two is deeper, so a child always sits within its
                            // parent's open subtree.
                            Assert.Same(Ui.Row(backup, parent).UserData, ((DRPrefItem)row.UserData).GetParent());
                            for (int between = parent + 1; between < i; between++)
                            {
                                Assert.True(Ui.Row(backup, between).TreeColumnOrder > Ui.Row(backup, parent).TreeColumnOrder);
                            }
                        }
                    }

                    // A second header click clears every row.
                    Win32.SendMessage(header, Win32.WM_LBUTTONDOWN, IntPtr.Zero, (IntPtr)((5 << 16) | 5));
                    Assert.All(Ticks(backup), tick => Assert.Equal(0, tick));
                }
            }
        }
    }
}
