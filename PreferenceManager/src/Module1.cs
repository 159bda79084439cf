using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Microsoft.VisualBasic.FileIO;

/// <summary>
/// Folder, file and shell helpers shared by the forms, DRPrefItem and DRLog.
/// </summary>
static class Module1
{
    static readonly char[] WILDCARDS = { '*', '?' };
    static readonly char[] SEPARATORS = { '\\', '/' };

    public static string DRAppDataDirectory()
    {
        return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
    }
    public static string DRDocumentsDirectory()
    {
        return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
    }
    public static string DRDesktopDirectory()
    {
        return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
    }
    public static string DRProgramFilesDirectory()
    {
        return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
    }
    public static string DRPublicDocumentsDirectory()
    {
        return Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
    }

    /// <summary>
    /// Every existing file or folder that matches a path whose segments may hold * and ?. Each
    /// match is the path as written with its wildcard segments replaced by the names found. A
    /// missing folder on the way gives no match.
    /// </summary>
    public static ArrayList DRFilesMatchingWildcardPath(string wildcardPath)
    {
        ArrayList matches = new ArrayList();
        int wildcard = wildcardPath.IndexOfAny(WILDCARDS);
        if (wildcard < 0)
        {
            if (File.Exists(wildcardPath) || Directory.Exists(wildcardPath))
            {
                matches.Add(wildcardPath);
            }
            return matches;
        }
        int segmentStart = wildcardPath.LastIndexOfAny(SEPARATORS, wildcard) + 1;
        int segmentEnd = wildcardPath.IndexOfAny(SEPARATORS, wildcard);
        if (segmentEnd < 0)
        {
            segmentEnd = wildcardPath.Length;
        }
        string folder = wildcardPath.Substring(0, Math.Max(segmentStart - 1, 0));
        if (!Directory.Exists(folder))
        {
            return matches;
        }
        string segmentPattern = wildcardPath.Substring(segmentStart, segmentEnd - segmentStart);
        foreach (string entry in Directory.GetFileSystemEntries(folder, segmentPattern))
        {
            // The rest of the path may hold more wildcards, so each match is searched again.
            matches.AddRange(DRFilesMatchingWildcardPath(wildcardPath.Substring(0, segmentStart) + Path.GetFileName(entry) + wildcardPath.Substring(segmentEnd)));
        }
        return matches;
    }

    /// <summary>
    /// A size in KB as the Size column shows it, e.g. 512 gives "512 KB" and 1536 gives "1.5 MB".
    /// </summary>
    public static string DRFormatFileSize(float fSizeKB)
    {
        if (fSizeKB >= 1024 * 1024)
        {
            return string.Format("{0:0.#} GB", fSizeKB / (1024 * 1024));
        }
        if (fSizeKB >= 1024)
        {
            return string.Format("{0:0.#} MB", fSizeKB / 1024);
        }
        return string.Format("{0:0.#} KB", fSizeKB);
    }

    public static bool DRIsDirectory(string path)
    {
        return Directory.Exists(path);
    }
    public static void DRRecycleFile(string path)
    {
        FileSystem.DeleteFile(path, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
    }
    public static void DRRecycleDirectory(string path)
    {
        FileSystem.DeleteDirectory(path, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
    }

    /// <summary>
    /// The path itself when nothing is there, else the first free "name 2.ext", "name 3.ext", ...
    /// in the same folder.
    /// </summary>
    public static string DRUniqueNameForFile(string filePath)
    {
        string uniquePath = filePath;
        string extension = Path.GetExtension(filePath);
        string pathWithoutExtension = filePath.Substring(0, filePath.Length - extension.Length);
        for (int i = 2; File.Exists(uniquePath) || Directory.Exists(uniquePath); i++)
        {
            uniquePath = string.Format("{0} {1}{2}", pathWithoutExtension, i, extension);
        }
        return uniquePath;
    }

    public static bool DRCopyItem(string source, string destination)
    {
        try
        {
            File.Copy(source, destination);
            return true;
        }
        catch (Exception exception)
        {
            DRLog.Log.Append(string.Format("Unable to copy {0} to {1} - {2}", source, destination, exception.Message));
            return false;
        }
    }

    public static void DROpenInExplorer(string folder)
    {
        Process.Start("explorer.exe", "\"" + folder + "\"");
    }

    /// <summary>
    /// Reads the appcast named by the assembly's DRAppcastURL and offers the newest item when its
    /// version is newer than this program's. Only a check the user asked for also says that the
    /// program is up to date or that the check failed; otherwise failures go to the log alone.
    /// </summary>
    public static void DRCheckForUpdates(bool bUserRequested)
    {
        Assembly execAssem = Assembly.GetExecutingAssembly();
        string appName = execAssem.GetName().Name;
        Version currentVersion = execAssem.GetName().Version;
        Version newestVersion = null;
        string newestLink = null;
        try
        {
            DRAppcastURLAttribute appcast = (DRAppcastURLAttribute)Attribute.GetCustomAttribute(execAssem, typeof(DRAppcastURLAttribute));
            DRLog.Log.Append(string.Format("Checking for updates at {0}...", appcast.Appcast));
            XmlDocument appcastXml = new XmlDocument();
            using (WebClient client = new WebClient())
            {
                appcastXml.LoadXml(client.DownloadString(appcast.Appcast));
            }
            // Each item's enclosure carries the version (sparkle:version) and the download link.
            foreach (XmlElement enclosure in appcastXml.SelectNodes("/rss/channel/item/enclosure"))
            {
                Version itemVersion = new Version(enclosure.GetAttribute("version", "http://www.andymatuschak.org/xml-namespaces/sparkle"));
                if (newestVersion == null || itemVersion > newestVersion)
                {
                    newestVersion = itemVersion;
                    newestLink = enclosure.GetAttribute("url");
                }
            }
        }
        catch (Exception exception)
        {
            DRLog.Log.Append(string.Format("Update check failed - {0}", exception.Message));
            if (bUserRequested)
            {
                MessageBox.Show("Unable to check for updates. Please try again later.", appName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            return;
        }
        if (newestVersion != null && newestVersion > currentVersion)
        {
            DRLog.Log.Append(string.Format("Version {0} is available at {1}", newestVersion, newestLink));
            if (DialogResult.Yes == MessageBox.Show(string.Format("Version {0} of {1} is available (you have {2}). Would you like to download it now?", newestVersion, appName, currentVersion), appName, MessageBoxButtons.YesNo))
            {
                Process.Start(newestLink);
            }
        }
        else
        {
            DRLog.Log.Append("No newer version is available.");
            if (bUserRequested)
            {
                MessageBox.Show(string.Format("{0} {1} is the latest version.", appName, currentVersion), appName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
    }
}
