using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

// The tests share Mono's registry, event log and one WinForms display, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Scratch folders, the agent's registry key, the event log and outside tools, as the README
    /// test command sets them up: TEMP, MONO_REGISTRY_PATH, MONO_EVENTLOG_TYPE and PATH.
    /// </summary>
    static class TestSupport
    {
        public const string AgentKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Gallerel\CloudBackup";

        public static string NewFolder()
        {
            string folder = Path.Combine(Environment.GetEnvironmentVariable("TEMP"), "test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Starts each test from an agent key that holds only the given values.
        /// </summary>
        public static void SeedAgentRegistry(params string[] namesAndValues)
        {
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Gallerel\CloudBackup", false);
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                Registry.SetValue(AgentKey, namesAndValues[i], namesAndValues[i + 1]);
            }
        }

        public static string AgentValue(string name)
        {
            return (string)Registry.GetValue(AgentKey, name, null);
        }

        public static List<string> EventLogMessages()
        {
            if (!EventLog.Exists("Application"))
                return new List<string>();
            using (EventLog log = new EventLog("Application"))
            {
                return log.Entries.Cast<EventLogEntry>().Select(entry => entry.Message).ToList();
            }
        }

        public static string Run(string folder, string file, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(file, arguments)
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, file + " " + arguments + ": " + output);
                return output;
            }
        }
    }
}
