// Part of the stand-in for the outside utilities library: see RegUtil.cs.
using System;
using System.IO;

namespace _branoVo.Report.Utilities
{
    /// <summary>Writes ReportManager.log in the ProgramData folder while logging is on.</summary>
    public class MsgUtil
    {
        private bool doLogFile = false;
        private string progDataPath = "";

        public void SetDoLogFile(bool DoLogFile)
        {
            doLogFile = DoLogFile;
        }

        public void SetProgDataPath(string ProgDataPath)
        {
            progDataPath = ProgDataPath;
        }

        public void WriteStringToLogFile(string Message, string Source)
        {
            if (doLogFile)
            {
                File.AppendAllText(LogFile(), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + Source + ": " + Message + Environment.NewLine);
            }
        }

        /// <summary>Starts the log afresh for this run.</summary>
        public void WriteClearLog()
        {
            if (doLogFile)
            {
                File.WriteAllText(LogFile(), "");
            }
        }

        private string LogFile()
        {
            return Path.Combine(progDataPath, "ReportManager.log");
        }
    }
}
