using System;
using System.Windows.Forms;

namespace jaldeRix.Report.Manager
{
    static class Program
    {
        /// <summary>
        /// Starts the report manager with the design application's arguments. The .rpx viewer is
        /// shown modeless, so the message loop goes on while a form of the run is still open.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            int exitCode = new Manager().StartManager(args);
            if (Application.OpenForms.Count > 0)
            {
                Application.Run(Application.OpenForms[0]);
            }
            return exitCode;
        }
    }
}
