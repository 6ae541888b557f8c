// Part of the stand-in for the outside utilities library: see RegUtil.cs. What it asks of the
// design application goes to the stand-in in DesignApplication.cs.
using System;
using System.Text;
using System.Xml;

namespace _branoVo.Report.Utilities
{
    public class CommUtil
    {
        private string xmlString = "";

        /// <summary>
        /// Takes the manager, report and ProgramData folders. The stand-in finds the open design
        /// through the environment, so it needs none of them.
        /// </summary>
        public void SetPath(string RptManagerFolder, string RptFolder, string RptProgDataFolder)
        {
        }

        /// <summary>The key's default value, current user then local machine; "" when absent.</summary>
        public string GetRegistryValue(string Key)
        {
            return RegUtil.GetValue(Key, null);
        }

        public string GetRegistryValue(string Key, string Name)
        {
            return RegUtil.GetValue(Key, Name);
        }

        /// <summary>
        /// Asks the design application for the open design's data and keeps it for
        /// GetXmlString. The input parameters asked with go into the data's Design element, and a
        /// named local file receives a copy. False when no design is open.
        /// </summary>
        public bool GetDesignXML(string OptionsFile, string DesignKey, string RptFolder, string RptProgDataFolder, string LocalFile, string InputParameterXml)
        {
            DesignApplication design = DesignApplication.Running();
            if (design == null)
            {
                return false;
            }
            XmlDocument data = new XmlDocument();
            data.LoadXml(design.GetData());
            if (InputParameterXml != "")
            {
                XmlDocumentFragment parameters = data.CreateDocumentFragment();
                parameters.InnerXml = InputParameterXml;
                data.SelectSingleNode("Project/Design").AppendChild(parameters);
            }
            xmlString = data.OuterXml;
            if (LocalFile != "")
            {
                data.Save(LocalFile);
            }
            return true;
        }

        /// <summary>The same data as GetDesignXML, handed over encoded (UTF-8 in base 64).</summary>
        public bool GetDesignXMLXprtMgr(string OptionsFile, XMLUtil xmlUtil, XmlDocument ResX)
        {
            DesignApplication design = DesignApplication.Running();
            if (design == null)
            {
                return false;
            }
            xmlString = Convert.ToBase64String(Encoding.UTF8.GetBytes(design.GetData()));
            return true;
        }

        /// <summary>Turns the data of GetDesignXMLXprtMgr back into XML.</summary>
        public void DecriptGetData(ref string[] Data)
        {
            Data[0] = Encoding.UTF8.GetString(Convert.FromBase64String(Data[0]));
        }

        public string GetXmlString()
        {
            return xmlString;
        }

        public void SetXmlString(string Xml)
        {
            xmlString = Xml;
        }

        public bool GetDesignMacro(string OptionsFile, string DesignKey, string RptFolder, string RptProgDataFolder, string MacroName, ref string Macro)
        {
            DesignApplication design = DesignApplication.Running();
            return design != null && design.ReadCustomDocMacro(MacroName, ref Macro);
        }

        public bool SetDesignMacro(string OptionsFile, string DesignKey, string RptFolder, string RptProgDataFolder, string MacroName, string Macro)
        {
            DesignApplication design = DesignApplication.Running();
            return design != null && design.WriteCustomDocMacro(MacroName, Macro);
        }

        /// <summary>The open design's job information, "" when no design is open.</summary>
        public string GetXmlJobInfo(string Job)
        {
            DesignApplication design = DesignApplication.Running();
            return design == null ? "" : design.GetJobInfo();
        }

        public bool SetXmlJobInfo(string Job, string Xml)
        {
            DesignApplication design = DesignApplication.Running();
            return design != null && design.SetJobInfo(Xml);
        }

        public bool SetDesignWaitCursor(int State, string OptionsFile, string DesignKey, string RptFolder, string RptProgDataFolder)
        {
            DesignApplication design = DesignApplication.Running();
            return design != null && design.SetWaitCursor(State);
        }
    }
}
