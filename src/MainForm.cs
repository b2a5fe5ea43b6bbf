/*
 * Runs a chain of setup programs listed in a text file, then relaunches the updated application.
 * The constructor reads three command-line paths. The Load handler checks that the files exist and
 * starts a background worker. The worker waits on a named global mutex until the application has
 * exited, runs each listed setup through RunSetup, and calls StartExe only if at least one setup
 * ran and succeeded. Prompts and log lines reach the UI thread through Invoke. Holding Shift at
 * startup turns on debug mode, which shows the log list, runs setups without silent switches and
 * keeps the window open at the end.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Threading;
namespace cupd
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Text file with one setup path per line, read line by line in the worker.
        /// </summary>
        private string iSetupPath;
        /// <summary>
        /// Mutex name held by the running application; the worker prefixes it with "Global\" so the
        /// mutex is shared across sessions.
        /// </summary>
        private string iMutexName;
        /// <summary>
        /// Application to relaunch; its directory is also the install target passed to silent
        /// setups.
        /// </summary>
        private string iExePath;
        private bool iDebugMode;
        /// <summary>
        /// True on Windows version 6 or later, where setup and relaunch use the "runas" verb to ask
        /// for elevation.
        /// </summary>
        private bool iRunas;

        /// <summary>
        /// Signature of both prompt methods, so the worker can run them on the UI thread through
        /// Invoke and read the boolean reply.
        /// </summary>
        delegate bool DelegatePrompt();

        delegate void DelegateLog(string aMessage);

        /// <summary>
        /// Creates a new instance of the upgrader
        /// </summary>
        /// <param name="args">Contains setup text file, mutex name and the path to the exe file</param>
        public MainForm(string[] args)
        {
            InitializeComponent();
            // Debug mode depends only on Shift being held while the form is created.
            iDebugMode = (ModifierKeys & Keys.Shift) != 0;
            if (iDebugMode)
            {
                // Grows the borderless form and uncovers the second split panel, so the log list
                // and Exit button become visible.
                Height = 175;
                iSplitContainer.Panel2Collapsed = false;
            }
            Log("OS Version " + Environment.OSVersion.Version);
            iRunas = Environment.OSVersion.Version.Major >= 6;
            Log("Runas required: " + iRunas);

            Log("Starting " + Application.ExecutablePath);

            // args must hold at least three entries in this order: setup list, mutex name, exe
            // path.
            iSetupPath = args[0];
            Log(" + setupPath " + iSetupPath);
            iMutexName = args[1];
            Log(" + mutexName " + iMutexName);
            iExePath = args[2];
            Log(" + exePath " + iExePath);
        }

        /// <summary>
        /// Adds to the list only in debug mode; calls from the worker thread go through Invoke
        /// because controls may only be touched on the UI thread.
        /// </summary>
        void Log(string aMessage)
        {
            if (iDebugMode)
            {
                if (InvokeRequired)
                {
                    Invoke(new DelegateLog(Logger), aMessage);
                }
                else
                {
                    Logger(aMessage);
                }
            }
        }

        void Logger(string aMessage)
        {
            iListBox.Items.Add(aMessage);
            // Selecting the newest item keeps the list scrolled to the latest message.
            iListBox.SelectedIndex = iListBox.Items.Count - 1;
        }

        /// <summary>
        /// Runs setup file
        /// </summary>
        /// <param name="aSilent">Whether setup should be run in silent mode</param>
        /// <param name="aPath">Full path to the setup file</param>
        /// <returns>Setup exit code (0 if successful)</returns>
        int RunSetup(Boolean aSilent, string aPath)
        {
            Log("RunSetup: enter");
            int lSetupResult = 0;
            using (Process lSetup = new Process())
            {
                lSetup.StartInfo.FileName = aPath;
                // Silent switches are left out in debug mode, so every setup shows its own
                // interface.
                if (aSilent && !iDebugMode)
                {
                    // For iExePath "C:\App\app.exe" the arguments become "/S /D=C:\App".
                    lSetup.StartInfo.Arguments = "/S /D=" + Path.GetDirectoryName(iExePath);
                }
                Log("RunSetup: exec " + aPath + " " + lSetup.StartInfo.Arguments);
                // UseShellExecute must be true for the Verb to take effect.
                lSetup.StartInfo.UseShellExecute = true;
                lSetup.StartInfo.CreateNoWindow = true;
                if (iRunas)
                {
                    lSetup.StartInfo.Verb = "runas";
                }
                lSetup.Start();
                Log("RunSetup: waiting for exit");
                // Blocks the worker thread until setup ends, so its exit code can be read.
                lSetup.WaitForExit();
                lSetupResult = lSetup.ExitCode;
            }
            Log("RunSetup: leave [" + lSetupResult + "]");
            return lSetupResult;
        }

        /// <summary>
        /// Starts the upgraded application
        /// </summary>
        void StartExe()
        {
            Log("StartExe: enter");
            using (Process lProcess = new Process())
            {
                lProcess.StartInfo.FileName = iExePath;
                lProcess.StartInfo.UseShellExecute = true;
                lProcess.StartInfo.CreateNoWindow = true;
                if (iRunas)
                {
                    lProcess.StartInfo.Verb = "runas";
                }
                // The launched process is not waited for; disposing the Process object only
                // releases its handle.
                lProcess.Start();
            }
            Log("StartExe: leave");
        }

        /// <summary>
        /// This function performs the actual upgrade work
        /// </summary>
        private void iWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Log("Worker.DoWork: enter");
            // Opening the same named mutex as the application lets the wait below detect when the
            // application has released it.
            var lMutex = new Mutex(true, "Global\\" + iMutexName);
            Boolean lResult = false;
            Log("Worker.DoWork: waiting for mutex...");
            try
            {
                // Waits up to 15 seconds per round; each timeout asks the user to close the
                // application, and Cancel ends the worker without running any setup.
                while (!lMutex.WaitOne(15000, false))
                {
                    Log("Worker.DoWork: application is still running, requesting user action");
                    lResult = (Boolean)Invoke(new DelegatePrompt(PromptClose));
                    if (!lResult)
                    {
                        Log("Worker.DoWork: user cancelled operation");
                        return;
                    }
                }
            }
            catch (Exception lException)
            {
                // An exception from the wait is only logged, and the update goes on as if the
                // application had exited.
                Log("Worker.DoWork: " + lException.Message);
            }
            finally
            {
                try
                {
                    // Close runs on every exit path, including the cancel return above.
                    lMutex.Close();
                }
                catch (Exception lException)
                {
                    Log("Worker.DoWork: " + lException.Message);
                }
            }
            Log("Worker.DoWork: application is not running, good");
            // Reset so that a list with no existing entries leaves this false and the application
            // is not relaunched.
            lResult = false;

            using (TextReader lReader = new StreamReader(iSetupPath))
            {
                Log("Worker.DoWork: opened text file " + iSetupPath);
                String lString;
                while ((lString = lReader.ReadLine()) != null)
                {
                    Log("Worker.DoWork: read entry " + lString);
                    // Paths that do not exist are skipped and leave lResult unchanged.
                    if (!File.Exists(lString))
                    {
                        Log("Worker.DoWork: file does not exists, skipping");
                        continue;
                    }
                    lResult = RunSetup(true, lString) == 0;
                    if (!lResult)
                    {
                        // Repeats interactive runs until one returns exit code 0 or the user
                        // declines, so the outer loop only moves on after a success.
                        do
                        {
                            Log("Worker.DoWork: setup did not succeed, request retry");
                            if (!(Boolean)Invoke(new DelegatePrompt(PromptRunInteractive)))
                            {
                                Log("Worker.DoWork: user cancelled operation");
                                // Declining deletes the failed setup file and returns, so the
                                // remaining entries are not run and the application is not
                                // started.
                                Log("Worker.DoWork: assuming update file is bad, removing...");
                                try
                                {
                                    File.Delete(lString);
                                }
                                catch (Exception lException)
                                {
                                    Log("Worker.DoWork: " + lException);
                                }
                                return;
                            }
                            lResult = RunSetup(false, lString) == 0;
                        }
                        while (!lResult);
                    }
                }
            }
                
            // True only when the last existing entry finished with exit code 0, which also means
            // every existing entry before it did.
            if (lResult)
            {
                StartExe();
            }
            Log("Worker.DoWork: leave");
        }

        /// <summary>
        /// Shows application is running prompt
        /// </summary>
        Boolean PromptClose()
        {
            Log("PromptClose: enter");
            // OK means the user says the application is closed, and the mutex wait starts another
            // round.
            return MessageBox.Show(
                this,
                "Cannot perform update while application is running. Please close all application windows and press OK.",
                "Application is running",
                MessageBoxButtons.OKCancel,
                MessageBoxIcon.Error) == DialogResult.OK;
        }

        /// <summary>
        /// Shows please retry installation prompt
        /// </summary>
        Boolean PromptRunInteractive()
        {
            Log("PromptRunInteractive: enter");
            // Yes makes the worker rerun the setup without silent switches; No leads to the file
            // being removed.
            return MessageBox.Show(
                this,
                "Setup failed. Would you like to run setup again in interactive mode?",
                "Error occured while updating application",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Error) == DialogResult.Yes;
        }

        /// <summary>
        /// Starts worker when form loads
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            Log("MainForm.Load: enter");
            // Both the setup list and the application must exist before any work starts; otherwise
            // the worker is never run.
            if (!File.Exists(iSetupPath) || !File.Exists(iExePath))
            {
                Program.BadUsage("file does not exist: " + iSetupPath + "/" + iExePath);
            }
            else
            {
                Log("MainForm.Load: starting async worker");
                iWorker.RunWorkerAsync();
            }
            Log("MainForm.Load: leave");
        }

        /// <summary>
        /// Exits application when upgrade work completes
        /// </summary>
        private void iWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Log("Worker.Completed: enter");
            // Error is set when an exception escaped DoWork, for example while reading the setup
            // list or starting a process.
            if (e.Error != null)
            {
                Log("Worker.Completed: " + e.Error);
                MessageBox.Show(
                    this,
                    "Update failed: " + e.Error.Message,
                    "Error occured while updating application",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
            // In debug mode the form stays open so the log can be read, and only the Exit button
            // closes it.
            if (iDebugMode)
            {
                Log("Worker.Completed: waiting for the user to press Exit button...");
                return;
            }
            Log("Worker.Completed: leave and exiting application");
            Application.Exit();
        }

        private void iExitButton_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }
    }
}
