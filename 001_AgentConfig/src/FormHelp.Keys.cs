/*
 * Closes the help form when Alt+F4 or Escape is pressed; any other key falls through to the base
 * form's handling.
 */
using System.Windows.Forms;

namespace AgentConfig
{
    public partial class FormHelp : Form
    {

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == (Keys.Alt | Keys.F4))
            {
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
