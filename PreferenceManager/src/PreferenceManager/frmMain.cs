/*
 * Runs the main window, whose three tabs trash, back up and restore preference files for a fixed
 * set of applications. The constructor builds a separate DRApp and DRPrefItem tree for each tab,
 * hooks the same node delegate functions into each ListViewEx control, and loads the backups
 * folder into DRRestoreBackupList. A backup copies checked files into a staging folder under the
 * temp path, renaming the profile folder to a neutral "user", writes Settings.xml listing app and
 * pref item titles, and zips the folder into a .pmc file. Loading backups reads each archive's
 * Settings.xml to rebuild apps from the DRRestoreAppList templates, then fills in sizes and dates
 * from the matching zip entries. Restoring maps entry names back to disk paths. The curTab field,
 * set on each tab change, decides which children the delegates return, so the trees depend on it
 * being current.
 */
#define DEBUG

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using Microsoft.Win32;
using System.IO;
using System.Xml;
using Ionic.Zip;
using System.Text.RegularExpressions;
using ListViewEx;
using static DRLog;

namespace PreferenceManager
{
	public class frmMain : System.Windows.Forms.Form
	{
		#region Data
		/// <summary>
		/// Caption for every message box the form shows.
		/// </summary>
		static string PREFERENCE_MANAGER_TITLE = "Preference Manager";
		/// <summary>
		/// Extension given to saved backups. ReadPreferenceBackupDirectory also uses it to pick
		/// backups from the folder, comparing case-insensitively, and to strip it from the file
		/// name to get the title.
		/// </summary>
		static string PREFERENCE_MANAGER_BACKUP_FILE_EXTENSION = ".pmc";
		/// <summary>
		/// Name of the index written at the staging root. CreateZip puts it at the archive root,
		/// where FindAppsForRestore looks for an entry with exactly this name.
		/// </summary>
		static string PREFERENCE_MANAGER_BACKUP_SETTINGS_FILENAME = "Settings.xml";
	
		/// <summary>
		/// Title of the only pref item category TrashSelectedItems acts on. The comparison ignores
		/// case.
		/// </summary>
		static string ITEM_PREFERENCES = "Preferences";
	
		/// <summary>
		/// Root DRApp objects for the Trash tab. CreateDRAppLists fills this list, and the Backup
		/// tab has its own list, so check states on one tab do not carry over to the other.
		/// </summary>
		private ArrayList DRTrashAppList = null;
		private ArrayList DRBackupAppList = null;
		
		/// <summary>
		/// Template apps that are never shown. FindAppsForRestore looks up each app title found in
		/// a backup's Settings.xml here and builds that backup's app from the match.
		/// </summary>
		private ArrayList DRRestoreAppList = null;
		/// <summary>
		/// Root DRBackup objects for the Restore tab, one per .pmc file.
		/// ReadPreferenceBackupDirectory clears and refills this list on each call.
		/// </summary>
		private ArrayList DRRestoreBackupList = null;
	
		/// <summary>
		/// Column headers for each view. Each list is set once in the constructor and handed to its
		/// control.
		/// </summary>
		List<ColumnHeader> TrashTabColumnCollection = null;
		List<ColumnHeader> BackupTabColumnCollection = null;
		List<ColumnHeader> RestoreTabColumnCollection = null;
	
		/// <summary>
		/// Temp path with "\Files" appended. BackupSelectedItems creates this folder when it is
		/// missing.
		/// </summary>
		string backUpDir;
		string userDir;
		/// <summary>
		/// userDir with the account folder name replaced by "user". Replace calls swap userDir for
		/// this value when paths go into archives and are matched there.
		/// </summary>
		string backupUserDir;
		private System.Windows.Forms.Button buttonAction;
		private System.Windows.Forms.TabControl tabControlMain;
		private System.Windows.Forms.TabPage tabPageTrash;
		private ListViewEx.ListViewEx listViewExTrashItems;
		private System.Windows.Forms.TabPage tabPageBackup;
		private ListViewEx.ListViewEx listViewExBackupItems;
		private System.Windows.Forms.TabPage tabPageRestore;
		private ListViewEx.ListViewEx listViewExRestoreItems;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem troubleshootingToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem gatherLogsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem viewLogToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
		private System.Windows.Forms.ContextMenuStrip ctxRestore;
		private System.Windows.Forms.ToolStripMenuItem revealInWindowsExplorerToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem importBackupToolStripMenuItem;
		private ImageList imageListForTree;
		/// <summary>
		/// Folder that holds the .pmc backups. The constructor and reloadBackupPath read it from
		/// the registry and create it when it is missing.
		/// </summary>
		private string preferenceManagerBackupDir;
		private ToolStripMenuItem aboutToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem1;
		private ToolStripMenuItem checkForUpdateToolStripMenuItem;
		private ToolStripMenuItem reportABugToolStripMenuItem;
		private ToolStripMenuItem suggestAFeatureToolStripMenuItem;
		private ToolStripMenuItem ralleNiaSiteToolStripMenuItem;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Index of the selected tab. It is 0 until the first change, which matches the Trash tab,
		/// and the have-child and child getters branch on it.
		/// </summary>
		int curTab;
    /// <summary>
    /// Path passed in through SetOpenedFile. frmMain_Load imports and offers to restore it when it
    /// ends in ".pmc".
    /// </summary>
    string openedFile;
    #endregion

		#region Constructor
        /// <summary>
        /// Each step relies on the one before it. InitializeComponent creates the controls
        /// configured below, Log.Create comes before any Log.Append, and the backups folder must be
        /// known before it is read.
        /// </summary>
        public frmMain()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            Log.Create("Preference Manager");
            
            openedFile = null;

			// GetTempPath already ends with a separator, so the joined path has two backslashes
			// before "Files". Windows accepts such a path.
			backUpDir = System.IO.Path.GetTempPath();
			backUpDir = backUpDir + @"\Files";			
			
