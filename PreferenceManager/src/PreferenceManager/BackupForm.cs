/*
 * Modal dialog that asks for a backup name, pre-filled with the current Windows account name. The
 * name is read back through GetbackupName after the dialog closes; the Backup button returns
 * DialogResult.OK and Cancel returns DialogResult.Cancel.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Principal;

namespace PreferenceManager
{
    public class BackupForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxbackupName;
        private string backupName;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonBackup;
        private System.ComponentModel.Container components = null;

        public BackupForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Load replaces this empty value with the account name before the user sees the form.
            backupName = "";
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
            this.textBoxbackupName = new System.Windows.Forms.TextBox();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonBackup = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(2, 23);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(78, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Backup Name:";
            // 
            // textBoxbackupName
            // 
            this.textBoxbackupName.Location = new System.Drawing.Point(81, 21);
            this.textBoxbackupName.Name = "textBoxbackupName";
            this.textBoxbackupName.Size = new System.Drawing.Size(420, 20);
            this.textBoxbackupName.TabIndex = 1;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(346, 68);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "&Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonBackup
            // 
            this.buttonBackup.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonBackup.Location = new System.Drawing.Point(426, 68);
            this.buttonBackup.Name = "buttonBackup";
            this.buttonBackup.Size = new System.Drawing.Size(75, 23);
            this.buttonBackup.TabIndex = 2;
            this.buttonBackup.Text = "&Backup";
            this.buttonBackup.UseVisualStyleBackColor = true;
            this.buttonBackup.Click += new System.EventHandler(this.buttonBackup_Click);
            // 
            // BackupForm
            // 
            this.AcceptButton = this.buttonBackup;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(507, 111);
            this.Controls.Add(this.buttonBackup);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.textBoxbackupName);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BackupForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Backup Name";
            this.Load += new System.EventHandler(this.BackupForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// After Cancel this still holds the name set at Load, so only the DialogResult tells a
        /// cancelled dialog apart.
        /// </summary>
        public string GetbackupName()
        {
            return backupName;
        }
        private void BackupForm_Load(object sender, System.EventArgs e)
        {
            textBoxbackupName.Text = WindowsIdentity.GetCurrent().Name;
            // Account names come as DOMAIN\name; everything up to and including the first
            // backslash is cut, so DOMAIN\name becomes name.
            int index = textBoxbackupName.Text.IndexOf(@"\");
            if (index != -1)
            {
                textBoxbackupName.Text = textBoxbackupName.Text.Substring(index + 1);
            }
            backupName = textBoxbackupName.Text;

        }

        private void buttonBackup_Click(object sender, System.EventArgs e)
        {
            // The same cut runs on whatever was typed, only at the first backslash, so a\b\c
            // becomes b\c.
            int index = textBoxbackupName.Text.IndexOf(@"\");
            if (index != -1)
            {
                textBoxbackupName.Text = textBoxbackupName.Text.Substring(index + 1);
            }
            backupName = textBoxbackupName.Text;
        }
    }
}
