using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ListViewEx;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PreferenceManager.Tests
{
    /// <summary>
    /// A Windows-like profile for one test: mono's application-data folder (XDG_CONFIG_HOME) is
    /// /Users/NAME/AppData/Roaming, so frmMain takes /Users/NAME for the profile and /Users/user
    /// for the neutral one, as on Windows. Documents and Desktop stay the test run's HOME; the
    /// backup folder there starts empty.
    /// </summary>
    sealed class TestHome : IDisposable
    {
        public readonly string Profile = "/Users/pm" + Guid.NewGuid().ToString("N").Substring(0, 8);
        public readonly string Backups = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "RalleNia/Preference Manager/Backups");
        public string AppData { get { return Profile + "/AppData/Roaming"; } }

        public TestHome()
        {
            Directory.CreateDirectory(AppData);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", AppData);
            if (Directory.Exists(Backups))
            {
                Directory.Delete(Backups, true);
            }
        }

        /// <summary>Writes a file of the given size under the profile's application data.</summary>
        public string AddFile(string relativePath, int size = 100)
        {
            string path = Path.Combine(AppData, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, new byte[size]);
            return path;
        }

        /// <summary>rm, since mono's own delete maps the backslash in a folder's name.</summary>
        public void Dispose()
        {
            Environment.CurrentDirectory = "/";
            System.Diagnostics.Process.Start("rm", "-rf " + Profile).WaitForExit();
        }
    }

    /// <summary>
    /// Answers every modal dialog shown on this thread while it lives, in order, from a timer
    /// that the dialog's own message loop runs; a dialog beyond the given answers gets Cancel.
    /// Shown holds each dialog's message (or title).
    /// </summary>
    sealed class Dialogs : IDisposable
    {
        public readonly List<string> Shown = new List<string>();
        readonly Queue<Action<Form>> answers;
        readonly HashSet<Form> seen = new HashSet<Form>();
        readonly Timer timer = new Timer { Interval = 50 };

        public Dialogs(params Action<Form>[] answers)
        {
            this.answers = new Queue<Action<Form>>(answers);
            timer.Tick += delegate { AnswerOne(); };
            timer.Start();
        }

        public static Action<Form> Answer(DialogResult result)
        {
            return f => f.DialogResult = result;
        }

        void AnswerOne()
        {
            foreach (Form form in Application.OpenForms)
            {
                if (form.Modal && form.Visible && seen.Add(form))
                {
                    FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    Shown.Add(text != null ? (string)text.GetValue(form) : form.Text);
                    (answers.Count > 0 ? answers.Dequeue() : Answer(DialogResult.Cancel))(form);
                    return;
                }
            }
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }

    static class Ui
    {
        const BindingFlags ANY = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;

        public static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, ANY).GetValue(target);
        }

        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, ANY).Invoke(target, args);
        }

        /// <summary>Stores the backup folder as the options do; null removes it.</summary>
        public static void SetBackupFolder(string folder)
        {
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\RalleNia\\Preference Manager"))
            {
                if (folder == null)
                {
                    key.DeleteValue("backupDirectory", false);
                }
                else
                {
                    key.SetValue("backupDirectory", folder);
                }
            }
        }

        public static frmMain Start()
        {
            frmMain form = new frmMain();
            form.Show();
            Application.DoEvents();
            return form;
        }

        public static void Click(frmMain form, string menuItem)
        {
            Get<ToolStripMenuItem>(form, menuItem).PerformClick();
            Application.DoEvents();
        }

        public static ListViewEx.ListViewEx List(frmMain form, int tab)
        {
            Get<TabControl>(form, "tabControlMain").SelectedIndex = tab;
            Application.DoEvents();
            return Get<ListViewEx.ListViewEx>(form, new[] { "listViewExTrashItems", "listViewExBackupItems", "listViewExRestoreItems" }[tab]);
        }

        public static ListViewExGroup Row(ListViewEx.ListViewEx list, int index)
        {
            return (ListViewExGroup)list.listView.Items[index].Tag;
        }

        public static List<string> Titles(ListViewEx.ListViewEx list)
        {
            List<string> titles = new List<string>();
            foreach (ListViewItem item in list.listView.Items)
            {
                titles.Add(item.Text);
            }
            return titles;
        }

        /// <summary>A left click at x pixels into the row's indented part, as the mouse gives it.</summary>
        public static void ClickRow(ListViewEx.ListViewEx list, int index, int x)
        {
            System.Drawing.Rectangle bounds = list.listView.Items[index].Bounds;
            MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, bounds.X + 10 * Row(list, index).TreeColumnOrder + x, bounds.Y + bounds.Height / 2, 0);
            typeof(Control).GetMethod("OnMouseClick", ANY).Invoke(list.listView, new object[] { click });
            Application.DoEvents();
        }

        public static void ClickArrow(ListViewEx.ListViewEx list, int index)
        {
            ClickRow(list, index, 2);
        }

        public static void ClickCheckBox(ListViewEx.ListViewEx list, int index)
        {
            ClickRow(list, index, 22);
        }

        public static string ReadLog(TestHome home)
        {
            string log = home.AppData + "/RalleNia/Logs/Preference Manager.1.log";
            using (FileStream stream = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return new StreamReader(stream, System.Text.Encoding.Unicode).ReadToEnd();
            }
        }
    }
}
