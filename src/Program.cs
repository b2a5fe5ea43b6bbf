using System;
using System.Windows.Forms;
namespace cupd
{
    static class Program
    {
        /// <summary>
        /// Starts the updater
        /// </summary>
        /// <param name="args">Contains setup text file, mutex name and the path to the exe file</param>
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length < 3)
            {
                BadUsage("expected 3 arguments, got " + args.Length);
            }
            Application.Run(new MainForm(args));
        }

        /// <summary>
        /// Shows why the updater cannot run and how to call it, then ends the program
        /// </summary>
        /// <param name="aMessage">The reason</param>
        public static void BadUsage(string aMessage)
        {
            MessageBox.Show(
                aMessage + Environment.NewLine + "Usage: cupd <setup list file> <mutex name> <exe path>",
                "Application updater: bad usage",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
            // Closes the forms first: under Mono, forms left open can crash Environment.Exit
            Application.Exit();
            Environment.Exit(1);
        }
    }
}
