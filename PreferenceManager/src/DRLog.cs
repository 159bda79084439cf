/*
 * Writes a timestamped UTF-16 text log through one shared instance reached via DRLog.Log. Create
 * must run first: it rotates older logs, opens the new file and writes a header. Append, Flush and
 * CloseLog write nothing while no file is open, and errors from Create and Append go to the
 * console instead of being thrown.
 */
using System;
using System.Text;
using System.IO;
using System.Reflection;

class DRLog
{

    // singleton stuff
    private static readonly DRLog m_instance = new DRLog();
    private DRLog(DRLog log) // copy constructor, make this private to prevent copies
    {
        throw new System.InvalidOperationException("singleton cannot be copy-constructed");
    }
    private DRLog()
    {
    }
    public static DRLog Log
    {
        get
        {
            return DRLog.m_instance;
        }
    }

    FileStream fileStream = null;
    public void Create(string appName)
    {
        try
        {
            string logDir = System.IO.Path.Combine(Module1.DRAppDataDirectory(), @"RalleNia\Logs");
            if (!Directory.Exists(logDir))
            {
                Directory.CreateDirectory(logDir);
            }
            string logName = logDir + @"\" + appName + ".1.log";
            // Rotation keeps five files: name.5.log is deleted, then 4 down to 1 are each renamed
            // one number up. Counting down means no move lands on a name still in use, and
            // name.1.log is then free for the new log.
            if (File.Exists(logName))
            {
                string lastLog = logDir + @"\" + appName + ".5.log";
                if (File.Exists(lastLog))
                {
                    File.Delete(lastLog);
                }
                for (int i = 4; i > 0; --i)
                {
                    string oldLog = string.Format(@"{0}\{1}.{2}.log", logDir, appName, i);
                    if (File.Exists(oldLog))
                    {
                        string newLog = string.Format(@"{0}\{1}.{2}.log", logDir, appName, i + 1);
                        File.Move(oldLog, newLog);
                    }
                }
            }
            // FileMode.Create truncates any name.1.log left in place, and FileShare.ReadWrite lets
            // other processes read the log while it is open.
            fileStream = new FileStream(logName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
            // UnicodeEncoding.GetBytes produces UTF-16 little-endian bytes with no byte order
            // mark.
            UnicodeEncoding encoding = new UnicodeEncoding();
            DateTime timeNow = DateTime.Now;
            Assembly execAssem = Assembly.GetExecutingAssembly();
            string appLogString = string.Format("Log started: {0}\r\nVersion: {1}\r\nPath: {2}\r\nSystem: {3}\r\n", timeNow.ToString(), execAssem.GetName().Version, execAssem.Location, System.Environment.OSVersion.VersionString);
            fileStream.Write(encoding.GetBytes(appLogString), 0, encoding.GetByteCount(appLogString));
            fileStream.Flush();
        }
        catch (System.Exception exception)
        {
            Console.WriteLine(string.Format("Error creating log - {0}",exception.Message));
        }
    }
    public void Append(string logLine)
    {
        try
        {
            string appLogString;
            UnicodeEncoding encoding = new UnicodeEncoding();
            DateTime timeNow = DateTime.Now;
            appLogString = string.Format("{0} - {1}\r\n", timeNow.ToString(), logLine);
            if (fileStream != null)
            {
                fileStream.Write(encoding.GetBytes(appLogString), 0, encoding.GetByteCount(appLogString));
            }
            // Lines of 250 characters or more stay buffered until a later short line, Flush or
            // CloseLog writes them out.
            if (fileStream != null && logLine.Length < 250)
            {
                fileStream.Flush();
            }
        }
        catch (System.Exception exception)
        {
            Console.WriteLine(string.Format("Error appending log - {0}", exception.Message));
        }
    }
    public void Flush()
    {
        if (fileStream != null)
        {
            fileStream.Flush();
        }
    }
    public void CloseLog()
    {
        if (fileStream != null)
        {
            fileStream.Close();
            // Clearing the field makes later Append and Flush calls skip writing until Create
            // opens a new file.
            fileStream = null;
        }
    }
}
