// Plain stand-in for the design application, a host program that can't run here. The open
// design is one XML file, named by the design application in the REPORTMANAGER_OPEN_DESIGN
// environment variable of the programs it starts:
//   <OpenDesign><Project><Design>...</Design></Project>
//     <Macros><Macro Name="...">text</Macro></Macros><JobInfo>xml</JobInfo></OpenDesign>
// With no such file the design application counts as not running.
using System;
using System.IO;
using System.Xml;

namespace _branoVo.Report.Utilities
{
    internal class DesignApplication
    {
        private readonly string docName;
        private readonly XmlDocument doc = new XmlDocument();

        private DesignApplication(string DocName)
        {
            docName = DocName;
            doc.Load(docName);
        }

        /// <summary>The running design application, or null when none has a design open.</summary>
        internal static DesignApplication Running()
        {
            string name = Environment.GetEnvironmentVariable("REPORTMANAGER_OPEN_DESIGN");
            return string.IsNullOrEmpty(name) || !File.Exists(name) ? null : new DesignApplication(name);
        }

        /// <summary>The design's data, a Project document.</summary>
        internal string GetData()
        {
            XmlNode project = doc.SelectSingleNode("OpenDesign/Project");
            return project == null ? "" : project.OuterXml;
        }

        internal bool ReadCustomDocMacro(string MacroName, ref string Value)
        {
            XmlElement macro = FindMacro(MacroName);
            if (macro == null)
            {
                return false;
            }
            Value = macro.InnerText;
            return true;
        }

        internal bool WriteCustomDocMacro(string MacroName, string Value)
        {
            XmlElement macro = FindMacro(MacroName);
            if (macro == null)
            {
                macro = doc.CreateElement("Macro");
                macro.SetAttribute("Name", MacroName);
                Child("Macros").AppendChild(macro);
            }
            macro.InnerText = Value;
            return Save();
        }

        internal string GetJobInfo()
        {
            return Child("JobInfo").InnerXml;
        }

        internal bool SetJobInfo(string Xml)
        {
            Child("JobInfo").InnerXml = Xml;
            return Save();
        }

        /// <summary>1 shows the wait cursor, -1 hides it.</summary>
        internal bool SetWaitCursor(int State)
        {
            doc.DocumentElement.SetAttribute("WaitCursor", State == 1 ? "1" : "0");
            return Save();
        }

        private XmlElement FindMacro(string MacroName)
        {
            foreach (XmlElement macro in Child("Macros").SelectNodes("Macro"))
            {
                if (macro.GetAttribute("Name") == MacroName)
                {
                    return macro;
                }
            }
            return null;
        }

        /// <summary>The named child of the open design's root, created when missing.</summary>
        private XmlElement Child(string Name)
        {
            XmlElement child = doc.DocumentElement[Name];
            if (child == null)
            {
                child = (XmlElement)doc.DocumentElement.AppendChild(doc.CreateElement(Name));
            }
            return child;
        }

        private bool Save()
        {
            doc.Save(docName);
            return true;
        }
    }
}
