/*
 * Models one preference entry: a title, icon index, ID, size, date, a tri-state selection, a list
 * of file paths and two lists of per-user child entries, one for Avid Media Composer users and one
 * for Avid Symphony users. The populate methods fill a user list from directories on disk or from
 * a given list of names, giving each user its settings, MediaTool.avb and MCState paths and
 * pointing its parent back at this entry. GetAllFilePaths expands wildcard paths into real files,
 * and CheckSubItems and UpdateCheckedStatus move selection down to the user items and back up.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;

class DRPrefItem
{
    /// <summary>
    /// Copies title, icon, ID, selection, size, date and paths, and clones every user item
    /// recursively; the parent reference is not copied, so the copy and its cloned users start with
    /// no parent.
    /// </summary>
    public DRPrefItem(DRPrefItem PrefItem)
    {
        sDRPrefItemTitle = PrefItem.sDRPrefItemTitle;
        nDRPrefItemIconIndex = PrefItem.nDRPrefItemIconIndex;
        sDRPrefItemUniqueID = PrefItem.sDRPrefItemUniqueID;
        iDRPrefItemSelected = PrefItem.iDRPrefItemSelected;
        uDRPrefKBSize = PrefItem.uDRPrefKBSize;
		sDRPrefItemDate = PrefItem.sDRPrefItemDate;
        filePathArray = new ArrayList();
        avidUserArray = new ArrayList();
        symphonyUserArray = new ArrayList();
        foreach (string sCurPath in PrefItem.filePathArray)
        {
            filePathArray.Add(sCurPath);
        }
        foreach (DRPrefItem curUser in PrefItem.avidUserArray)
        {
            avidUserArray.Add(new DRPrefItem(curUser));
        }
        foreach (DRPrefItem curUser in PrefItem.symphonyUserArray)
        {
            symphonyUserArray.Add(new DRPrefItem(curUser));
        }
    }
    public DRPrefItem(string sPrefItemTitle, int nPrefItemIconIndex, string sPrefItemUniqueID, int iPrefItemSelected)
    {
        sDRPrefItemTitle = sPrefItemTitle;
        nDRPrefItemIconIndex = nPrefItemIconIndex;
        sDRPrefItemUniqueID = sPrefItemUniqueID;
        iDRPrefItemSelected = iPrefItemSelected;
        uDRPrefKBSize = 0;
		sDRPrefItemDate = "";
        filePathArray = new ArrayList();
        avidUserArray = new ArrayList();
        symphonyUserArray = new ArrayList();
    }
    public string GetTitle()
    {
        return sDRPrefItemTitle;
    }
    public int GetIcon()
    {
        return nDRPrefItemIconIndex;
    }
    public float GetSize()
    {
        return uDRPrefKBSize;
    }
    public void SetSize(float uKBSize)
    {
        uDRPrefKBSize = uKBSize;
    }
    public string GetDate()
    {
        return sDRPrefItemDate;
    }
    public void SetDate(string latestdate)
    {
        sDRPrefItemDate = latestdate;
    }
    public Object GetParent()
    {
        return parent;
    }
    public void SetParent(Object newParent)
    {
        parent = newParent;
    }
    public string GetID()
    {
        return sDRPrefItemUniqueID;
    }
    public void Checked(int iChecked)
    {
        iDRPrefItemSelected = iChecked;
    }
    public int IsChecked()
    {
        return iDRPrefItemSelected;
    }
    public void AddPrefFilePath(string PrefFilePath)
    {
        filePathArray.Add(PrefFilePath);
    }
    public ArrayList GetAllFilePaths(bool bMustExist)
    {
        ArrayList retArray = new ArrayList();
        foreach (string itemPath in filePathArray)
        {
            // Paths containing '*' or '?' are replaced by the files
            // Module1.DRFilesMatchingWildcardPath returns; a pattern with no match is dropped when
            // bMustExist is true and kept as written when false. Paths without wildcards are
            // returned whether or not they exist. Example: one pattern matching two files plus one
            // plain path gives three entries.
            if (itemPath.IndexOf("*") > -1 || itemPath.IndexOf("?") > -1)
            {
                ArrayList fileArray = Module1.DRFilesMatchingWildcardPath(itemPath);
                if (fileArray.Count > 0)
                {
                    retArray.AddRange(fileArray);
                }
                else
                {
                    if (!bMustExist)
                    {
                        retArray.Add(itemPath);
                    }
                }
            }
            else
            {
                retArray.Add(itemPath);
            }
        }
        return retArray;
    }
    /// <summary>
    /// This overload drops wildcard patterns that match nothing.
    /// </summary>
    public ArrayList GetAllFilePaths()
    {
        return GetAllFilePaths(true);
    }
    /// <summary>
    /// Returns the live list, not a copy, so changes the caller makes to it change this item.
    /// </summary>
    public ArrayList GetAvidUsers()
    {
        return avidUserArray;
    }
    public ArrayList GetSymphonyUsers()
    {
        return symphonyUserArray;
    }
    public void populateAvidUsers(string relativePath)
    {
        DRPrefItem prefItem;
        string avidUserDir = Path.Combine(Module1.DRPublicDocumentsDirectory(), @"Avid Media Composer\Avid Users");
        DRLog.Log.Append("Debug: Avid user path: " + avidUserDir);
        if (relativePath != null)
        {
            DRLog.Log.Append("Debug: Relative path: " + relativePath);
        }
        // With a relativePath, the root is cut from the public documents path and the rest is
        // placed under relativePath, so X:\Docs\Avid Media Composer\Avid Users becomes
        // relativePath\Docs\Avid Media Composer\Avid Users.
        if (relativePath != null)
        {
            if (Path.IsPathRooted(avidUserDir))
            {
                avidUserDir = avidUserDir.Substring(Path.GetPathRoot(avidUserDir).Length);
            }
            avidUserDir = Path.Combine(relativePath, avidUserDir);
        }
        DRLog.Log.Append("Debug: Avid user path 2: " + avidUserDir);
        // The old user list is cleared only when the directory exists, so a missing directory
        // leaves earlier entries in place.
        if (Directory.Exists(avidUserDir))
        {
            DRLog.Log.Append("Debug: Avid directory exists");
            string[] avidUserDirList = Directory.GetDirectories(avidUserDir);
            avidUserArray.Clear();
            for (int index = 0; index < avidUserDirList.Length; index++)
            {
                string userDirPath = avidUserDirList[index];
                string userName = Path.GetFileName(userDirPath);
                // Each subdirectory becomes one user item named after the folder, with ID avidUser
                // plus that name and selection 1; its five paths are built from the folder path
                // and are not checked for existence here.
                prefItem = new DRPrefItem(userName, 0, "avidUser" + userName, 1);
                prefItem.filePathArray.Add(userDirPath + @"\" + userName + " Settings.avs");
                prefItem.filePathArray.Add(userDirPath + @"\" + userName + " Settings.xml");
                prefItem.filePathArray.Add(userDirPath + @"\" + userName + ".ave");
                prefItem.filePathArray.Add(Path.Combine(userDirPath, @"MediaTool.avb"));
                
                prefItem.filePathArray.Add(Path.Combine(userDirPath, @"MCState"));
                
                // Setting the field directly gives the same result as SetParent.
                prefItem.parent = this;
                avidUserArray.Add(prefItem);
            }

        }
    }

    public void populateAvidUsersWithNames(ArrayList usernames, string relativePath, bool bIsSymphony)
    {
        // Unlike the directory scans, the chosen list is always cleared first, and each name is
        // taken as a folder directly under relativePath; nothing on disk is read, so the paths are
        // built even if the folders are absent.
        if (bIsSymphony)
        {
            symphonyUserArray.Clear();
        }
        else
        {
            avidUserArray.Clear();
        }
        DRPrefItem prefItem;
        foreach (string userDirPath in usernames)
        {
            string userName = userDirPath;
            string userString;
            if (bIsSymphony)
            {
                userString = "symphony";
            }
            else
            {
                userString = "avid";
            }
            // IDs take the form avidUser plus the name or symphonyUser plus the name, matching
            // those made by the directory scans, so the same user gets the same ID either way.
            prefItem = new DRPrefItem(userName, 0, userString + "User" + userName, 1);
            prefItem.AddPrefFilePath(relativePath + @"\" + userName + @"\" + userName + " Settings.avs");
            prefItem.AddPrefFilePath(relativePath + @"\" + userName + @"\" + userName + " Settings.xml");
            prefItem.AddPrefFilePath(relativePath + @"\" + userName + @"\" + userName + ".ave");
            prefItem.AddPrefFilePath(relativePath + @"\" + userName + @"\" + @"MediaTool.avb");
            prefItem.AddPrefFilePath(relativePath + @"\" + userName + @"\" + @"MCState");
            prefItem.parent = this;
            if (bIsSymphony)
            {
                symphonyUserArray.Add(prefItem);
            }
            else
            {
                avidUserArray.Add(prefItem);
            }
        }



    }



    public void populateSymphonyUsers(string relativePath)
    {
        DRPrefItem prefItem;
        // Same steps as populateAvidUsers, applied to the Avid Symphony user folder and without
        // the debug log lines.
        string SymphonyUserDir = Path.Combine(Module1.DRPublicDocumentsDirectory(), @"Avid Symphony\Avid Users");
        if (relativePath != null)
        {
            if (Path.IsPathRooted(SymphonyUserDir))
            {
                SymphonyUserDir = SymphonyUserDir.Substring(Path.GetPathRoot(SymphonyUserDir).Length);
            }
            SymphonyUserDir = Path.Combine(relativePath, SymphonyUserDir);
        }
        if (Directory.Exists(SymphonyUserDir))
        {
			string[] SymphonyUserDirList = Directory.GetDirectories(SymphonyUserDir);
            symphonyUserArray.Clear();
            for (int index = 0; index < SymphonyUserDirList.Length; index++)
			{
				string userDirPath = SymphonyUserDirList[index];
				string userName = Path.GetFileName(userDirPath);
				prefItem = new DRPrefItem(userName, 0, "symphonyUser" + userName, 1);
				prefItem.filePathArray.Add(userDirPath + @"\" + userName + " Settings.avs");
				prefItem.filePathArray.Add(userDirPath + @"\" + userName + " Settings.xml");
				prefItem.filePathArray.Add(userDirPath + @"\" + userName + ".ave");
				prefItem.filePathArray.Add(Path.Combine(userDirPath, @"MediaTool.avb"));
                
				prefItem.filePathArray.Add(Path.Combine(userDirPath, @"MCState"));
                
                prefItem.parent = this;
                symphonyUserArray.Add(prefItem);
			}

        }
    }


    public void UpdateCheckedStatus()
    {
        // Avid users take precedence: Symphony users are tallied only when the Avid list is empty.
        // If both lists are empty, the current selection is left unchanged.
        ArrayList parentArray = avidUserArray;
        if (parentArray.Count == 0)
        {
            parentArray = symphonyUserArray;
        }
        if (parentArray.Count != 0)
        {
            int iAllSelected = 0;
            int iNoneSelected = 0;
            int iNumChildren = parentArray.Count;
            for (int iIndex = 0; iIndex < iNumChildren; iIndex++)
            {
                int prefSelection = ((DRPrefItem)parentArray[iIndex]).iDRPrefItemSelected;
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
            // As in DRApp, children at -1 count toward neither tally. Example: users at 0, 0, -1
            // give none=2 of 3, so this item becomes -1.
            if (iAllSelected == iNumChildren)
            {
                iDRPrefItemSelected = 1;
            }
            else if (iNoneSelected == iNumChildren)
            {
                iDRPrefItemSelected = 0;
            }
            else
            {
                iDRPrefItemSelected = -1;
            }
        }
    }
    /// <summary>
    /// Sets every Avid and Symphony user item to iChecked through the field directly; this item's
    /// own selection is not changed, so the caller sets it separately, as DRApp.CheckSubItems does.
    /// </summary>
    public void CheckSubItems(Int32 iChecked)
    {
        for (int index = 0; index < 2; index++)
        {
            ArrayList arrayToCheck;
            if (index == 0)
            {
                arrayToCheck = avidUserArray;
            }
            else
            {
                arrayToCheck = symphonyUserArray;
            }
            for (Int32 iIndex = 0; iIndex < arrayToCheck.Count; iIndex++)
            {
                ((DRPrefItem)arrayToCheck[iIndex]).iDRPrefItemSelected = iChecked;
            }
        }
    }

    private string sDRPrefItemTitle;
    private string sDRPrefItemDate;
    private Int32 nDRPrefItemIconIndex;
    private float uDRPrefKBSize;			// size in KB
    private string sDRPrefItemUniqueID;
    private Int32 iDRPrefItemSelected;	// -1 = some children selected, 1 = all children selected, 0 = no children selected
    /// <summary>
    /// Paths may contain '*' or '?' wildcards, which GetAllFilePaths expands.
    /// </summary>
    ArrayList filePathArray;
    ArrayList avidUserArray;
    ArrayList symphonyUserArray;
    /// <summary>
    /// Set to the owning DRApp by DRApp.AddPrefItem, or to the owning DRPrefItem for user items;
    /// held as object so either owner type fits.
    /// </summary>
    object parent;
}
