/*
 * Writes messages to the Windows event log under the application name passed in. Before writing,
 * each mScrub key is replaced by its value, and the current stack trace is appended. Message
 * writes only when mDebug is set, while Info, Error and Exception always write. TmpLog is a
 * separate path that appends time-stamped lines to a single TMP-folder file shared by all
 * instances.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;

namespace UpdateSvc
{
    public class Logger
    {
        public bool mDebug;
        public String mApp;
        public Dictionary<String, String> mScrub;

        public static String mLogFile = "";
        /// <summary>
        /// This static object is shared by every Logger instance, so concurrent TmpLog calls append
        /// whole lines one at a time.
        /// </summary>
        public static int[] mLock = new int[] { };

        public Logger(String app, bool debug)
        {
            mApp = app;
            mDebug = debug;
            mScrub = new Dictionary<String, String>();
        }

        public void TmpLog(String message)
        {
            try
            {
                lock (mLock)
                {
                    if (0 == mLogFile.Length)
                    {
                        // The file name is fixed on the first TmpLog call of the process, from
                        // that moment's time to the second. Later calls append to it, and write
                        // errors are swallowed.
                        mLogFile = Environment.GetEnvironmentVariable("TMP") + "\\autoupdate" + String.Format("{0:yyyyMMddHHmmss}", DateTime.Now) + ".log";
                    }

                    var stamp = String.Format("{0:yyyy-MM-dd HH:mm:ss}: ", DateTime.Now);
                    File.AppendAllText(mLogFile, stamp + message + Environment.NewLine);
                }
            }
            catch (System.Exception)
            {
                // do nothing
            }
        }

        public void Trace(String message)
        {
            foreach (KeyValuePair<String, String> entry in mScrub)
            {
                message = message.Replace(entry.Key, entry.Value);
            }

            EventLog.WriteEntry(mApp, message + Environment.StackTrace);
        }

        public void Message(String message)
        {
            if (mDebug)
            {
                Trace(message);
            }
        }

        public void Error(String message)
        {
            Trace("Error: " + message);
        }

        public void Exception(String message)
        {
            Trace("Exception: " + message);
        }

        public void Info(String message)
        {
            Trace(message);
        }
    }
}