			// user and userDir start as the name and full path of the folder above roaming app
			// data. Under an older layout such as "C:\Documents and Settings\Name\Application
			// Data", that folder is already the profile, "Name".
			String user = System.IO.Directory.GetParent (Environment.GetFolderPath (Environment.SpecialFolder.ApplicationData)).Name;
			userDir = System.IO.Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)).FullName;
			
			// On Windows Vista and later the roaming application data folder sits two levels under
			// the profile (Profile\AppData\Roaming), so one more GetParent is needed to reach the
			// profile folder.
			if (Environment.OSVersion.Version.Major >= 6)
			{
				user = System.IO.Directory.GetParent (userDir).Name;
				userDir = System.IO.Directory.GetParent(userDir).FullName;
			}
				
			backupUserDir = userDir.Replace (user, "user");
			
			// CreateSubKey opens the key, or creates it if it is missing, so reading the value
			// also works on first run; the default backup folder is used when no value is stored.
			RegistryKey preferenceManagerKey = Registry.CurrentUser.CreateSubKey("Software\\RalleNia\\Preference Manager");
			// When no value is stored, the default is a folder path built under the documents
			// directory that Module1 returns.
			preferenceManagerBackupDir = (String)preferenceManagerKey.GetValue("backupDirectory", System.IO.Path.Combine(Module1.DRDocumentsDirectory(), "RalleNia\\Preference Manager\\Backups"));
			preferenceManagerKey.Close();
			
			Log.Append(String.Format("Backup path is {0}", preferenceManagerBackupDir));
			
			// The folder is created here so that the later GetFiles call and the zip save both
			// find it.
			if (!(System.IO.Directory.Exists (preferenceManagerBackupDir)))
			{
				System.IO.Directory.CreateDirectory(preferenceManagerBackupDir);
			}
			
			/* Create lists of trash, backup, and restore items */
			DRTrashAppList = new ArrayList ();
			
			// Each tab gets its own app list so checkbox states on one tab do not affect another.
			CreateDRAppLists (ref DRTrashAppList);
			
			// Turns on the header checkbox for the single "Select All" column, so the whole tree
			// can be checked at once.
			listViewExTrashItems.ColumnHeaderCheckBox = true;
			
			TrashTabColumnCollection = new System.Collections.Generic.List <ColumnHeader> ();
			// A single wide column holds the tree labels. Only the Restore view adds date and size
			// columns.
			ColumnHeader header = new ColumnHeader ();
			header.Text = "Select All";
			header.Width = 600;
			
			TrashTabColumnCollection.Add (header);
			
			listViewExTrashItems.ListViewExColumnCollection = TrashTabColumnCollection;
			listViewExTrashItems.ListViewExImageList = imageListForTree;
						
			// The control calls these delegates for each node object to get its label, icon and
			// checkbox, and to walk its children. All three views share the same functions, which
			// branch on the node's type and on curTab.
			listViewExTrashItems.textGetterDelegate = NodeTextGetterDelegateFunc;
			listViewExTrashItems.iconGetterDelegate = NodeIconGetterDelegateFunc;
			listViewExTrashItems.checkBoxDisplayGetterDelegate = NodeCheckBoxDisplayGetterDelegateFunc;
			listViewExTrashItems.checkBoxStateGetterDelegate = NodeCheckBoxStateGetterDelegateFunc;
			listViewExTrashItems.checkBoxStateSetterDelegate = NodeCheckBoxStateSetterDelegateFunc;
			listViewExTrashItems.haveChildGetterDelegate = NodeHaveChildGetterDelegateFunc;
			listViewExTrashItems.childGetterDelegate = NodeChildGetterDelegateFunc;
			
			listViewExTrashItems.ListViewExRootCollection = DRTrashAppList;

			DRBackupAppList = new ArrayList ();
			
			CreateDRAppLists (ref DRBackupAppList);
			
			// The Backup view is set up the same way as the Trash view, over its own
			// DRBackupAppList.
			listViewExBackupItems.ColumnHeaderCheckBox = true;
			
			BackupTabColumnCollection = new System.Collections.Generic.List <ColumnHeader> ();
			
			header = new ColumnHeader ();
			header.Text = "Select All";
			header.Width = 600;
			
			BackupTabColumnCollection.Add (header);
			
			listViewExBackupItems.ListViewExColumnCollection = BackupTabColumnCollection;
			listViewExBackupItems.ListViewExImageList = imageListForTree;
						
			listViewExBackupItems.textGetterDelegate = NodeTextGetterDelegateFunc;
			listViewExBackupItems.iconGetterDelegate = NodeIconGetterDelegateFunc;
			listViewExBackupItems.checkBoxDisplayGetterDelegate = NodeCheckBoxDisplayGetterDelegateFunc;
			listViewExBackupItems.checkBoxStateGetterDelegate = NodeCheckBoxStateGetterDelegateFunc;
			listViewExBackupItems.checkBoxStateSetterDelegate = NodeCheckBoxStateSetterDelegateFunc;
			listViewExBackupItems.haveChildGetterDelegate = NodeHaveChildGetterDelegateFunc;
			listViewExBackupItems.childGetterDelegate = NodeChildGetterDelegateFunc;
					
			listViewExBackupItems.ListViewExRootCollection = DRBackupAppList;
			
			DRRestoreAppList = new ArrayList ();
			
			// Apps in each backup are copied from DRRestoreAppList by title when backups are read.
			CreateDRAppLists (ref DRRestoreAppList);
						    			
			DRRestoreBackupList = new ArrayList ();
			
			// Must run after DRRestoreAppList is filled, since FindAppsForRestore matches against
			// it.
			ReadPreferenceBackupDirectory ();
			
			// The Restore view has no header checkbox, because the user picks a backup by
			// selecting a row rather than checking it.
			listViewExRestoreItems.ColumnHeaderCheckBox = false;
			
			RestoreTabColumnCollection = new System.Collections.Generic.List <ColumnHeader> ();
			// Column order matters. NodeTextSubItemGetterDelegateFunc returns the date for column
			// index 1 and the size for index 2, while column 0 comes from the text getter.
			ColumnHeader restoreNameColumn = new ColumnHeader(), restoreDateColumn = new ColumnHeader(), restoreSizeColumn = new ColumnHeader();
			restoreNameColumn.Text = "Name";
			restoreNameColumn.Width = 305;

			restoreDateColumn.Text = "Date";
			restoreDateColumn.Width = 200;

			restoreSizeColumn.Text = "Size";
			restoreSizeColumn.Width = 100;
			
			RestoreTabColumnCollection.Add (restoreNameColumn);
			RestoreTabColumnCollection.Add (restoreDateColumn);
			RestoreTabColumnCollection.Add (restoreSizeColumn);

			listViewExRestoreItems.ListViewExColumnCollection = RestoreTabColumnCollection;
			listViewExRestoreItems.ListViewExImageList = imageListForTree;
						
			listViewExRestoreItems.textGetterDelegate = NodeTextGetterDelegateFunc;
			// Only the Restore view gets a sub-item text delegate, since only it has more than one
			// column.
			listViewExRestoreItems.textSubItemGetterDelegate = NodeTextSubItemGetterDelegateFunc;
			listViewExRestoreItems.iconGetterDelegate = NodeIconGetterDelegateFunc;
			listViewExRestoreItems.checkBoxDisplayGetterDelegate = NodeCheckBoxDisplayGetterDelegateFunc;
			listViewExRestoreItems.checkBoxStateGetterDelegate = NodeCheckBoxStateGetterDelegateFunc;
			listViewExRestoreItems.checkBoxStateSetterDelegate = NodeCheckBoxStateSetterDelegateFunc;
			listViewExRestoreItems.haveChildGetterDelegate = NodeHaveChildGetterDelegateFunc;
			listViewExRestoreItems.childGetterDelegate = NodeChildGetterDelegateFunc;
		
			listViewExRestoreItems.ListViewExRootCollection = DRRestoreBackupList;

			// Label editing lets a backup be renamed in place. The two handlers allow it only for
			// backup rows and rename the .pmc file on disk.
			listViewExRestoreItems.listView.LabelEdit = true;
			listViewExRestoreItems.listView.BeforeLabelEdit += new LabelEditEventHandler (RestoreViewBeforeLabelEdit);
			listViewExRestoreItems.listView.AfterLabelEdit += new LabelEditEventHandler (RestoreViewAfterLabelEdit);
		}
		#endregion

		#region Destructor
    /// <summary>
    /// Standard designer disposal. The components container is disposed first, and the finally
    /// block makes sure the base form is disposed even if that throws.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        try
        {
          if(components != null)
          {
            components.Dispose();
          }
        }
        finally
        {
          base.Dispose( disposing );
        }
      }
      else
      {
        base.Dispose(disposing);
      }
    }
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
			this.imageListForTree = new System.Windows.Forms.ImageList(this.components);
			this.buttonAction = new System.Windows.Forms.Button();
			this.tabControlMain = new System.Windows.Forms.TabControl();
			this.tabPageTrash = new System.Windows.Forms.TabPage();
			this.listViewExTrashItems = new ListViewEx.ListViewEx();
			this.tabPageBackup = new System.Windows.Forms.TabPage();
			this.listViewExBackupItems = new ListViewEx.ListViewEx();
			this.tabPageRestore = new System.Windows.Forms.TabPage();
			this.listViewExRestoreItems = new ListViewEx.ListViewEx();
			this.ctxRestore = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.revealInWindowsExplorerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.importBackupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.reportABugToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.suggestAFeatureToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.troubleshootingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.viewLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.gatherLogsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.checkForUpdateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ralleNiaSiteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tabControlMain.SuspendLayout();
			this.tabPageTrash.SuspendLayout();
			this.tabPageBackup.SuspendLayout();
			this.tabPageRestore.SuspendLayout();
			this.ctxRestore.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.menuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// imageListForTree
			// 
			this.imageListForTree.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListForTree.ImageStream")));
			this.imageListForTree.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListForTree.Images.SetKeyName(0, "pkg.ico");
			this.imageListForTree.Images.SetKeyName(1, "avid.ico");
			this.imageListForTree.Images.SetKeyName(2, "premiere.ico");
			this.imageListForTree.Images.SetKeyName(3, "after_effects.ico");
			this.imageListForTree.Images.SetKeyName(4, "pmc.ico");
			// 
			// buttonAction
			// 
			this.buttonAction.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.buttonAction.Location = new System.Drawing.Point(275, 470);
			this.buttonAction.Name = "buttonAction";
			this.buttonAction.Size = new System.Drawing.Size(75, 23);
			this.buttonAction.TabIndex = 1;
			this.buttonAction.Text = "Trash";
			this.buttonAction.UseVisualStyleBackColor = true;
			this.buttonAction.Click += new System.EventHandler(this.buttonAction_Click);
			// 
			// tabControlMain
			// 
			this.tabControlMain.Controls.Add(this.tabPageTrash);
			this.tabControlMain.Controls.Add(this.tabPageBackup);
			this.tabControlMain.Controls.Add(this.tabPageRestore);
			this.tabControlMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControlMain.Location = new System.Drawing.Point(3, 11);
			this.tabControlMain.Name = "tabControlMain";
			this.tabControlMain.SelectedIndex = 0;
			this.tabControlMain.Size = new System.Drawing.Size(620, 442);
			this.tabControlMain.TabIndex = 0;
			this.tabControlMain.SelectedIndexChanged += new System.EventHandler(this.tabControlMain_SelectedIndexChanged);
			// 
			// tabPageTrash
			// 
			this.tabPageTrash.Controls.Add(this.listViewExTrashItems);
			this.tabPageTrash.Location = new System.Drawing.Point(4, 22);
			this.tabPageTrash.Name = "tabPageTrash";
			this.tabPageTrash.Padding = new System.Windows.Forms.Padding(3);
			this.tabPageTrash.Size = new System.Drawing.Size(612, 416);
			this.tabPageTrash.TabIndex = 0;
			this.tabPageTrash.Text = "Trash";
			this.tabPageTrash.UseVisualStyleBackColor = true;
			// 
			// listViewExTrashItems
			// 
			this.listViewExTrashItems.ColumnHeaderCheckBox = false;
			this.listViewExTrashItems.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewExTrashItems.ListViewExImageList = null;
			this.listViewExTrashItems.ListViewExRootCollection = ((System.Collections.ArrayList)(resources.GetObject("listViewExTrashItems.ListViewExRootCollection")));
			this.listViewExTrashItems.Location = new System.Drawing.Point(3, 3);
			this.listViewExTrashItems.Name = "listViewExTrashItems";
			this.listViewExTrashItems.Size = new System.Drawing.Size(606, 410);
			this.listViewExTrashItems.TabIndex = 0;
			// 
			// tabPageBackup
			// 
			this.tabPageBackup.Controls.Add(this.listViewExBackupItems);
			this.tabPageBackup.Location = new System.Drawing.Point(4, 22);
			this.tabPageBackup.Name = "tabPageBackup";
			this.tabPageBackup.Padding = new System.Windows.Forms.Padding(3);
			this.tabPageBackup.Size = new System.Drawing.Size(612, 416);
			this.tabPageBackup.TabIndex = 1;
			this.tabPageBackup.Text = "Backup";
			this.tabPageBackup.UseVisualStyleBackColor = true;
			// 
			// listViewExBackupItems
			// 
			this.listViewExBackupItems.ColumnHeaderCheckBox = false;
			this.listViewExBackupItems.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewExBackupItems.ListViewExImageList = null;
			this.listViewExBackupItems.ListViewExRootCollection = ((System.Collections.ArrayList)(resources.GetObject("listViewExBackupItems.ListViewExRootCollection")));
			this.listViewExBackupItems.Location = new System.Drawing.Point(3, 3);
			this.listViewExBackupItems.Name = "listViewExBackupItems";
			this.listViewExBackupItems.Size = new System.Drawing.Size(606, 387);
			this.listViewExBackupItems.TabIndex = 0;
			// 
			// tabPageRestore
			// 
			this.tabPageRestore.Controls.Add(this.listViewExRestoreItems);
			this.tabPageRestore.Location = new System.Drawing.Point(4, 22);
			this.tabPageRestore.Name = "tabPageRestore";
			this.tabPageRestore.Size = new System.Drawing.Size(612, 416);
			this.tabPageRestore.TabIndex = 2;
			this.tabPageRestore.Text = "Restore";
			this.tabPageRestore.UseVisualStyleBackColor = true;
			// 
			// listViewExRestoreItems
			// 
			this.listViewExRestoreItems.ColumnHeaderCheckBox = false;
			this.listViewExRestoreItems.ContextMenuStrip = this.ctxRestore;
			this.listViewExRestoreItems.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewExRestoreItems.ListViewExImageList = null;
			this.listViewExRestoreItems.ListViewExRootCollection = ((System.Collections.ArrayList)(resources.GetObject("listViewExRestoreItems.ListViewExRootCollection")));
			this.listViewExRestoreItems.Location = new System.Drawing.Point(0, 0);
			this.listViewExRestoreItems.Name = "listViewExRestoreItems";
			this.listViewExRestoreItems.Size = new System.Drawing.Size(612, 416);
			this.listViewExRestoreItems.TabIndex = 0;
			// 
			// ctxRestore
			// 
			this.ctxRestore.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.revealInWindowsExplorerToolStripMenuItem});
			this.ctxRestore.Name = "contextMenuStrip1";
			this.ctxRestore.Size = new System.Drawing.Size(219, 26);
			// 
			// revealInWindowsExplorerToolStripMenuItem
			// 
			this.revealInWindowsExplorerToolStripMenuItem.Name = "revealInWindowsExplorerToolStripMenuItem";
			this.revealInWindowsExplorerToolStripMenuItem.Size = new System.Drawing.Size(218, 22);
			this.revealInWindowsExplorerToolStripMenuItem.Text = "Reveal in Windows Explorer";
			this.revealInWindowsExplorerToolStripMenuItem.Click += new System.EventHandler(this.revealInWindowsExplorerToolStripMenuItem_Click);
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.tabControlMain, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.buttonAction, 0, 2);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 24);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 3;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 1.691729F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 88.1579F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(626, 508);
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.editToolStripMenuItem,
            this.helpToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(626, 24);
			this.menuStrip1.TabIndex = 1;
			this.menuStrip1.Text = "menuStrip1";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.importBackupToolStripMenuItem,
            this.exitToolStripMenuItem});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
			this.fileToolStripMenuItem.Text = "&File";
			// 
			// importBackupToolStripMenuItem
			// 
			this.importBackupToolStripMenuItem.Name = "importBackupToolStripMenuItem";
			this.importBackupToolStripMenuItem.Size = new System.Drawing.Size(161, 22);
			this.importBackupToolStripMenuItem.Text = "&Import Backup...";
			this.importBackupToolStripMenuItem.Click += new System.EventHandler(this.importBackupToolStripMenuItem_Click);
			// 
			// exitToolStripMenuItem
			// 
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			this.exitToolStripMenuItem.Size = new System.Drawing.Size(161, 22);
			this.exitToolStripMenuItem.Text = "E&xit";
			this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
			// 
			// editToolStripMenuItem
			// 
			this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.optionsToolStripMenuItem});
			this.editToolStripMenuItem.Name = "editToolStripMenuItem";
			this.editToolStripMenuItem.Size = new System.Drawing.Size(39, 20);
			this.editToolStripMenuItem.Text = "&Edit";
			// 
			// optionsToolStripMenuItem
			// 
			this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
			this.optionsToolStripMenuItem.Size = new System.Drawing.Size(125, 22);
			this.optionsToolStripMenuItem.Text = "&Options...";
			this.optionsToolStripMenuItem.Click += new System.EventHandler(this.optionsToolStripMenuItem_Click);
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.reportABugToolStripMenuItem,
            this.suggestAFeatureToolStripMenuItem,
            this.troubleshootingToolStripMenuItem,
            this.toolStripMenuItem1,
            this.checkForUpdateToolStripMenuItem,
            this.aboutToolStripMenuItem,
            this.ralleNiaSiteToolStripMenuItem});
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
			this.helpToolStripMenuItem.Text = "&Help";
			// 
			// reportABugToolStripMenuItem
			// 
			this.reportABugToolStripMenuItem.Name = "reportABugToolStripMenuItem";
			this.reportABugToolStripMenuItem.Size = new System.Drawing.Size(216, 22);
			this.reportABugToolStripMenuItem.Text = "Report a Bug";
			this.reportABugToolStripMenuItem.Click += new System.EventHandler(this.reportABugToolStripMenuItem_Click);
			// 
			// suggestAFeatureToolStripMenuItem
			// 
			this.suggestAFeatureToolStripMenuItem.Name = "suggestAFeatureToolStripMenuItem";
			this.suggestAFeatureToolStripMenuItem.Size = new System.Drawing.Size(216, 22);
			this.suggestAFeatureToolStripMenuItem.Text = "Suggest a Feature";
			this.suggestAFeatureToolStripMenuItem.Click += new System.EventHandler(this.suggestAFeatureToolStripMenuItem_Click);
			// 
			// troubleshootingToolStripMenuItem
			// 
			this.troubleshootingToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.viewLogToolStripMenuItem,
            this.gatherLogsToolStripMenuItem});
			this.troubleshootingToolStripMenuItem.Name = "troubleshootingToolStripMenuItem";
			this.troubleshootingToolStripMenuItem.Size = new System.Drawing.Size(216, 22);
			this.troubleshootingToolStripMenuItem.Text = "Troubleshooting";
			// 
			// viewLogToolStripMenuItem
			// 
			this.viewLogToolStripMenuItem.Name = "viewLogToolStripMenuItem";
			this.viewLogToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
			this.viewLogToolStripMenuItem.Text = "View Log";
			this.viewLogToolStripMenuItem.Click += new System.EventHandler(this.viewLogToolStripMenuItem_Click);
			// 
			// gatherLogsToolStripMenuItem
			// 
			this.gatherLogsToolStripMenuItem.Name = "gatherLogsToolStripMenuItem";
			this.gatherLogsToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
			this.gatherLogsToolStripMenuItem.Text = "Gather Logs";
			this.gatherLogsToolStripMenuItem.Click += new System.EventHandler(this.gatherLogsToolStripMenuItem_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(213, 6);
			// 
			// checkForUpdateToolStripMenuItem
			// 
			this.checkForUpdateToolStripMenuItem.Name = "checkForUpdateToolStripMenuItem";
			this.checkForUpdateToolStripMenuItem.Size = new System.Drawing.Size(216, 22);
			this.checkForUpdateToolStripMenuItem.Text = "Check for Updates...";
			this.checkForUpdateToolStripMenuItem.Click += new System.EventHandler(this.checkForUpdateToolStripMenuItem_Click);
			// 
			// aboutToolStripMenuItem
			// 
			this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
			this.aboutToolStripMenuItem.Size = new System.Drawing.Size(216, 22);
			this.aboutToolStripMenuItem.Text = "&About Preference Manager";
			this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
			// 
			// ralleNiaSiteToolStripMenuItem
			// 
			this.ralleNiaSiteToolStripMenuItem.Name = "ralleNiaSiteToolStripMenuItem";
			this.ralleNiaSiteToolStripMenuItem.Size = new System.Drawing.Size(216, 22);
			this.ralleNiaSiteToolStripMenuItem.Text = "RalleNia Site";
			this.ralleNiaSiteToolStripMenuItem.Click += new System.EventHandler(this.ralleNiaSiteToolStripMenuItem_Click);
			// 
			// frmMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(626, 532);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Controls.Add(this.menuStrip1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "frmMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Preference Manager";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmMain_FormClosed);
			this.Load += new System.EventHandler(this.frmMain_Load);
			this.tabControlMain.ResumeLayout(false);
			this.tabPageTrash.ResumeLayout(false);
			this.tabPageBackup.ResumeLayout(false);
			this.tabPageRestore.ResumeLayout(false);
			this.ctxRestore.ResumeLayout(false);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region Helper Methods
		/// <summary>
		/// Appends four app entries, each with its pref items and their file path patterns, to the
		/// given list. Each call creates new objects, so the three lists never share nodes. Several
		/// patterns contain "*" segments. When a pattern is matched inside an archive,
		/// MatchingFilesInZip turns those segments into a regex.
		/// </summary>
		private void CreateDRAppLists (ref ArrayList DRAppListObj)
		{
			Log.Append ("Creating application list...");
			
			/* Avid */
			DRApp avidApp = new DRApp ("Avid Media Composer", ApplicationIcons.AvidIcon, "avid", 1);
			// The first pref item of this app holds the user children. The Trash tab getters read
			// GetPrefItems()[0] for users, so the order of AddPrefItem calls matters.
			DRPrefItem avidPreferences = new DRPrefItem ("Preferences", ApplicationIcons.AvidPrefIcon, "avidPrefs", 1);
			
			// Users are attached here, so the Trash and Backup trees can show them as children
			// under this item.
			avidPreferences.populateAvidUsers (null);
			
			avidApp.AddPrefItem (avidPreferences);
			
			DRAppListObj.Add (avidApp);
			
			/* Avid Symphony */
			DRApp avidSymphonyApp = new DRApp ("Avid Symphony", ApplicationIcons.AvidIcon, "symphony", 1);
			DRPrefItem avidSymphonyPreferences = new DRPrefItem ("Preferences", ApplicationIcons.AvidPrefIcon, "symphonyPrefs", 1);
			
			// Same layout as the app above, but the users come from populateSymphonyUsers. The
			// getters read them through GetSymphonyUsers.
			avidSymphonyPreferences.populateSymphonyUsers(null);
			
			avidSymphonyApp.AddPrefItem (avidSymphonyPreferences);
			
			DRAppListObj.Add (avidSymphonyApp);
			
			/* Premiere */
    	DRApp premiereApp = new DRApp ("Adobe Premiere Pro", ApplicationIcons.PremiereIcon, "premiere", 1);
			DRPrefItem premierePreferences = new DRPrefItem ("Preferences", ApplicationIcons.PremierePrefIcon, "premierePrefs", 1);

			// Premiere pref items have no users, so on the Trash tab
			// NodeHaveChildGetterDelegateFunc returns false for this app and its pref items are
			// not shown there.
			premierePreferences.AddPrefFilePath (string.Format(@"{0}\Adobe\Premiere Pro\*\Adobe Premiere Pro Prefs", Module1.DRAppDataDirectory()));
			
			premiereApp.AddPrefItem (premierePreferences);
			      
			DRPrefItem seqPresetsPref = new DRPrefItem ("Sequence Presets", ApplicationIcons.PremierePrefIcon, "premiereSequencePresets", 1);
			// This pattern is rooted in the program files directory, not in app data or documents.
			// It therefore does not start with the profile path, and restore puts it back under
			// the "C:\" branch of RestoreFile.
			seqPresetsPref.AddPrefFilePath (string.Format(@"{0}\Adobe\Adobe Premiere Pro *\Settings\SequencePresets\*.sqpreset", Module1.DRProgramFilesDirectory()));
			premiereApp.AddPrefItem (seqPresetsPref);
			
			DRPrefItem effectPresetsPref = new DRPrefItem ("Effect Presets", ApplicationIcons.PremierePrefIcon, "premiereEffectPresets", 1);
			effectPresetsPref.AddPrefFilePath (string.Format(@"{0}\Adobe\Premiere Pro\*\Effect Presets and Custom Items.prfpset", Module1.DRAppDataDirectory()));
			premiereApp.AddPrefItem (effectPresetsPref);
			
			DRPrefItem stylesPref = new DRPrefItem ("Styles", ApplicationIcons.PremierePrefIcon, "premiereStyles", 1);
			stylesPref.AddPrefFilePath (string.Format(@"{0}\Adobe\Premiere Pro\*\Styles\*.prsl", Module1.DRDocumentsDirectory()));
			premiereApp.AddPrefItem (stylesPref);
			
			DRPrefItem workspacesPref = new DRPrefItem ("Workspaces", ApplicationIcons.PremierePrefIcon, "premiereWorkspaces", 1);
			workspacesPref.AddPrefFilePath (string.Format(@"{0}\Adobe\Premiere Pro\*\Layouts\*.xml", Module1.DRDocumentsDirectory()));
			premiereApp.AddPrefItem (workspacesPref);

			DRPrefItem colSettingsPref = new DRPrefItem ("Column Settings", ApplicationIcons.PremierePrefIcon, "premiereColumnSettings", 1);
			colSettingsPref.AddPrefFilePath (string.Format(@"{0}\Adobe\Premiere Pro\*\Media Browser Column Settings", Module1.DRAppDataDirectory()));
			premiereApp.AddPrefItem (colSettingsPref);

			DRPrefItem keyLayoutsPref = new DRPrefItem ("Keyboard Layouts", ApplicationIcons.PremierePrefIcon, "premiereKeyLayouts", 1);
			keyLayoutsPref.AddPrefFilePath (string.Format(@"{0}\Adobe\Premiere Pro\*\*.kys", Module1.DRAppDataDirectory()));
			premiereApp.AddPrefItem (keyLayoutsPref);
			
			DRPrefItem audioChanPresetsPref = new DRPrefItem ("Audio Channel Presets", ApplicationIcons.PremierePrefIcon, "premiereAudioChannels", 1);
			audioChanPresetsPref.AddPrefFilePath (string.Format(@"{0}\Adobe\Common\*\Audio Channels Presets\*.acpreset", Module1.DRAppDataDirectory()));
			premiereApp.AddPrefItem (audioChanPresetsPref);
			
			DRAppListObj.Add (premiereApp);
			
			/* After Effects */
			DRApp afterEffectsApp = new DRApp ("Adobe After Effects", ApplicationIcons.AfterEffectsIcon, "afterEffects", 1);
			DRPrefItem afterEffectsPreferences = new DRPrefItem ("Preferences", ApplicationIcons.AfterEffectsPrefIcon, "aePrefs", 1);
			// One pref item can hold several patterns. Backup, trash and size lookups go over all
			// paths that GetAllFilePaths returns for it.
			afterEffectsPreferences.AddPrefFilePath (string.Format(@"{0}\Adobe\After Effects\*\Adobe After Effects * Prefs", Module1.DRAppDataDirectory()));
			afterEffectsPreferences.AddPrefFilePath (string.Format(@"{0}\Adobe\After Effects\*\Adobe After Effects *-x64 Prefs.txt", Module1.DRAppDataDirectory()));
			afterEffectsApp.AddPrefItem (afterEffectsPreferences);
									
			DRPrefItem aeWorkspacesPref = new DRPrefItem ("Workspaces", ApplicationIcons.AfterEffectsPrefIcon, "aeWorkspaces", 1);
			aeWorkspacesPref.AddPrefFilePath (string.Format(@"{0}\Adobe\After Effects\*\ModifiedWorkspaces\*.xml", Module1.DRAppDataDirectory()));
			
			afterEffectsApp.AddPrefItem (aeWorkspacesPref);
			
			DRAppListObj.Add (afterEffectsApp);
		}
		#endregion
		
		#region Events
    private void tabControlMain_SelectedIndexChanged(object sender, System.EventArgs e)
    {
    	// Saved before the getters run, because the view content depends on which tab is active.
    	curTab = tabControlMain.SelectedIndex;
    	
       	// The button label and action follow the tab text, so renaming a tab breaks both.
       	if (tabControlMain.SelectedTab.Text == "Trash")
    	{
    		buttonAction.Text = "Trash";
    	}
    	else if (tabControlMain.SelectedTab.Text == "Backup")
    	{
    		buttonAction.Text = "Backup";
    	}
    	else if (tabControlMain.SelectedTab.Text == "Restore")
    	{
    		buttonAction.Text = "Restore";
    	}
    }

    /// <summary>
    /// Dispatches on the selected tab's text: confirm and trash, ask for a name and back up, or
    /// restore the selected backup. Each branch logs and reports the outcome in a message box.
    /// </summary>
    private void buttonAction_Click(object sender, System.EventArgs e)
    {
			if (tabControlMain.SelectedTab.Text == "Trash")
			{
				if (DialogResult.Yes == MessageBox.Show ("Are you sure you want to trash the selected items?", PREFERENCE_MANAGER_TITLE, MessageBoxButtons.YesNo))
				{
					// Receives the count of files sent to the recycle bin. A count of 0 shows the
					// "no files" message instead of success.
					int numberOfItems = 0;
					if (TrashSelectedItems (out numberOfItems))
					{
						if (numberOfItems == 0) {
							Log.Append ("There were no files to delete.");
							MessageBox.Show ("There were no files to delete.", PREFERENCE_MANAGER_TITLE, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Stop);
						} else {
							Log.Append ("Preferences were trashed successfully.");
							MessageBox.Show ("Preferences were trashed successfully.", PREFERENCE_MANAGER_TITLE, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						}
					}
					else
					{
						Log.Append ("Trash failed.");
						MessageBox.Show ("Trash failed. Please try again.", PREFERENCE_MANAGER_TITLE, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Stop);
					}
				}
			}
    	else if (tabControlMain.SelectedTab.Text == "Backup")
			{
				Log.Append ("Showing backup dialog...");
				// The name entered in BackupForm becomes both the .pmc file name and the title
				// looked up afterwards to select the new backup.
				BackupForm backUpForm = new BackupForm ();
				if (DialogResult.OK == backUpForm.ShowDialog ())
				{
					int numberOfItems = 0;
					// numberOfItems here counts failed copies and is not shown to the user. The
					// message depends only on the return value.
					if (BackupSelectedItems (backUpForm.GetbackupName (), out numberOfItems))
					{
						Log.Append ("Backup successful.");
						MessageBox.Show ("Backup successful.", PREFERENCE_MANAGER_TITLE, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					}
					else
					{
						Log.Append ("Backup failed.");
						MessageBox.Show ("Backup failed. Please try again.", PREFERENCE_MANAGER_TITLE, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Stop);
					}
				}
			}
			else if (tabControlMain.SelectedTab.Text == "Restore")
			{
				// Restore works from the row selection, not from checkboxes on backup rows,
				// because those rows show no checkbox.
				System.Windows.Forms.ListView.SelectedListViewItemCollection selectedBackups = listViewExRestoreItems.listView.SelectedItems;
				if (selectedBackups.Count == 0)
				{
					Log.Append ("User did not select a backup to restore.");
					MessageBox.Show ("You must select a backup to restore.", PREFERENCE_MANAGER_TITLE, System.Windows.Forms.MessageBoxButtons.OK);
				}
				else
				{
					// Only the first selected row is used. A row for an app or pref item resolves
					// to its backup through the parent links.
					object userData = ((ListViewEx.ListViewExGroup)selectedBackups [0].Tag).UserData;
					DRBackup restoredBackup = null;
					
					// Exact type comparisons are used, so each branch matches only that class
					// itself. A row whose UserData is any other type leaves restoredBackup null.
					if (userData.GetType() == typeof (DRApp))
					{
						restoredBackup = ((DRApp)userData).GetBackup ();
					}
					else if (userData.GetType() == typeof (DRPrefItem))
					{
						// A user row's parent is its pref item, whose parent is the app.
						while (userData is DRPrefItem)
							userData = ((DRPrefItem)userData).GetParent ();
						restoredBackup = ((DRApp)userData).GetBackup ();
					}
					else if (userData.GetType() == typeof (DRBackup))
					{
						restoredBackup = (DRBackup)userData;
					}
					
					// Also reached when GetBackup returns null for the resolved app.
					if (restoredBackup == null)
					{
						Log.Append ("Could not locate backup to restore");
						MessageBox.Show ("Could not locate backup.", PREFERENCE_MANAGER_TITLE, System.Windows.Forms.MessageBoxButtons.OK);
					}
					else
					{
						Log.Append ("Asking user for restore confirmation...");
						if (DialogResult.Yes == MessageBox.Show ("Are you sure you wish to restore this backup?", PREFERENCE_MANAGER_TITLE, System.Windows.Forms.MessageBoxButtons.YesNo))
						{
							Log.Append ("User confirmed restore");
							int numberOfItems = 0;
							// Only items inside the chosen backup whose check state is not
							// unchecked are restored. See RestoreSelectedItems.
							if (RestoreSelectedItems (restoredBackup, out numberOfItems))
							{
								if (numberOfItems == 0) {
									Log.Append ("There were no files to restore.");
									MessageBox.Show ("There were no files to restore.", PREFERENCE_MANAGER_TITLE, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Stop);
								} else {
									Log.Append ("The backup was successfully restored.");
									MessageBox.Show ("The backup was successfully restored.", PREFERENCE_MANAGER_TITLE, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
								}
							}
							else
							{
								Log.Append ("Restore failed.");
								MessageBox.Show ("Restore failed. Please try again.", PREFERENCE_MANAGER_TITLE, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Stop);
							}
						}
					}
				}
			}
    }
    #endregion
		
		#region NodeTextGetterDelegate
		/// <summary>
		/// Supplies the label of a tree row. Any node type other than the three handled gets an
		/// empty label.
		/// </summary>
		public string NodeTextGetterDelegateFunc(object NodeObj)
		{
			if (NodeObj.GetType() == typeof (DRBackup))
				return ((DRBackup)NodeObj).GetTitle();
			else if (NodeObj.GetType() == typeof (DRApp))
					return ((DRApp)NodeObj).GetTitle();
			else if (NodeObj.GetType() == typeof (DRPrefItem))
					return ((DRPrefItem)NodeObj).GetTitle();
			
			return "";
		}
      #endregion
      
		#region NodeSubItemTextGetterDelegate
		/// <summary>
		/// Supplies the Date and Size columns on the Restore view. Sizes are float KB values passed
		/// through DRFormatFileSize. Any other column index, or any other node type, gets an empty
		/// string.
		/// </summary>
		public string NodeTextSubItemGetterDelegateFunc(object NodeObj, int nColumnIndex)
		{
			if (NodeObj.GetType() == typeof (DRBackup))
			{
				DRBackup bkup = (DRBackup)NodeObj;
				if (nColumnIndex == 1)
					return bkup.GetDate ();
				else if (nColumnIndex == 2)
					return Module1.DRFormatFileSize (bkup.GetSize ());
				
				return "";
			}
			else if (NodeObj.GetType() == typeof (DRApp))
			{
				DRApp app = (DRApp)NodeObj;
				if (nColumnIndex == 1)
					return app.GetDate ();
				else if (nColumnIndex == 2)
					return Module1.DRFormatFileSize (app.GetSize ());
					
				return "";
			}
			else if (NodeObj.GetType() == typeof (DRPrefItem))
			{
				DRPrefItem prefItem = (DRPrefItem)NodeObj;
				if (nColumnIndex == 1)
					return prefItem.GetDate ();
				else if (nColumnIndex == 2)
					return Module1.DRFormatFileSize (prefItem.GetSize ());
					
				return "";
			}
		
			return "";
		}
      #endregion
            
      #region NodeIconGetterDelegate
      /// <summary>
      /// Returns an index into imageListForTree. Unknown types get 0, the first image.
      /// </summary>
      public int NodeIconGetterDelegateFunc(object NodeObj)
		{
			if (NodeObj.GetType() == typeof (DRBackup))
				return ((DRBackup)NodeObj).GetIcon();
			else if (NodeObj.GetType() == typeof (DRApp))
					return ((DRApp)NodeObj).GetIcon();
			else if (NodeObj.GetType() == typeof (DRPrefItem))
				return ((DRPrefItem)NodeObj).GetIcon();
			
			return 0;
		}
      #endregion

		#region NodeCheckBoxDisplayGetterDelegate
		/// <summary>
		/// Decides per row whether a checkbox is drawn.
		/// </summary>
		public bool NodeCheckBoxDisplayGetterDelegateFunc(object NodeObj)
		{
			// Backups themselves show no checkbox; only apps and pref items inside them do.
			if (NodeObj.GetType() != typeof (DRBackup))
			{
				return true;
			}
			
			return false;
		}
      #endregion
      
		#region NodeCheckBoxStateGetterDelegate
		/// <summary>
		/// Returns the node's check state as an int. The rest of the form compares these values
		/// with DRBackupNodeMenu states. Types without a state, such as DRBackup, report 0.
		/// </summary>
		public int NodeCheckBoxStateGetterDelegateFunc(object NodeObj)
		{
			if (NodeObj.GetType() == typeof (DRApp))
			{					
				return ((DRApp)NodeObj).IsChecked ();
			}
			else if (NodeObj.GetType() == typeof (DRPrefItem))
			{				
				return ((DRPrefItem)NodeObj).IsChecked ();
			}
			
			return 0;
		}
      #endregion
      
		#region NodeCheckBoxStateSetterDelegate
		/// <summary>
		/// Applies a checkbox click to the node and its children. For a pref item it also walks up
		/// through its parents so they can show a mixed or full state. An app click only pushes
		/// down: nothing above the app is updated.
		/// </summary>
		public void NodeCheckBoxStateSetterDelegateFunc(ListViewEx.ListViewEx listObj, object NodeObj, int iChecked, ListViewItem listItem)
		{
			object parent;
			
			if (NodeObj.GetType () == typeof (DRApp))
			{
				DRApp curApp = (DRApp)NodeObj;
				
				curApp.Checked (iChecked);
				curApp.CheckSubItems (iChecked);
			}
			else if (NodeObj.GetType () == typeof (DRPrefItem))
			{
				DRPrefItem curPref = (DRPrefItem)NodeObj;
				
				curPref.Checked (iChecked);
				curPref.CheckSubItems (iChecked);
				
				// After a pref item changes, each parent recomputes its checked state up the
				// chain. An app's parent is its backup, which has no handler here, so the loop
				// stops there.
				parent = curPref.GetParent ();
			
				// Worked example: clicking a user row, which is a DRPrefItem, updates its parent
				// "Preferences" item, then that item's app, then moves to the app's backup. The
				// loop ends at a null parent or at any type it does not handle.
				if (parent != null)
				{
					do
					{
						if (parent.GetType() == typeof (DRApp))
						{
							DRApp parentApp = (DRApp)parent;
							
							parentApp.UpdateCheckedStatus ();
							
							// The same clicked list item is passed at every level.
							listObj.UpdateParentCheckStatusForItem (listItem, parentApp.IsChecked ());
							
							parent = parentApp.GetBackup ();
						}
						else if (parent.GetType() == typeof (DRPrefItem))
						{
							DRPrefItem parentPref = (DRPrefItem)parent;
							
							parentPref.UpdateCheckedStatus ();
							
							listObj.UpdateParentCheckStatusForItem (listItem, parentPref.IsChecked ());
							
							parent = parentPref.GetParent ();
						}
						else
						{
							parent = null;
						}
					} while (parent != null);
				}
			}
		}
      #endregion
	
		#region NodeHaveChildGetterDelegate
		/// <summary>
		/// Tells the control whether a row can be expanded. It must agree with
		/// NodeChildGetterDelegateFunc branch by branch, so a change to one needs the same change
		/// in the other.
		/// </summary>
		public bool NodeHaveChildGetterDelegateFunc(object NodeObj)
		{
			if (NodeObj.GetType () == typeof (DRBackup))
			{
				// A backup row expands when FindAppsForRestore added at least one app to it.
				return ((DRBackup)NodeObj).ChildCount() > 0;
			}
			else if (NodeObj.GetType () == typeof (DRApp))
			{
				// On the Trash tab (index 0) an app shows its Avid or Symphony users directly as
				// children instead of its pref items, and it has children only if its first pref
				// item has users.
				if (curTab == 0) {
					DRApp srcApp = (DRApp)NodeObj;
					if (srcApp.ChildCount() == 0) {
						return false;
					}
					
					// The first pref item is taken as the one that holds the users list.
					DRPrefItem avidPrefs = (DRPrefItem)srcApp.GetPrefItems()[0];
					
					if (avidPrefs.GetAvidUsers().Count <= 0 && avidPrefs.GetSymphonyUsers().Count <= 0) {
						return false;
					}
					
					return true;
				}
				
				// On the Backup and Restore tabs, an app expands whenever it has pref items.
				return ((DRApp)NodeObj).ChildCount() > 0;
			}
			else if (NodeObj.GetType () == typeof (DRPrefItem))
			{
				// On the Backup and Restore tabs a pref item expands only when it has Avid or
				// Symphony users; on Trash it never does.
				switch (curTab) {
					case 1:
					case 2:
					{
						DRPrefItem srcPref = (DRPrefItem)NodeObj;
						if (srcPref.GetAvidUsers().Count <= 0 && srcPref.GetSymphonyUsers().Count <= 0) {
							return false;
						}
						return true;
					}
				}
			}
			
			return false;
		}
      #endregion
      
		#region NodeChildGetterDelegate
		/// <summary>
		/// Returns the child list for a row, or null when there is none. On each tab it follows the
		/// same rules as the have-child getter.
		/// </summary>
		public ArrayList NodeChildGetterDelegateFunc(object NodeObj)
		{
			if (NodeObj.GetType () == typeof (DRBackup))
			{
				// A backup's children are the apps rebuilt from its Settings.xml.
				return ((DRBackup)NodeObj).GetApps();
			}
			else if (NodeObj.GetType () == typeof (DRApp))
			{
				if (curTab == 0) {
					DRApp srcApp = (DRApp)NodeObj;
					if (srcApp.ChildCount() == 0) {
						return null;
					}
					
					DRPrefItem avidPrefs = (DRPrefItem)srcApp.GetPrefItems()[0];
					
					// Avid users take priority; Symphony users are returned only when there are no
					// Avid users.
					if (avidPrefs.GetAvidUsers().Count > 0) {
						return avidPrefs.GetAvidUsers();
					}
					if (avidPrefs.GetSymphonyUsers().Count > 0) {
                        return avidPrefs.GetSymphonyUsers();
					}
				
					return null;
				}
				// Off the Trash tab, an app lists its pref items, and the user rows appear one
				// level lower under the pref item.
				return ((DRApp)NodeObj).GetPrefItems();
			}
			else if (NodeObj.GetType () == typeof (DRPrefItem))
			{
				// On the Trash tab no case matches, so a pref item falls through to null.
				switch (curTab) {
					case 1:
					case 2:
					{
						DRPrefItem srcPref = (DRPrefItem)NodeObj;
						if (srcPref.GetAvidUsers().Count > 0) return srcPref.GetAvidUsers();
						if (srcPref.GetSymphonyUsers().Count > 0) return srcPref.GetSymphonyUsers();
						return null;
					}
				}
			}
			
			return null;
		}
      #endregion

		#region Helper functions
		/// <summary>
		/// The staging root "Pref Man Temp" must already have been prepared by BackupSelectedItems,
		/// because the zip is built from it. Returns false, with a log entry, on any failure.
		/// </summary>
		private bool CopyToTempFilesDir (string filename)
		{
			try {
				Log.Append (string.Format ("Copying {0} to temp folder...", filename));
				
				// The staging root is fixed under the temp path, so the copy always lands where
				// BackupSelectedItems later zips from.
				string tempDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Pref Man Temp");
				if (!System.IO.Directory.Exists (tempDir)) {
					System.IO.Directory.CreateDirectory (tempDir);
				}
				
				// Profile paths are stored under the neutral "user" name, so a backup made by one
				// account can be restored into another.
				string newFilename = filename.Replace (userDir, backupUserDir);
				
				string[] filenameParts = newFilename.Split (@"\/".ToCharArray());
				
				tempDir += @"\Files";
				
				// Starts at 1 to drop the drive segment ("C:", or the empty part before a leading "/") and
				// stops before the last part, which is the file name; each folder is created in turn under "Files".
				for (int i = 1; i < filenameParts.Length - 1; ++i)
				{
					tempDir += @"\";
					tempDir += filenameParts [i];
					
					if (!System.IO.Directory.Exists (tempDir))
					{
						System.IO.Directory.CreateDirectory (tempDir);
					}
				}
				
				newFilename = tempDir + @"\" + filenameParts [filenameParts.Length-1];				
			
				// Overwrite is on, so the same path listed twice, such as through two patterns,
				// does not fail the second copy.
				System.IO.File.Copy (filename, newFilename, true);
			} catch (Exception e) {
				Log.Append (string.Format ("Exception copying to temp dir - {0}", e.Message));
				return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// Lists the distinct user folder names stored in an archive under the users folder for
		/// either app. The result is passed to populateAvidUsersWithNames in FindAppsForRestore.
		/// </summary>
		private ArrayList AvidUsersInZip (string zipfilename, bool bIsSymphony)
		{
			Log.Append (string.Format ("Getting Avid users in zip file {0}...", zipfilename));
			
			string filepath, userName;
					
			ArrayList usersInZip = new ArrayList ();
			
			// The prefix matches how staged files are named in the archive: "Files/" followed by
			// the path without its drive. StartsWith here is case-sensitive.
			string AVID_USERS_LOCATION = "Files/Users/Public/Documents/Avid Media Composer/Avid Users/";
			
			if (bIsSymphony) {
				AVID_USERS_LOCATION = "Files/Users/Public/Documents/Avid Symphony/Avid Users/";
			}
			
			// The archive stays open only for this loop and is disposed before the list is
			// returned.
			using (ZipFile zip = new ZipFile (zipfilename))
			foreach (ZipEntry zipEntry in zip.Entries)
			{
				// Only entries under the users folder count; the first path segment after it is
				// the user name, and each name is added once.
				if (zipEntry.FileName.StartsWith (AVID_USERS_LOCATION))
				{
					filepath = zipEntry.FileName.Substring (AVID_USERS_LOCATION.Length);
										
					// Worked example: the remainder "Editor/Settings.txt" splits into "Editor" and
					// "Settings.txt", so "Editor" is added. A later entry under "Editor/" is
					// skipped as a duplicate.
					string [] pathParts = filepath.Split ('/');
					
					// An entry equal to the folder itself gives an empty remainder and is skipped.
					if (filepath.Length > 0 && pathParts.Length > 0 && !usersInZip.Contains (pathParts [0]))
					{
						userName = pathParts [0];

						Log.Append (string.Format ("Found user {0}...", userName));
						usersInZip.Add(userName);
					}
				}
			}
		
			return usersInZip;
		}
		
		/// <summary>
		/// Returns the archive entries whose names match a path that has already had its drive
		/// removed. A pattern with "*" or "?" becomes a regex, and any other name needs an exact
		/// match. The archive is disposed before the list is returned, so callers read the entries'
		/// names and metadata but extract from a new ZipFile.
		/// </summary>
		private ArrayList MatchingFilesInZip (string zipfilename, string filename)
		{
			Log.Append (string.Format ("Getting matches for {0}", filename));

			ArrayList files = new ArrayList ();

			// Zip entry names use forward slashes, so the Windows path is converted before
			// comparing.
			filename = filename.Replace (@"\", "/");
			System.Diagnostics.Debug.WriteLine ("filename: " + filename);
			
			Regex regexPattern = null;
          
			// Only patterns with wildcards go through a regex; plain names use a case-insensitive
			// exact comparison against "Files/" plus the name.
			if (filename.IndexOf("*")>-1 || filename.IndexOf("?")>-1)
			{
				regexPattern = new Regex(WildcardToRegex("Files/" + filename));
			}						
			
			using (ZipFile zip = new ZipFile (zipfilename))
			foreach (ZipEntry zipEntry in zip.Entries)
			{
				System.Diagnostics.Debug.WriteLine (zipEntry.FileName);
				if (regexPattern != null)
				{
					if (regexPattern.IsMatch(zipEntry.FileName))
					{
						files.Add (zipEntry);
					}
				}
				else
				{
					// Compare with ignoreCase set to true, so "Files/a.txt" matches an entry named
					// "FILES/A.TXT".
					if (0 == String.Compare(zipEntry.FileName, "Files/" + filename, true))
						files.Add (zipEntry);
				}
			}
			
			return files;
		}
		
		/// <summary>
		/// Extracts every archive entry that matches one stored path, which may contain wildcards,
		/// back to its place on disk. Parent folders are created as needed. It returns true when no
		/// exception occurs, including when nothing matched, and false after logging any exception.
		/// </summary>
		private bool RestoreFile (string zipfilename, string filename)
		{
			try
			{
				Log.Append (string.Format ("Restoring file {0} to {1}...", zipfilename, filename));
			
				// The user's profile path is swapped for the neutral "user" path and the drive
				// root is removed, to match how the file was named inside the archive.
				string newFilename = filename.Replace (userDir, backupUserDir);
				if (System.IO.Path.IsPathRooted (newFilename)) {
					newFilename = newFilename.Substring (System.IO.Path.GetPathRoot (newFilename).Length);
				}
				
				/* Paths that start with \ must have C: prepended to them */
				if (filename.StartsWith ("\\")) {
					filename = "C:\\" + filename;
				}
				
				/* matching files to restore */
				foreach (ZipEntry zipEntry in MatchingFilesInZip(zipfilename, newFilename))
				{
					// Entries with a ".." segment are skipped so a crafted archive cannot write
					// outside the folder it names.
					if (HasParentSegment (zipEntry.FileName)) {
						Log.Append (string.Format ("Skipping entry {0} - it points outside its folder", zipEntry.FileName));
						continue;
					}
					
					// Zip entries are named "Files/..." (CopyToTempFilesDir stages copies under a
					// "Files" folder), so the first 5 characters are dropped to get the path as it
					// was on disk.
					string newname = zipEntry.FileName.Substring (5);
					newname = newname.Replace ("/", "\\");
					
					if (newname.StartsWith ("\\Users\\user")) {
						newname = userDir + newname.Substring (11);
					} else {
						newname = "C:\\" + newname;
					}
					
					string tempDir = "";
					
					string[] newFilenameParts = newname.Split ("\\".ToCharArray());
					
					// Builds each ancestor in turn, such as "C:\", "C:\Users\", and so on,
					// creating the ones that are missing. The last part is the file name and is
					// skipped.
					for (int i = 0; i < newFilenameParts.Length - 1; ++i) {
						tempDir += newFilenameParts[i];
						tempDir += "\\";
						if (!System.IO.Directory.Exists (tempDir)) {
							System.IO.Directory.CreateDirectory (tempDir);
						}
					}
					
					// MatchingFilesInZip has closed its archive, so the entry is read from one
					// opened and closed here.
					using (ZipFile zip = new ZipFile (zipfilename))
					using (FileStream fileStream = new System.IO.FileStream (newname, FileMode.Create, FileAccess.Write))
					zip [zipEntry.FileName].Extract (fileStream);
				}
			}
			catch (Exception e) {
				Log.Append (string.Format ("Exception restoring file {0} - {1}", filename, e.Message));
				return false;
			}
			return true;
		}
		
		private static bool HasParentSegment (string entryName)
		{
			foreach (string part in entryName.Split ('/', '\\')) {
				// A segment counts as a parent reference when it is made only of dots and spaces
				// around a "..", e.g. "..", " .. " or "...", while "a..b" is let through.
				if (part.Contains ("..") && part.Trim ().Trim ('.').Trim ().Length == 0) {
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Deletes files first and then subfolders, recursively, before removing the folder itself.
		/// </summary>
		private void DeleteFolder(DirectoryInfo directoryInfo)
		{
			// Delete all files from the Directory
			foreach (System.IO.FileInfo file in directoryInfo.GetFiles()) 
			{
				// Files are removed before subfolders, and each subfolder is emptied by the
				// recursive call, so Directory.Delete below runs on an empty folder.
				file.Delete();
			}

			// Delete all child Directories
			foreach (DirectoryInfo dir in directoryInfo.GetDirectories())
			{
				DeleteFolder(dir);
			}

			// Finally when we are done we are clear to go ahead and remove the Directory
			System.IO.Directory.Delete(directoryInfo.FullName);
		}
		
		/// <summary>
		/// Saves the whole staging folder as one .pmc archive in the backups folder. AddDirectory
		/// puts the folder's contents at the archive root, so Settings.xml sits at the root and the
		/// copied files sit under "Files/". Both FindAppsForRestore and RestoreFile depend on that
		/// layout. It returns false after logging any exception.
		/// </summary>
		private bool CreateZip (string dirPath, string backupName)
		{
			Log.Append (string.Format ("Creating zip file {0} for backup folder {1}...", backupName, dirPath));
			
			ZipFile zip = null;
			
			try {
				zip = new ZipFile ();
				zip.AddDirectory (dirPath);
				// The archive is saved as the backup name plus ".pmc" in the backup folder; an
				// existing file with that name is overwritten.
				zip.Save (preferenceManagerBackupDir + @"\" + backupName + PREFERENCE_MANAGER_BACKUP_FILE_EXTENSION);
			}
			catch (Exception exception) {
				Log.Append (string.Format("Exception creating zip file {0}", exception.Message));
				return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// Copies the checked files from the Backup tab into the staging folder and writes
		/// Settings.xml alongside them. It then zips the folder, deletes it, reloads the Restore
		/// list and selects the new backup. numberOfItemsFailed counts files that existed but
		/// failed to copy. Such failures do not stop the backup. Only an exception or a failed zip
		/// returns false.
		/// </summary>
		private bool BackupSelectedItems (string backupName, out int numberOfItemsFailed)
		{
			Log.Append (string.Format ("Creating backup with name {0}...", backupName));
			
			string tempDir = null;
			string settingsFile = null;
			XmlWriter tempXMLFile = null;
			
			numberOfItemsFailed = 0;
			
			try
			{
				if (!System.IO.Directory.Exists (backUpDir)) {
					System.IO.Directory.CreateDirectory (backUpDir);
				}
				
				// The staging folder is wiped first so files left from an earlier run do not end
				// up in this backup.
				tempDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Pref Man Temp");
				if (System.IO.Directory.Exists (tempDir)) {
					System.IO.Directory.Delete (tempDir, true);
				}
				System.IO.Directory.CreateDirectory (tempDir);
				
				settingsFile = tempDir + @"\" + PREFERENCE_MANAGER_BACKUP_SETTINGS_FILENAME;
				// Settings.xml is written at the staging root, next to the "Files" folder that
				// CopyToTempFilesDir creates.
				tempXMLFile = XmlWriter.Create(settingsFile);
				
				/* Write XML file header */
				tempXMLFile.WriteStartDocument ();
				// Resulting layout: dict holds a key element with an app title, followed by an
				// array of string elements, one per pref item title. The pair repeats for each app
				// with files. FindAppsForRestore reads it back in that order.
				tempXMLFile.WriteStartElement ("dict");
				
				// bHaveFilesInAppToBackup records whether the "key"/"array" pair for the current
				// app has been opened; bHaveFilesToBackup records whether the current pref item
				// copied at least one file.
				bool bHaveFilesInAppToBackup = false, bHaveFilesToBackup = false;
				
				/* iterate through and get all files to zip up */
				foreach (DRApp app in DRBackupAppList)
				{
					bHaveFilesInAppToBackup = false;
					// Apps that are partly checked count too. User files below are included only
					// when that user is fully checked, in the eStateCheckedBlack state.
					if (app.IsChecked () != (int)DRBackupNodeMenu.eStateUnchecked)
					{
						bHaveFilesToBackup = false;
						
						foreach (DRPrefItem prefItem in app.GetPrefItems ())
						{
							if (prefItem.IsChecked () != (int)DRBackupNodeMenu.eStateUnchecked)
							{
								ArrayList filesToBackup = prefItem.GetAllFilePaths ();
								
								foreach (DRPrefItem avidUser in prefItem.GetAvidUsers ())
								{
									if (avidUser.IsChecked () == (int)DRBackupNodeMenu.eStateCheckedBlack)
									{
										filesToBackup.AddRange (avidUser.GetAllFilePaths ());
									}
								}
								
								foreach (DRPrefItem symphonyUser in prefItem.GetSymphonyUsers ())
								{
									if (symphonyUser.IsChecked () == (int)DRBackupNodeMenu.eStateCheckedBlack)
									{
										filesToBackup.AddRange (symphonyUser.GetAllFilePaths ());
									}
								}
								
								/* copy all files to temporary folder */
								foreach (string filename in filesToBackup)
								{
									// Paths that do not exist, including patterns the file system
									// cannot match, are skipped without counting as failures.
									if (System.IO.File.Exists (filename)) {
										Log.Append (string.Format ("Backing up file {0}...", filename));
										if (!CopyToTempFilesDir (filename))
										{								
											Log.Append ("File failed to backup");
											System.Diagnostics.Debug.WriteLine ("File failed");
											numberOfItemsFailed++;
										}
										else
										{
											bHaveFilesToBackup = true;
										}
									}
								}
								
								// The app's "key" and "array" are written lazily, only once a pref
								// item actually has files, so apps with nothing copied leave no
								// entry in Settings.xml.
								if (!bHaveFilesInAppToBackup)
								{
									if (!bHaveFilesToBackup)
									{
										// Skips the pref item when nothing was copied and the app
										// has no open key/array pair yet, so no string element is
										// written for it.
										continue;
									}
									else
									{
										bHaveFilesInAppToBackup = true;
										tempXMLFile.WriteElementString ("key", app.GetTitle());
										tempXMLFile.WriteStartElement ("array");						
									}
								}
								
								if (bHaveFilesToBackup)
								{
									// Reset after each listed pref item, so the next item is
									// listed only if it copies files of its own.
									bHaveFilesToBackup = false;
									tempXMLFile.WriteElementString ("string", prefItem.GetTitle());
								}
							}
						} /* finished iterating through pref item */
						
						// The array is closed once the app's pref items are done, so every pref
						// item with files is listed under one "key"/"array" pair for the app.
						if (bHaveFilesInAppToBackup)
						{
							tempXMLFile.WriteEndElement();
							bHaveFilesInAppToBackup = false;
						}
					}
				} /* finished iterating through app */
          			
				/* Finish xml file and write to disk */
				tempXMLFile.WriteEndDocument ();
				// The writer is flushed and closed before zipping, so Settings.xml is complete on
				// disk when it is added to the archive.
				tempXMLFile.Flush();
				tempXMLFile.Close();
			
        /* Now create ZIP with settings file and temp folder*/
				Log.Append ("Creating zip file...");
				if (!CreateZip (tempDir, backupName))
				{
					Log.Append ("Unable to create zip file");
					System.Diagnostics.Debug.WriteLine ("Unable to create zip file");
					return false;
				}
				Log.Append ("Zip file created successfully");
				
				/* Remove temporary files as they are no longer needed */
				DirectoryInfo directory = new DirectoryInfo(tempDir);
				// Runs only after the zip has been saved. A failure before this point leaves the
				// staging folder behind, and the next backup wipes it at the start.
				DeleteFolder(directory);					
			
				// Rereading the folder picks up the new .pmc file and rebuilds every backup's
				// apps, sizes and dates before the view reloads.
				ReadPreferenceBackupDirectory ();
				listViewExRestoreItems.ListViewExRootCollection = DRRestoreBackupList;
				listViewExRestoreItems.ReloadData ();

	      int index = 0;
				// Switches to the Restore tab and selects the new backup by its title, so the user
				// sees the backup that was just made.
				tabControlMain.SelectedIndex = 2;
	
				for (index=0; index<DRRestoreBackupList.Count; index++) {
					DRBackup bkup = (DRBackup)DRRestoreBackupList [index];
					// The saved file is the backup name plus ".pmc", and
					// ReadPreferenceBackupDirectory strips that extension to make the title, so
					// the new backup's title equals backupName.
					if (bkup.GetTitle() == backupName) {
						listViewExRestoreItems.SelectItemAtIndex (index);
						break;
					}
				}
			}
			catch (Exception exception)
			{
				Log.Append (string.Format ("Exception backing up items - {0}", exception.Message));
				if (tempXMLFile != null)
					tempXMLFile.Close ();
				return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// Sends preference files from the Trash tab to the recycle bin and counts them.
		/// </summary>
		private bool TrashSelectedItems (out int numberOfitemsTrashed)
		{
			Log.Append ("Trashing preferences...");
		
			numberOfitemsTrashed = 0;
		
			foreach (DRApp app in DRTrashAppList)
			{
				// The app must not be unchecked. The pref item's own check state is not read here:
				// its plain files follow the app's state, and user files also need that user to be
				// fully checked.
				if (app.IsChecked () != (int)DRBackupNodeMenu.eStateUnchecked)
				{				
					foreach (DRPrefItem prefItem in app.GetPrefItems ())
					{
						// Only pref items titled "Preferences" (case-insensitive) are trashed;
						// other categories such as presets or workspaces are never sent to the
						// recycle bin.
						if (0 == String.Compare (prefItem.GetTitle (), ITEM_PREFERENCES, true))
						{
							ArrayList filesToTrash = prefItem.GetAllFilePaths ();
							
							foreach (DRPrefItem avidUser in prefItem.GetAvidUsers ())
							{
								if (avidUser.IsChecked () == (int)DRBackupNodeMenu.eStateCheckedBlack)
								{
									filesToTrash.AddRange (avidUser.GetAllFilePaths ());
								}
							}
							
							foreach (DRPrefItem symphonyUser in prefItem.GetSymphonyUsers ())
							{
								if (symphonyUser.IsChecked () == (int)DRBackupNodeMenu.eStateCheckedBlack)
								{
									filesToTrash.AddRange (symphonyUser.GetAllFilePaths ());
								}
							}
							
							/* Trash selected files for preference */
							foreach (string filename in filesToTrash)
							{
								if (System.IO.File.Exists (filename)) {
									Log.Append (string.Format("Trashing {0}...", filename));
									try {
										// A path may be a folder or a file, and each goes through
										// its own Module1 recycle call.
										if (Module1.DRIsDirectory (filename)) {
													Module1.DRRecycleDirectory (filename);
										} else {
													Module1.DRRecycleFile (filename);
										}
												
										// Counts files sent to the recycle bin; a failure on one
										// file is logged and the loop goes on, so this method
										// always returns true.
										++numberOfitemsTrashed;
									}
									catch (Exception exception)
									{
										Log.Append (string.Format ("Exception trashing file {0} - {1}", filename, exception.Message));
									}
								}
							}
						}
					}
				}
			}
			return true;
		}
		
		/// <summary>
		/// Walks the apps, pref items and users inside one backup and calls RestoreFile for each
		/// stored path whose node is checked. It returns false when any call failed.
		/// numberOfitemsRestored counts paths for which RestoreFile returned true, and that also
		/// includes paths where no entry matched.
		/// </summary>
		private bool RestoreSelectedItems (DRBackup bkup, out int numberOfitemsRestored)
		{
			Log.Append(string.Format("Restoring backup {0}...", bkup.GetTitle()));
		
			numberOfitemsRestored = 0;
			// A file that could not be written makes the restore report failure.
			bool bRestoreFailed = false;
			
			/* Restore selected files for preference */
			foreach (DRApp app in bkup.GetApps())
			{
				if (app.IsChecked () != (int)DRBackupNodeMenu.eStateUnchecked)
				{				
					foreach (DRPrefItem prefItem in app.GetPrefItems())
					{
						if (prefItem.IsChecked () != (int)DRBackupNodeMenu.eStateUnchecked)
						{
							/* These should just be avid users */							
							if (prefItem.GetAvidUsers().Count > 0) {
								foreach (DRPrefItem avidUser in prefItem.GetAvidUsers ())
								{
									if (avidUser.IsChecked () == (int)DRBackupNodeMenu.eStateCheckedBlack)
									{
										foreach (string filename in avidUser.GetAllFilePaths(false))
										{
											// Each call opens the archive at the backup's path
											// again.
											if (RestoreFile (bkup.GetPath(), filename))
											{
												++numberOfitemsRestored;
											}
											else
											{
												bRestoreFailed = true;
											}
										}
									}
								}
								continue;
							} else if (prefItem.GetSymphonyUsers().Count > 0) {
									foreach (DRPrefItem avidUser in prefItem.GetSymphonyUsers ())
									{
										if (avidUser.IsChecked () == (int)DRBackupNodeMenu.eStateCheckedBlack)
										{
											foreach (string filename in avidUser.GetAllFilePaths(false))
											{
												if (RestoreFile (bkup.GetPath(), filename))
												{
													++numberOfitemsRestored;
												}
												else
												{
													bRestoreFailed = true;
												}
											}
										}
									}
									continue;
							}
							/* end avid users */
							
							foreach (string filename in prefItem.GetAllFilePaths(false))
							{
								if (RestoreFile (bkup.GetPath(), filename))
								{
									++numberOfitemsRestored;
								}
								else
								{
									bRestoreFailed = true;
								}
							}
						}						
					}
				}
			}
			
			// This folder is removed after every restore, whether or not anything was restored.
			string pmcTempFileLocation = preferenceManagerBackupDir + @"\PMCTempsToDelete";
			// Deleted only if it exists, so a restore with nothing to clean up does not throw
			// here.
			if (System.IO.Directory.Exists (pmcTempFileLocation)) {
				DirectoryInfo folderToKill = new DirectoryInfo(pmcTempFileLocation);
				DeleteFolder(folderToKill);
			}
			
			return !bRestoreFailed;
		}
		
		/// <summary>
		/// Rebuilds DRRestoreBackupList from the .pmc files in the backups folder, then fills in
		/// their apps, sizes and dates through FindAppsForRestore. It returns false only when an
		/// exception reaches this method. The return value of FindAppsForRestore is not checked.
		/// </summary>
		private bool ReadPreferenceBackupDirectory ()
		{			
			try
			{
				Log.Append ("Populating backups...");
			
				DRRestoreBackupList.Clear ();
			
				DirectoryInfo backupsDirectory = new DirectoryInfo (preferenceManagerBackupDir);
				FileInfo[] preferenceBackups = backupsDirectory.GetFiles ();
				
				string title = null;
				DRBackup bkup = null;
				
				foreach (FileInfo file in preferenceBackups)
				{
					// The comparison ignores case, so "Old.PMC" is listed too. Files with any
					// other extension are ignored.
					if (0 == String.Compare (file.Extension, PREFERENCE_MANAGER_BACKUP_FILE_EXTENSION, true)) {
						Log.Append (string.Format("Found backup {0}", file.Name));
						// The title is the file name without its ".pmc" extension; the size is
						// shown in whole KB, e.g. 5000 bytes becomes 4.
						title = file.Name.Substring (0, (file.Name.Length - PREFERENCE_MANAGER_BACKUP_FILE_EXTENSION.Length));
						// 4 is the index of "pmc.ico" in imageListForTree.
						bkup = new DRBackup (title, file.LastWriteTime.Date.ToLongDateString(), file.FullName, 4, (uint)(file.Length / 1024));
						// The view is refreshed below, but callers that need new root objects also
						// reassign ListViewExRootCollection.
						DRRestoreBackupList.Add (bkup);
				 	}
				}
		
				FindAppsForRestore ();
			
				listViewExRestoreItems.Refresh ();
			}
			catch (Exception exception)
			{
				Log.Append (string.Format ("Exception populating backups - {0}", exception.Message));
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// For each listed backup, extracts Settings.xml to the temp folder, reads it, and adds to
		/// the backup the apps and pref items whose titles match the templates. It then computes
		/// sizes and dates. Backups without Settings.xml at the archive root get no apps. Any
		/// exception stops the pass for all later backups and returns false.
		/// </summary>
		private bool FindAppsForRestore ()
		{ 
			DRApp app = null;
			System.Xml.XmlReader reader = null;
			string tempFile = "", appName = "", prefName = "";
			
			ArrayList prefItems = null;
		
			/* For each backup, find the pref items */
			try
			{
				Log.Append ("Finding apps in backups...");
			
				string path = System.IO.Path.GetTempPath();
		
				foreach (DRBackup bkup in DRRestoreBackupList)
				{
					Boolean bFoundSettingsFile = false;
					
					tempFile = "";
                               
					using (ZipFile zip = new ZipFile (bkup.GetPath()))
					foreach (ZipEntry entry in zip.Entries)
					{
						// The whole entry name is compared while ignoring case, so a Settings.xml
						// inside a subfolder is not used.
						if (0 == String.Compare (entry.FileName, PREFERENCE_MANAGER_BACKUP_SETTINGS_FILENAME, true))
						{							
							// Settings.xml is extracted into the temp folder; an older copy there
							// is deleted first so it does not block the extraction.
							tempFile = path + @"\" + PREFERENCE_MANAGER_BACKUP_SETTINGS_FILENAME;
							if (System.IO.File.Exists(tempFile)) {
								System.IO.File.Delete(tempFile);
							}
							// Extract writes the entry under the temp folder by its own name,
							// which is the same path as tempFile.
							entry.Extract(path);
							bFoundSettingsFile = true;
							break;
						}                                                                                                                     
					}
					
					if (!bFoundSettingsFile) {
						continue;
					}
					
					reader = XmlReader.Create (tempFile);
					app = null;
					prefItems = new ArrayList ();
					
					while (reader.Read ())
					{
						// Text nodes have an empty Name, so the name checks below only act on
						// elements. Each element branch then reads the next node itself to get its
						// text.
						if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Text)
						{
							// A "key" element names an app. A copy of the matching template app is
							// added to the backup with its pref items cleared, and each later
							// "string" element adds one item back by title.
							if (reader.Name == "key") {
								// Moves to the text inside the key element. Its Value is the app
								// title, which must match a template title exactly.
								reader.Read ();
								appName = reader.Value;
								
								foreach (DRApp templateApp in DRRestoreAppList) {
									if (templateApp.GetTitle () == appName) {
										System.Diagnostics.Debug.WriteLine ("0");
										app = new DRApp (templateApp);
										System.Diagnostics.Debug.WriteLine ("1");
										
										bkup.AddApp (app);
										System.Diagnostics.Debug.WriteLine ("2");
										// Cleared so that titles under this app are matched only
										// against this app's own pref items.
										prefItems.Clear ();
										System.Diagnostics.Debug.WriteLine ("3");
										foreach (DRPrefItem prefItem in app.GetPrefItems ()) {
											prefItems.Add (prefItem);
										}
										app.DeleteAllPrefItems ();
									}
								}
							} else if (reader.Name == "string") {
								// A "string" element that comes before any known app key is
								// ignored.
								if (app == null) {
									// Leaves this node and moves on to the next Read of the loop.
									continue;
								}
								
								reader.Read ();
								prefName = reader.Value;
						
								foreach (DRPrefItem prefItem in prefItems) {
									if (prefItem.GetTitle () == prefName) {
										if (prefItem.GetAvidUsers().Count > 0) {
											// The names passed in are the user folders found in
											// this archive, not the ones found on the current
											// machine.
											prefItem.populateAvidUsersWithNames (AvidUsersInZip (bkup.GetPath(), false), @"\Users\Public\Documents\Avid Media Composer\Avid Users", false);
										} else if (prefItem.GetSymphonyUsers().Count > 0) {
											prefItem.populateAvidUsersWithNames (AvidUsersInZip (bkup.GetPath(), true), @"\Users\Public\Documents\Avid Symphony\Avid Users", true);
										}
										app.AddPrefItem (prefItem);
										break;
									}
								}
							}
						}
					}
					// The reader is closed before the delete, because it still holds Settings.xml
					// open.
					reader.Close ();
					System.IO.File.Delete (tempFile);
				}

				// FindAppsAndPrefsDateAndSize runs at the end, once every backup has its apps.
				FindAppsAndPrefsDateAndSize ();
			} catch (Exception exception) {
				Log.Append (string.Format ("Exception finding applications in backup - {0}", exception.Message));
				if (reader != null)
					reader.Close ();
				return false;
			}			
			
			return true;
		}
		
		/// <summary>
		/// Adds the sizes of all archive entries that match one stored path to filesize, in whole
		/// KB, and sets filedate from them. It returns false when nothing matches or an exception
		/// occurs. In that case the caller's ref values are left as they were.
		/// </summary>
		private bool GetFileDateAndSize (string zipfilename, string filename, ref float filesize, ref DateTime filedate)
		{
			try
			{
				Log.Append (string.Format ("Getting date and size for {0}...", filename));
				// Maps the path the same way RestoreFile does, so sizes are taken from the same
				// entries a restore would extract.
				string newFilename = filename.Replace (userDir, backupUserDir);
				
				if (System.IO.Path.IsPathRooted (newFilename)) {
					newFilename = newFilename.Substring (System.IO.Path.GetPathRoot (newFilename).Length);
				}
					
				ArrayList matches = MatchingFilesInZip(zipfilename, newFilename);
				if (matches.Count == 0)
					return false;

				foreach (ZipEntry entry in matches)
				{
					// Sizes are added in whole KB because of integer division, so files smaller
					// than 1024 bytes count as 0. When there are several matches, the date of the
					// last one is kept.
					filesize += entry.UncompressedSize/1024;
					filedate = entry.LastModified;
				}
			} catch (Exception exception) {
				Log.Append (string.Format ("Exception getting file size and date - {0}", exception.Message));
				return false;
			}

			return true;
		}
		
		/// <summary>
		/// Rolls sizes and dates up the tree of each backup. User sizes add into their pref item,
		/// pref items into their app, and apps into the backup. Each user and pref item takes its
		/// newest matching file date, and each app takes the newest date among its pref items.
		/// Worked example: a pref item with a 2 KB user and 3 KB of its own files gets 5, and an
		/// app with items of 5 and 1 gets 6.
		/// </summary>
		private void FindAppsAndPrefsDateAndSize ()
		{
			Log.Append ("Getting dates and sizes...");
			float appSize, prefSetSize, prefItemSize, userSize;
			DateTime backupDate = new DateTime (), prefSetDate = new DateTime ();
			float fileSize = 0;
			DateTime fileDate = new DateTime ();
			bool set;
			
			foreach (DRBackup bkup in DRRestoreBackupList)
			{
				appSize = 0; /* reset everything */

				foreach (DRApp app in bkup.GetApps ())
				{
					prefSetSize = 0;
					bool first = true;
					
					// This loops over a copy of the pref items list.
					foreach (DRPrefItem prefItem in (new ArrayList(app.GetPrefItems())))
					{
						prefItemSize = 0;

						foreach (DRPrefItem avidUser in prefItem.GetAvidUsers ())
						{
							userSize = 0;
							set = true;

							foreach (string file in avidUser.GetAllFilePaths ())
							{
								// Reset before each call, because GetFileDateAndSize adds to the
								// value it is given instead of assigning it.
								fileSize = 0;
								if (GetFileDateAndSize (bkup.GetPath(), file, ref fileSize, ref fileDate))
								{
									userSize += fileSize;
									// The first file that matches sets the date, and later files
									// move it forward only if they are newer, so the newest file
									// date wins.
									if (set) {
										set = false;
										prefSetDate = fileDate;
									} else if (prefSetDate < fileDate) {
										prefSetDate = fileDate;
									}
								}
							}
							
							avidUser.SetSize (userSize);
							avidUser.SetDate (prefSetDate.Date.ToLongDateString());
							prefItemSize += userSize;
						}
						
						foreach (DRPrefItem symphonyUser in prefItem.GetSymphonyUsers ())
						{
							set = true;
							userSize = 0;

							foreach (string file in symphonyUser.GetAllFilePaths ())
							{
								fileSize = 0;
								if (GetFileDateAndSize (bkup.GetPath(), file, ref fileSize, ref fileDate))
								{
									userSize += fileSize;
									if (set) {
										set = false;
										prefSetDate = fileDate;
									} else if (prefSetDate < fileDate) {
										prefSetDate = fileDate;
									}
								}
							}
							
							symphonyUser.SetSize (userSize);
							symphonyUser.SetDate (prefSetDate.Date.ToLongDateString());
							prefItemSize += userSize;
						}
						
						// Reset so the pref item's own files start a new newest-date search,
						// separate from the users above.
						set = true;
						foreach (string file in prefItem.GetAllFilePaths ())
						{
							fileSize = 0;
							if (GetFileDateAndSize (bkup.GetPath(), file, ref fileSize, ref fileDate))
							{
								prefItemSize += fileSize;
								if (set) {
									set = false;
									prefSetDate = fileDate;
								} else if (prefSetDate < fileDate) {
									prefSetDate = fileDate;
								}
							}
						}

						prefItem.SetSize (prefItemSize);
						prefItem.SetDate (prefSetDate.Date.ToLongDateString());
						prefSetSize += prefItemSize;
						// The first pref item sets the app date, and later ones replace it only if
						// they are newer.
						if (first) {
							first = false;
							backupDate = prefSetDate;
						} else if (backupDate < prefSetDate) {
							backupDate = prefSetDate;
						}
					}
					
					app.SetSize (prefSetSize);
					app.SetDate (backupDate.Date.ToLongDateString());
					appSize += prefSetSize;
				}
				// Pref item and app sizes are float KB, but the backup size is cast to uint and
				// any fraction is dropped.
				bkup.SetSize ((uint)appSize);
			}
		}
		
		/// <summary>
		/// Turns a shell wildcard into a regex: "*" becomes ".*" and "?" becomes ".?", so "?" also
		/// matches no character. The pattern is not anchored, so it can match anywhere in an entry
		/// name.
		/// </summary>
		private string WildcardToRegex(string pattern) {
			// Worked example: "a*.xml" escapes to "a\*\.xml", and the replace below gives
			// "a.*\.xml".
			pattern = Regex.Escape(pattern);
			pattern = pattern.Replace(@"\*", ".*");
			return pattern.Replace(@"\?", ".?");
		}
		
		/// <summary>
		/// Runs before an edit starts on the Restore view.
		/// </summary>
		private void RestoreViewBeforeLabelEdit (object sender, LabelEditEventArgs e) {
			// Only backup rows can be renamed; app and pref item rows cancel the edit.
			if (((ListViewEx.ListViewExGroup)listViewExRestoreItems.listView.Items [e.Item].Tag).UserData.GetType () != typeof (DRBackup)) {
				e.CancelEdit = true;
				listViewExRestoreItems.CancelEdit ();
			}
		}
		
		/// <summary>
		/// Runs when a rename finishes. For a backup row it moves the .pmc file and updates the
		/// backup's path and title. Every other outcome sets CancelEdit, so the row keeps its old
		/// text.
		/// </summary>
		private void RestoreViewAfterLabelEdit (object sender, LabelEditEventArgs e) {
			// An empty or cancelled label leaves the name as it was.
			if (!e.CancelEdit && e.Label != null && e.Label.Length > 0) {
				object userData = ((ListViewEx.ListViewExGroup)listViewExRestoreItems.listView.Items [e.Item].Tag).UserData;
				if (userData.GetType () == typeof (DRBackup)) {
					DRBackup bkup = (DRBackup)userData;
					string oldPath = bkup.GetPath ();
					// The new name is made unique in the same folder, and the ".pmc" extension is
					// always added.
					string newPath = Module1.DRUniqueNameForFile(string.Format (@"{0}\{1}.pmc", Path.GetDirectoryName (oldPath), e.Label));
					// Taken from the unique path, so it can differ from the label typed when
					// DRUniqueNameForFile changed the name.
					string newName = Path.GetFileNameWithoutExtension (newPath);
					
					// If the name did not change, nothing is moved.
					if (oldPath == newPath) {
						e.CancelEdit = true;
						return;
					}
					
					try {
						// The file is moved before the backup object changes, so a failed move
						// leaves both the file and the object as they were.
						System.IO.File.Move (oldPath, newPath);
						bkup.SetPath (newPath);
						bkup.SetTitle (newName);
						return;
					} catch (Exception exception) {
						MessageBox.Show (string.Format ("Unable to rename backup - {0}", exception.Message));
						e.CancelEdit = true;
						return;
					}
				}
				
				e.CancelEdit = true;
			}
			else {
				e.CancelEdit = true;
			}
		}
		#endregion

		private void exitToolStripMenuItem_Click (object sender, EventArgs e)
		{
			// Ends the message loop. FormClosed still fires and closes the log.
			System.Windows.Forms.Application.Exit ();
		}

		/// <summary>
		/// Zips the numbered log files from the logs folder into a uniquely named archive on the
		/// desktop, then tells the user whether the archive exists.
		/// </summary>
		private void gatherLogsToolStripMenuItem_Click (object sender, EventArgs e)
		{
			ZipFile logsZip = null;
			// Flushes buffered log lines so the zipped files include recent entries.
			Log.Flush ();
			
			string source, destFile;
			
			int i;
			
			Assembly asm = System.Reflection.Assembly.GetExecutingAssembly ();
			
			// The assembly name is used in both the archive name and the log file names.
			// DRUniqueNameForFile keeps the call from replacing an earlier archive.
			destFile = Module1.DRUniqueNameForFile (string.Format (@"{0}\{1} Logs.zip", Module1.DRDesktopDirectory(), asm.GetName ().Name));
		
			try {
				logsZip = new ZipFile ();
				// Collects up to 5 numbered log files. They are opened with ReadWrite sharing
				// because the log may still be open for writing.
				for (i = 1; i <= 5; ++i) {
					source = string.Format (@"{0}\RalleNia\Logs\{1}.{2}.log", Module1.DRAppDataDirectory(), asm.GetName().Name, i);
					if (System.IO.File.Exists (source)) {
						FileStream fs = new FileStream (source, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
						// The stream is read when Save runs, so it has to stay open until then.
						// The finally block closes it.
						logsZip.AddEntry (Path.GetFileName(source), fs);
					}
				}

				logsZip.Save(destFile);
			} catch (Exception exception) {
				Log.Append (string.Format ("Exception gathering logs - {0}", exception.Message));
			} finally {
				if (logsZip != null) {
					// Disposing the zip leaves the log streams open when saving stopped early.
					foreach (ZipEntry entry in logsZip.Entries)
						entry.InputStream.Close ();
					logsZip.Dispose ();
				}
				// Success is judged by whether the zip file exists, so a failure that was caught
				// above is also followed by a message.
				if (System.IO.File.Exists (destFile)) {
					MessageBox.Show ("Logs were successfully placed on your Desktop.", PREFERENCE_MANAGER_TITLE);
				} else {
					MessageBox.Show ("Unable to gather logs.", PREFERENCE_MANAGER_TITLE);
				}
			}
		}

		/// <summary>
		/// Closes the log when the window closes, so no later Log.Append writes to it.
		/// </summary>
		private void frmMain_FormClosed (object sender, FormClosedEventArgs e)
		{
			Log.CloseLog ();
		}

		/// <summary>
		/// Flushes, then opens the first numbered log with its associated program through
		/// Process.Start.
		/// </summary>
		private void viewLogToolStripMenuItem_Click (object sender, EventArgs e)
		{
			Log.Flush ();
			
			string source;
			
			Assembly asm = System.Reflection.Assembly.GetExecutingAssembly ();
			
			source = string.Format (@"{0}\RalleNia\Logs\{1}.1.log", Module1.DRAppDataDirectory(), asm.GetName().Name);
			if (System.IO.File.Exists (source)) {
				// Process.Start on a document path opens it with whatever program handles its
				// extension.
				System.Diagnostics.Process.Start (source);
			} else {
				MessageBox.Show ("No log found");
			}
		}

		private void optionsToolStripMenuItem_Click (object sender, EventArgs e)
		{
			// Shown modeless with this form as owner, so the main window stays usable.
			frmOptions optionsForm = new frmOptions ();
			optionsForm.Owner = this;
			optionsForm.Show ();
		}

		/// <summary>
		/// Opens the backups folder itself, not the selected backup.
		/// </summary>
		private void revealInWindowsExplorerToolStripMenuItem_Click (object sender, EventArgs e)
		{
      if (preferenceManagerBackupDir != null)
			{
        Module1.DROpenInExplorer(preferenceManagerBackupDir);
			}
		}
		
		/// <summary>
		/// Public so that code outside this form can ask it to pick up a changed backups folder.
		/// </summary>
		public void reloadBackupPath ()
		{
			// Same lookup as in the constructor; this runs after the options change so the Restore
			// list shows the new folder.
			RegistryKey preferenceManagerKey = Registry.CurrentUser.CreateSubKey("Software\\RalleNia\\Preference Manager");
			preferenceManagerBackupDir = (String)preferenceManagerKey.GetValue("backupDirectory", System.IO.Path.Combine(Module1.DRDocumentsDirectory(), "RalleNia\\Preference Manager\\Backups"));
			preferenceManagerKey.Close();
			
			Log.Append (string.Format ("Backup path is {0}", preferenceManagerBackupDir));
			
			if (!(System.IO.Directory.Exists (preferenceManagerBackupDir)))
			{
				System.IO.Directory.CreateDirectory(preferenceManagerBackupDir);
			}
			
			// The root collection is reassigned only when the read succeeded, so a failed read
			// keeps the view's current content.
			if (ReadPreferenceBackupDirectory ()) 
			{
				listViewExRestoreItems.ListViewExRootCollection = DRRestoreBackupList;	
				listViewExRestoreItems.Refresh ();
			}
		}

		/// <summary>
		/// Copies each chosen .pmc into the backups folder and rereads the list once after all
		/// copies. The single message reports failure if any one import failed, though the other
		/// files are still copied.
		/// </summary>
		private void importBackupToolStripMenuItem_Click (object sender, EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog ();
			dlg.Filter = "Preference Manager Backups (*.pmc)|*.pmc";
			dlg.Multiselect = true;
			
			if (dlg.ShowDialog () == DialogResult.OK) {
				bool imported = true;
				foreach (string filename in dlg.FileNames) {
					string newFilename;
					if (!importBackup (filename, out newFilename)) {
						imported = false;
					}
				}
				ReadPreferenceBackupDirectory ();
				listViewExRestoreItems.ListViewExRootCollection = DRRestoreBackupList;	
				listViewExRestoreItems.Refresh ();
				if (imported) {
					MessageBox.Show ("Backups successfully imported");
				} else {
					MessageBox.Show ("Backups failed to import");
				}
			}
		}
		
		/// <summary>
		/// Copies one backup into the backups folder under a unique name and returns the result of
		/// DRCopyItem. newFilename is set before the copy, so it names the target even when the
		/// copy reports failure. It stays null when an exception is thrown before that assignment.
		/// </summary>
		private bool importBackup (string filename, out string newFilename)
		{
			Log.Append (string.Format ("Importing backup {0} to {1}...", filename, preferenceManagerBackupDir));
			
			string backupFilename = null;
			newFilename = null;
			
			try {
				// The copy keeps its file name but is made unique in the backups folder so it does
				// not overwrite a backup that is already there.
				backupFilename = System.IO.Path.Combine (preferenceManagerBackupDir, System.IO.Path.GetFileName (filename));
				backupFilename = Module1.DRUniqueNameForFile (backupFilename);
				
				Log.Append (string.Format ("New backup filename {0}", backupFilename));
				
				newFilename = backupFilename;
				
				return Module1.DRCopyItem(filename, backupFilename);
			} catch (Exception) {
				Log.Append (string.Format ("Unable to copy backup from {0} to {1}", filename, backupFilename));
			}
			
			return false;
		}

		/// <summary>
		/// Must be called before the Load event fires, because only frmMain_Load reads openedFile.
		/// </summary>
		public void SetOpenedFile (string filename)
		{
			openedFile = filename;
		}

		/// <summary>
		/// Runs the update check, then handles a backup file passed to the program. Such a file is
		/// imported into the backups folder, and after confirmation it is restored with the check
		/// states of the rebuilt tree.
		/// </summary>
		private void frmMain_Load (object sender, EventArgs e)
		{
			// Checks for updates without user prompting on every launch.
			Module1.DRCheckForUpdates (false);
			if (openedFile != null && openedFile.Length > 0) {
				// EndsWith here is case-sensitive, so a name ending in ".PMC" is not handled.
				if (openedFile.EndsWith (PREFERENCE_MANAGER_BACKUP_FILE_EXTENSION)) {
					Log.Append (string.Format ("User opened file {0}", openedFile));
					string backupFilename;
					int numberOfItems = 0;
					
					// Imports first and rereads the list, so the backup can be looked up by its
					// new path in the backups folder.
					if (importBackup (openedFile, out backupFilename)) {
						ReadPreferenceBackupDirectory ();
						Log.Append ("Import successful, asking user to confirm restore...");
						if (MessageBox.Show (string.Format ("Would you like to restore the backup '{0}'?", Path.GetFileNameWithoutExtension (openedFile)), PREFERENCE_MANAGER_TITLE, MessageBoxButtons.YesNo) == DialogResult.Yes) {
							Log.Append ("User confirmed restore - switching to Restore pane");
							tabControlMain.SelectedIndex = 2;
							// FullName gives the same form of path that
							// ReadPreferenceBackupDirectory stored as each backup's path, so the
							// exact comparison in backupWithFilename can match.
							DRBackup restoredBackup = backupWithFilename (new FileInfo (backupFilename).FullName);
							if (restoredBackup != null) {
								numberOfItems = 0;
								if (RestoreSelectedItems (restoredBackup, out numberOfItems))
								{
									if (numberOfItems == 0) {
										Log.Append ("There were no files to restore.");
										MessageBox.Show ("There were no files to restore.", PREFERENCE_MANAGER_TITLE, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Stop);
									} else {
										Log.Append ("The backup was successfully restored.");
										MessageBox.Show ("The backup was successfully restored.", PREFERENCE_MANAGER_TITLE, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
									}
								}
								else
								{
									Log.Append ("Restore failed.");
									MessageBox.Show ("Restore failed. Please try again.", PREFERENCE_MANAGER_TITLE, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Stop);
								}
							} else {
								Log.Append ("Unable to locate backup");
								MessageBox.Show ("Unable to locate backup");
							}
						}
					} else {
						Log.Append ("Unable to import backup");
						MessageBox.Show ("Unable to import backup");
					}
				}
			}
		}
		
		/// <summary>
		/// Returns the first backup whose stored path equals the given string exactly, comparing
		/// case-sensitively, or null when there is none.
		/// </summary>
		private DRBackup backupWithFilename (string filename) {
			for (int i = 0; i < DRRestoreBackupList.Count; ++i) {
				DRBackup foundBackup = (DRBackup)DRRestoreBackupList [i];
				if (foundBackup.GetPath () == filename) {
					return foundBackup;
				}
			}
			return null;
		}

		private void aboutToolStripMenuItem_Click (object sender, EventArgs e)
		{
			// Shown modeless with this form as owner.
			frmAbout aboutForm = new frmAbout ();
			aboutForm.Owner = this;
			
			aboutForm.Show ();
		}

		private void checkForUpdateToolStripMenuItem_Click (object sender, EventArgs e)
		{
			// The same check that runs at load, here called with true.
			Module1.DRCheckForUpdates (true);
		}

		private void reportABugToolStripMenuItem_Click (object sender, EventArgs e)
		{
			string version = Application.ProductVersion;
			// Spaces in the version become "%20" so the value can sit in the query string of the
			// page opened below.
			version = version.Replace(" ", "%20");
			
			System.Diagnostics.Process.Start(string.Format("http://support.vendor.example/prefman/bugreport/?app=pref_man&version={0}&os=win7", version));
		}

		private void suggestAFeatureToolStripMenuItem_Click (object sender, EventArgs e)
		{
			// Process.Start on an address opens it in the default browser.
			System.Diagnostics.Process.Start("http://support.vendor.example/prefman/featurerequest/?app=pref_man");
		}

		private void ralleNiaSiteToolStripMenuItem_Click (object sender, EventArgs e)
		{
			// Opens the site's home page in the default browser.
			System.Diagnostics.Process.Start("http://www.vendor.example/");
		}
    
	} /* end frmMain */
} /* end PreferenceManager */
/* end frmMain.cs */
