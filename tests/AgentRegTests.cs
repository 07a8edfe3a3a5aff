/*
 * Checks the AgentReg utility class against the shared registry and event log: how the agent key's
 * Debug value is read and how logged messages are masked by registered secret values. Each test
 * seeds the agent key, then compares only the event log entries it added.
 */
using System.Linq;
using AgentReg;
using Xunit;
using static Tests.TestSupport;

namespace Tests
{
    public class AgentRegTests
    {
        public AgentRegTests()
        {
            // mScrub is static, so secrets registered by an earlier test are cleared here or they
            // would mask extra text.
            Util.mScrub.Clear();
        }

        static string[] LogLines(params string[] messages)
        {
            // Returns only this call's entries by skipping those already present; this relies on
            // tests running one at a time.
            int before = EventLogMessages().Count;
            foreach (string message in messages)
            {
                Util.Log(message);
            }
            return EventLogMessages().Skip(before).ToArray();
        }

        [Theory]
        [InlineData("true", true)]
        [InlineData(".T.", true)]
        [InlineData("1", true)]
        [InlineData("tRUE", false)]
        [InlineData("yes", false)]
        [InlineData("", false)]
        public void IsDebugAcceptsOnlyTheListedSpellings(string value, bool expected)
        {
            SeedAgentRegistry("Debug", value);
            Assert.Equal(expected, Util.IsDebug());
        }

        [Fact]
        public void IsDebugWithoutTheAgentKeyLogsAndIsFalse()
        {
            SeedAgentRegistry();
            int before = EventLogMessages().Count;
            Assert.False(Util.IsDebug());
            // Seeding with no pairs leaves the agent key deleted, so exactly one new entry is
            // expected.
            Assert.Contains("Null reg reference", EventLogMessages().Skip(before).Single());
        }

        [Fact]
        public void LogMasksEveryRegisteredSecret()
        {
            SeedAgentRegistry("Debug", "false");
            Util.SetScrubValue("hunter42", null);
            Util.SetScrubValue("abc", null);
            Util.SetScrubValue("s3cr3t", "[token]");
            Util.SetScrubValue("", null);
            // The empty value adds no entry, so three remain.
            Assert.Equal(3, Util.mScrub.Count);
            // "hunter42" keeps its first and last characters around "...", "abc" becomes "...",
            // and a given replacement stands in whole.
            Assert.Equal(new[] { "password h...2", "pin ...", "token [token]" }, LogLines("password hunter42", "pin abc", "token s3cr3t"));
        }

        [Fact]
        public void DebugModeStillMasksTheSecret()
        {
            SeedAgentRegistry("Debug", "True");
            int before = EventLogMessages().Count;
            Util.SetScrubValue("hunter42", null);
            Assert.Equal(new[] { "password h...2" }, LogLines("password hunter42"));
            Assert.DoesNotContain(EventLogMessages().Skip(before), message => message.Contains("hunter42"));
        }
    }
}
