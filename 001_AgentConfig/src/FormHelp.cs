using System;
using System.ComponentModel;
using System.Windows.Forms;
using AgentConfig;

namespace AgentConfig
{
    public partial class FormHelp : Form
    {

        /// <summary>
        /// Read-only help window; callers fill it through AppendCaption and AppendNormal before
        /// showing it.
        /// </summary>
        public FormHelp()
        {
            InitializeComponent();
            textBoxHelpPrimary.ReadOnly = true;
        }

        public void AppendCaption(string text)
        {
            textBoxHelpPrimary.AppendText(text + Environment.NewLine);
        }

        public void AppendNormal(string text)
        {
            textBoxHelpPrimary.AppendText(text + Environment.NewLine);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == (Keys.Alt | Keys.F4))
            {
                // Alt+F4 and Escape both dispose the form at once and return true, so the key
                // never reaches the base handler or any control.
                this.Dispose();
                return true;
            }
            if (keyData == Keys.Escape)
            {
                this.Dispose();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

    }
}
