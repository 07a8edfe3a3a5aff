/*
 * Downloads one named file into the folder named by the TMP environment variable, with the base
 * URL and a fallback URL taken from RegistrySettings. The constructor reads the settings and
 * staging folder once. GetFile then joins a base, an optional architecture folder and the file
 * name, and tries that URL. If the download throws a WebException, it retries once against the
 * default URL. UpdateAgent and UpdaterService replace mLog with their own logger after
 * construction.
 */
using System;
using System.Net;
using System.IO;

namespace UpdateSvc
{
    public class Downloader
    {
        public Logger mLog;
        public String mAddress;
        public string mStagingFolder;
        public bool mIsValid;
        public RegistrySettings mSettings;

        public Downloader()
        {
            mLog = new Logger("JALRETOR Autoupdater", true);
            mIsValid = false;

            try
            {
                mSettings = new RegistrySettings();

                mLog.mDebug = mSettings.mDebug;

                mAddress = mSettings.mDownloadBaseUrl;

                mStagingFolder = Environment.GetEnvironmentVariable("TMP");
                // mIsValid becomes true only if every step above completed without throwing.
                mIsValid = true;
            }
            catch (System.ArgumentNullException e)
            {
                mLog.Exception("staging folder null: " + e);
            }
            catch (System.Security.SecurityException e)
            {
                mLog.Exception("staging security: " + e);
            }
            catch (System.Exception e)
            {
                mLog.Exception("unknown: " + e);
            }
        }

        public bool GetFile(String filename, String downloadUrl, string architecture, ref string fileOnDisk)
        {
            mLog.Message("getting file: " + filename + " architecture: " + architecture);

            try
            {
                // Adds a trailing slash to a non-empty architecture, so "x64" and "x64/" both give
                // "x64/". An empty architecture leaves the URL as base plus file name.
                if (!string.IsNullOrEmpty(architecture) && !architecture.Substring(architecture.Length - 1, 1).Equals("/"))
                {
                    architecture += "/";
                }

                // A null or empty downloadUrl falls back to the configured base. An empty base
                // makes the index below throw, and the general catch turns that into false.
                String urlBase = string.IsNullOrEmpty(downloadUrl) ? mAddress : downloadUrl;

                if ('/' != urlBase[urlBase.Length - 1])
                {
                    urlBase += "/";
                }

                mLog.Info("Download URL: " + urlBase);
                String urlToCall = urlBase + architecture + filename;

                String newPath = mStagingFolder + "\\" + filename;

                mLog.Message("downloading to: " + newPath + " from: " + urlToCall);

                using (WebClient webClient = new WebClient())
                {
                    try
                    {
                        webClient.DownloadFile(urlToCall, newPath);
                        mLog.Message("initial download successful: " + urlToCall);
                    }
                    catch (WebException)
                    {
                        mLog.Info("url failed: " + urlToCall);
                        using (WebClient webClient2 = new WebClient())
                        {
                            // The retry uses the default URL exactly as stored, followed directly
                            // by the architecture folder and file name. If this download fails,
                            // the WebException reaches the outer catch and the method returns
                            // false.
                            urlToCall = mSettings.mDefaultDownloadUrl +  architecture + filename;
                            webClient2.DownloadFile(urlToCall, newPath);
                            mLog.Message("secondary download successful: " + urlToCall);
                        }
                    }
                }

                // fileOnDisk is set only on this path. On any failure it keeps the caller's value
                // and the method returns false.
                fileOnDisk = newPath;
                mLog.Message("file downloaded: " + newPath);
                return File.Exists(fileOnDisk);
            }
            catch (System.Net.WebException we)
            {
                mLog.Exception("Web: " + we.ToString());
            }
            catch (System.NotSupportedException ue)
            {
                mLog.Exception("Web: " + ue.ToString());
            }
            catch (System.Exception e)
            {
                mLog.Exception("Web: " + e.ToString());
            }
            return false;
        }
    }
}
