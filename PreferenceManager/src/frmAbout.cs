/*
 * About box that shows a 48-pixel icon from the executing assembly's app.ico manifest resource,
 * the assembly name and Application.ProductVersion, filling them in when the form loads.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.IO;

public class frmAbout : System.Windows.Forms.Form
{
    private System.Windows.Forms.PictureBox picIcon;
    private System.Windows.Forms.Label lblAppName;
    private System.Windows.Forms.Label lblVersion;
    private System.ComponentModel.Container components = null;

    public frmAbout()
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
		if(disposing)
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
        this.picIcon = new System.Windows.Forms.PictureBox();
        this.lblAppName = new System.Windows.Forms.Label();
        this.lblVersion = new System.Windows.Forms.Label();
        ((System.ComponentModel.ISupportInitialize)(this.picIcon)).BeginInit();
        this.SuspendLayout();
        // 
        // picIcon
        // 
        this.picIcon.Anchor = System.Windows.Forms.AnchorStyles.Top;
        this.picIcon.Location = new System.Drawing.Point(130, 30);
        this.picIcon.Name = "picIcon";
        this.picIcon.Size = new System.Drawing.Size(48, 48);
        this.picIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
        this.picIcon.TabIndex = 0;
        this.picIcon.TabStop = false;
        // 
        // lblAppName
        // 
        this.lblAppName.Anchor = System.Windows.Forms.AnchorStyles.Top;
        this.lblAppName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.lblAppName.Location = new System.Drawing.Point(59, 90);
        this.lblAppName.Name = "lblAppName";
        this.lblAppName.Size = new System.Drawing.Size(194, 19);
        this.lblAppName.TabIndex = 1;
        this.lblAppName.Text = "App Name";
        this.lblAppName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        // 
        // lblVersion
        // 
        this.lblVersion.Anchor = System.Windows.Forms.AnchorStyles.Top;
        this.lblVersion.Location = new System.Drawing.Point(118, 109);
        this.lblVersion.Name = "lblVersion";
        this.lblVersion.Size = new System.Drawing.Size(77, 14);
        this.lblVersion.TabIndex = 2;
        this.lblVersion.Text = "1.0";
        this.lblVersion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        // 
        // frmAbout
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(312, 163);
        this.Controls.Add(this.lblVersion);
        this.Controls.Add(this.lblAppName);
        this.Controls.Add(this.picIcon);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        this.Name = "frmAbout";
        this.Text = "About";
        this.Load += new System.EventHandler(this.frmAbout_Load);
        ((System.ComponentModel.ISupportInitialize)(this.picIcon)).EndInit();
        this.ResumeLayout(false);

	}
	#endregion
	
	/// <summary>
	/// Every failure is swallowed; because the icon is loaded first, an exception there also leaves
	/// the designer text App Name and 1.0 on the labels.
	/// </summary>
	private void frmAbout_Load(object sender, System.EventArgs e)
	{
		Assembly lib;
		Stream iconStream;
		Icon appIcon;
		Bitmap appIconBmap =null;
		
		// Load up the assembly, get version info
		try
		{
			lib = Assembly.GetExecutingAssembly();
			// Returns null when no resource has exactly this name, and the picture is then left
			// empty. The stream and the icon are released once the bitmap is made from them.
			using (iconStream = lib.GetManifestResourceStream("app.ico"))
			if (iconStream != null)
			{
				using (appIcon = new Icon(iconStream, 48, 48))
				if (appIcon != null)
				{
					appIconBmap = appIcon.ToBitmap();
					if (appIconBmap != null)
					{
						picIcon.Image = appIconBmap;
					}
				}
			}
			// GetName().Name is the simple assembly name, without version, culture or key.
			lblAppName.Text = lib.GetName().Name;
			// Application.ProductVersion can differ from the assembly version that DRLog writes
			// into its log header.
			lblVersion.Text = Application.ProductVersion;
		}
		catch(Exception)
		{
		}			
	}
}
