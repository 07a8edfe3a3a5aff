/*
 * Decides whether the published client build differs from the installed one, downloads its
 * installer, checks that the installer carries an accepted Authenticode signature, and launches
 * it. PollForUpgrade drives one pass: ShouldCheck gates on settings, and ReadyForUpgrade fetches
 * version.txt and stores the published version in mNewVersion. AgentBusy then waits for an
 * exclusive lock file and leaves it open in mLockFile, and SelfUpdate downloads, verifies and
 * starts the setup file. VerifySignature matches the signer certificate against mCertStrings, and
 * SignatureMatchesFile then recomputes the file hash against the signed digest.
 */
using System;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace UpdateSvc
{
    /// <summary>
    /// Identifies one accepted code-signing certificate by its serial number and by fragments that
    /// must appear in its issuer and subject names.
    /// </summary>
    public struct CertStrings
    {
        public string Serial;
        public string Issuer;
        public string Company;
        /// <summary>
        /// Only the serial is lowercased, so list entries may use either case. Issuer and company
        /// keep their case and are matched case-sensitively.
        /// </summary>
        public CertStrings(string serial, string issuer, string company) : this()
        {
            Serial = serial.ToLower();
            Issuer = issuer;
            Company = company;
        }

        /// <summary>
        /// All three tests must pass. The serial must equal this one ignoring case, while issuer
        /// and company only need to contain the stored fragment somewhere in the certificate's full
        /// distinguished name.
        /// </summary>
        public bool Matches(string serial, string issuer, string company)
        {
            var lowerSerial = serial.ToLower();
            var match = this.Serial.Equals(lowerSerial);
            if (!match)
                return false;
            match = issuer.Contains(this.Issuer);
            if (!match)
                return false;
            match = company.Contains(this.Company);
            if (!match)
                return false;
            return true;
        }
    }

    public class UpdateAgent
    {
        public RegistrySettings mSettings;
        public Downloader mDownloader;
        public Logger mLog;
        /// <summary>
        /// Published version as {major, minor, build}. It stays empty until ReadyForUpgrade sees a
        /// difference, and SelfUpdate reads it to build the setup file name.
        /// </summary>
        public int[] mNewVersion;
        public List<CertStrings> mCertStrings;
        /// <summary>
        /// Busy-lock handle opened by AgentBusy. It stays open through SelfUpdate and is closed in
        /// PollForUpgrade's finally block.
        /// </summary>
        public FileStream mLockFile;


        /// <summary>
        /// Each agent builds its own settings and downloader and then hands them its logger, so the
        /// debug flag read here governs messages from all three.
        /// </summary>
        public UpdateAgent()
        {
            mNewVersion = new int[] { };
            mLog = new Logger("JALRETOR Autoupdater", true);
            mSettings = new RegistrySettings();
            mDownloader = new Downloader();

            mLog.mDebug = mSettings.mDebug;

            mDownloader.mLog = mLog;
            mSettings.mLog = mLog;
            // Update this to the new version's serial, issuer, and company
            mCertStrings = new List<CertStrings>();
            // VerifySignature judges a file only by the first entry that matches its certificate.
            mCertStrings.Add(new CertStrings("0c5714ef14e461fad8449b01a03e559c", "DigiCert Assured ID Code Signing CA-1", "Gallerel Hosting, Inc."));
            mCertStrings.Add(new CertStrings("38b96f070d9e21e55a5426792e1c83a", "DigiCert Assured ID CA-1", "DigiCert Timestamp Responder"));
            mCertStrings.Add(new CertStrings("7c27be49306e693829725dfca61fa283", "thawte SHA256 Code Signing CA", "Gallerel US, Inc."));
            mCertStrings.Add(new CertStrings("4c2ada8de11904c66c04e913b9d116e8", "Symantec Class 3 SHA256 Code Signing CA", "Gallerel US, Inc."));
            mCertStrings.Add(new CertStrings("319FF103C4209D63E04C60D1B2960427", "Symantec Class 3 SHA256 Code Signing CA", "Gallerel US, Inc."));
            mCertStrings.Add(new CertStrings("009A08C0A42FD7BB0143B01821CFA6D713", "Sectigo RSA Code Signing CA", "Gallerel US, Inc."));
            mCertStrings.Add(new CertStrings("0C461B779772B112878C9A1B37F7B62F", "DigiCert Trusted G4 Code Signing", "Gallerel US, Inc."));
            mCertStrings.Add(new CertStrings("093463EA4652EDB4B3A8E3059F0490D0", "DigiCert Trusted G4 Code Signing RSA4096 SHA384 2021 CA1", "Gallerel Technology, Inc."));
        }

        /// <summary>
        /// The steps run in this order, and a failing gate ends the pass quietly. Exceptions are
        /// logged here rather than thrown, so they do not escape to the timer.
        /// </summary>
        public void PollForUpgrade()
        {
            mLockFile = null;
            try
            {
                if (!ShouldCheck())
                    return;

                if (!ReadyForUpgrade())
                    return;

                // Waits for the lock in 100 ms steps. count is 0 on the first pass and then every
                // 3000 steps, so the waiting message appears at once and then about every 300
                // seconds.
                var sleepms = 100;
                var count = 0U;

                while (AgentBusy())
                {
                    if (count % 3000 == 0)
                    {
                        mLog.Info("Unable to obtain busy lock for agent: Waiting for lock to clear.");
                        if (count > int.MaxValue)
                            count = 0;
                    }
                    System.Threading.Thread.Sleep(sleepms);
                    ++count;
                }

                // Runs with the lock still held. The lock is released only in the finally block
                // below, after the installer has been started.
                SelfUpdate();
            }
            catch (System.Exception e)
            {
                mLog.Exception("exception polling for upgrade: " + e.ToString());
            }
            finally
            {
                // mLockFile is null when an earlier step returned or threw before the lock was
                // taken.
                if (null != mLockFile)
                {
                    mLockFile.Close();
                }
            }
        }

        // Fail closed - I.E. treat inability to determine agent status as agent BUSY. It doesn't have
        // to be perfect - just don't clobber an active backup or restore operation.
        public bool AgentBusy()
        {
            // OpenOrCreate means a missing lock file is created and counts as free. An
            // IOException, which includes a sharing violation, reports busy. Any other failure,
            // such as denied access, is logged and rethrown, so PollForUpgrade abandons the pass.
            var lockPath = mSettings.mDataFolder + @"\backup-running.lock";
            try
            {
                mLockFile = File.Open(lockPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                return true;
            }
            catch (System.Exception e)
            {
                mLog.Exception("exception opening busy lock for agent (" + lockPath + ")");
                throw e;
            }
            // If file is locked, agent will fail to open it. If we open it no one else has locked it. Note we
            // do NOT close/unlock it here: we return to caller with the file locked. This prevents agent from running
            // a backup/restore (though it may not have started those operations yet).
            return false;
        }

        // Check if agent is disabled via registry
        public bool ShouldCheck()
        {
            // Invalid settings also stop the pass. A start time later than now is only logged and
            // does not skip the check.
            if (!mSettings.mIsValid)
            {
                mLog.Error("invalid settings object");
                return false;
            }

            if (mSettings.mDisabled)
            {
                mLog.Info("WARNING! Updater service has been disabled via registry settings. Not checking for upgrade at this time.");
                return false;
            }

            DateTime timebefore = DateTime.Now;
            if (mSettings.mStartTime > timebefore)
            {
                mLog.Message("NOT SKIPPING UPDATE BUT: " + timebefore + " is earlier than " + mSettings.mStartTime);
            }

            return true;
        }

        public int[] GetInstalledVersionArray()
        {
            // Installed version from settings, in the same {major, minor, build} order that
            // GetLatestVersionArray returns.
            var version = new int[3];
            version[0] = mSettings.mVersionMajor;
            version[1] = mSettings.mVersionMinor;
            version[2] = mSettings.mVersionBuild;

            mLog.Message("version info major: " + version[0] + " minor: " + version[1] + " build: " + version[2]);

            return version;
        }

        /// <summary>
        /// Parses only the first line as three dot-separated integers, so "4.2.1507" gives {4, 2,
        /// 1507}. An empty file, or a line with other than three parts, returns an empty array. A
        /// non-numeric or oversized part throws FormatException or OverflowException, which
        /// ReadyForUpgrade catches.
        /// </summary>
        public int[] GetLatestVersionArray(string filename)
        {
            int[] emptyArray = { };
            var lines = File.ReadAllLines(filename);

            if (lines.Length < 1)
            {
                mLog.Error("version file length");
                return emptyArray;
            }

            var numbers = lines[0].Split(new char[] { '.' });

            if (3 != numbers.Length)
            {
                mLog.Error(lines[0] + " is not in the right format");
                return emptyArray;
            }

            var vers = new int[3];
            vers[0] = Convert.ToInt32(numbers[0]);
            vers[1] = Convert.ToInt32(numbers[1]);
            vers[2] = Convert.ToInt32(numbers[2]);

            mLog.Message("version info major: " + numbers[0] + " minor: " + numbers[1] + " build: " + numbers[2] + " file name: " + filename);

            return vers;
        }

        public bool ReadyForUpgrade()
        {
            try
            {
                var name = "version.txt";
                var filename = "";
                // version.txt is fetched from the base URL with no architecture folder, unlike the
                // installer in SelfUpdate.
                if (!mDownloader.GetFile(name, null, "", ref filename))
                {
                    mLog.Error("could not get: " + name);
                    return false;
                }

                var latest = GetLatestVersionArray(filename);
                if (0 == latest.Length)
                {
                    mLog.Error("getting version info from: " + filename);
                    return false;
                }

                var installed = GetInstalledVersionArray();

                // The check time is saved once a version was read, whether or not an upgrade
                // follows.
                mSettings.SaveUpdateTime();

                // Any difference counts, so a lower published version also triggers an install.
                // For example, installed {4, 2, 1600} and published {4, 2, 1507} returns true.
                if (latest[0] != installed[0] || latest[1] != installed[1] || latest[2] != installed[2])
                {
                    mNewVersion = latest;
                    return true;
                }
            }
            catch (System.ArgumentNullException e)
            {
                mLog.Exception("version null argument: " + e);
            }
            catch (System.IO.PathTooLongException e)
            {
                mLog.Exception("version path: " + e);
            }
            catch (System.IO.DirectoryNotFoundException e)
            {
                mLog.Exception("version directory: " + e);
            }
            catch (System.IO.IOException e)
            {
                mLog.Exception("version I/O: " + e);
            }
            catch (System.UnauthorizedAccessException e)
            {
                mLog.Exception("version unauthorized: " + e);
            }
            catch (System.NotSupportedException e)
            {
                mLog.Exception("version not supported: " + e);
            }
            catch (System.Security.SecurityException e)
            {
                mLog.Exception("version security: " + e);
            }
            catch (System.FormatException e)
            {
                mLog.Exception("version format: " + e);
            }
            catch (System.OverflowException e)
            {
                mLog.Exception("version overflow: " + e);
            }
            catch (System.Exception e)
            {
                mLog.Exception("version general: " + e);
            }

            // Reached when the versions match or an exception was logged above.
            return false;
        }


        // Redirect output from external process....
        public bool RunCommand(string command, string args, bool isconsole, int waitTime, ref string errstr, ref string stdstr, ref int returnCode)
        {
            // Starts command and, when isconsole is set, captures its standard error and output.
            // With a waitTime of zero or less it returns true right after the start, without
            // reading output or setting returnCode. Otherwise it waits up to waitTime
            // milliseconds: on timeout it kills the process and returns false, and on exit it
            // stores the exit code and the captured text. Null args or a failed start also return
            // false.
            mLog.Message("starting: " + command);
            mLog.Message("args: " + args);

            Process myProcess = null;
            try
            {
                // Cleared first, so after a failure the caller sees empty text rather than values
                // from an earlier run.
                errstr = stdstr = "";

                myProcess = new Process();
                myProcess.StartInfo.FileName = command;

                if (args.Length > 0)
                {
                    myProcess.StartInfo.Arguments = args;
                }

                myProcess.StartInfo.UseShellExecute = false;
                myProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                myProcess.StartInfo.CreateNoWindow = true;

                if (isconsole)
                {
                    myProcess.StartInfo.RedirectStandardError = isconsole;
                    myProcess.StartInfo.RedirectStandardInput = isconsole;
                    myProcess.StartInfo.RedirectStandardOutput = isconsole;
                }

                if (!myProcess.Start())
                {
                    mLog.Error("could not start: " + command + " " + args);
                    return false;
                }

                // Both pipes are read while the command runs, so that one it fills cannot block it.
                var errRead = isconsole ? myProcess.StandardError.ReadToEndAsync() : null;
                var outRead = isconsole ? myProcess.StandardOutput.ReadToEndAsync() : null;

                if (waitTime > 0)
                {
                    if (myProcess.WaitForExit(waitTime))
                    {
                        returnCode = myProcess.ExitCode;
                    }
                    else
                    {
                        mLog.Error("timed out --> took longer than " + waitTime.ToString() + " milliseconds: " + command + " " + args);
                        myProcess.Kill();
                        return false;
                    }
                }
                else
                {
                    mLog.Message("not waiting for " + command);
                    return true;
                }

                if (isconsole)
                {
                    // The reads were started before the wait, so Result here collects text that
                    // was already being drained.
                    errstr = errRead.Result;
                    mLog.Message("STANDARD ERROR TEXT: " + errstr);
                    stdstr = outRead.Result;
                    mLog.Message("STANDARD OUTPUT TEXT: " + stdstr);
                }
            }
            catch (System.Exception e)
            {
                mLog.Exception("RunCommand: " + e);
                mLog.Error("could not start: " + command + " " + args);
                return false;
            }
            finally
            {
                // Disposing releases only this handle. A process left running by the no-wait
                // return keeps running.
                if (null != myProcess)
                    myProcess.Dispose();
            }

            mLog.Message("done with: " + command);
            return true;
        }

        /// <summary>
        /// Accepts a file only if all of these hold: its Authenticode signer certificate is within
        /// its validity window, it matches an entry in mCertStrings, its chain passes Verify, and
        /// SignatureMatchesFile confirms that the signature covers these bytes. An unsigned or
        /// unreadable file raises a SystemException, which is logged and yields false, as do such
        /// exceptions from SignatureMatchesFile.
        /// </summary>
        public bool VerifySignature(string fileName)
        {
            try
            {
                mLog.Info("File name: " + fileName);
                X509Certificate x509cert = X509Certificate.CreateFromSignedFile(fileName);
                X509Certificate2 x509cert2 = new X509Certificate2(x509cert);
                mLog.Info("Not before: " + x509cert2.NotBefore.ToString() + " Not after: " + x509cert2.NotAfter.ToString());
                mLog.Info("Serial: " + x509cert2.SerialNumber +
                      " Issuer: " + x509cert2.Issuer +
                      " Company: " + x509cert2.Subject);

                // NotAfter and NotBefore are in local time, so the window is checked against the
                // machine's clock.
                if (DateTime.Now > x509cert2.NotAfter)
                {
                    mLog.Error("cert has expired: " + x509cert2.NotAfter.ToString());
                    mLog.Error("You forgot to update the code signing cert, didn't you?");
                    mLog.Error("See instructions at: https://one.gallerel.com/display/atlanta/Windows+Code+Signing");
                    return false;
                }

                if (DateTime.Now < x509cert2.NotBefore)
                {
                    mLog.Error("cert not yet active: " + x509cert2.NotBefore.ToString());
                    return false;
                }

                string serial = x509cert2.SerialNumber;
                string issuer = x509cert2.Issuer;
                string company = x509cert2.Subject;

                // The first entry whose serial, issuer and subject all match decides the result.
                // Later entries are not tried, even if that one fails.
                foreach (var certString in mCertStrings)
                {
                    if (certString.Matches(serial, issuer, company))
                        return x509cert2.Verify() && SignatureMatchesFile(fileName, x509cert2);
                }

                mLog.Error("creds not found >> serial: " + serial + " issuer: " + issuer + " company: " + company);
                mLog.Error("You forgot to update the cert code, didn't you? Look in the constructor.");
                mLog.Error("See instructions at: https://one.gallerel.com/display/atlanta/Windows+Code+Signing");
            }
            catch (SystemException sysE)
            {
                mLog.Exception("could not extract cert from file: " + fileName + " (" + sysE + ")");
            }
            return false;
        }

        // The certificate alone does not vouch for the file: its signature must hold, be made by
        // that certificate, and sign the Authenticode hash of this file's own bytes, which are all
        // but the checksum, the certificate table entry and the certificate table itself.
        public bool SignatureMatchesFile(string fileName, X509Certificate2 certificate)
        {
            // Offsets follow the PE layout. The value at 0x3C locates the PE signature, and adding
            // 24 skips it and the 20-byte COFF header to reach the optional header. The checksum
            // lies 64 bytes into that header. The certificate table entry lies 144 bytes in for
            // PE32+ (magic 0x20B), or 128 for PE32. For example, 0x80 at 0x3C puts the optional
            // header at 0x98, the checksum at 0xD8 and a PE32+ entry at 0x128.
            var file = File.ReadAllBytes(fileName);
            var optionalHeader = BitConverter.ToInt32(file, 0x3C) + 24;
            var checksum = optionalHeader + 64;
            var certEntry = optionalHeader + (0x20B == BitConverter.ToUInt16(file, optionalHeader) ? 144 : 128);
            // The entry holds the table's file offset and then its size, so certTableEnd is the
            // first byte after the table.
            var certTable = BitConverter.ToInt32(file, certEntry);
            var certTableEnd = certTable + BitConverter.ToInt32(file, certEntry + 4);

            var signature = new SignedCms();
            // The table starts with an 8-byte header whose first 4 bytes give the length including
            // that header, and the rest is the PKCS#7 signature. CheckSignature(true) checks only
            // the signature itself, leaving the chain to VerifySignature, and throws if the
            // signature fails.
            signature.Decode(file.Skip(certTable + 8).Take(BitConverter.ToInt32(file, certTable) - 8).ToArray());
            signature.CheckSignature(true);
            // Only the first signer is checked, and its thumbprint must equal that of the
            // certificate VerifySignature already accepted.
            var signer = signature.SignerInfos[0];
            if (signer.Certificate.Thumbprint != certificate.Thumbprint)
                return false;

            // Uses the signer's own digest algorithm. The four blocks hash, in file order,
            // everything except the 4-byte checksum, the 8-byte table entry and the table itself.
            var hash = HashAlgorithm.Create(signer.DigestAlgorithm.FriendlyName);
            hash.TransformBlock(file, 0, checksum, null, 0);
            hash.TransformBlock(file, checksum + 4, certEntry - checksum - 4, null, 0);
            hash.TransformBlock(file, certEntry + 8, certTable - certEntry - 8, null, 0);
            hash.TransformFinalBlock(file, certTableEnd, file.Length - certTableEnd);
            // The signed content ends with the digest that the signer computed over the file.
            var content = signature.ContentInfo.Content;
            return content.Skip(content.Length - hash.Hash.Length).SequenceEqual(hash.Hash);
        }

        /// <summary>
        /// Needs mNewVersion filled by ReadyForUpgrade; if it is empty, the indexing throws and the
        /// error is only logged. The installer is fetched from the architecture folder named in
        /// settings. It is verified and started without waiting, and its exit code is not read.
        /// </summary>
        public void SelfUpdate()
        {
            try
            {
                mLog.Info("INSTALLING Driveclient");
                // Minor is printed as is and build is padded to six digits, so {4, 2, 1507}
                // becomes "4.2.001507".
                var version = mNewVersion[0].ToString() + "." + mNewVersion[1].ToString("0") + "." + mNewVersion[2].ToString("000000");

                var localName = "driveclient-setup-" + version + ".exe";
                // Only logged. The path that is verified and run is the onDisk value returned by
                // GetFile.
                var stagedName = mDownloader.mStagingFolder + "\\" + localName;
                var installArchitecture = mSettings.mArchitecture;

                mLog.Message("staged name: " + stagedName);

                var onDisk = "";
                if (!mDownloader.GetFile(localName, null, installArchitecture, ref onDisk))
                {
                    mLog.Error("Install failed; could not download: " + localName);
                    return;
                }

                // Hold the installer open without write or delete sharing so the file that is
                // verified is the same file that is started.
                using (FileStream installerHold = new FileStream(onDisk, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    if (!VerifySignature(onDisk))
                    {
                        mLog.Error("wrapper fails signature verification" + onDisk);
                        return;
                    }

                    mLog.Message("running wrapper: " + onDisk);

                    ProcessStartInfo installProcessInfo = new ProcessStartInfo();
                    installProcessInfo.CreateNoWindow = true;
                    // Output is not redirected: nothing reads it, and a full pipe would block the
                    // installer.
                    installProcessInfo.RedirectStandardError = false;
                    installProcessInfo.RedirectStandardInput = true;
                    installProcessInfo.RedirectStandardOutput = false;
                    installProcessInfo.UseShellExecute = false;
                    installProcessInfo.ErrorDialog = false;
                    installProcessInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    installProcessInfo.FileName = onDisk;
                    installProcessInfo.Arguments = "";

                    mLog.Message("installing with these arguments: " + installProcessInfo.Arguments);

                    Process installProcess = new Process();
                    installProcess.StartInfo = installProcessInfo;
                    // A failed start is only logged, and the method ends once the hold on the file
                    // is released.
                    if (installProcess.Start())
                    {
                        mLog.Info("install started: " + installProcessInfo.FileName);
                    }
                    else
                    {
                        mLog.Error("install failed to start: " + installProcessInfo.FileName);
                    }
                    // Releases this handle and the input pipe; the installer runs on.
                    installProcess.Dispose();
                }
            }
            catch (System.Exception e)
            {
                mLog.Exception("install general: " + e);
            }
        }

        /// <summary>
        /// Maps a Windows Installer exit code to a message. For example, 1603 (0x643) gives the
        /// fatal-error text and 3010 (0xBC2) the restart notice. A code not in the table yields
        /// "unknown error code: " followed by the code in decimal. The table is rebuilt on every
        /// call.
        /// </summary>
        public string InterpretInstallerErrorCode(int code)
        {
            var lookup = new Dictionary<int, string>();
            lookup[0] = "SUCCESS!";
            lookup[0x641] = "The Windows Installer service could not be accessed. Contact your support personnel to verify that the Windows Installer service is properly registered.";
            lookup[0x642] = "User cancel installation.";
            lookup[0x643] = "Fatal error during installation.";
            lookup[0x644] = "Installation suspended, incomplete.";
            lookup[0x645] = "This action is only valid for products that are currently installed.";
            lookup[0x646] = "Feature ID not registered.";
            lookup[0x647] = "Component ID not registered.";
            lookup[0x648] = "Unknown property.";
            lookup[0x649] = "Handle is in an invalid state.";
            lookup[0x64a] = "The configuration data for this product is corrupt. Contact your support personnel.";
            lookup[0x64b] = "Component qualifier not present.";
            lookup[0x64c] = "The installation source for this product is not available. Verify that the source exists and that you can access it.";
            lookup[0x64d] = "This installation package cannot be installed by the Windows Installer service. You must install a Windows service pack that contains a newer version of the Windows Installer service.";
            lookup[0x64e] = "Product is un-installed.";
            lookup[0x64f] = "SQL query syntax invalid or unsupported.";
            lookup[0x650] = "Record field does not exist.";
            lookup[0x652] = "Another installation is already in progress. Complete that installation before proceeding with this install.";
            lookup[0x653] = "This installation package could not be opened. Verify that the package exists and that you can access it, or contact the application vendor to verify that this is a valid Windows Installer package.";
            lookup[0x654] = "This installation package could not be opened. Contact the application vendor to verify that this is a valid Windows Installer package.";
            lookup[0x655] = "There was an error starting the Windows Installer service user interface. Contact your support personnel.";
            lookup[0x656] = "Error opening installation log file. Verify that the specified log file location exists and is writable.";
            lookup[0x657] = "This language of this installation package is not supported by your system.";
            lookup[0x659] = "This installation is forbidden by system policy. Contact your system administrator.";
            lookup[0x65a] = "Function could not be executed.";
            lookup[0x65b] = "Function failed during execution.";
            lookup[0x65c] = "Invalid or unknown table specified.";
            lookup[0x65d] = "Data supplied is of wrong type.";
            lookup[0x65e] = "Data of this type is not supported.";
            lookup[0x65f] = "The Windows Installer service failed to start. Contact your support personnel.";
            lookup[0x660] = "The temp folder is either full or inaccessible. Verify that the temp folder exists and that you can write to it.";
            lookup[0x661] = "This installation package is not supported on this platform. Contact your application vendor.";
            lookup[0x662] = "Component not used on this machine.";
            lookup[0x658] = "Error applying transforms. Verify that the specified transform paths are valid.";
            lookup[0x663] = "This patch package could not be opened. Verify that the patch package exists and that you can access it, or contact the application vendor to verify that this is a valid Windows Installer patch package.";
            lookup[0x664] = "This patch package could not be opened. Contact the application vendor to verify that this is a valid Windows Installer patch package.";
            lookup[0x665] = "This patch package cannot be processed by the Windows Installer service. You must install a Windows service pack that contains a newer version of the Windows Installer service.";
            lookup[0x666] = "Another version of this product is already installed. Installation of this version cannot continue. To configure or remove the existing version of this product, use Add/Remove Programs on the Control Panel.";
            lookup[0x667] = "Invalid command line argument. Consult the Windows Installer SDK for detailed command line help.";
            lookup[0xBC2] = "A restart is required to complete the install. This does not include installs where the ForceReboot action is run. Note that this error will not be available until future version of the installer.";

            return lookup.ContainsKey(code) ? lookup[code] : "unknown error code: " + code;
        }


    }
}
