using System;
using Microsoft.Win32;
using System.IO;
using System.Xml;
using System.Diagnostics;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
/// <summary>
/// Helper functions used by the Agent Config tool.
/// </summary>
namespace AgentConfig
{
    /// <summary>
    /// Actions for the agent config tool.
    /// </summary>
    public class ConfigActions
    {
        /// <summary>
        /// Object to control logger writes.
        /// </summary>
        public static int[] mLoggerAccess = new int[0];

        /// <summary>
        /// Remembers the windows environment temp folder to help speed logging.
        /// </summary>
        public static string mTempFolder = "";

        /// <summary>
        /// Default area for Windows to put agent data.
        /// </summary>
        public static string mDefaultCacheFolder = "C:\\ProgramData\\Driveclient";
        public static string mDefaultDatabaseFolder = "C:\\ProgramData\\Driveclient";

        /// <summary>
        /// Writes a log to a log file.
        /// </summary>
        /// <param name="message">The message to log.</param>
        public static void Logger(string message)
        {
            // build logger time signature
            DateTime t = DateTime.Now;
            string time = t.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss ");
            // StackFrame(1) names the caller of Logger, so the log shows which method wrote each
            // line. Calling Logger through a wrapper such as Banner records the wrapper's name
            // instead.
            string func = "(" + new StackFrame(1).GetMethod().Name + ") ";

            // Remember temporary folder to save time with logging
            if (mTempFolder.Length == 0)
            {
                // The TEMP lookup happens only while mTempFolder is empty. If TEMP is unset, the
                // value stays null, the next call's Length check throws, and the log path cannot
                // be built.
                mTempFolder = Environment.GetEnvironmentVariable("TEMP");
            }

            bool lockTaken = false;
            try
            {
                // The empty array is used only as a lock object, so concurrent callers append
                // whole lines one at a time. The ref flag lets the finally block release the lock
                // only if it was actually taken.
                System.Threading.Monitor.Enter(mLoggerAccess, ref lockTaken);
                File.AppendAllText(mTempFolder + "\\AgentConfig.log", time + func + message + Environment.NewLine);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(mLoggerAccess);
                }
            }
        }

        /// <summary>
        /// Writes a banner log to a log file.
        /// </summary>
        /// <param name="message">The message to log.</param>
        public static void Banner(string message)
        {
            // Create a banner
            string bannerline = new string('*', 80) + Environment.NewLine;
            // Each banner is one blank line, three rows of 80 asterisks, the message line, then
            // three more rows, all written in a single Logger call.
            string banner = Environment.NewLine + bannerline + bannerline + bannerline + "******* " + message + Environment.NewLine + bannerline + bannerline + bannerline;
            Logger(banner);
        }

        /// <summary>
        /// Writes a DWord value under any full registry path. Argument, access and security
        /// failures are logged and swallowed, so callers never learn whether the write happened.
        /// </summary>
        public static void SetRegistryDword(string location, string name, int value)
        {
            try
            {
                Logger("Setting: " + name + " to " + value);
                // Registry.SetValue creates the key if it is missing.
                Microsoft.Win32.Registry.SetValue(location, name, value, RegistryValueKind.DWord);
            }
            catch (ArgumentNullException errval)
            {
                Logger("Null argument: " + errval);
                return;
            }
            catch (ArgumentException errval)
            {
                Logger("Bad argument: " + errval);
                return;
            }
            catch (UnauthorizedAccessException errval)
            {
                Logger("Unauthorized: " + errval);
                return;
            }
            catch (System.Security.SecurityException errval)
            {
                Logger("Security: " + errval);
                return;
            }
        }

        /// <summary>
        /// Sets an agent registry value.
        /// </summary>
        /// <param name="name">The registry key in the Agent Reg Loc.</param>
        /// <param name="value">The value to set the item to.</param>
        public static void SetAgentRegistryBoolean(string name, bool value)
        {
            // The agent stores booleans as the strings "true" and "false", not as DWords. IsTrue
            // reads either form back.
            string svalue = "false";
            if (value == true)
            {
                svalue = "true";
            }
            SetAgentRegistryString(name, svalue);
        }

        /// <summary>
        /// Sets an agent registry value.
        /// </summary>
        /// <param name="name">The registry key in the Agent Reg Loc.</param>
        /// <param name="value">The value to set the item to.</param>
        public static void SetAgentRegistryString(string name, string value)
        {
            try
            {
                Logger("Setting: " + name + " to " + value);
                // With no kind given, SetValue stores a string as REG_SZ. Failures below are
                // logged only, and the method still returns normally.
                Microsoft.Win32.Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Gallerel\\CloudBackup", name, value);
            }
            catch (ArgumentNullException errval)
            {
                Logger("Null argument: " + errval);
                return;
            }
            catch (ArgumentException errval)
            {
                Logger("Bad argument: " + errval);
                return;
            }
            catch (UnauthorizedAccessException errval)
            {
                Logger("Unauthorized: " + errval);
                return;
            }
            catch (System.Security.SecurityException errval)
            {
                Logger("Security: " + errval);
                return;
            }
        }

