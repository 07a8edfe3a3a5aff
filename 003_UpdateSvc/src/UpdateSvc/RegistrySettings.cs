/*
 * Loads auto-update settings from a local-machine registry key into public fields, on top of
 * built-in defaults. The constructor calls Clear and then LoadRegistrySettings, so every field has
 * a value even when the key or a value is missing. Each registry value replaces its default only
 * when it is present and non-empty, and any exception during loading resets everything to the
 * defaults. SaveUpdateTime writes the next day's start time back to the same key, and a later load
 * parses it into mStartTime.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using System.IO;

namespace UpdateSvc
{
    public class RegistrySettings
    {        
        public Logger    mLog;
        public string    mInstallFolder;
        public string    mArchitecture;
        public string    mDownloadBaseUrl;
        public string    mDefaultDownloadUrl;
        public string    mApiUrl;
        public DateTime  mStartTime;
        /// <summary>
        /// Time between update checks in seconds; Clear sets 86400, which is 60 * 60 * 24.
        /// </summary>
        public Double    mInterval;
        /// <summary>
        /// Set only after the whole load succeeds and the product version parses; every other field
        /// can be filled while this stays false.
        /// </summary>
        public Boolean   mIsValid;
        public Boolean   mDebug;
        public Boolean   mDisabled;
        public int       mVersionMajor;
        public int       mVersionMinor;
        public int       mVersionBuild;
        public string    mDataFolder;

        /// <summary>
        /// Clear runs first so the fields hold defaults before LoadRegistrySettings overrides them;
        /// its boolean result is discarded here, so callers check mIsValid instead.
        /// </summary>
        public RegistrySettings()
        {
            mLog = new Logger("JALRETOR Autoupdater", true);
            Clear();
            LoadRegistrySettings();
        }

        public void Clear()
        {
            mIsValid = false;
            mInstallFolder = @"C:\Program Files\Driveclient\";
            mDataFolder = @"C:\ProgramData\Driveclient";
            // Used unless the registry supplies DownloadArch.
            mArchitecture = Environment.Is64BitOperatingSystem ? "win64" : "win32";
            mDefaultDownloadUrl = @"http://downloads.example/";
            mDownloadBaseUrl = mDefaultDownloadUrl;
            mApiUrl = "";
            mStartTime = System.DateTime.MinValue;
            mInterval = 60 * 60 * 24;   // 24 hours
            mDebug = false;
            mDisabled = false;
            mVersionMajor = 0;
            mVersionMinor = 0;
            mVersionBuild = 0;
        }

        /// <summary>
        /// Returns defaultValue when the value is absent; otherwise the stored object is unboxed
        /// straight to int, so the value must be stored as an integer.
        /// </summary>
        public int GetRegistryValue(RegistryKey key, String name, int defaultValue)
        {
            if (null == key.GetValue(name))
            {
                mLog.Info("registry value is null: " + name);
                return defaultValue;
            }
            else
                return (int)key.GetValue(name, 0);
        }

        /// <summary>
        /// Returns an empty string for an absent value, which lets callers treat missing and empty
        /// the same way with String.IsNullOrEmpty.
        /// </summary>
        public String GetRegistryValue(RegistryKey key, String name)
        {
            if (null == key.GetValue(name))
            {
                mLog.Info("registry value is null: " + name);
                return "";
            }
            else
                return key.GetValue(name).ToString();
        }

        /// <summary>
        /// Expects at least three dot-separated parts, e.g. "5.2.17" gives 5, 2 and 17, and any
        /// parts after the third are ignored; "5.2" is rejected. A non-numeric part makes
        /// Convert.ToInt32 throw FormatException, which escapes to the handlers in
        /// LoadRegistrySettings.
        /// </summary>
        public Boolean GetVersionInfo(RegistryKey key)
        {
            String version = GetRegistryValue(key, "Product Version");
            if (0 == version.Length)
            {
                mLog.Info("registry unable to get version");
                return false;
            }

            String[] nums = version.Split('.');            
            if (3 > nums.Length)
            {
                mLog.Error("registry version " + version + " is not in the right format");
                return false;
            }

            mVersionMajor = Convert.ToInt32(nums[0]);
            mVersionMinor = Convert.ToInt32(nums[1]);
            mVersionBuild = Convert.ToInt32(nums[2]);
            return true;
        }

        public Boolean LoadRegistrySettings()
        {
            RegistryKey key = null;
            try
            {
                //HKEY_LOCAL_MACHINE\SOFTWARE\Gallerel
                // OpenSubKey returns null when the key is absent; the first GetRegistryValue call
                // then throws NullReferenceException, which the handler below turns into defaults
                // and a false result.
                key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Gallerel\CloudBackup", false);

                String sDebug = GetRegistryValue(key, "Debug");
                // Only the listed spellings count as true; any other text leaves mDebug unchanged,
                // so it stays false after Clear.
                if (false == String.IsNullOrEmpty(sDebug) &&
                    ("true" == sDebug || "TRUE" == sDebug || "True" == sDebug ||
                     "t" == sDebug || "T" == sDebug || ".T." == sDebug || ".t." == sDebug ||
                     "1" == sDebug))
                {
                    mDebug = true;
                }
                // Copied before the remaining values are read, so the logging below already
                // follows the debug setting.
                mLog.mDebug = mDebug;
                
                String sDisabled = GetRegistryValue(key, "AutoUpdateDisabled");
                if (false == String.IsNullOrEmpty(sDisabled) &&
                    ("true" == sDisabled || "TRUE" == sDisabled || "True" == sDisabled ||
                     "t" == sDisabled || "T" == sDisabled || ".T." == sDisabled || ".t." == sDisabled ||
                     "1" == sDisabled))
                {
                    mDisabled = true;
                }

                // Pull all the values from the registry and validate
                // Data folder (CacheFolder in registry, DataFolder as fallback)
                String sDataFolderName = GetRegistryValue(key, "CacheFolder");
                // CacheFolder takes priority; DataFolder is read only when CacheFolder is missing
                // or empty.
                if (false == String.IsNullOrEmpty(sDataFolderName))
                    mDataFolder = sDataFolderName;
                else
                {
                    sDataFolderName = GetRegistryValue(key, "DataFolder");
                    if (false == String.IsNullOrEmpty(sDataFolderName))
                        mDataFolder = sDataFolderName;
                    else
                        mLog.Info("data folder not specified: using default");
                }
                mLog.Message("Data folder: " + mDataFolder);

                // Installation folder
                String sInstallFolder = GetRegistryValue(key, "Folder");
                if (false == String.IsNullOrEmpty(sInstallFolder))
                    mInstallFolder = sInstallFolder.Trim();
                else
                    mLog.Error("could not get install folder information.");

                mLog.Message("Folder: " + mInstallFolder);

                // Architecture
                String sArchitecture = GetRegistryValue(key, "DownloadArch");
                if (false == String.IsNullOrEmpty(sArchitecture))
                    mArchitecture = sArchitecture;
                else
                    mLog.Info("using default URL for downloads");
                mLog.Message("Install architecture: " + mArchitecture);

                // Base URL
                String sDownloadUrl = GetRegistryValue(key, "DownloadUrl");
                if (false == String.IsNullOrEmpty(sDownloadUrl))
                {
                    // Appends a slash so file names can be concatenated directly, e.g. a value
                    // ending in "files" becomes "files/".
                    if ('/' != sDownloadUrl[sDownloadUrl.Length - 1])
                        sDownloadUrl += '/';
                    mDownloadBaseUrl = sDownloadUrl;
                }
                else
                    mLog.Info("using default base URL for downloads");
                mLog.Message("Base URL: " + mDownloadBaseUrl);

                // API URL
                String sAPIUrl = GetRegistryValue(key, "APIHOSTURL");
                if (false == String.IsNullOrEmpty(sAPIUrl))
                    mApiUrl = sAPIUrl;
                else
                    mLog.Info("using default API URL for registration");
                mLog.Message("API URL: " + mApiUrl);

                // Start Time
                String sStart = GetRegistryValue(key, "Start");
                if (false == String.IsNullOrEmpty(sStart))
                {
                    // Parse start time
                    try
                    {
                        // A parse failure is logged and mStartTime keeps its default of
                        // DateTime.MinValue rather than aborting the load.
                        mStartTime = DateTime.Parse(sStart);
                    }
                    catch(Exception)
                    {
                        mLog.Error("bad date format: " + sStart);
                    }
                }
                else
                    mLog.Info("using default current start time");
                mLog.Message("Start time: " + mStartTime.ToString());

                // Check interval
                String sInterval = GetRegistryValue(key, "Interval");
                if (false == String.IsNullOrEmpty(sInterval))
                {
                    try
                    {
                        // A value that does not parse is ignored without logging, leaving the
                        // 24-hour default.
                        mInterval = Double.Parse(sInterval);
                    }
                    catch (Exception)
                    {
                    }
                }
                mLog.Message("interval: " + mInterval);

                // A missing or short version string returns false here without throwing, so the
                // method still returns true with mIsValid false.
                if (true == GetVersionInfo(key))
                {
                    mLog.Message("version: " + mVersionMajor + "." + mVersionMinor + "." + mVersionBuild);
                    mIsValid = true;
                }
            }
            catch (NullReferenceException e)
            {
                mLog.Message("Null reg reference: " + e);
                // Discards any values already loaded, so a failed load never leaves a mix of
                // registry and default settings; Clear does not reset the logger's debug flag.
                Clear();
                return false;
            }
            catch (ArgumentNullException e)
            {
                mLog.Message("Argument reg null: " + e);
                Clear();
                return false;
            }
            catch (ObjectDisposedException e)
            {
                mLog.Message("Object reg disposed: " + e);
                Clear();
                return false;
            }
            catch (System.Security.SecurityException e)
            {
                mLog.Message("System reg security: " + e);
                Clear();
                return false;
            }
            catch (System.IO.IOException e)
            {
                mLog.Message("I/O reg: " + e);
                Clear();
                return false;
            }
            catch (UnauthorizedAccessException e)
            {
                mLog.Message("Unauthorized reg access: " + e);
                Clear();
                return false;
            }
            catch (System.FormatException e)
            {
                mLog.Message("format reg: " + e);
                Clear();
                return false;
            }
            catch (Exception e)
            {
                mLog.Message("reg unknown: " + e);
                Clear();
                return false;
            }
            finally
            {
                // Runs on success and on every handled failure; key is null when the subkey was
                // absent or opening it threw.
                if (null != key)
                    key.Close();
            }
            return true;
        }

        /// <summary>
        /// Stores midnight at the start of the next local day, e.g. a call at 15:30 stores 00:00 of
        /// the following date. The string uses the current culture's format, which DateTime.Parse
        /// in LoadRegistrySettings reads back under the same culture.
        /// </summary>
        public void SaveUpdateTime()
        {
            DateTime tomorrow = DateTime.Now.AddDays(1);
            DateTime nextStart = new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day);
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Gallerel\CloudBackup", "Start", nextStart.ToString(), RegistryValueKind.String);
        }

    }
}
