/*
 * Holds one application entry in a tree of preference items: a title, icon index, ID, size, date,
 * an optional DRBackup and a list of DRPrefItem children whose parent is set to this entry when
 * added through AddPrefItem. Selection is a tri-state int (1, 0, -1). CheckSubItems pushes a state
 * down through the children and their user lists, and UpdateCheckedStatus pulls the children's
 * states back up into this entry, so callers change the children first and then recompute the
 * parent.
 */
using System;
using System.Collections;

class DRApp
{
    /// <summary>
    /// Deep copy: each child is cloned through the DRPrefItem copy constructor, so edits to the
    /// copy's items do not reach the source; the backup reference is not copied and stays null.
    /// </summary>
    public DRApp(DRApp app)
    {
        sDRAppTitle = app.sDRAppTitle;
        nDRAppIconIndex = app.nDRAppIconIndex;
        sDRAppUniqueID = app.sDRAppUniqueID;
        iDRAppSelected = app.iDRAppSelected;
        uDRAppKBSize = app.uDRAppKBSize;
        sDRAppDate = app.sDRAppDate;
        DRPrefItems = new ArrayList();
        foreach (DRPrefItem subPrefItem in app.DRPrefItems)
        {
            DRPrefItem newPrefItem = new DRPrefItem(subPrefItem);
            DRPrefItems.Add(newPrefItem);
        }
    }
    public DRApp(string sAppTitle, int nAppIconIndex, string sAppUniqueID, int iAppSelected)
    {
        sDRAppTitle = sAppTitle;
        nDRAppIconIndex = nAppIconIndex;
        sDRAppUniqueID = sAppUniqueID;
        iDRAppSelected = iAppSelected;
        uDRAppKBSize = 0;
		sDRAppDate = "";
        DRPrefItems = new ArrayList();
    }
    public void AddPrefItem(DRPrefItem PrefItem)
    {
        PrefItem.SetParent(this);
        DRPrefItems.Add(PrefItem);
    }
    public bool DeletePrefItemById(string sPrefItemID)
    {
        int iPrefItemIndex = 0;
        foreach (DRPrefItem childItem in DRPrefItems)
        {
            if (childItem.GetID() == sPrefItemID)
            {
                // Returning straight after RemoveAt keeps the foreach enumerator from moving on
                // over the changed list; only the first item with a matching ID is removed.
                DRPrefItems.RemoveAt(iPrefItemIndex);
                return true;
            }
            ++iPrefItemIndex;
        }
        return false;
    }
    public void DeleteAllPrefItems()
    {
        DRPrefItems.Clear();
    }
    public void Checked(Int32 iChecked)
    {
        iDRAppSelected = iChecked;
    }
    /// <summary>
    /// Sets only direct children to 1 or 0; unlike CheckSubItems it leaves their Avid and Symphony
    /// user items unchanged.
    /// </summary>
    public void SetChildSelection(bool bSelection)
    {
        foreach (DRPrefItem childItem in DRPrefItems)
        {
            childItem.Checked(bSelection == true ? 1 : 0);
        }
    }
    public string GetTitle()
    {
        return sDRAppTitle;
    }
    public DRBackup GetBackup()
    {
        return backup;
    }
    public void SetBackup(DRBackup newBackup)
    {
        backup = newBackup;
    }
    public Int32 GetIcon()
    {
        return nDRAppIconIndex;
    }
    public float GetSize()
    {
        return uDRAppKBSize;
    }
    public void SetSize(float uKBSize)
    {
        uDRAppKBSize = uKBSize;
    }
    public string GetDate()
    {
        return sDRAppDate;
    }
    public void SetDate(string latestdate)
    {
        sDRAppDate = latestdate;
    }
    public Int32 IsChecked()
    {
        return iDRAppSelected;
    }
    public Int32 ChildCount()
    {
        return DRPrefItems.Count;
    }
    public ArrayList GetPrefItems()
    {
        return DRPrefItems;
    }
    public void UpdateCheckedStatus()
    {
        int iAllSelected = 0;
        int iNoneSelected = 0;
        int iNumChildren = DRPrefItems.Count;
        for (int iIndex = 0; iIndex < iNumChildren; iIndex++)
        {
            int prefSelection = ((DRPrefItem)DRPrefItems[iIndex]).IsChecked();
            switch (prefSelection)
            {
                case 1:
                    iAllSelected++;
                    break;
                case 0:
                    iNoneSelected++;
                    break;
            }
        }
        // Children at -1 count toward neither tally, so one partial child makes this entry -1.
        // Example: states 1, 1, 0 give all=2 and none=1, neither equal to 3, so the entry becomes
        // -1. With no children both tallies equal 0 and the entry becomes 1.
        if (iAllSelected == iNumChildren)
        {
            iDRAppSelected = 1;
        }
        else if (iNoneSelected == iNumChildren)
        {
            iDRAppSelected = 0;
        }
        else
        {
            iDRAppSelected = -1;
        }
    }
    /// <summary>
    /// Reaches one level further than SetChildSelection, because each child's own user items also
    /// get iChecked.
    /// </summary>
    public void CheckSubItems(Int32 iChecked)
    {
        int iNumChildren = DRPrefItems.Count;
        for (int iIndex = 0; iIndex < iNumChildren; iIndex++)
        {
            DRPrefItem childPref = (DRPrefItem)DRPrefItems[iIndex];
            childPref.Checked(iChecked);
            childPref.CheckSubItems(iChecked);
        }
    }
    private string sDRAppTitle;
    private string sDRAppDate;
    private Int32 nDRAppIconIndex;
    private float uDRAppKBSize;			// size in KB
    private string sDRAppUniqueID;
    private Int32 iDRAppSelected;	// -1 = some children selected, 1 = all children selected, 0 = no children selected
    private ArrayList DRPrefItems;
    private DRBackup backup;
}