        /// <summary>
        /// Erases an agent registry entry.
        /// </summary>
        /// <param name="name">The registry key in the Agent Reg Loc.</param>
        public static void EraseRegistryString(string name)
        {
            //Create a reference to a registry node here
            RegistryKey rk = null;

            try
            {
                //Create a reference to a registry node here
                Logger("Erasing: " + name);
                // If the key does not exist, OpenSubKey returns null and the next call throws
                // NullReferenceException, which is caught and logged.
                rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Gallerel\\CloudBackup", true);

                //Delete a name/value pair directly under this registry node
                rk.DeleteValue(name);
            }
            catch (NullReferenceException errval)
            {
                Logger("Null reg reference: " + errval);
                return;
            }
            catch (ArgumentNullException errval)
            {
                Logger("Argument reg null: " + errval);
                return;
            }
            catch (System.ObjectDisposedException errval)
            {
                Logger("Object reg disposed: " + errval);
                return;
            }
            catch (System.Security.SecurityException errval)
            {
                Logger("System reg security: " + errval);
                return;
            }
            catch (System.IO.IOException errval)
            {
                Logger("I/O reg: " + errval);
                return;
            }
            catch (UnauthorizedAccessException errval)
            {
                Logger("Unauthorized reg access: " + errval);
                return;
            }
            catch (FormatException errval)
            {
                Logger("format reg: " + errval);
                return;
            }
            catch (Exception errval)
            {
                Logger("reg unknown: " + errval);
                return;
            }
            finally
            {
                // Close runs on every path, including the early returns inside the catch blocks.
                if (rk != null)
                {
                    rk.Close();
                }
            }
        }

