/*
 * Tests UpdateAgent's upgrade poll end to end against a loopback HTTP server, plus a few of its
 * helpers. DownloadServer serves a scratch folder and records each requested path. The Installers
 * fixture is built once for the class; it compiles, signs and alters a small installer with mcs,
 * openssl, osslsigncode and cert-sync. Each poll test fills the server, seeds the agent key
 * through SeedSettings and calls PollForUpgrade. It then checks which paths were requested, what
 * landed in the TMP staging folder, the event log and the agent key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UpdateSvc;
using Xunit;
using static Tests.TestSupport;

namespace Tests
{
    /// <summary>
    /// A download server on 127.0.0.1 that serves a folder and records each path asked for.
    /// </summary>
    sealed class DownloadServer : IDisposable
    {
        readonly HttpListener mListener = new HttpListener();
        public readonly string Folder = NewFolder();
        public readonly List<string> Requests = new List<string>();
        public readonly string Url;

        public DownloadServer()
        {
            // Binding to port 0 lets the system pick a free port, which is read back and released
            // so HttpListener can take it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            mListener.Prefixes.Add(Url);
            mListener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    // Once Dispose closes the listener this call throws, which ends the loop and
                    // the background thread.
                    context = mListener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                // Maps a request such as "/win64/setup.exe" onto the same relative path under
                // Folder.
                string file = Path.Combine(Folder, context.Request.Url.AbsolutePath.TrimStart('/'));
                lock (Requests)
                {
                    // Every path is recorded, including those answered with 404, under a lock
                    // because this runs on the server thread.
                    Requests.Add(context.Request.Url.AbsolutePath);
                }
                if (File.Exists(file))
                {
                    byte[] data = File.ReadAllBytes(file);
                    context.Response.OutputStream.Write(data, 0, data.Length);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        }

        /// <summary>
        /// When text is given it is written and fromFile is ignored; otherwise fromFile is copied
        /// over any earlier copy. Subfolders such as "win64" are created first.
        /// </summary>
        public void Put(string name, string fromFile, string text = null)
        {
            string file = Path.Combine(Folder, name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            if (text != null)
                File.WriteAllText(file, text);
            else
                File.Copy(fromFile, file, true);
        }

        public void Dispose()
        {
            mListener.Close();
        }
    }

    /// <summary>
    /// A tiny managed installer that writes "installed" beside itself: unsigned, signed by a
    /// certificate that matches an entry of UpdateAgent's constructor, and signed but altered. Its
    /// test CA is trusted only in the config home that the README test command sets
    /// (XDG_CONFIG_HOME).
    /// </summary>
    public class Installers
    {
        public readonly string Unsigned;
        public readonly string Signed;
        public readonly string Altered;

        public Installers()
        {
            string dir = NewFolder();
            // The installer writes "installed" to its own path plus ".done"; the poll tests use
            // that marker as proof that it ran.
            File.WriteAllText(Path.Combine(dir, "installer.cs"),
                "class Installer { static void Main() { System.IO.File.WriteAllText(" +
                "System.Reflection.Assembly.GetEntryAssembly().Location + \".done\", \"installed\"); } }");
            Run(dir, "mcs", "-out:installer.exe installer.cs");
            // A self-signed CA issues a code-signing certificate with a fixed serial, and
            // osslsigncode signs a copy of the installer with it.
            Run(dir, "openssl", "req -x509 -newkey rsa:2048 -nodes -days 2 -keyout ca.key -out ca.crt " +
                "-subj \"/CN=DigiCert Trusted G4 Code Signing\" -addext basicConstraints=critical,CA:TRUE " +
                "-addext keyUsage=critical,keyCertSign");
            Run(dir, "openssl", "req -newkey rsa:2048 -nodes -keyout signer.key -out signer.csr -subj \"/O=Gallerel US, Inc./CN=Gallerel US, Inc.\"");
            File.WriteAllText(Path.Combine(dir, "signer.ext"), "extendedKeyUsage=codeSigning\nkeyUsage=digitalSignature\n");
            Run(dir, "openssl", "x509 -req -in signer.csr -CA ca.crt -CAkey ca.key -days 1 -extfile signer.ext " +
                "-set_serial 0x0C461B779772B112878C9A1B37F7B62F -out signer.crt");
            Run(dir, "osslsigncode", "sign -certs signer.crt -key signer.key -in installer.exe -out signed.exe");
            // Imports the CA into the user's trust store so the signed copy chains to a trusted
            // root.
            Run(dir, "cert-sync", "--user ca.crt");
            Unsigned = Path.Combine(dir, "installer.exe");
            Signed = Path.Combine(dir, "signed.exe");
            byte[] altered = File.ReadAllBytes(Signed);
            // Flips the low bit of one byte in a copy of the signed file, so the copy keeps its
            // signature but its bytes differ; the refusal test expects it to fail verification.
            altered[0x50] ^= 1;
            Altered = Path.Combine(dir, "altered.exe");
            File.WriteAllBytes(Altered, altered);
        }
    }

    public class UpdateSvcTests : IClassFixture<Installers>
    {
        readonly Installers mInstallers;
        /// <summary>
        /// The installer's marker and any staged download are looked up in the folder named by TMP.
        /// </summary>
        readonly string mStaging = Environment.GetEnvironmentVariable("TMP");

        public UpdateSvcTests(Installers installers)
        {
            mInstallers = installers;
        }

        static void SeedSettings(DownloadServer server, params string[] more)
        {
            // Pairs passed in more are written after these, so a repeated name wins: passing
            // "Product Version" with "" replaces 7.0.0 with an empty value.
            string[] settings = { "Product Version", "7.0.0", "DownloadUrl", server.Url, "CacheFolder", NewFolder(), "Folder", NewFolder() };
            SeedAgentRegistry(settings.Concat(more).ToArray());
        }

        [Fact]
        public void PollRunsANewerSignedInstaller()
        {
            using (DownloadServer server = new DownloadServer())
            {
                server.Put("version.txt", null, "7.1.5\n");
                // version.txt "7.1.5" leads to the build padded to six digits, 7.1.000005, in the
                // installer name the agent requests.
                server.Put("win64/driveclient-setup-7.1.000005.exe", mInstallers.Signed);
                SeedSettings(server);
                new UpdateAgent().PollForUpgrade();
                Assert.Equal(new[] { "/version.txt", "/win64/driveclient-setup-7.1.000005.exe" }, server.Requests);
            }
            string marker = Path.Combine(mStaging, "driveclient-setup-7.1.000005.exe.done");
            // The installer finishes after the poll returns, so this waits up to 300 × 100 ms, or
            // 30 seconds, for its marker.
            for (int i = 0; i < 300 && !File.Exists(marker); i++)
                Thread.Sleep(100);
            Assert.True(File.Exists(marker));
            // A successful run is expected to store tomorrow's date, in the current culture's
            // default format, as the agent's Start value.
            Assert.Equal(DateTime.Today.AddDays(1).ToString(), AgentValue("Start"));
        }

        [Theory]
        [InlineData(6, false)]
        [InlineData(7, true)]
        public void PollRefusesAnUnsignedOrAlteredInstaller(int build, bool altered)
        {
            int logged = EventLogMessages().Count;
            using (DownloadServer server = new DownloadServer())
            {
                server.Put("version.txt", null, "7.1." + build + "\n");
                // Build 6 serves the unsigned copy and build 7 the altered one, each under the
                // name the agent derives from version.txt.
                server.Put("win64/driveclient-setup-7.1.00000" + build + ".exe", altered ? mInstallers.Altered : mInstallers.Unsigned);
                SeedSettings(server);
                new UpdateAgent().PollForUpgrade();
                Assert.Equal(2, server.Requests.Count);
            }
            // Gives a wrongly launched installer time to write its marker before its absence is
            // asserted; the download itself is expected to stay in staging.
            Thread.Sleep(1500);
            Assert.True(File.Exists(Path.Combine(mStaging, "driveclient-setup-7.1.00000" + build + ".exe")));
            Assert.False(File.Exists(Path.Combine(mStaging, "driveclient-setup-7.1.00000" + build + ".exe.done")));
            Assert.Contains(EventLogMessages().Skip(logged), message => message.Contains("wrapper fails signature verification"));
        }

        [Theory]
        [InlineData("7.0.0")]
        [InlineData("7.1")]
        public void PollAsksForNoInstallerWhenVersionTxtIsTheSameOrMalformed(string served)
        {
            using (DownloadServer server = new DownloadServer())
            {
                // "7.0.0" equals the seeded Product Version, and "7.1" has only two parts; in both
                // cases the poll stops after reading version.txt.
                server.Put("version.txt", null, served + "\n");
                SeedSettings(server);
                new UpdateAgent().PollForUpgrade();
                Assert.Equal(new[] { "/version.txt" }, server.Requests);
            }
        }

        [Theory]
        [InlineData("AutoUpdateDisabled", "True")]
        [InlineData("Product Version", "")]
        public void PollDownloadsNothingWhenDisabledOrWithoutAVersion(string name, string value)
        {
            using (DownloadServer server = new DownloadServer())
            {
                server.Put("version.txt", null, "7.1.5\n");
                SeedSettings(server, name, value);
                new UpdateAgent().PollForUpgrade();
                // With updates disabled or no installed version, not even version.txt is fetched.
                Assert.Empty(server.Requests);
            }
        }

        [Fact]
        public void AgentIsBusyWhileItsLockFileIsHeld()
        {
            using (DownloadServer server = new DownloadServer())
            {
                // The server only supplies a URL for SeedSettings and is disposed at once.
                SeedSettings(server);
            }
            UpdateAgent agent = new UpdateAgent();
            string lockPath = Path.Combine(agent.mSettings.mDataFolder, "backup-running.lock");
            // While this handle holds the lock file with FileShare.None, AgentBusy must report
            // true; after it closes, false.
            using (File.Open(lockPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
            {
                Assert.True(agent.AgentBusy());
            }
            Assert.False(agent.AgentBusy());
            agent.mLockFile.Close();
        }

        [Theory]
        [InlineData("0c461b779772b112878c9a1b37f7b62f", "CN=DigiCert Trusted G4 Code Signing, O=DigiCert", "CN=\"Gallerel US, Inc.\"", true)]
        [InlineData("0C461B779772B112878C9A1B37F7B62E", "CN=DigiCert Trusted G4 Code Signing", "CN=\"Gallerel US, Inc.\"", false)]
        [InlineData("0C461B779772B112878C9A1B37F7B62F", "CN=Other CA", "CN=\"Gallerel US, Inc.\"", false)]
        [InlineData("0C461B779772B112878C9A1B37F7B62F", "CN=DigiCert Trusted G4 Code Signing", "CN=Other", false)]
        public void CertStringsMatchSerialAnyCaseAndContainedNames(string serial, string issuer, string company, bool expected)
        {
            // Each failing row changes one field: the last serial digit, the issuer or the
            // company. A lowercase serial still matches, and issuer and company only need to
            // contain the stored names.
            CertStrings entry = new CertStrings("0C461B779772B112878C9A1B37F7B62F", "DigiCert Trusted G4 Code Signing", "Gallerel US, Inc.");
            Assert.Equal(expected, entry.Matches(serial, issuer, company));
        }

        [Fact]
        public async Task RunCommandReadsOutputLongerThanAPipeHolds()
        {
            UpdateAgent agent = new UpdateAgent();
            string err = "", std = "";
            int code = -1;
            // 70000 bytes exceeds a 64 KiB Linux pipe buffer, so a command whose output is not
            // drained while it runs would stall.
            Task<bool> longOutput = Task.Run(() => agent.RunCommand("sh", "-c \"head -c 70000 /dev/zero\"", true, 20000, ref err, ref std, ref code));
            // Racing against a 30 second delay turns a hang into a failed assertion instead of a
            // stuck test run.
            Assert.Same(longOutput, await Task.WhenAny(longOutput, Task.Delay(30000)));
            Assert.True(await longOutput);
            Assert.Equal(70000, std.Length);
            Assert.Equal(0, code);
        }

        [Fact]
        public void InstallerErrorCodesAreExplained()
        {
            UpdateAgent agent = new UpdateAgent();
            Assert.Equal("Fatal error during installation.", agent.InterpretInstallerErrorCode(0x643));
            // Codes with no known meaning come back as "unknown error code: " followed by the
            // decimal number.
            Assert.Equal("unknown error code: 7", agent.InterpretInstallerErrorCode(7));
        }
    }
}
