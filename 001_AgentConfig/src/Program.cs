using System;
using System.Windows.Forms;

namespace AgentConfig
{
    static class Program
    {
        /// <summary>
        /// Starts the Agent Config tool's main window.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormMain());
        }
    }
}
