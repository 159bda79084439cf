using System;
using System.Collections;

/// <summary>
/// One .pmc backup file and the DRApp items named in its Settings.xml. The size is in KB.
/// </summary>
class DRBackup
{
    public DRBackup(string sBackupTitle, string sBackupDate, string sBackupPath, int nBackupIconIndex, uint uBackupKBSize)
    {
        sDRBackupTitle = sBackupTitle;
        sDRBackupDate = sBackupDate;
        sDRBackupPath = sBackupPath;
        nDRBackupIconIndex = nBackupIconIndex;
        uDRBackupKBSize = uBackupKBSize;
        DRApps = new ArrayList();
    }
    /// <summary>
    /// Makes this backup the app's backup before storing it, as DRApp.AddPrefItem sets its item's
    /// parent.
    /// </summary>
    public void AddApp(DRApp app)
    {
        app.SetBackup(this);
        DRApps.Add(app);
    }
    public string GetTitle()
    {
        return sDRBackupTitle;
    }
    public void SetTitle(string sBackupTitle)
    {
        sDRBackupTitle = sBackupTitle;
    }
    public string GetDate()
    {
        return sDRBackupDate;
    }
    public string GetPath()
    {
        return sDRBackupPath;
    }
    public void SetPath(string sBackupPath)
    {
        sDRBackupPath = sBackupPath;
    }
    public Int32 GetIcon()
    {
        return nDRBackupIconIndex;
    }
    public uint GetSize()
    {
        return uDRBackupKBSize;
    }
    public void SetSize(uint uKBSize)
    {
        uDRBackupKBSize = uKBSize;
    }
    public ArrayList GetApps()
    {
        return DRApps;
    }
    public Int32 ChildCount()
    {
        return DRApps.Count;
    }
    private string sDRBackupTitle;
    private string sDRBackupDate;
    private string sDRBackupPath;
    private Int32 nDRBackupIconIndex;
    private uint uDRBackupKBSize;		// size in KB
    private ArrayList DRApps;
}
