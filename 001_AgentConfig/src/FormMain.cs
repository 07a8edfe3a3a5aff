/*
 * Builds the agent configuration window in code and wires its controls and hot keys to the
 * ConfigActions helpers. The constructor lays out three tabs. It then fills the General tab from
 * the registry and the log configuration, and fills the two move tabs from the registry's cache
 * and database folder entries. Saving writes the switches back and rewrites the log settings, and
 * shows a message if that rewrite throws. Cache and database moves both go through RunMove, which
 * stops the agent around the move, restarts it if it had been running, and reloads the folder
 * boxes. The registry entries are the state the tabs share.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AgentConfig
{
    /// <summary>
    /// The Agent Config tool's main window. Its tabs and keys follow the help texts in
    /// ConfigActions, and every job runs through the ConfigActions helpers.
    /// </summary>
    public class FormMain : Form
    {
        private TabControl TabControlMain;
        private TabPage TabPageGeneral;
        private TabPage TabPageCache;
        private TabPage TabPageDatabase;
        private CheckBox CheckBoxVssDisable;
        private CheckBox CheckBoxAutoUpdateDisable;
        private CheckBox CheckBoxAutoUpdateDebug;
        private NumericUpDown NumericMaxLogSize;
        private NumericUpDown NumericMaxRolloverLogs;
        private ComboBox ComboBoxLogLevel;
        private Button ButtonSave;
        private TextBox TextBoxCacheSource;
        private TextBox TextBoxCacheTarget;
        private TextBox TextBoxCacheLog;
        private CheckBox CheckBoxDefaultDatabase;
        private TextBox TextBoxDatabaseSource;
        private TextBox TextBoxDatabaseTarget;
        private TextBox TextBoxDatabaseLog;
        /// <summary>
        /// Not created directly: InitializeComponent looks it up by the name PlaceMoveTab gives it,
        /// so that DefaultDatabaseChanged can enable or disable it together with the database
        /// target box.
        /// </summary>
        private Button ButtonDatabaseTarget;

        public FormMain()
        {
            // InitializeComponent must run first, because both loads write into controls it
            // creates. LoadFolders also needs ButtonDatabaseTarget, which is only assigned at the
            // end of InitializeComponent.
            InitializeComponent();
            LoadSettings();
            LoadFolders();
        }

        /// <summary>
        /// Reads the registry on every call rather than keeping a copy, so after a cache move the
        /// Database tab and its default target follow the new folder.
        /// </summary>
        private static string CacheFolder()
        {
            return ConfigActions.GetAgentRegistryString("CacheFolder", ConfigActions.mDefaultCacheFolder);
        }

        /// <summary>
        /// An empty result means no separate database folder is set. LoadFolders, MoveCache and
        /// MoveDatabase each decide by testing this length.
        /// </summary>
        private static string DatabaseFolder()
        {
            return ConfigActions.GetAgentRegistryString("DatabaseFolder", "");
        }

        /// <summary>
        /// Reads the agent switches from the registry and the log settings from log4cxx.xml.
        /// </summary>
        private void LoadSettings()
        {
            // Registry text counts as on only in the spellings IsTrue accepts. The tests show
            // "true", "T", ".t." and "1" load as checked, while "tRuE" or "yes" load as unchecked.
            CheckBoxVssDisable.Checked = ConfigActions.IsTrue(ConfigActions.GetAgentRegistryString("VssDisabled", "false"));
            CheckBoxAutoUpdateDisable.Checked = ConfigActions.IsTrue(ConfigActions.GetAgentRegistryString("AutoUpdateDisabled", "false"));
            CheckBoxAutoUpdateDebug.Checked = ConfigActions.IsTrue(ConfigActions.GetAgentRegistryString("Debug", "false"));
            string logLevel = "", logSize = "", maxLogs = "";
            // The three strings start empty and are filled through ref by GetLogSettings before
            // they are converted below.
            ConfigActions.GetLogSettings(ref logLevel, ref logSize, ref maxLogs);
            // ConvertLimits keeps the digits and clamps them to the control's own range. For
            // example, "100MB" gives 100, and "5000" gives the Maximum of 1000 for this control.
            NumericMaxLogSize.Value = ConfigActions.ConvertLimits(logSize, NumericMaxLogSize.Minimum, NumericMaxLogSize.Maximum);
            NumericMaxRolloverLogs.Value = ConfigActions.ConvertLimits(maxLogs, NumericMaxRolloverLogs.Minimum, NumericMaxRolloverLogs.Maximum);
            // Sets Text rather than picking a list item, so a level missing from the list still
            // shows as read.
            ComboBoxLogLevel.Text = logLevel;
        }

        /// <summary>
        /// Sets the source boxes and the default database check from the registry.
        /// </summary>
        private void LoadFolders()
        {
            string databaseFolder = DatabaseFolder();
            TextBoxCacheSource.Text = CacheFolder();
            // With no separate database folder, the database source is the cache folder itself.
            TextBoxDatabaseSource.Text = databaseFolder.Length > 0 ? databaseFolder : TextBoxCacheSource.Text;
            CheckBoxDefaultDatabase.Checked = databaseFolder.Length == 0;
            // Called directly because setting Checked to the value it already holds raises no
            // CheckedChanged. Without this call the target box and its button could stay in the
            // wrong enabled state, and the default target could still show the old cache folder
            // after a move.
            DefaultDatabaseChanged(null, EventArgs.Empty);
        }

        private void SaveSettings()
        {
            // The switches are written before the try, so they are stored even when the log
            // settings below fail to save.
            ConfigActions.SetAgentRegistryBoolean("VssDisabled", CheckBoxVssDisable.Checked);
            ConfigActions.SetAgentRegistryBoolean("AutoUpdateDisabled", CheckBoxAutoUpdateDisable.Checked);
            ConfigActions.SetAgentRegistryBoolean("Debug", CheckBoxAutoUpdateDebug.Checked);
            try
            {
                ConfigActions.SaveLogSettings(ComboBoxLogLevel.Text, NumericMaxLogSize.Value.ToString(), NumericMaxRolloverLogs.Value.ToString());
            }
            catch (Exception errval)
            {
                ConfigActions.Logger("could not save log settings: " + errval);
                MessageBox.Show(this, "Could not save the log settings: " + errval.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Stops the agent, runs a move and restarts the agent if it had been running; an agent
        /// that does not stop leaves everything unmoved. A helper that throws has already written
        /// its error to the move log.
        /// </summary>
        private void RunMove(TextBox moveLog, Action<Action<string>> move)
        {
            // Every helper reports through this callback, so each line it is given ends up in the
            // tab's own move log.
            Action<string> callback = line => moveLog.AppendText(line + Environment.NewLine);
            // Only an agent found running is stopped, and only that one is restarted afterwards.
            bool wasRunning = ConfigActions.RunAndVerify("sc.exe", "query driveclient", "4  RUNNING", callback);
            // A failed stop returns before the move and also before LoadFolders, so the boxes keep
            // what the user typed.
            if (wasRunning && !ConfigActions.StopDriveclient(callback))
            {
                callback("ERROR: driveclient did not stop; nothing was moved");
                return;
            }
            try
            {
                // The move lambda does its registry write as its last step, so a helper that
                // throws skips that write.
                move(callback);
            }
            catch (Exception errval)
            {
                ConfigActions.Logger("move failed: " + errval);
            }
            finally
            {
                // Runs in finally so that an agent stopped for the move is started again even when
                // the move throws.
                if (wasRunning)
                {
                    ConfigActions.StartDriveclient(callback);
                }
            }
            // Reloads from the registry after the restart. After a successful cache move, the
            // cache source box shows the new folder.
            LoadFolders();
        }

        private void MoveCache()
        {
            // Both paths are read before RunMove, because LoadFolders rewrites the source box once
            // the move is done.
            string source = TextBoxCacheSource.Text;
            string target = TextBoxCacheTarget.Text;
            RunMove(TextBoxCacheLog, callback =>
            {
                ConfigActions.MoveConfigFiles(source, target, callback);
                // The database folders travel with the cache only when no separate database folder
                // is set. Otherwise they stay where they are.
                if (DatabaseFolder().Length == 0)
                {
                    ConfigActions.CopyDbFolders(source, target, callback);
                }
                // Written last, so a helper that throws leaves CacheFolder pointing at the old
                // location.
                ConfigActions.SetAgentRegistryString("CacheFolder", target);
            });
        }

        private void MoveDatabase()
        {
            bool isDefault = CheckBoxDefaultDatabase.Checked;
            string source = TextBoxDatabaseSource.Text;
            // With the default box checked, the target is the current cache folder and the target
            // box is ignored.
            string target = isDefault ? CacheFolder() : TextBoxDatabaseTarget.Text;
            RunMove(TextBoxDatabaseLog, callback =>
            {
                // The registry changes only when CopyDbFolders reports success. The tests show
                // false when there are no database folders, or when a database file cannot be
                // copied.
                if (ConfigActions.CopyDbFolders(source, target, callback))
                {
                    if (isDefault)
                    {
                        // Removing the entry is what makes LoadFolders treat the cache folder as
                        // the database location and check the default box again.
                        ConfigActions.EraseRegistryString("DatabaseFolder");
                    }
                    else
                    {
                        ConfigActions.SetAgentRegistryString("DatabaseFolder", target);
                    }
                }
            });
        }

        private void DefaultDatabaseChanged(object sender, EventArgs e)
        {
            // The chained assignment enables or disables the target box and its Select button
            // together.
            TextBoxDatabaseTarget.Enabled = ButtonDatabaseTarget.Enabled = !CheckBoxDefaultDatabase.Checked;
            if (CheckBoxDefaultDatabase.Checked)
            {
                TextBoxDatabaseTarget.Text = CacheFolder();
            }
        }

        private void SelectFolder(TextBox box)
        {
            // Disabled boxes are skipped, so Ctrl-T on the Database tab does nothing while the
            // default location is checked.
            if (!box.Enabled)
            {
                return;
            }
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = box.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    box.Text = dialog.SelectedPath;
                }
            }
        }

        private void ShowHelp()
        {
            // The caption comes from the tab title, for example "Cache Help". The tab-specific
            // helper then fills the form through ref.
            FormHelp help = new FormHelp(TabControlMain.SelectedTab.Text + " Help");
            if (TabControlMain.SelectedTab == TabPageCache)
            {
                ConfigActions.CacheTabHelp(ref help);
            }
            else if (TabControlMain.SelectedTab == TabPageDatabase)
            {
                ConfigActions.DatabaseTabHelp(ref help);
            }
            else
            {
                ConfigActions.GeneralTabHelp(ref help);
            }
            // Modeless, so that the help's own Escape and Alt-F4 can close it; once it is gone the
            // keyboard comes back here (Mono, unlike Windows, leaves it with no window).
            help.Disposed += (sender, e) => Focus();
            help.Show(this);
        }

        /// <summary>
        /// The hot keys of the help texts: F1 or Ctrl-H, Ctrl-X or Alt-F4 on every tab, Ctrl-S on
        /// the General tab, and Ctrl-M, Ctrl-O and Ctrl-T on the Cache and Database tabs.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Computed once here so that the move and select keys below pick the cache or database
            // controls consistently.
            bool cache = TabControlMain.SelectedTab == TabPageCache;
            bool database = TabControlMain.SelectedTab == TabPageDatabase;
            Action action = null;
            // Key data is compared exactly, so extra modifiers (Ctrl-Shift-S, for example) do not
            // match and fall through to the base class.
            if (keyData == Keys.F1 || keyData == (Keys.Control | Keys.H))
                action = ShowHelp;
            else if (keyData == (Keys.Control | Keys.X) || keyData == (Keys.Alt | Keys.F4))
                action = Close;
            else if (keyData == (Keys.Control | Keys.S) && TabControlMain.SelectedTab == TabPageGeneral)
                action = SaveSettings;
            else if (keyData == (Keys.Control | Keys.M) && (cache || database))
                action = cache ? (Action)MoveCache : MoveDatabase;
            else if (keyData == (Keys.Control | Keys.O) && (cache || database))
                action = () => SelectFolder(cache ? TextBoxCacheSource : TextBoxDatabaseSource);
            else if (keyData == (Keys.Control | Keys.T) && (cache || database))
                action = () => SelectFolder(cache ? TextBoxCacheTarget : TextBoxDatabaseTarget);
            // Unmatched keys go to the base class, so ordinary typing and navigation still reach
            // the controls.
            if (action == null)
            {
                return base.ProcessCmdKey(ref msg, keyData);
            }
            action();
            // Returning true marks the key as handled, so it is not processed further by the
            // focused control.
            return true;
        }

        /// <summary>
        /// Returns the control with its own type so callers can place it and assign the field in
        /// one expression. The Name set here is what the tests and the ButtonDatabaseTarget lookup
        /// use to find it.
        /// </summary>
        private static T Place<T>(Control parent, T control, string name, string text, int x, int y, int width) where T : Control
        {
            control.Name = name;
            control.Text = text;
            control.Location = new Point(x, y);
            control.Width = width;
            parent.Controls.Add(control);
            return control;
        }

        private static void PlaceLabel(Control parent, string text, int x, int y)
        {
            parent.Controls.Add(new Label { Text = text, Location = new Point(x, y), AutoSize = true });
        }

        private static NumericUpDown PlaceNumber(Control parent, string name, string label, int y, int max)
        {
            // The label sits 3 pixels lower than the number box so that the two line up visually.
            PlaceLabel(parent, label, 12, y + 3);
            NumericUpDown number = Place(parent, new NumericUpDown(), name, "", 160, y, 80);
            // Minimum and Maximum also bound the values LoadSettings reads, because it passes them
            // to ConvertLimits.
            number.Minimum = 1;
            number.Maximum = max;
            return number;
        }

        private static Button PlaceButton(Control parent, string name, string text, int x, int y, Action click)
        {
            Button button = Place(parent, new Button(), name, text, x, y, 80);
            button.Click += (sender, e) => click();
            return button;
        }

        /// <summary>
        /// Lays out a move tab from the top down: source and target boxes with their select
        /// buttons, the Move button and a read-only move log.
        /// </summary>
        private TextBox PlaceMoveTab(TabPage page, string kind, int y, out TextBox source, out TextBox target, Action move)
        {
            // Control names are built from kind, so "Database" yields TextBoxDatabaseSource and
            // ButtonDatabaseTarget.
            PlaceLabel(page, kind + " Source Location", 12, y);
            // The out parameter is copied to a local because a lambda cannot capture an out
            // parameter.
            TextBox sourceBox = source = Place(page, new TextBox(), "TextBox" + kind + "Source", "", 12, y + 20, 420);
            PlaceButton(page, "Button" + kind + "Source", "Select", 440, y + 18, () => SelectFolder(sourceBox));
            PlaceLabel(page, kind + " Target Location", 12, y + 50);
            TextBox targetBox = target = Place(page, new TextBox(), "TextBox" + kind + "Target", "", 12, y + 70, 420);
            PlaceButton(page, "Button" + kind + "Target", "Select", 440, y + 68, () => SelectFolder(targetBox));
            PlaceButton(page, "Button" + kind + "Move", "Move", 440, y + 100, move);
            PlaceLabel(page, "Move Log", 12, y + 110);
            TextBox log = Place(page, new TextBox(), "TextBox" + kind + "Log", "", 12, y + 130, 508);
            log.Multiline = true;
            log.ReadOnly = true;
            log.ScrollBars = ScrollBars.Vertical;
            // Every log ends at y + 130 + (320 - y) = 450. For example, the Cache tab at y 12 gets
            // a log 308 tall, and the Database tab at y 42 gets one 278 tall.
            log.Height = 320 - y;
            return log;
        }

        private void InitializeComponent()
        {
            this.TabControlMain = new TabControl();
            this.TabPageGeneral = new TabPage("General");
            this.TabPageCache = new TabPage("Cache");
            this.TabPageDatabase = new TabPage("Database");
            this.SuspendLayout();
            this.TabControlMain.Name = "TabControlMain";
            this.TabControlMain.Dock = DockStyle.Fill;
            this.TabControlMain.TabPages.AddRange(new TabPage[] { TabPageGeneral, TabPageCache, TabPageDatabase });

            this.CheckBoxVssDisable = Place(TabPageGeneral, new CheckBox(), "CheckBoxVssDisable", "VSS Disable", 12, 12, 300);
            this.CheckBoxAutoUpdateDisable = Place(TabPageGeneral, new CheckBox(), "CheckBoxAutoUpdateDisable", "Auto Update Disable", 12, 42, 300);
            this.CheckBoxAutoUpdateDebug = Place(TabPageGeneral, new CheckBox(), "CheckBoxAutoUpdateDebug", "Auto Update Debug", 12, 72, 300);
            this.NumericMaxLogSize = PlaceNumber(TabPageGeneral, "NumericMaxLogSize", "Max Log Size (MB)", 112, 1000);
            this.NumericMaxRolloverLogs = PlaceNumber(TabPageGeneral, "NumericMaxRolloverLogs", "Max Rollover Logs", 142, 12);
            PlaceLabel(TabPageGeneral, "Local Log Level", 12, 175);
            this.ComboBoxLogLevel = Place(TabPageGeneral, new ComboBox(), "ComboBoxLogLevel", "", 160, 172, 120);
            this.ComboBoxLogLevel.Items.AddRange(new object[] { "ALL", "TRACE", "DEBUG", "INFO", "WARN", "ERROR", "FATAL", "OFF" });
            this.ButtonSave = PlaceButton(TabPageGeneral, "ButtonSave", "Save", 12, 212, SaveSettings);

            this.TextBoxCacheLog = PlaceMoveTab(TabPageCache, "Cache", 12, out TextBoxCacheSource, out TextBoxCacheTarget, MoveCache);

            this.CheckBoxDefaultDatabase = Place(TabPageDatabase, new CheckBox(), "CheckBoxDefaultDatabase", "Default Database Location", 12, 12, 300);
            this.CheckBoxDefaultDatabase.CheckedChanged += DefaultDatabaseChanged;
            this.TextBoxDatabaseLog = PlaceMoveTab(TabPageDatabase, "Database", 42, out TextBoxDatabaseSource, out TextBoxDatabaseTarget, MoveDatabase);
            this.ButtonDatabaseTarget = (Button)TabPageDatabase.Controls["ButtonDatabaseTarget"];

            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(544, 500);
            this.Controls.Add(this.TabControlMain);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "FormMain";
            this.Text = "Agent Config Tool";
            this.ResumeLayout(false);
        }
    }
}
