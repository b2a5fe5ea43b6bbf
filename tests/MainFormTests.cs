using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

// Forms of one process must not run in parallel: libgdiplus crashes
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace cupd.Tests
{
    /// <summary>
    /// Runs the updater on setup and application scripts written into a folder of the test's own
    /// </summary>
    public class MainFormTests : IDisposable
    {
        private readonly string iFolder = Path.Combine(Path.GetTempPath(), "cupd-" + Guid.NewGuid().ToString("N"));
        private readonly List<string> iPrompts = new List<string>();
        private string iSetup;

        public MainFormTests()
        {
            Directory.CreateDirectory(iFolder);
        }

        public void Dispose()
        {
            Directory.Delete(iFolder, true);
        }

        private string FolderFile(string aName)
        {
            return Path.Combine(iFolder, aName);
        }

        private string[] Lines(string aName)
        {
            return File.Exists(FolderFile(aName)) ? File.ReadAllLines(FolderFile(aName)) : new string[0];
        }

        private static string Run(string aProgram, string aArguments)
        {
            using (Process lProcess = Process.Start(new ProcessStartInfo(aProgram, aArguments) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                string lOutput = lProcess.StandardOutput.ReadToEnd();
                lProcess.WaitForExit();
                return lOutput;
            }
        }

        private string Script(string aName, string aBody)
        {
            File.WriteAllText(FolderFile(aName), "#!/bin/sh\n" + aBody + "\n");
            Run("chmod", "+x " + FolderFile(aName));
            return FolderFile(aName);
        }

        /// <summary>
        /// Writes a setup that logs its arguments and ends with aSetupEnd, the application and a setup
        /// list that names the setup and a missing file; returns the updater's arguments
        /// </summary>
        private string[] Arguments(string aSetupEnd)
        {
            iSetup = Script("setup.sh", "echo \"$*\" >> " + FolderFile("setup.log") + "\n" + aSetupEnd);
            File.WriteAllLines(FolderFile("setups.txt"), new[] { iSetup, FolderFile("missing.exe") });
            return new[] { FolderFile("setups.txt"), Guid.NewGuid().ToString("N"), Script("app.sh", "echo started >> " + FolderFile("app.log")) };
        }

        /// <summary>
        /// Runs the form as Program does, answers each prompt in turn and calls aTick meanwhile;
        /// returns whether the form ended before the time limit
        /// </summary>
        private bool RunForm(MainForm aForm, DialogResult[] aAnswers, Action aTick = null)
        {
            Stopwatch lClock = Stopwatch.StartNew();
            bool lEnded = true;
            using (var lTimer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                lTimer.Tick += (aSender, aArgs) =>
                {
                    foreach (Form lPrompt in Application.OpenForms.Cast<Form>().Where(aOpen => aOpen != aForm && aOpen.DialogResult == DialogResult.None).ToList())
                    {
                        lPrompt.DialogResult = iPrompts.Count < aAnswers.Length ? aAnswers[iPrompts.Count] : DialogResult.Cancel;
                        iPrompts.Add(lPrompt.Text);
                    }
                    aTick?.Invoke();
                    if (lClock.Elapsed > TimeSpan.FromSeconds(60))
                    {
                        lEnded = false;
                        Application.Exit();
                    }
                };
                lTimer.Start();
                Application.Run(aForm);
            }
            return lEnded;
        }

        [Fact]
        public void UpdateRunsSetupsSilentlySkipsMissingAndStartsApplication()
        {
            Assert.True(RunForm(new MainForm(Arguments("exit 0")), new DialogResult[0]));
            Assert.Equal(new[] { "/S /D=" + iFolder }, Lines("setup.log"));
            Assert.Equal(new[] { "started" }, Lines("app.log"));
            Assert.Empty(iPrompts);
        }
    }
}
