/*
 * Windows service that runs one upgrade pass when started and another on every timer tick. Each
 * pass uses a fresh UpdateAgent, so settings are reread every time.
 */
using System.ServiceProcess;
using System.ComponentModel;
using System.Timers;

namespace UpdateSvc
{
    public class UpdaterService : ServiceBase
    {
        private System.Timers.Timer mTimer;
        private RegistrySettings mSettings;
        private Downloader mDownloader;
        private Logger mLog;

        private IContainer components = null;

        public UpdaterService()
        {
            InitializeComponent();
            mLog = new Logger("JALRETOR Autoupdater", true);
            mSettings = new RegistrySettings();
            mDownloader = new Downloader();

            mLog.mDebug = mSettings.mDebug;

            mDownloader.mLog = mLog;
            mSettings.mLog = mLog;

        }

        protected override void OnStart(string[] args)
        {
            // This first pass runs synchronously, so OnStart returns only after it ends.
            UpdateAgent agent = new UpdateAgent();
            agent.PollForUpgrade();

            mTimer = new System.Timers.Timer();
            mTimer.Elapsed += new ElapsedEventHandler(OnPollForUpgrade);
            // mInterval is in seconds, so 3600 gives 3,600,000 ms. Elapsed fires on a thread-pool
            // thread every interval whether or not the previous pass has finished, and overlapping
            // passes contend for the same busy-lock file.
            mTimer.Interval = 1000.0 * mSettings.mInterval;
            mTimer.Enabled = true;
        }

        protected override void OnStop()
        {
            mTimer.Dispose();
        }

        public static void OnPollForUpgrade(object source, ElapsedEventArgs e)
        {
            UpdateAgent agent = new UpdateAgent();
            agent.PollForUpgrade();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "JALRETOR Updater Service";
        }
    }
}
