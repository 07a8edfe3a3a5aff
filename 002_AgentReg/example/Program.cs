using System;

namespace AgentReg
{
    /// <summary>
    /// Example of the registration helpers: prints the debug switch, registers one secret and
    /// logs a line that holds it, which the event log shows scrubbed.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            Console.WriteLine("Debug: " + Util.IsDebug());
            Util.SetScrubValue("hunter42", null);
            Util.Log("Registering with password hunter42");
            Console.WriteLine("Logged a line holding the secret to the event log.");
        }
    }
}
