/*
 * Drives the configuration window end to end through a subclass that presses hot keys and finds
 * controls by name, and also calls ConfigActions helpers directly. Every window test first seeds
 * the agent registry with the TestSupport helpers, and most check the registry afterwards through
 * AgentValue. The move tests start the agent with StartDriveclient and then check it is running
 * after the move. One test puts a script named sc.exe first on PATH so that stopping fails. Keys
 * that open a modal dialog are paired with a timer that reads and closes the dialog, so that the
 * key press can return.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using AgentConfig;
using Xunit;
using static Tests.TestSupport;

namespace Tests
{
    public class AgentConfigTests
    {
        /// <summary>
        /// A rolling file appender with a 100MB size limit, 5 backups and root level INFO. The
        /// General tab test expects these to load as 100, 5 and INFO. The File path sits under a
        /// log folder, which the cache move test expects to be rewritten to point at the target.
        /// </summary>
        const string Log4cxx =
            "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\n" +
            "<!DOCTYPE log4j:configuration SYSTEM \"log4j.dtd\">\n" +
            "<log4j:configuration xmlns:log4j=\"http://jakarta.apache.org/log4j/\">\n" +
            "  <appender name=\"RollingFileAppender\" class=\"org.apache.log4j.RollingFileAppender\">\n" +
            "    <param name=\"File\" value=\"C:\\ProgramData\\Driveclient\\log\\driveclient.log\" />\n" +
            "    <param name=\"MaxFileSize\" value=\"100MB\" />\n" +
            "    <param name=\"MaxBackupIndex\" value=\"5\" />\n" +
            "  </appender>\n" +
            "  <root>\n" +
            "    <level value=\"INFO\" />\n" +
            "  </root>\n" +
            "</log4j:configuration>\n";

        /// <summary>
        /// A database file nested several folders down. Its content "database" is what the move
        /// tests check after copying.
        /// </summary>
        const string DbFile = "RaldelioCloudFS1/z_DO_NOT_DELETE_CloudBackup1/backup/agent.db";

        /// <summary>
        /// The main window as the tool runs it, with its hot keys and controls reachable.
        /// </summary>
        class Window : FormMain
        {
            public bool Press(Keys keys)
            {
                // An empty message is enough, because FormMain only passes msg on to the base
                // class for keys it does not handle.
                Message msg = new Message();
                return ProcessCmdKey(ref msg, keys);
            }

            public T Get<T>(string name) where T : Control
            {
                // Find searches nested controls on every tab page. Single fails when a name is
                // missing or used twice, so each name must be unique.
                return (T)Controls.Find(name, true).Single();
            }
        }

        /// <summary>
        /// Each file gets distinct content, so the move tests can tell which file landed where.
        /// </summary>
        static string MakeCache()
        {
            string cache = NewFolder();
            File.WriteAllText(Path.Combine(cache, "log4cxx.xml"), Log4cxx);
            File.WriteAllText(Path.Combine(cache, "bootstrap.json"), "{}");
            Directory.CreateDirectory(Path.Combine(cache, "log"));
            File.WriteAllText(Path.Combine(cache, "log/driveclient.log"), "now");
            File.WriteAllText(Path.Combine(cache, "log/driveclient.log.1"), "before");
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(cache, DbFile)));
            File.WriteAllText(Path.Combine(cache, DbFile), "database");
            return cache;
        }

        static bool AgentRunning()
        {
            // The same service query RunMove uses, with output discarded.
            return ConfigActions.RunAndVerify("sc.exe", "query driveclient", "4  RUNNING", line => { });
        }

        /// <summary>
        /// Presses a key that opens a modal dialog, reads the dialog once it shows and closes it.
        /// </summary>
        static string PressForDialog(Window window, Keys keys, Func<Form, string> read)
        {
            string shown = null;
            // A Windows Forms timer ticks on the UI thread, and it keeps ticking inside the modal
            // loop of the message box. Without it, Press would never return.
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    // Any visible form other than the window counts as the dialog.
                    Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form != window && form.Visible);
                    if (dialog != null)
                    {
                        // Stopped before reading so that a later tick cannot handle the same
                        // dialog twice.
                        timer.Stop();
                        shown = read(dialog);
                        dialog.Close();
                    }
                };
                timer.Start();
                Assert.True(window.Press(keys));
            }
            // Stays null if the key opened no dialog, which makes the caller's equality check
            // fail.
            return shown;
        }

        [Theory]
        [InlineData(0, "Hot Keys", "Ctrl-S saves the configuration settings.")]
        [InlineData(1, "Cache Target Location", "Ctrl-M moves the cache resources")]
        [InlineData(2, "Default Database Location", "Ctrl-M moves the database resources")]
        public void HelpKeyShowsTheVisibleTabsHelpAndCtrlXExits(int tab, string caption, string hotKey)
        {
            SeedAgentRegistry();
            using (Window window = new Window())
            {
                // Shown so that focus can be checked after the help closes.
                window.Show();
                window.Get<TabControl>("TabControlMain").SelectedIndex = tab;
                Assert.True(window.Press(Keys.F1));
                FormHelp help = Application.OpenForms.OfType<FormHelp>().Single();
                string shown = help.Controls["RichTextBoxDetail"].Text;
                Assert.Contains(caption, shown);
                Assert.Contains(hotKey, shown);
                // Closes the help as a user does, by its own Escape key.
                object[] escape = { new Message(), Keys.Escape };
                // FormHelp's ProcessCmdKey is protected, so reflection invokes it with Escape, the
                // key a user would press.
                Assert.True((bool)typeof(FormHelp).GetMethod("ProcessCmdKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(help, escape));
                Assert.True(help.IsDisposed);
                // Focus returns through the Disposed handler that ShowHelp attaches.
                Assert.True(window.ContainsFocus);
                Assert.True(window.Press(Keys.Control | Keys.X));
                // Closing a form shown without a dialog loop disposes it, so Ctrl-X is proven to
                // end the window.
                Assert.True(window.IsDisposed);
            }
        }

        [Fact]
        public void SaveWithoutALogConfigShowsAMessageAndKeepsTheSwitches()
        {
            // An empty folder as the cache means there is no log configuration file, so the log
            // settings save fails and SaveSettings shows its message.
            SeedAgentRegistry("CacheFolder", NewFolder());
            using (Window window = new Window())
            {
                window.Show();
                window.Get<CheckBox>("CheckBoxVssDisable").Checked = true;
                // The message box caption is the window's title, because SaveSettings passes Text
                // as its caption.
                Assert.Equal(window.Text, PressForDialog(window, Keys.Control | Keys.S, message => message.Text));
            }
            // The switch was still saved, and it is stored as "true".
            Assert.Equal("true", AgentValue("VssDisabled"));
        }

        [Fact]
        public void GeneralTabLoadsAndSavesTheSettings()
        {
            string cache = MakeCache();
            // "True" and "1" both load as checked, and an absent Debug entry loads as unchecked.
            SeedAgentRegistry("CacheFolder", cache, "VssDisabled", "True", "AutoUpdateDisabled", "1");
            using (Window window = new Window())
            {
                Assert.True(window.Get<CheckBox>("CheckBoxVssDisable").Checked);
                Assert.True(window.Get<CheckBox>("CheckBoxAutoUpdateDisable").Checked);
                Assert.False(window.Get<CheckBox>("CheckBoxAutoUpdateDebug").Checked);
                Assert.Equal(100m, window.Get<NumericUpDown>("NumericMaxLogSize").Value);
                Assert.Equal(5m, window.Get<NumericUpDown>("NumericMaxRolloverLogs").Value);
                Assert.Equal("INFO", window.Get<ComboBox>("ComboBoxLogLevel").Text);

                window.Get<CheckBox>("CheckBoxVssDisable").Checked = false;
                window.Get<CheckBox>("CheckBoxAutoUpdateDebug").Checked = true;
                window.Get<NumericUpDown>("NumericMaxLogSize").Value = 250;
                window.Get<NumericUpDown>("NumericMaxRolloverLogs").Value = 12;
                window.Get<ComboBox>("ComboBoxLogLevel").Text = "DEBUG";
                Assert.True(window.Press(Keys.Control | Keys.S));
            }
            Assert.Equal("false", AgentValue("VssDisabled"));
            // The "1" seeded for AutoUpdateDisabled comes back as "true" after saving.
            Assert.Equal("true", AgentValue("AutoUpdateDisabled"));
            Assert.Equal("true", AgentValue("Debug"));
            string saved = File.ReadAllText(Path.Combine(cache, "log4cxx.xml"));
            // A size of 250 is saved with the MB unit that the file format uses.
            Assert.Contains("\"MaxFileSize\" value=\"250MB\"", saved);
            Assert.Contains("\"MaxBackupIndex\" value=\"12\"", saved);
            Assert.Contains("<level value=\"DEBUG\" />", saved);
        }

        [Fact]
        public void CacheMoveCarriesConfigLogsAndDatabasesAndRestartsTheAgent()
        {
            string cache = MakeCache();
            string target = Path.Combine(NewFolder(), "cache");
            SeedAgentRegistry("CacheFolder", cache);
            // Started first, so that RunMove has to stop the agent and start it again.
            ConfigActions.StartDriveclient(line => { });
            using (Window window = new Window())
            {
                window.Show();
                window.Get<TabControl>("TabControlMain").SelectedIndex = 1;
                Assert.Equal(cache, window.Get<TextBox>("TextBoxCacheSource").Text);
                window.Get<TextBox>("TextBoxCacheTarget").Text = target;
                window.Get<Button>("ButtonCacheMove").PerformClick();
                string log = window.Get<TextBox>("TextBoxCacheLog").Text;
                Assert.Contains("Using parameters: stop driveclient", log);
                Assert.Contains("moved bootstrap.json", log);
                Assert.Contains("Finished database copy", log);
                Assert.Contains("Using parameters: start driveclient", log);
                // LoadFolders has reread CacheFolder, so the source box now shows the target.
                Assert.Equal(target, window.Get<TextBox>("TextBoxCacheSource").Text);
            }
            Assert.Equal(target, AgentValue("CacheFolder"));
            Assert.True(AgentRunning());
            // The old cache folder no longer exists after the move.
            Assert.False(Directory.Exists(cache));
            // With no DatabaseFolder entry, the database folders moved with the cache.
            Assert.Equal("database", File.ReadAllText(Path.Combine(target, DbFile)));
            Assert.Equal("before", File.ReadAllText(Path.Combine(target, "log/driveclient.log.1")));
            Assert.Contains(target + "\\log\\driveclient.log", File.ReadAllText(Path.Combine(target, "log4cxx.xml")));
        }

        [Fact]
        public void CacheMoveFromAMissingSourceKeepsTheRegistryAndRestartsTheAgent()
        {
            string cache = Path.Combine(NewFolder(), "missing");
            SeedAgentRegistry("CacheFolder", cache);
            ConfigActions.StartDriveclient(line => { });
            using (Window window = new Window())
            {
                window.Get<TabControl>("TabControlMain").SelectedIndex = 1;
                window.Get<TextBox>("TextBoxCacheTarget").Text = NewFolder();
                Assert.True(window.Press(Keys.Control | Keys.M));
                // The error line reaches the move log through the callback, even though the
                // helper's exception is swallowed.
                Assert.Contains("ERROR: source folder " + cache + " does not exist", window.Get<TextBox>("TextBoxCacheLog").Text);
            }
            // The registry write comes after the helper that failed, so CacheFolder keeps the
            // missing path.
            Assert.Equal(cache, AgentValue("CacheFolder"));
            // The finally block in RunMove restarted the agent despite the failure.
            Assert.True(AgentRunning());
        }

        [Fact]
        public void DatabaseMoveOutAndBackToTheDefaultLocation()
        {
            string cache = MakeCache();
            string target = NewFolder();
            SeedAgentRegistry("CacheFolder", cache);
            using (Window window = new Window())
            {
                window.Get<TabControl>("TabControlMain").SelectedIndex = 2;
                CheckBox isDefault = window.Get<CheckBox>("CheckBoxDefaultDatabase");
                // Without a DatabaseFolder entry the default box is checked, and the source box
                // shows the cache folder.
                Assert.True(isDefault.Checked);
                Assert.Equal(cache, window.Get<TextBox>("TextBoxDatabaseSource").Text);

                // Unchecking raises CheckedChanged, which enables the target box so that it can be
                // used.
                isDefault.Checked = false;
                window.Get<TextBox>("TextBoxDatabaseTarget").Text = target;
                Assert.True(window.Press(Keys.Control | Keys.M));
                Assert.Equal(target, AgentValue("DatabaseFolder"));
                Assert.False(window.Get<CheckBox>("CheckBoxDefaultDatabase").Checked);
                Assert.Equal(target, window.Get<TextBox>("TextBoxDatabaseSource").Text);
                Assert.Equal("database", File.ReadAllText(Path.Combine(target, DbFile)));
                // The database file is gone from the cache after the move.
                Assert.False(File.Exists(Path.Combine(cache, DbFile)));

                // Checking the box again sets the target to the cache folder, so the next move
                // brings the database back.
                isDefault.Checked = true;
                Assert.True(window.Press(Keys.Control | Keys.M));
                Assert.Contains("Finished database copy: " + cache, window.Get<TextBox>("TextBoxDatabaseLog").Text);
            }
            // Moving back to the default removed the DatabaseFolder entry.
            Assert.Null(AgentValue("DatabaseFolder"));
            Assert.Equal("database", File.ReadAllText(Path.Combine(cache, DbFile)));
        }

        [Fact]
        public void DatabaseMoveKeepsADatabaseThatCouldNotBeCopied()
        {
            string cache = MakeCache();
            SeedAgentRegistry("CacheFolder", cache);
            using (Window window = new Window())
            using (File.Open(Path.Combine(cache, DbFile), FileMode.Open, FileAccess.Read, FileShare.None))
            {
                window.Get<TabControl>("TabControlMain").SelectedIndex = 2;
                window.Get<CheckBox>("CheckBoxDefaultDatabase").Checked = false;
                window.Get<TextBox>("TextBoxDatabaseTarget").Text = NewFolder();
                Assert.True(window.Press(Keys.Control | Keys.M));
            }
            Assert.Equal("database", File.ReadAllText(Path.Combine(cache, DbFile)));
            // Because the copy reported failure, no DatabaseFolder entry was written.
            Assert.Null(AgentValue("DatabaseFolder"));
        }

        [Fact]
        public void CacheMoveWhileTheAgentWillNotStopMovesNothing()
        {
            string cache = MakeCache();
            SeedAgentRegistry("CacheFolder", cache);
            string tools = NewFolder();
            // The script exits with 1 for stop and otherwise prints the running state. The agent
            // therefore looks running but cannot be stopped.
            File.WriteAllText(Path.Combine(tools, "sc.exe"), "#!/bin/sh\n[ \"$1\" = stop ] && exit 1\necho \"STATE : 4  RUNNING\"\n");
            Run(tools, "chmod", "+x sc.exe");
            string path = Environment.GetEnvironmentVariable("PATH");
            // Prepended with a colon separator, so this script is found before any other sc.exe.
            Environment.SetEnvironmentVariable("PATH", tools + ":" + path);
            try
            {
                using (Window window = new Window())
                {
                    window.Get<TabControl>("TabControlMain").SelectedIndex = 1;
                    window.Get<TextBox>("TextBoxCacheTarget").Text = NewFolder();
                    Assert.True(window.Press(Keys.Control | Keys.M));
                    Assert.Contains("driveclient did not stop", window.Get<TextBox>("TextBoxCacheLog").Text);
                }
            }
            finally
            {
                // Restored in finally so that later tests use the normal PATH even if an assertion
                // fails.
                Environment.SetEnvironmentVariable("PATH", path);
            }
            // The config file is still in the cache, which proves the move never ran.
            Assert.True(File.Exists(Path.Combine(cache, "bootstrap.json")));
            Assert.Equal(cache, AgentValue("CacheFolder"));
        }

        [Theory]
        [InlineData("true", true)]
        [InlineData("T", true)]
        [InlineData(".t.", true)]
        [InlineData("1", true)]
        [InlineData("tRuE", false)]
        [InlineData("yes", false)]
        [InlineData(null, false)]
        public void IsTrueAcceptsOnlyTheListedSpellings(string value, bool expected)
        {
            // The tests show only lowercase "true", "T", ".t." and "1" count as true, while other
            // casings, other words and null give false.
            Assert.Equal(expected, ConfigActions.IsTrue(value));
        }

        [Theory]
        [InlineData("100MB", 100)]
        [InlineData("0", 1)]
        [InlineData("5000", 1000)]
        [InlineData("none", 1)]
        public void ConvertLimitsKeepsDigitsAndClamps(string value, int expected)
        {
            // Digits are kept and clamped to 1 through 1000. "0" rises to 1, "5000" falls to 1000,
            // and text without digits gives 1.
            Assert.Equal(expected, ConfigActions.ConvertLimits(value, 1, 1000));
        }

        [Fact]
        public void Log4cxxLookupsFindTheRollingAppenderAndRootLevel()
        {
            // The resolver is turned off and the DOCTYPE line removed, so loading needs no
            // external DTD file.
            XmlDocument doc = new XmlDocument { XmlResolver = null };
            doc.LoadXml(Log4cxx.Replace("<!DOCTYPE log4j:configuration SYSTEM \"log4j.dtd\">\n", ""));
            Assert.Equal("5", ConfigActions.GetParamValue(ref doc, "MaxBackupIndex"));
            // A missing parameter reads as an empty string, and setting it reports false.
            Assert.Equal("", ConfigActions.GetParamValue(ref doc, "Missing"));
            Assert.False(ConfigActions.SetParamValue(ref doc, "Missing", "1"));
            Assert.True(ConfigActions.SetLogLevel(ref doc, "WARN"));
            Assert.Equal("WARN", ConfigActions.GetLogLevel(ref doc));

            doc.LoadXml("<log4j:configuration xmlns:log4j=\"x\"><appender name=\"a\" class=\"org.apache.log4j.ConsoleAppender\"><param name=\"MaxBackupIndex\" value=\"3\" /></appender></log4j:configuration>");
            // The parameter exists but only inside a console appender, and the lookups see only
            // the rolling file appender. That appender and the root level are both absent here, so
            // every lookup comes back empty and setting the level fails.
            Assert.Equal("", ConfigActions.GetParamValue(ref doc, "MaxBackupIndex"));
            Assert.Equal("", ConfigActions.GetLogLevel(ref doc));
            Assert.False(ConfigActions.SetLogLevel(ref doc, "WARN"));
        }

        [Fact]
        public void CopyDbFoldersWithNoDatabaseFoldersCopiesNothing()
        {
            string source = NewFolder();
            File.WriteAllText(Path.Combine(source, "other.db"), "x");
            string target = Path.Combine(NewFolder(), "target");
            // A loose .db file at the top level is not a database folder, so there is nothing to
            // copy and the call reports false.
            Assert.False(ConfigActions.CopyDbFolders(source, target, line => { }));
            Assert.True(File.Exists(Path.Combine(source, "other.db")));
        }

        [Fact]
        public async Task RunCommandReadsLongOutputAndReportsFailures()
        {
            string err = "", std = "";
            string log = "";
            // About 70000 bytes of output, run on a task with a 30 second limit so the test fails
            // instead of blocking if the command never returns.
            Task<bool> longOutput = Task.Run(() => ConfigActions.RunCommand("sh", "-c \"head -c 70000 /dev/zero\"", true, ref err, ref std, line => { }));
            Assert.Same(longOutput, await Task.WhenAny(longOutput, Task.Delay(30000)));
            Assert.True(await longOutput);
            Assert.Equal(70000, std.Length);
            // A nonzero exit gives false and logs the exit code.
            Assert.False(ConfigActions.RunCommand("sh", "-c \"exit 3\"", true, ref err, ref std, line => log += line + "\n"));
            Assert.Contains("EXIT CODE: 3", log);
            // A command that cannot start gives false and logs a warning naming it.
            Assert.False(ConfigActions.RunCommand("no-such-command.exe", "", true, ref err, ref std, line => log += line + "\n"));
            Assert.Contains("WARNING! RunCommand COULD NOT START no-such-command.exe", log);
        }

        [Fact]
        public void StopDriveclientWhenNotRunningStopsNothing()
        {
            string log = "";
            // Stops the agent first, ignoring the result, so StopDriveclient then finds it not
            // running and must return false without issuing a stop.
            ConfigActions.RunAndVerify("sc.exe", "stop driveclient", "STOPPED", line => { });
            Assert.False(ConfigActions.StopDriveclient(line => log += line + "\n"));
            Assert.DoesNotContain("stop driveclient", log);
        }
    }
}
