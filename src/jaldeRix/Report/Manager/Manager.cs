/*
 * Starts the report manager by reading a REGVERSION=<path> argument, looking up the reports folder
 * stored in the registry under that path and adding ReportManager\ to it. All non-empty arguments
 * are then passed to ApplicationStartup. An AssemblyResolve handler is registered first, so
 * libraries the default probe cannot find are loaded from that manager folder, or else from the
 * folder of the running assembly. StartManager returns 100 when a library still cannot be found or
 * loaded, and 0 otherwise, so the resolver and the manager path must both be in place before
 * StartApplication runs.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using _jaldeRix.Report.Manager;

namespace jaldeRix.Report.Manager
{
    public enum TypeEventReturn
    {

        OK = 0,
        CANCEL = 1,
        ERROR = 3,
    };


    public class Manager
    {
        /// <summary>
        /// Folder of the executing assembly, which is the resolver's second place to look.
        /// </summary>
        private string assPath = "";
        /// <summary>
        /// Reports folder plus ReportManager\, ending in a backslash. It stays empty when no
        /// REGVERSION argument is given, and the resolver then probes paths that begin with a
        /// backslash.
        /// </summary>
        private string assPathManager = "";
        [STAThread]
        public int StartManager(string[] args)
        {
            // Counts every non-empty argument, not only REGVERSION ones, and that count becomes
            // the first index StartApplication passes to SetArgument.
            int iPos = 0;
            string CommandParameter = "";
            string gRegPath = "";
            

            // Registered before anything touches ApplicationStartup, so the libraries it needs can
            // be resolved from the manager folder.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            assPath=Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);



            foreach (string cmd in args)
            {
                CommandParameter = cmd.ToString().Trim();

                if (CommandParameter.Length > 0)
                {
                    if (CommandParameter.IndexOf("=") >= 0)
                    {
                        // Only the text between the first and second '=' is kept as the value, the
                        // key match ignores case, and a later REGVERSION argument overrides an
                        // earlier one. For example, regversion=Software\X gives gRegPath
                        // Software\X, and if ReportsPath there holds D:\Rpt, assPathManager
                        // becomes D:\Rpt\ReportManager\.
                        string[] stringsTemp = CommandParameter.Split('=');
                        if (stringsTemp[0].ToUpper().ToString().Equals("REGVERSION") == true)
                        {
                            gRegPath = stringsTemp[1].ToString();
                            assPathManager=PathAddBack(GetRptFolderRegInfo(gRegPath));
                            assPathManager += @"ReportManager\";
                        }
                    }
                    iPos++;
                }
            }

            try
            {
                // Mono lays out ApplicationStartup, and so loads the libraries of its fields, when
                // it compiles the method that uses it: that method is compiled only here, once the
                // handler is registered and the manager folder is known.
                StartApplication(args, iPos);
            }
            catch (System.IO.FileNotFoundException)
            {
                // 100 tells the caller that a required library could not be found, while 0 below
                // means startup returned normally.
                return 100;
            }
            catch (TypeLoadException)
            {
                // Mono reports such a library as a field type of ApplicationStartup that cannot
                // be loaded.
                return 100;
            }
            return 0;

        }

        /// <summary>
        /// Hands each non-empty trimmed argument to ApplicationStartup at consecutive indexes
        /// starting from iPos, then runs its startup. With two non-empty arguments, iPos arrives as
        /// 2, so they are stored at 2 and 3.
        /// </summary>
        private void StartApplication(string[] args, int iPos)
        {
            string CommandParameter = "";
            ApplicationStartup clsCommandLine;
            clsCommandLine = new ApplicationStartup(assPathManager);

            foreach (string cmd in args)
            {
                CommandParameter = cmd.ToString().Trim();

                if (CommandParameter.Length > 0)
                {
                    //Populate clsCommandLine object
                    clsCommandLine.SetArgument(iPos, CommandParameter);
                    iPos++;
                }
            }
            clsCommandLine.ReportManagerStartup();
            clsCommandLine = null;
        }

        /// <summary>
        /// Adds one backslash unless the value already ends with one, so an empty string becomes a
        /// single backslash.
        /// </summary>
        private string PathAddBack(string value)
        {
            if (!value.EndsWith("\\"))
            {
                value = value + "\\";
            }
            return value;
        }

        /// <summary>
        /// Reads ReportsPath from the reports subkey under Design below DesignRegPath, first in
        /// CurrentUser and then in LocalMachine, and returns the trimmed value or an empty string.
        /// A CurrentUser key that lacks the value falls through to LocalMachine, and xyz123 is the
        /// GetValue default that marks the value as absent.
        /// </summary>
        public string GetRptFolderRegInfo(string DesignRegPath)
        {
            object rValue = new object();
            string ret = "";
            RegistryKey rKeyCU, rKeyLM;
            rKeyCU = Registry.CurrentUser.OpenSubKey(DesignRegPath + @"\Design\20-20 Reports\");
            if (rKeyCU != null)
            {
                rValue = rKeyCU.GetValue("ReportsPath", "xyz123");
                rKeyCU.Close();
                if (!rValue.ToString().Equals("xyz123"))
                {
                    ret = rValue.ToString().Trim();
                    return ret;
                }
            }
            rKeyLM = Registry.LocalMachine.OpenSubKey(DesignRegPath + @"\Design\20-20 Reports\");
            if (rKeyLM != null)
            {
                rValue = rKeyLM.GetValue("ReportsPath", "xyz123");
                rKeyLM.Close();
                if (!rValue.ToString().Equals("xyz123"))
                {
                    ret = rValue.ToString().Trim();
                    return ret;
                }
                else
                {
                    return "";
                }
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Takes the simple name before the first comma of the requested full name and tries the
        /// manager folder, then the executable's folder, each first with .dll added and then as
        /// given. Load errors are swallowed so the next folder is still tried, and returning null
        /// leaves the runtime to raise its usual load failure, which StartManager turns into 100.
        /// </summary>
        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            Assembly assemblyToReturn = null;
            string assemblyFullName = args.Name;
            string[] assemblyNameParts = assemblyFullName.Split(',');
            string libraryName = assemblyNameParts[0];
            bool isModuleLoaded = false;
            //Check manager folder
            try
            {
                if (File.Exists(assPathManager + "\\" + libraryName + ".dll") == true)
                {
                    assemblyToReturn = Assembly.LoadFrom(assPathManager + "\\" + libraryName + ".dll");
                }
                else if (File.Exists(assPathManager + "\\" + libraryName) == true)
                {
                    assemblyToReturn = Assembly.LoadFrom(assPathManager + "\\" + libraryName);
                }

                if (assemblyToReturn != null)
                {
                    isModuleLoaded = true;
                }
            }
            catch
            {
            }

            //Check library folder
            try
            {
                if (isModuleLoaded == false)
                {
                    if (File.Exists(assPath + "\\" + libraryName + ".dll") == true)
                    {
                        assemblyToReturn = Assembly.LoadFrom(assPath + "\\" + libraryName + ".dll");
                    }
                    else if (File.Exists(assPath + "\\" + libraryName) == true)
                    {
                        assemblyToReturn = Assembly.LoadFrom(assPath + "\\" + libraryName);
                    }

                    if (assemblyToReturn != null)
                    {
                        isModuleLoaded = true;
                    }
                }
            }
            catch
            {
            }

            return assemblyToReturn;

        }

    }
}
