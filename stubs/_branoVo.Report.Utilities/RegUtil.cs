// Stand-in for the outside utilities library _branoVo.Report.Utilities, which can't be had:
// only the members that the report manager calls, each doing its work for real.
using Microsoft.Win32;

namespace _branoVo.Report.Utilities
{
    /// <summary>
    /// Reads what the design application records under its registry key. The reports key is
    /// "&lt;key&gt;\Design\20-20 Reports"; rights are values of "&lt;key&gt;\Design\Rights".
    /// </summary>
    public class RegUtil
    {
        public string GetRptFolderRegInfo(string DesignRegPath)
        {
            return GetValue(DesignRegPath + @"\Design\20-20 Reports", "ReportsPath").Trim();
        }

        public string GetRptResXRegInfo(string DesignRegPath)
        {
            return GetValue(DesignRegPath + @"\Design\20-20 Reports", "ResXPath").Trim();
        }

        public string GetRptLogRegInfo(string DesignRegPath)
        {
            return GetValue(DesignRegPath + @"\Design\20-20 Reports", "LogToFile").Trim();
        }

        /// <summary>The names of the reports key's subkeys, empty when the key is absent.</summary>
        public string[] GetReportList(string DesignRegPath)
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(DesignRegPath + @"\Design\20-20 Reports");
            if (key == null)
            {
                key = Registry.LocalMachine.OpenSubKey(DesignRegPath + @"\Design\20-20 Reports");
            }
            using (key)
            {
                return key == null ? new string[0] : key.GetSubKeyNames();
            }
        }

        /// <summary>"1" when the numbered right is recorded as granted, else "0".</summary>
        public string UserHasRights(string Right, string DesignRegPath)
        {
            return GetValue(DesignRegPath + @"\Design\Rights", Right).Trim() == "1" ? "1" : "0";
        }

        /// <summary>
        /// A value of the current user's key, else of the local machine's; "" when neither holds
        /// it. A null or empty name reads the key's default value.
        /// </summary>
        internal static string GetValue(string KeyPath, string ValueName)
        {
            foreach (RegistryKey hive in new RegistryKey[] { Registry.CurrentUser, Registry.LocalMachine })
            {
                using (RegistryKey key = hive.OpenSubKey(KeyPath))
                {
                    object value = key == null ? null : key.GetValue(ValueName);
                    if (value != null)
                    {
                        return value.ToString();
                    }
                }
            }
            return "";
        }
    }
}
