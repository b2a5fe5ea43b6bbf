/*
 * Exercises the updater's main form end to end on an X desktop under Mono: each test writes shell
 * scripts that stand in for a setup and for the application into a temporary folder of its own,
 * builds the updater's three arguments from them and runs the form on the test thread. RunForm's
 * timer answers every dialog the form opens from a given list and records the dialog titles. Log
 * files appended by the scripts then show which setups ran, with which arguments, and whether the
 * application started. The bad-usage test instead starts the built updater as a separate process
 * and presses its message box button with xdotool.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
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
        /// <summary>
        /// Title of the dialog the tests expect whenever a setup fails.
        /// </summary>
        private const string kSetupFailed = "Error occured while updating application";
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets a fresh folder.
        /// </summary>
        private readonly string iFolder = Path.Combine(Path.GetTempPath(), "cupd-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Titles of answered dialogs in answer order; its count also picks the next answer.
        /// </summary>
        private readonly List<string> iPrompts = new List<string>();
        /// <summary>
        /// Path of the setup script from the latest Arguments call, so a test can check its
        /// deletion or change its mode.
        /// </summary>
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
            // A missing log gives an empty array, so Assert.Empty can prove a script never ran.
            return File.Exists(FolderFile(aName)) ? File.ReadAllLines(FolderFile(aName)) : new string[0];
        }

        /// <summary>
        /// Lines of app.log once the application, which the updater starts without waiting, has written it
        /// </summary>
        private string[] StartedLines()
        {
            // Polls every 100 ms for up to 10 s; after that the empty result makes the assertion
            // fail instead of hanging.
            for (Stopwatch lClock = Stopwatch.StartNew(); !File.Exists(FolderFile("app.log")) && lClock.ElapsedMilliseconds < 10000; )
            {
                Thread.Sleep(100);
            }
            return Lines("app.log");
        }

        private static string Run(string aProgram, string aArguments)
        {
            using (Process lProcess = Process.Start(new ProcessStartInfo(aProgram, aArguments) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                // Reading all output before WaitForExit keeps a full pipe from blocking the child.
                string lOutput = lProcess.StandardOutput.ReadToEnd();
                lProcess.WaitForExit();
                return lOutput;
            }
        }

        private string Script(string aName, string aBody)
        {
            // The shebang lets the file start as a program, and the chmod call gives it the
            // execute permission that Process.Start needs.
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
            // "$*" joins the arguments with spaces into one line, so a run with no arguments logs
            // an empty line; aSetupEnd sets the exit status.
            iSetup = Script("setup.sh", "echo \"$*\" >> " + FolderFile("setup.log") + "\n" + aSetupEnd);
            // The second entry is never created, so the list always contains one missing setup.
            File.WriteAllLines(FolderFile("setups.txt"), new[] { iSetup, FolderFile("missing.exe") });
            // A fresh mutex name means no other process holds it unless a test takes it.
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
                    // ToList is needed because a dialog closes when its DialogResult is set, which
                    // changes OpenForms; skipping results other than None stops a closing dialog
                    // from being answered twice, and answers beyond the list become Cancel.
                    foreach (Form lPrompt in Application.OpenForms.Cast<Form>().Where(aOpen => aOpen != aForm && aOpen.DialogResult == DialogResult.None).ToList())
                    {
                        lPrompt.DialogResult = iPrompts.Count < aAnswers.Length ? aAnswers[iPrompts.Count] : DialogResult.Cancel;
                        iPrompts.Add(lPrompt.Text);
                    }
                    aTick?.Invoke();
                    // After 60 s the loop is ended and false is returned, so a stuck form fails
                    // the test instead of hanging it.
                    if (lClock.Elapsed > TimeSpan.FromSeconds(60))
                    {
                        lEnded = false;
                        Application.Exit();
                    }
                };
                lTimer.Start();
                // Mono raises Load, which starts the worker, before it records the thread of a form whose
                // handle is created by Application.Run: the worker's first Log would then not be invoked on
                // the form's thread, and Xlib, used from two threads, could hang or abort the test host
                Assert.NotEqual(IntPtr.Zero, aForm.Handle);
                Application.Run(aForm);
            }
            return lEnded;
        }

        private static IEnumerable<T> Find<T>(Control aParent) where T : Control
        {
            // Depth-first: direct children of the type come first, then matches in nested
            // containers.
            return aParent.Controls.OfType<T>().Concat(aParent.Controls.Cast<Control>().SelectMany(Find<T>));
        }

        [Fact]
        public void UpdateRunsSetupsSilentlySkipsMissingAndStartsApplication()
        {
            Assert.True(RunForm(new MainForm(Arguments("exit 0")), new DialogResult[0]));
            // The /D value is the folder that holds the application script.
            Assert.Equal(new[] { "/S /D=" + iFolder }, Lines("setup.log"));
            Assert.Equal(new[] { "started" }, StartedLines());
            Assert.Empty(iPrompts);
        }

        [Fact]
        public void FailedSetupIsRetriedInteractivelyOrDeleted()
        {
            // The silent run gets /S as $1, so the test fails and exits 1; answering Yes reruns
            // the setup with no arguments, which exits 0 and logs the empty line expected below.
            Assert.True(RunForm(new MainForm(Arguments("[ \"$1\" != /S ]")), new[] { DialogResult.Yes }));
            Assert.Equal(new[] { kSetupFailed }, iPrompts);
            Assert.Equal(new[] { "/S /D=" + iFolder, "" }, Lines("setup.log"));
            Assert.Equal(new[] { "started" }, StartedLines());

            // Removing the first run's log lets the next part see whether the application starts
            // again.
            File.Delete(FolderFile("app.log"));
            iPrompts.Clear();
            Assert.True(RunForm(new MainForm(Arguments("exit 1")), new[] { DialogResult.No }));
            Assert.Equal(new[] { kSetupFailed }, iPrompts);
            Assert.False(File.Exists(iSetup));
            Assert.Empty(Lines("app.log"));

            // A setup that cannot be started is reported, not passed over in silence
            iPrompts.Clear();
            string[] lArgs = Arguments("exit 0");
            // Removing the execute bit makes the start fail even though the script would exit 0.
            Run("chmod", "-x " + iSetup);
            Assert.True(RunForm(new MainForm(lArgs), new[] { DialogResult.OK }));
            Assert.Equal(new[] { kSetupFailed }, iPrompts);
            Assert.Empty(Lines("app.log"));
        }

        [Fact]
        public void RunningApplicationIsAskedToCloseAndCancelStopsUpdate()
        {
            string[] lArgs = Arguments("exit 0");
            var lHeld = new ManualResetEvent(false);
            var lQuit = new ManualResetEvent(false);
            // Owns the named mutex the way a running application would; the release happens inside
            // the thread because only the owning thread may release a mutex.
            var lApplication = new Thread(() =>
            {
                using (var lMutex = new Mutex(true, "Global\\" + lArgs[1]))
                {
                    lHeld.Set();
                    lQuit.WaitOne();
                    lMutex.ReleaseMutex();
                }
            });
            lApplication.Start();
            // Waits until the mutex is owned, so the form always finds the application running.
            lHeld.WaitOne();
            try
            {
                Assert.True(RunForm(new MainForm(lArgs), new[] { DialogResult.Cancel }));
            }
            finally
            {
                // Set in finally so the holder thread ends even when an assertion throws.
                lQuit.Set();
                lApplication.Join();
            }
            Assert.Equal(new[] { "Application is running" }, iPrompts);
            Assert.Empty(Lines("setup.log"));
            Assert.Empty(Lines("app.log"));
        }

        [Fact]
        public void BadUsageShowsMessageAndEnds()
        {
            string[] lArgs = Arguments("exit 0");
            // Two bad calls: an exe path that does not exist, and a single argument; each should
            // exit with code 1.
            foreach (string lArguments in new[] { "\"" + lArgs[0] + "\" " + lArgs[1] + " \"" + FolderFile("missing.exe") + "\"", "\"" + lArgs[0] + "\"" })
            {
                using (Process lUpdater = Process.Start("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cupd.exe") + "\" " + lArguments))
                {
                    // --sync waits for a visible window titled with "bad usage"; timeout stops it
                    // after 20 s, giving empty output.
                    string lPrompt = Run("timeout", "20 xdotool search --sync --onlyvisible --name \"bad usage\"").Trim();
                    Assert.NotEqual("", lPrompt);
                    // Return presses OK, after which BadUsage ends the process.
                    Run("xdotool", "windowfocus " + lPrompt + " key Return");
                    Assert.True(lUpdater.WaitForExit(20000));
                    Assert.Equal(1, lUpdater.ExitCode);
                }
            }
            Assert.Empty(Lines("setup.log"));
            Assert.Empty(Lines("app.log"));
        }

        [Fact]
        public void ShiftAtStartShowsDebugLogAndWaitsForExitButton()
        {
            MainForm lForm;
            // A window at a known place gives the synthetic mouse move and key press a target, so
            // Control.ModifierKeys can see Shift; the loop pumps messages until Shift shows or 5 s
            // pass.
            using (var lWindow = new Form { StartPosition = FormStartPosition.Manual, Bounds = new System.Drawing.Rectangle(0, 0, 200, 200) })
            {
                lWindow.Show();
                Application.DoEvents();
                Run("xdotool", "mousemove 100 100 keydown shift");
                for (Stopwatch lClock = Stopwatch.StartNew(); (Control.ModifierKeys & Keys.Shift) == 0 && lClock.ElapsedMilliseconds < 5000; )
                {
                    Application.DoEvents();
                }
                // The form is built while Shift is held, and the key is released only afterwards.
                lForm = new MainForm(Arguments("exit 0"));
                Run("xdotool", "keyup shift");
            }
            ListBox lLog = Find<ListBox>(lForm).Single();
            bool lClicked = false;
            Assert.True(RunForm(lForm, new DialogResult[0], () =>
            {
                // The flag makes sure the Exit button is clicked only once.
                if (!lClicked && lLog.Items.Contains("Worker.Completed: waiting for the user to press Exit button..."))
                {
                    lClicked = true;
                    Find<Button>(lForm).Single(aButton => aButton.Text == "Exit updater").PerformClick();
                }
            }));
            Assert.True(lClicked);
            Assert.Contains("Worker.DoWork: file does not exists, skipping", lLog.Items.Cast<string>());
            // In this mode the setup is logged with no arguments, as an empty line.
            Assert.Equal(new[] { "" }, Lines("setup.log"));
            Assert.Equal(new[] { "started" }, StartedLines());
        }
    }
}
