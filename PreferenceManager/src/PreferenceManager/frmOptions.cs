/*
 * A fixed-size dialog for editing the backup folder path kept under the current user's registry
 * key. Load fills the text box from the "backupDirectory" value, or from a Backups folder under
 * Module1.DRDocumentsDirectory() when that value is absent. Browse replaces the text with a
 * folder-picker choice. OK writes the text back and calls reloadBackupPath on the owning frmMain.
 * Cancel, or Escape through CancelButton, closes without writing anything.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;

namespace PreferenceManager
{
    /// <summary>
    /// Options window for the backup folder. OK stores the folder in the registry value that
    /// frmMain reads and has the owner reload it; Cancel closes without a change.
    /// </summary>
    public class frmOptions : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxBackupDirectory;
        private System.Windows.Forms.Button buttonBrowse;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        /// <summary>
        /// Stays null because the designer code adds no components, which is why Dispose checks it
        /// before disposing.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Only builds the controls; the text box gets its value later, in the Load handler.
        /// </summary>
        public frmOptions()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxBackupDirectory = new System.Windows.Forms.TextBox();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(2, 23);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(88, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Backup Folder:";
            // 
            // textBoxBackupDirectory
            // 
            this.textBoxBackupDirectory.Location = new System.Drawing.Point(91, 21);
            this.textBoxBackupDirectory.Name = "textBoxBackupDirectory";
            this.textBoxBackupDirectory.Size = new System.Drawing.Size(330, 20);
            this.textBoxBackupDirectory.TabIndex = 1;
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Location = new System.Drawing.Point(426, 19);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(75, 23);
            this.buttonBrowse.TabIndex = 2;
            this.buttonBrowse.Text = "B&rowse...";
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(346, 68);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 3;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(426, 68);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "&Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // frmOptions
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(507, 111);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.textBoxBackupDirectory);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmOptions";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Options";
            this.Load += new System.EventHandler(this.frmOptions_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Shows the folder that frmMain uses: the stored value, or the default under Documents.
        /// </summary>
        private void frmOptions_Load(object sender, System.EventArgs e)
        {
            // CreateSubKey opens the key or creates it when it is missing, so the first run reads
            // from an empty key and falls back to the default.
            RegistryKey preferenceManagerKey = Registry.CurrentUser.CreateSubKey("Software\\RalleNia\\Preference Manager");
            // The default is only shown here and is not written; the registry stays unchanged
            // until OK is pressed.
            textBoxBackupDirectory.Text = (String)preferenceManagerKey.GetValue("backupDirectory", System.IO.Path.Combine(Module1.DRDocumentsDirectory(), "RalleNia\\Preference Manager\\Backups"));
            preferenceManagerKey.Close();
        }

        private void buttonBrowse_Click(object sender, System.EventArgs e)
        {
            // The picker starts at the current text; if it is cancelled, the text box keeps what
            // it had.
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.SelectedPath = textBoxBackupDirectory.Text;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                textBoxBackupDirectory.Text = dlg.SelectedPath;
            }
        }

        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            RegistryKey preferenceManagerKey = Registry.CurrentUser.CreateSubKey("Software\\RalleNia\\Preference Manager");
            // The text is stored as typed, whether it is empty or names a folder that does not
            // exist.
            preferenceManagerKey.SetValue("backupDirectory", textBoxBackupDirectory.Text);
            preferenceManagerKey.Close();
            ((frmMain)Owner).reloadBackupPath();
            // The owner reloads before this dialog closes. The cast means OK throws unless the
            // dialog was shown with a frmMain as its Owner.
            Close();
        }

        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            // Nothing is written, so a folder typed and then cancelled leaves the stored value
            // unchanged.
            Close();
        }
    }
}
