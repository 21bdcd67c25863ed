/*
 * Runs the menu's enable and show checks as plain DoWork handlers and reads their Result. The tool
 * paths are swapped between an existing empty temp file and a GUID path that is never created. The
 * original paths are captured when each instance is built and put back in Dispose. Expected
 * reasons come from TranslationManager, so they match whatever language loaded.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using Mellaza.Managers;
using Mellaza.Units;
using Xunit;

namespace Mellaza.Tests
{
    /// <summary>
    /// The checks that enable the menu's buttons, with the tools' paths pointed at a file that
    /// exists and at one that doesn't. This machine has no recovery partition.
    /// </summary>
    public class MenuChecksTests : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates the empty file, so this path exists.
        /// </summary>
        private readonly string _tool = Path.GetTempFileName();
        private readonly string _missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".exe");
        private readonly string _restore = ConfigManager.MicrosoftSystemRestore.ExePath;
        private readonly string _assistant = ConfigManager.HPSupportAssistant.ExePath;
        private readonly string _dll = ConfigManager.Dll.FullPath;

        public void Dispose()
        {
            ConfigManager.MicrosoftSystemRestore.ExePath = _restore;
            ConfigManager.HPSupportAssistant.ExePath = _assistant;
            ConfigManager.Dll.FullPath = _dll;
            File.Delete(_tool);
        }

        /// <summary>
        /// Calls the handler directly with a null sender, so no worker thread is involved and
        /// Result is ready on return.
        /// </summary>
        private static object Run(DoWorkEventHandler check)
        {
            DoWorkEventArgs e = new DoWorkEventArgs(null);
            check(null, e);
            return e.Result;
        }

        /// <summary>
        /// Assert.IsType wants exactly TestResultInfo, not a derived type.
        /// </summary>
        private static void AssertResult(object result, bool isPassed, string reason)
        {
            TestResultInfo info = Assert.IsType<TestResultInfo>(result);
            Assert.Equal(isPassed, info.IsPassed);
            Assert.Equal(reason, info.Reason);
        }

        [Fact]
        public void SystemRestoreIsEnabledOnlyWhenItsProgramExists()
        {
            ConfigManager.MicrosoftSystemRestore.ExePath = _tool;
            AssertResult(Run(Director.Worker_IsMSSystemRestoreEnabled), true, "");

            ConfigManager.MicrosoftSystemRestore.ExePath = _missing;
            AssertResult(Run(Director.Worker_IsMSSystemRestoreEnabled), false, TranslationManager.GetString(31));
        }

        [Fact]
        public void SupportToolDecidesCheckupAssistanceAndContact()
        {
            ConfigManager.HPSupportAssistant.ExePath = _tool;
            AssertResult(Run(Director.Worker_IsComputerCheckupEnabled), true, "");
            // These handlers put a bare bool in Result, which is compared boxed.
            Assert.Equal(true, Run(Director.Worker_IsGetAssistanceEnabled));
            Assert.Equal(true, Run(Director.Worker_IsGetAssistanceShowing));
            // Contact info shows exactly when the support tool does not, the reverse of the two
            // checks above.
            Assert.Equal(false, Run(Director.Worker_IsContactInfoShowing));

            ConfigManager.HPSupportAssistant.ExePath = _missing;
            AssertResult(Run(Director.Worker_IsComputerCheckupEnabled), false, TranslationManager.GetString(32));
            Assert.Equal(false, Run(Director.Worker_IsGetAssistanceEnabled));
            Assert.Equal(false, Run(Director.Worker_IsGetAssistanceShowing));
            Assert.Equal(true, Run(Director.Worker_IsContactInfoShowing));
        }

        [Fact]
        public void RecoveryMediaCreationNeedsTheBurningLibraryAndARecoveryPartition()
        {
            ConfigManager.Dll.FullPath = _missing;
            // With the burning library missing the reason is empty; with it present the check goes
            // on to the missing partition and reports reason 658.
            AssertResult(Run(Director.Worker_IsCreateRecoveryMediaEnabled), false, "");

            ConfigManager.Dll.FullPath = _tool;
            AssertResult(Run(Director.Worker_IsCreateRecoveryMediaEnabled), false, TranslationManager.GetString(658));
        }

        [Fact]
        public void RecoveryAndRemovalAreDisabledWithoutARecoveryPartition()
        {
            AssertResult(Run(Director.Worker_IsSystemRecoveryEnabled), false, TranslationManager.GetString(29));
            AssertResult(Run(Director.Worker_IsRemoveRPEnabled), false, TranslationManager.GetString(29));
        }

        [Fact]
        public void RemovalRunsNoDiskpartScriptWhenThePartitionIsNotFound()
        {
            // A tool partition whose letter is gone: the query fails, so no disk and partition
            // numbers are known. The diskpart stand-in writes down any script it is given.
            FieldInfo letter = typeof(RecoveryPartitionManager).GetField("_toolDriveLetter", BindingFlags.NonPublic | BindingFlags.Static);
            string diskpart = ConfigManager.Diskpart.ExePath;
            string reagentc = ConfigManager.REAgentC.ExePath;
            string script = _tool + ".sh";
            string called = _tool + ".called";
            // The script records its arguments in the .called file; chmod must finish before the
            // script can be started.
            File.WriteAllText(script, string.Format("#!/bin/sh\necho \"$@\" > {0}\n", called));
            System.Diagnostics.Process.Start("chmod", "+x " + script).WaitForExit();
            letter.SetValue(null, "Q");
            ConfigManager.Diskpart.ExePath = script;
            // REAgentC points at a path that doesn't exist, so that tool can't run either.
            ConfigManager.REAgentC.ExePath = _missing;
            try
            {
                Director.Worker_RemoveRecoveryPartition(null, new DoWorkEventArgs(null));
            }
            finally
            {
                // Resetting to "" matches what the other tests expect when no partition exists.
                letter.SetValue(null, "");
                ConfigManager.Diskpart.ExePath = diskpart;
                ConfigManager.REAgentC.ExePath = reagentc;
                File.Delete(script);
            }

            // No .called file means the diskpart path was never run.
            Assert.False(File.Exists(called));
        }
    }
}