        /// <summary>
        /// Gets an agent registry value.
        /// </summary>
        /// <param name="name">The registry key in the Agent Reg Loc.</param>
        /// <param name="defaultValue">The value to use as default (registry does not contain value).</param>
        /// <returns>The value of the specified registry key.</returns>
        public static string GetAgentRegistryString(string name, string defaultValue)
        {
            //Create a reference to a registry node here
            RegistryKey rk = null;

            // Every failure, including a missing key or missing value, falls through to
            // defaultValue. The caller cannot tell "absent" from "unreadable".
            try
            {
                //Create a reference to a registry node here
                rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Gallerel\\CloudBackup", false);

                //[Reading a value]
                object ans = rk.GetValue(name);

                if (ans != null)
                {
                    Logger("Read: " + name + " value " + ans.ToString());
                    // The value is returned as ToString(), so a DWord comes back as its decimal
                    // text, e.g. 1 becomes "1".
                    return ans.ToString();
                }

                Logger("Agent registry variable is null or does not exist: " + name);
            }
            catch (NullReferenceException errval)
            {
                Logger("Null reg reference: " + errval);
            }
            catch (ArgumentNullException errval)
            {
                Logger("Argument reg null: " + errval);
            }
            catch (System.ObjectDisposedException errval)
            {
                Logger("Object reg disposed: " + errval);
            }
            catch (System.Security.SecurityException errval)
            {
                Logger("System reg security: " + errval);
            }
            catch (System.IO.IOException errval)
            {
                Logger("I/O reg: " + errval);
            }
            catch (UnauthorizedAccessException errval)
            {
                Logger("Unauthorized reg access: " + errval);
            }
            catch (FormatException errval)
            {
                Logger("format reg: " + errval);
            }
            catch (Exception errval)
            {
                Logger("reg unknown: " + errval);
            }
            finally
            {
                if (rk != null)
                {
                    rk.Close();
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Copies DB files, and then deletes the originals.
        /// </summary>
        /// <param name="fromFolder">The folder to copy FROM.</param>
        /// <param name="toFolder">The folder to copy TO.</param>
        /// <param name="callback">A callback method to pass answers back to the form.</param>
        /// <returns>TRUE if the copy operation succeeded.</returns>
        public static bool CopyDbFiles(string fromFolder, string toFolder, Action<string> callback)
        {
            // Moves only the *.db files at the top level of fromFolder; subfolders are not
            // searched. Errors are reported through the callback and then rethrown, so a true
            // return only means no exception occurred.
            try
            {
                callback("Starting folder copy...");

                //Throw exception if source folder does not exist
                if (!Directory.Exists(fromFolder))
                {
                    callback("ERROR: source folder " + fromFolder + " does not exist");
                    throw new Exception("Source folder does not exist; aborting!");
                }

                //Add up total size of source files
                DirectoryInfo sourceFolder = new DirectoryInfo(fromFolder);
                // The file list is captured once. The size check and the move loop both use this
                // same snapshot.
                FileInfo[] sourceFileInfo = sourceFolder.GetFiles("*.db");
                long totalSize = 0;
                foreach(FileInfo fi in sourceFileInfo)
                {
                    // Example: three files of 100, 200 and 300 bytes give totalSize 600, which is
                    // compared with the free space on the target drive.
                    totalSize += fi.Length;
                }

                callback("Total size: " + totalSize);

                //Throw exception if there is not enough drive space to hold these source files
                string targetDrive = toFolder.Substring(0, 3);
                callback("Checking free space on " + targetDrive);
                DriveInfo[] allDrives = DriveInfo.GetDrives();
                foreach (DriveInfo d in allDrives)
                {
                    if (targetDrive == d.Name)
                    {
                        // The check compares against the total size, but files are then copied one
                        // at a time and each is deleted after its copy. Peak use on the target is
                        // therefore the sum of all files.
                        if (d.TotalFreeSpace < totalSize)
                        {
                            callback("total size of files (" + totalSize + ") exceeds drive free space (" + d.TotalFreeSpace + ")");
                            throw new Exception("total size of files (" + totalSize + ") exceeds drive free space (" + d.TotalFreeSpace + ")");
                        }
                        else
                        {
                            callback("total size " + totalSize + " less than free space " + d.TotalFreeSpace);
                        }
                        // Only the first drive whose name matches is checked.
                        break;
                    }
                }

                //Create destination directory if it does not exist
                if (!Directory.Exists(toFolder))
                {
                    Logger("creating directory: " + toFolder);
                    Directory.CreateDirectory(toFolder);
                }

                foreach (FileInfo fileInfo in sourceFileInfo)
                {
                    callback("moving " + fileInfo.Name + " from " + fromFolder + " to " + toFolder);
                    // MoveSingleFile catches its own errors and returns false; a file that was not
                    // moved stops the copy with an exception, so that its source is kept.
                    if (!MoveSingleFile(fromFolder, toFolder, fileInfo.Name, callback))
                    {
                        throw new Exception("could not move " + fileInfo.Name + "; aborting!");
                    }
                }

                callback("Finished folder copy: " + toFolder);
                return true;
            }
            catch (Exception errval)
            {
                callback("EXCEPTION: " + errval);
                // Rethrowing with "throw errval" resets the stack trace to this line.
                throw errval;
            }
        }

        /// <summary>
        /// Copies DB files in nested subfolders.
        /// </summary>
        /// <param name="fromBaseFolder">The folder to copy FROM.</param>
        /// <param name="toBaseFolder">The folder to copy TO.</param>
        /// <param name="callback">A callback method to pass answers back to the form.</param>
        /// <returns>TRUE if the copy operation succeeded.</returns>
        public static bool CopyDbFolders(string fromBaseFolder, string toBaseFolder, Action<string> callback)
        {
            // Returns true only if at least one backup folder was copied. All exceptions are
            // reported through the callback and swallowed, never rethrown.
            bool foundSomething = false;

            try
            {
                callback("Starting database copy: " + toBaseFolder);

                //Create destination directory if it does not exist
                if (!Directory.Exists(toBaseFolder))
                {
                    Logger("creating directory: " + toBaseFolder);
                    Directory.CreateDirectory(toBaseFolder);
                }

                //Gather base subfolders
                DirectoryInfo diBase = new DirectoryInfo(fromBaseFolder);
                // Only source subfolders matching this prefix are processed. If none exist, the
                // method returns false before copying or deleting anything.
                DirectoryInfo[] diBaseFolders = diBase.GetDirectories("RaldelioCloudFS*.*");
                if (diBaseFolders.Length < 1)
                {
                    Logger("no RaldelioCloudFS folders found");
                    return false;
                }

                //Find all "z_DO_NOT_DELETE_CloudBackup" folders in each subfolder
                foreach (DirectoryInfo diBaseFolder in diBaseFolders)
                {
                    DirectoryInfo[] zFolders = diBaseFolder.GetDirectories("z_DO_NOT_DELETE_CloudBackup*.*");
                    foreach (DirectoryInfo zFolder in zFolders)
                    {
                        // Keeps the two-level layout <base>\<subfolder>\<z folder>\backup under
                        // the destination, so each database stays with its own folder name.
                        String toFolder = toBaseFolder + "\\" + diBaseFolder.Name + "\\" + zFolder.Name + "\\backup";
                        String fromFolder = zFolder.FullName + "\\backup";
                        Logger("copying z_DO_NOT_DELETE folder: " + fromFolder);
                        // CopyDbFiles throws on a missing backup folder, too little space or a file
                        // that it could not move. That exception skips the rest of the loop,
                        // including deleting the source trees, and lands in the outer catch.
                        if (ConfigActions.CopyDbFiles(fromFolder, toFolder, callback))
                        {
                            Logger("copied " + fromFolder);
                            foundSomething = true;
                        }
                    }

                    //Try to remove the subfolder tree (Linux JALRETOR folders)
                    try
                    {
                        // The whole source subfolder is removed recursively once its z folders are
                        // processed. This includes any files in it that were not *.db. Failure is
                        // only logged.
                        Directory.Delete(diBaseFolder.FullName, true);
                    }
                    catch (Exception)
                    {
                        Logger("NOTE: could not remove " + diBaseFolder.FullName);
                    }
                }

                //Remove base folder if it is no longer used
                try
                {
                    // The base folder itself is removed only when it is completely empty. Any
                    // failure here is ignored.
                    if ((diBase.GetDirectories().Length == 0) && (diBase.GetFiles().Length == 0))
                    {
                        Directory.Delete(fromBaseFolder);
                    }
                }
                catch (Exception) { }

                callback("Finished database copy: " + toBaseFolder);
            }
            catch (Exception errval)
            {
                // The text "EXCEPTI0N" is spelled with a zero, unlike the other messages, so
                // searches for "EXCEPTION" will not find it.
                callback("EXCEPTI0N: " + errval.ToString());
            }
            Logger("did we copy anything? " + foundSomething.ToString());
            return foundSomething;
        }

        /// <summary>
        /// Determines if a string registry value is true.
        /// </summary>
        /// <param name="value">The string value from registry.</param>
        /// <returns>TRUE if the registry string should be a true boolean value.</returns>
        public static bool IsTrue(string value)
        {
            // This function should not be applied to a value that can be either zero, one, OR null:
            if (value == null)
            {
                // A missing value (null) counts as false.
                return false;
            }

            // This function can be applied to a value that MUST be either zero or one:
            if ((value == "true") || (value == "TRUE") || (value == "True") || (value == "t") || (value == "T") || (value == ".T.") || (value == ".t.") || (value == "1"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Moves a single file from one folder to another, robust against exceptions, and providing logs.
        /// </summary>
        /// <param name="fromFolder">The folder to move from.</param>
        /// <param name="toFolder">The folder to move to.</param>
        /// <param name="name">The filename to move.</param>
        /// <param name="callback">Callback to record messages for other purposes. Not used for exception messages.</param>
        /// <returns>FALSE if the copy or the delete failed.</returns>
        public static bool MoveSingleFile(string fromFolder, string toFolder, string name, Action<string> callback)
        {
            // Copies the file with overwrite, then deletes the source, instead of using File.Move,
            // so an existing target file is replaced. If the delete fails, a copy remains in both
            // places.
            try
            {
                // A missing source file only triggers a warning; it is not an error.
                if (File.Exists(fromFolder + "\\" + name))
                {
                    if (!(Directory.Exists(toFolder)))
                    {
                        Logger("creating " + toFolder);
                        Directory.CreateDirectory(toFolder);
                    }
                    Logger("moving " + name + " from " + fromFolder + " to " + toFolder);
                    File.Copy(fromFolder + "\\" + name, toFolder + "\\" + name, true);
                    File.Delete(fromFolder + "\\" + name);
                    callback("moved " + name + " from " + fromFolder + " to " + toFolder);
                }
                else
                {
                    callback("WARNING! Not copying file that does not exist: " + fromFolder + "\\" + name);
                }
            }
            catch (Exception errval)
            {
                callback("EXCEPTION: " + errval);
                callback("Failed to copy " + name + " from " + fromFolder + " to " + toFolder);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Moves config files from one place to another, and fixes up any hard-coded paths.
        /// </summary>
        /// <param name="fromFolder">The folder to move from.</param>
        /// <param name="toFolder">The folder to move to.</param>
        /// <param name="callback">A callback method to capture IO gracefully.</param>
        public static void MoveConfigFiles(string fromFolder, string toFolder, Action<string> callback)
        {
            // Order matters: the plain files move first, then log4cxx.xml is rewritten and saved
            // to the target, then old logs move, and only after that is leftover state in the
            // source deleted.
            try
            {
                callback("Starting cache folder copy...");

                //Throw exception if source folder does not exist
                if (!Directory.Exists(fromFolder))
                {
                    callback("ERROR: source folder " + fromFolder + " does not exist");
                    throw new Exception("Source folder does not exist; aborting!");
                }

                //Create destination directory if it does not exist
                if (!Directory.Exists(toFolder))
                {
                    Logger("creating " + toFolder);
                    Directory.CreateDirectory(toFolder);
                }

                // start moving things
                Logger("moving config files");
                MoveSingleFile(fromFolder, toFolder, "bootstrap.json", callback);
                MoveSingleFile(fromFolder, toFolder, "public-key.pem", callback);
                MoveSingleFile(fromFolder, toFolder, "cacert.pem", callback);

                // fix up the log config path, then move it
                Logger("fixing and moving log config");
                // Creates an empty log4j.dtd next to the config before loading it, and deletes it
                // after saving. This presumably lets a DOCTYPE reference to that file resolve.
                System.IO.File.Create(fromFolder + "\\log4j.dtd").Close();
                XmlDocument xmlDoc = new XmlDocument();
                // With XmlResolver set to null, no external entity or DTD is fetched while
                // loading.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(fromFolder + "\\log4cxx.xml");
                // Points the rolling appender's File param at the new folder, e.g. toFolder
                // "D:\Cache" gives "D:\Cache\log\driveclient.log". If the param is not found, the
                // file is saved unchanged.
                ConfigActions.SetParamValue(ref xmlDoc, "File", toFolder + "\\log\\driveclient.log");
                if (System.IO.File.Exists(toFolder + "\\log4cxx.xml"))
                {
                    Logger("deleting old file");
                    // Any existing target config is deleted before the rewritten one is saved in
                    // its place.
                    System.IO.File.Delete(toFolder + "\\log4cxx.xml");
                }
                xmlDoc.Save(toFolder + "\\log4cxx.xml");
                System.IO.File.Delete(fromFolder + "\\log4j.dtd");
                // The source config is deleted only after the target copy has been saved. If an
                // earlier step throws, the source copy stays.
                System.IO.File.Delete(fromFolder + "\\log4cxx.xml");
                callback("reconfigured and moved log4cxx.xml from " + fromFolder + " to " + toFolder);

                // move previous logs as well
                Logger("moving logs");
                bool logsMoved = true;
                if (System.IO.File.Exists(fromFolder + "\\log\\driveclient.log"))
                {
                    logsMoved = MoveSingleFile(fromFolder + "\\log", toFolder + "\\log", "driveclient.log", callback);
                }
                // Only rollover files numbered .1 to .12 are moved. Higher-numbered files are
                // removed with the log folder below.
                for (int i = 1; i <= 12; i++)
                {
                    string logFile = "driveclient.log." + i.ToString();
                    if (System.IO.File.Exists(fromFolder + "\\log\\" + logFile))
                    {
                        logsMoved &= MoveSingleFile(fromFolder + "\\log", toFolder + "\\log", logFile, callback);
                    }
                }

                //Supercede other files as necessary
                try
                {
                    // These files are deleted, not moved. The callback text "moved" for
                    // rse-client-state.json and the log folder does not match what happens.
                    if (System.IO.File.Exists(fromFolder + "\\rse-client-state.json"))
                    {
                        System.IO.File.Delete(fromFolder + "\\rse-client-state.json");
                        callback("rse-client-state.json moved");
                    }
                    if (System.IO.File.Exists(fromFolder + "\\backup-running.lock"))
                    {
                        System.IO.File.Delete(fromFolder + "\\backup-running.lock");
                        callback("backup-running.lock removed");
                    }
                    if (System.IO.File.Exists(fromFolder + "\\bootstrap.json.bak"))
                    {
                        System.IO.File.Delete(fromFolder + "\\bootstrap.json.bak");
                        callback("bootstrap.json.bak removed");
                    }
                    if (logsMoved && System.IO.Directory.Exists(fromFolder + "\\log"))
                    {
                        // Recursive delete of the source log folder, only once every log above was
                        // moved; a log that was not moved keeps the folder. A failure in this block
                        // stops the remaining deletions but not the method.
                        System.IO.Directory.Delete(fromFolder + "\\log", true);
                        callback("log folder moved");
                    }
                    if (System.IO.Directory.Exists(fromFolder + "\\vss"))
                    {
                        System.IO.Directory.Delete(fromFolder + "\\vss", true);
                        callback("vss mount point removed");
                    }
                }
                catch (Exception)
                {
                    callback("exception finishing up move");
                }

                //Remove default directory if it is no longer used
                try
                {
                    DirectoryInfo diBase = new DirectoryInfo(fromFolder);
                    // The source folder is removed only when completely empty. Any failure here is
                    // ignored.
                    if ((diBase.GetDirectories().Length == 0) && (diBase.GetFiles().Length == 0))
                    {
                        Directory.Delete(fromFolder);
                    }
                }
                catch (Exception) { }

                callback("Finished cache folder copy.");
            }
            catch (Exception errval)
            {
                callback("EXCEPTION: " + errval);
                // Rethrowing with "throw errval" resets the stack trace to this line.
                throw errval;
            }
        }

        /// <summary>
        /// Starts the driveclient service on Windows.
        /// </summary>
        /// <param name="callback">A callback method to capture IO gracefully.</param>
        /// <returns>TRUE if the service starts as expected.</returns>
        public static bool StartDriveclient(Action<string> callback)
        {
            Logger("starting driveclient");

            // start the service, check status
            string resultStd = "";
            string resultErr = "";
            // sc.exe start only queues the start request, so the status is polled until it shows
            // RUNNING.
            if (RunCommand("sc.exe", "start driveclient", true, ref resultErr, ref resultStd, callback))
            {
                // verify we need more time (windows is slow sometimes)
                DateTime giveUpTime = DateTime.Now + TimeSpan.FromMilliseconds(2000);
                // This is a busy loop with no sleep. Each pass runs sc.exe query, and the deadline
                // is checked only between passes, so one slow query can run past 2 seconds.
                while (DateTime.Now < giveUpTime)
                {
                    // The search text depends on sc.exe's English output, where STATE is the
                    // number 4 followed by two spaces and RUNNING.
                    if (RunAndVerify("sc.exe", "query driveclient", "4  RUNNING", callback))
                    {
                        Logger("driveclient started");
                        return true;
                    }
                }
            }

            // else, we didn't start the service.
            Logger("driveclient not started");
            return false;
        }

        /// <summary>
        /// Stops the driveclient service on Windows.
        /// </summary>
        /// <param name="callback">A callback method to capture IO gracefully.</param>
        /// <returns>TRUE if the service stops as expected.</returns>
        public static bool StopDriveclient(Action<string> callback)
        {
            Logger("stopping driveclient");

            // bail if we are not running
            if (!RunAndVerify("sc.exe", "query driveclient", "4  RUNNING", callback))
            {
                Logger("driveclient was not running");
                // Returns false when the service is not running, or when the query itself fails,
                // without attempting a stop.
                return false;
            }

            // stop the service, check status
            string resultStd = "";
            string resultErr = "";
            if (RunCommand("sc.exe", "stop driveclient", true, ref resultErr, ref resultStd, callback))
            {
                // verify we need more time (windows is slow sometimes)
                DateTime giveUpTime = DateTime.Now + TimeSpan.FromMilliseconds(2000);
                while (DateTime.Now < giveUpTime)
                {
                    if (RunAndVerify("sc.exe", "query driveclient", "1  STOPPED", callback))
                    {
                        Logger("driveclient stop verified");
                        return true;
                    }
                }
            }

            // A failed sc.exe stop, or no STOPPED within 2 seconds, returns false.
            return false;
        }

        /// <summary>
        /// Sets a value in (what appears to be) a key pair structured log config file (custom extension of XML).
        /// </summary>
        /// <param name="doc">A reference to an XML document containing (what appears to be) a key pair structured log config file (custom extension of XML).</param>
        /// <param name="keyName">The key name to set.</param>
        /// <param name="value">The value to set the key to.</param>
        /// <returns>TRUE if the param value was set properly.</returns>
        public static bool SetParamValue(ref XmlDocument doc, string keyName, string value)
        {
            // Walks the document root, then appenders whose second attribute is
            // RollingFileAppender, then param children, and sets the first param whose first
            // attribute equals keyName. It assumes the attribute order name, value.
            for (int j = 0; j < doc.ChildNodes.Count; j++)
            {
                if (doc.ChildNodes[j].Name == "log4j:configuration")
                {
                    for (int k = 0; k < doc.ChildNodes[j].ChildNodes.Count; k++)
                    {
                        // An appender with fewer than two attributes throws when indexed here.
                        // Only the first matching param in document order is changed.
                        if ((doc.ChildNodes[j].ChildNodes[k].Name == "appender") &&
                            (doc.ChildNodes[j].ChildNodes[k].Attributes[1].Value == "org.apache.log4j.RollingFileAppender"))
                        {
                            for (int a = 0; a < doc.ChildNodes[j].ChildNodes[k].ChildNodes.Count; a++)
                            {
                                if ((doc.ChildNodes[j].ChildNodes[k].ChildNodes[a].Name == "param") &&
                                    (doc.ChildNodes[j].ChildNodes[k].ChildNodes[a].Attributes[0].Value == keyName))
                                {
                                    doc.ChildNodes[j].ChildNodes[k].ChildNodes[a].Attributes[1].Value = value;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            Logger("could not set param value: " + keyName);
            return false;
        }

        /// <summary>
        /// Gets a value from (what appears to be) a key pair structured log config file (custom extension of XML).
        /// </summary>
        /// <param name="doc">A reference to an XML document containing (what appears to be) a key pair structured log config file (custom extension of XML).</param>
        /// <param name="keyName">The key name to get.</param>
        /// <returns>The value of the key.</returns>
        public static string GetParamValue(ref XmlDocument doc, string keyName)
        {
            // Mirrors SetParamValue's search path and attribute-order assumptions. An empty string
            // means the param was not found.
            for (int j = 0; j < doc.ChildNodes.Count; j++)
            {
                if (doc.ChildNodes[j].Name == "log4j:configuration")
                {
                    for (int k = 0; k < doc.ChildNodes[j].ChildNodes.Count; k++)
                    {
                        if ((doc.ChildNodes[j].ChildNodes[k].Name == "appender") &&
                            (doc.ChildNodes[j].ChildNodes[k].Attributes[1].Value == "org.apache.log4j.RollingFileAppender"))
                        {
                            for (int a = 0; a < doc.ChildNodes[j].ChildNodes[k].ChildNodes.Count; a++)
                            {
                                if ((doc.ChildNodes[j].ChildNodes[k].ChildNodes[a].Name == "param") &&
                                    (doc.ChildNodes[j].ChildNodes[k].ChildNodes[a].Attributes[0].Value == keyName))
                                {
                                    return doc.ChildNodes[j].ChildNodes[k].ChildNodes[a].Attributes[1].Value;
                                }
                            }
                        }
                    }
                }
            }
            Logger("could not get param value: " + keyName);
            return "";
        }

        /// <summary>
        /// Sets the log level in (what appears to be) a key pair structured log config file (custom extension of XML).
        /// </summary>
        /// <param name="doc">A reference to an XML document containing (what appears to be) a key pair structured log config file (custom extension of XML).</param>
        /// <param name="value">The log level to set.</param>
        /// <returns>TRUE if the log level was set properly.</returns>
        public static bool SetLogLevel(ref XmlDocument doc, string value)
        {
            // Changes the first attribute of the first level element under root, assumed to be
            // value. Only the root logger is touched.
            for (int j = 0; j < doc.ChildNodes.Count; j++)
            {
                if (doc.ChildNodes[j].Name == "log4j:configuration")
                {
                    for (int k = 0; k < doc.ChildNodes[j].ChildNodes.Count; k++)
                    {
                        if (doc.ChildNodes[j].ChildNodes[k].Name == "root")
                        {
                            for (int a = 0; a < doc.ChildNodes[j].ChildNodes[k].ChildNodes.Count; a++)
                            {
                                if (doc.ChildNodes[j].ChildNodes[k].ChildNodes[a].Name == "level")
                                {
                                    doc.ChildNodes[j].ChildNodes[k].ChildNodes[a].Attributes[0].Value = value;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            Logger("could not set log level");
            return false;
        }

        /// <summary>
        /// Gets the log level from (what appears to be) a key pair structured log config file (custom extension of XML).
        /// </summary>
        /// <param name="doc">A reference to an XML document containing (what appears to be) a key pair structured log config file (custom extension of XML).</param>
        /// <returns>The log level currently defined in the configuration file.</returns>
        public static string GetLogLevel(ref XmlDocument doc)
        {
            // An empty string means no root level element was found.
            for (int j = 0; j < doc.ChildNodes.Count; j++)
            {
                if (doc.ChildNodes[j].Name == "log4j:configuration")
                {
                    for (int k = 0; k < doc.ChildNodes[j].ChildNodes.Count; k++)
                    {
                        if (doc.ChildNodes[j].ChildNodes[k].Name == "root")
                        {
                            for (int a = 0; a < doc.ChildNodes[j].ChildNodes[k].ChildNodes.Count; a++)
                            {
                                if (doc.ChildNodes[j].ChildNodes[k].ChildNodes[a].Name == "level")
                                {
                                    return doc.ChildNodes[j].ChildNodes[k].ChildNodes[a].Attributes[0].Value;
                                }
                            }
                        }
                    }
                }
            }
            Logger("could not find log level");
            return "";
        }

        /// <summary>
        /// Projects a string value to a number clamped between two limits.
        /// </summary>
        /// <param name="value">The string representing a numerical value.</param>
        /// <param name="min">The minimum allowed value.</param>
        /// <param name="max">The maximum allowed value.</param>
        /// <returns>The value, clamped between the projected min and max range limits.</returns>
        public static decimal ConvertLimits(string value, decimal min, decimal max)
        {
            try
            {
                // Non-digits are stripped first, so a string like "100MB" parses as 100.
                value = Regex.Replace(value, @"[^0-9]", "");
                // Decimal.Parse uses the current culture, so separators depend on the user's
                // locale.
                decimal thisConvertedValue = Decimal.Parse(value);
                if (thisConvertedValue < min)
                {
                    return min;
                }
                else if (thisConvertedValue > max)
                {
                    return max;
                }
                return thisConvertedValue;
            }
            catch (Exception)
            {
                Logger("we have a bad number or some other conversion failure: " + value);
            }
            // Unparsable input, including null, yields min rather than an error. Example:
            // ConvertLimits("5", 10, 20) gives 10, and ("abc", 10, 20) gives 10.
            return min;
        }

        /// <summary>
        /// Gets the current log settings for the log level, max log file size, and max log file rollover number.
        /// </summary>
        /// <param name="logLevel">Receives, as an out parameter, the current log level.</param>
        /// <param name="logSize">Receives, as an out parameter, the max log file size in MB.</param>
        /// <param name="maxLogs">Receives, as an out parameter, the max number of log file rollovers.</param>
        /// <returns>TRUE if all settings were valid and sent out appropriately.</returns>
        public static bool GetLogSettings(ref string logLevel, ref string logSize, ref string maxLogs)
        {
            // Reads and writes log4cxx.xml in the registry CacheFolder, using the default folder
            // when the value is absent. A temporary log4j.dtd is created before load and always
            // deleted in finally.
            string cacheFolder = GetAgentRegistryString("CacheFolder", mDefaultCacheFolder);
            try
            {
                System.IO.File.Create(cacheFolder + "\\log4j.dtd").Close();
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(cacheFolder + "\\log4cxx.xml");
                logSize = ConfigActions.GetParamValue(ref doc, "MaxFileSize");
                // Drops the "MB" suffix from the file, e.g. "100MB" gives "100".
                logSize = Regex.Replace(logSize, @"[^0-9]", "");
                maxLogs = ConfigActions.GetParamValue(ref doc, "MaxBackupIndex");
                logLevel = ConfigActions.GetLogLevel(ref doc);
                return true;
            }
            catch (Exception)
            {
                // Any failure returns false. The ref parameters may already be partly set at that
                // point.
                return false;
            }
            finally
            {
                System.IO.File.Delete(cacheFolder + "\\log4j.dtd");
            }
        }

        /// <summary>
        /// Saves the log settings for the log level, max log file size, and max log file rollover number.
        /// </summary>
        /// <param name="logLevel">Sets, as an in parameter, the log level.</param>
        /// <param name="logSize">Sets, as an in parameter, the max log file size in MB.</param>
        /// <param name="maxLogs">Sets, as an in parameter, the max number of log file rollovers.</param>
        public static void SaveLogSettings(string logLevel, string logSize, string maxLogs)
        {
            string cacheFolder = GetAgentRegistryString("CacheFolder", mDefaultCacheFolder);
            try
            {
                System.IO.File.Create(cacheFolder + "\\log4j.dtd").Close();
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(cacheFolder + "\\log4cxx.xml");
                // Adds "MB" only when absent, e.g. "100" becomes "100MB" and "100MB" stays as is.
                // A null logSize throws here.
                if (logSize.IndexOf("MB") < 0)
                {
                    logSize = logSize + "MB";
                }
                // The Set results are not checked, so a missing param is only logged and the file
                // is saved anyway. Exceptions propagate after the dtd cleanup.
                ConfigActions.SetParamValue(ref doc, "MaxFileSize", logSize);
                ConfigActions.SetParamValue(ref doc, "MaxBackupIndex", maxLogs);
                ConfigActions.SetLogLevel(ref doc, logLevel);
                doc.Save(cacheFolder + "\\log4cxx.xml");
            }
            finally
            {
                System.IO.File.Delete(cacheFolder + "\\log4j.dtd");
            }
        }

        /// <summary>
        /// Runs an operating system command, and confirms if the output of the command matches a given string.
        /// </summary>
        /// <param name="command">The command to run.</param>
        /// <param name="args">The command arguments to run.</param>
        /// <param name="search">The output result to verify if the command worked as expected.</param>
        /// <param name="callback">A callback method to capture IO gracefully.</param>
        /// <returns>TRUE if the command outputs a result as expected.</returns>
        public static bool RunAndVerify(string command, string args, string search, Action<string> callback)
        {
            string resultStd = "";
            string resultErr = "";
            if (RunCommand(command, args, true, ref resultErr, ref resultStd, callback))
            {
                //Report results
                if (resultStd.IndexOf(search) >= 0)
                {
                    return true;
                }
            }
            Logger("unable to run command");
            return false;
        }

        /// <summary>
        /// Runs an operating system command, capturing all output and error in callbacks.
        /// </summary>
        /// <param name="command">The command to run.</param>
        /// <param name="args">The command arguments to run.</param>
        /// <param name="isconsole">Flag indicating that the command is a console ("command prompt") based command.</param>
        /// <param name="errstr">Receives, as an out parameter, the text which the command created with regards to an error.</param>
        /// <param name="stdstr">Receives, as an out parameter, the text which the command created with regards to standard output.</param>
        /// <param name="callback">A callback method to capture IO gracefully.</param>
        /// <returns>TRUE if the command worked as expected.</returns>
        public static bool RunCommand(string command, string args, bool isconsole, ref string errstr, ref string stdstr, Action<string> callback)
        {
            //Announce start of operation
            callback("STARTING " + command);
            callback("Using parameters: " + args);
            Process p = null;
            try
            {
                //Setup and execute operation
                errstr = stdstr = "";
                p = new Process();
                p.StartInfo.FileName = command;
                // A null args value throws here and is handled by the catch as a start failure.
                if (args.Length > 0)
                {
                    p.StartInfo.Arguments = args;
                }
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                p.StartInfo.CreateNoWindow = true;
                if (isconsole)
                {
                    // Redirection requires UseShellExecute to be false, which is set above. Stdin
                    // is redirected but never written.
                    p.StartInfo.RedirectStandardError = isconsole;
                    p.StartInfo.RedirectStandardInput = isconsole;
                    p.StartInfo.RedirectStandardOutput = isconsole;
                }
                if (!p.Start())
                {
                    callback("ERROR! COULD NOT START " + command);
                    return false;
                }
                // Both pipes are read while the process runs, so one that fills either pipe is not
                // blocked. On timeout the process is killed, which ends both reads.
                Task<string> errRead = isconsole ? p.StandardError.ReadToEndAsync() : null;
                Task<string> stdRead = isconsole ? p.StandardOutput.ReadToEndAsync() : null;
                if (!p.WaitForExit(120000))
                {
                    callback("ERROR! TOOK LONGER THAN 2 MINUTES TO WAIT FOR " + command);
                    p.Kill();
                }

                //Report IO
                if (isconsole)
                {
                    errstr = errRead.Result;
                    callback("ERROR TEXT: " + errstr);
                    stdstr = stdRead.Result;
                    callback("STANDARD TEXT: " + stdstr);
                }

                //Report exit code
                callback("EXIT CODE: " + p.ExitCode);
                // ExitCode throws if the process has not exited. That exception is caught below
                // and reported as a start failure.
                if (p.ExitCode != 0)
                {
                    return false;
                }
            }
            catch (Exception errval)
            {
                callback("EXCEPTION! RunCommand " + errval);
                callback("WARNING! RunCommand COULD NOT START " + command);
                return false;
            }
            finally
            {
                if (p != null)
                {
                    p.Dispose();
                }
            }

            //Announce success
            callback("FINISHED " + command);
            return true;
        }

        /// <summary>
        /// Fills the General tab help. The key list here is text only and must be kept in step with
        /// the form's actual key handling.
        /// </summary>
        public static void GeneralTabHelp(ref FormHelp help)
        {
            help.AppendCaption("Hot Keys");
            help.AppendNormal(
                        "F1 or Ctrl-H Displays this help dialog." + Environment.NewLine +
                        "Ctrl-S saves the configuration settings." + Environment.NewLine +
                        "Ctrl-X or Alt-F4 exits Agent Config tool." + Environment.NewLine);

            help.AppendCaption("VSS Disable");
            help.AppendNormal("VSS (Volume Shadow Service) allows the agent to backup files on the server drives from snapshots. This helps avoid resource contention when files are in use during a backup. Sometimes, VSS may need to be turned off so that backups may be run directly against server files. Use this checkbox to turn on/off this feature of the JALRETOR backups." + Environment.NewLine);

            help.AppendCaption("Auto Update Disable");
            help.AppendNormal("The JALRETOR agent will automatically update itself once every 24 hours at a random time, via a system service. Use this checkbox to turn on/off automated updates, by signaling to the auto updater that automated updates are enabled/disabled. (WARNING: This does NOT turn off the auto updater service, itself. Also note that the agent installer will always turn ON the auto updater at the end of all installs or upgrades; therefore, using this flag to enable/disable automated updates is the most reliable and preferred method for stopping automated updates from happening.)" + Environment.NewLine);

            help.AppendCaption("Auto Update Debug");
            help.AppendNormal("Use this checkbox to turn on debugging for auto updater. This will force the auto updater service, the wrapper, and the installer to generate verbose logs to the Event Logger or the install logs. (WARNING! If install logs are run in verbose mode, Windows may write sensitive information to these logs. Once you are done troubleshooting the automated updates, these logs should be erased for security reasons.)" + Environment.NewLine);

            help.AppendCaption("Max Log Size");
            help.AppendNormal("This alters the log config file to control the maximum log size in MB. These logs are written to the data cache area defined by this config tool. By default, this is on the system drive." + Environment.NewLine);

            help.AppendCaption("Max Rollover Logs");
            // Total log space is (rollover count + 1) × max size, e.g. (10 + 1) × 1000MB = 11GB.
            help.AppendNormal("This controls the number of logs in addition to the currently active log that are rolled over and kept in the data cache area. The total possible size of these logs is the maximum number of rollover logs, plus the currently active log, times the maximum log size. So, for instance, a max rollover value of 10 with a max log size of 1000MB would generate as much as 11GB of logs before rolling off old log info." + Environment.NewLine);

            help.AppendCaption("Local Log Level");
            help.AppendNormal("This is the log level defined in the local log config file (log4cxx.xml). This setting takes effect as soon as you save this value in the Agent Config Tool. (NOTE: This setting will be overridden by the log level set in the JALRETOR Control Panel each time a configuration change is pushed down to the agent. So for instance, if the CP log level is set to \"WARN\" and you use the Agent Config Tool to set the log level to \"ALL\" and then start the agent, the log level will remain at \"ALL\" until the agent has fully come online and then revert to \"WARN\". This might be useful, for instance, to debug the agent if there are startup issues.)" + Environment.NewLine);
        }

        /// <summary>
        /// The key list has no caption, unlike the General tab help.
        /// </summary>
        public static void CacheTabHelp(ref FormHelp help)
        {
            help.AppendNormal(
                        "F1 or Ctrl-H Displays this help dialog." + Environment.NewLine +
                        "Ctrl-M moves the cache resources to the new location." + Environment.NewLine +
                        "Ctrl-O opens a source cache folder selection dialog." + Environment.NewLine +
                        "Ctrl-T opens a target cache destination selection dialog." + Environment.NewLine +
                        "Ctrl-X or Alt-F4 Exits Agent Config tool." + Environment.NewLine);

            help.AppendCaption("General Information");
            help.AppendNormal("Moves the data cache location from where it currently is to a different location, typically to a different physical drive. The default location for the data cache is on the system drive; however, the resources on that drive may be too small to accommodate large database files and log files. This will move all config files, log files, and (if not in Advanced Mode) database files from the old cache location to the new location. (WARNING! This operation requires a shutdown of the JALRETOR agent during the time the files are physically being moved. After the move is complete, the JALRETOR agent is started again.)" + Environment.NewLine);
            
            help.AppendCaption("Cache Source Location");
            help.AppendNormal("Where the data cache is currently located. You will typically not change this value." + Environment.NewLine);
            
            help.AppendCaption("Cache Target Location");
            help.AppendNormal("Where the data cache is to be moved. This wants to be a drive large enough to hold your maximum total log size plus the databases used by the agent." + Environment.NewLine);
            
            help.AppendCaption("Move Log");
            help.AppendNormal("Details regarding what happened during a data cache move are written here." + Environment.NewLine);
        }

        public static void DatabaseTabHelp(ref FormHelp help)
        {
            help.AppendNormal(
                        "F1 or Ctrl-H Displays this help dialog." + Environment.NewLine +
                        "Ctrl-M moves the database resources to the new location." + Environment.NewLine +
                        "Ctrl-O opens a source database folder selection dialog." + Environment.NewLine +
                        "Ctrl-T opens a target database destination selection dialog." + Environment.NewLine +
                        "Ctrl-X or Alt-F4 Exits Agent Config tool." + Environment.NewLine);

            help.AppendCaption("General Information");
            help.AppendNormal("This is an advanced feature. Normally, the \"default\" value should be used. This operation moves the agent databases to a different physical drive. This is typically useful if there is not enough room for the database files in the default location on the system drive, but the other cache files must remain on the system drive." + Environment.NewLine);
            
            help.AppendCaption("Default Database Location");
            help.AppendNormal("Normally, the databases should be located in the data cache. This is only for a case where it does not make sense to keep the databases in the data cache, for instance, if there is resource contention between the log files and the database files for disk space resources, or if there is a need to use the databases on a faster device, etc." + Environment.NewLine);
            
            help.AppendCaption("Database Source Location");
            help.AppendNormal("Where the databases are currently located. You will typically not change this value." + Environment.NewLine);
            
            help.AppendCaption("Database Target Location");
            help.AppendNormal("Where the databases are to be moved. This wants to be a drive large enough to hold the databases used by the agent." + Environment.NewLine);
            
            help.AppendCaption("Move Log");
            help.AppendNormal("Details regarding what happened during a database move are written here." + Environment.NewLine);
        }
    }
}
