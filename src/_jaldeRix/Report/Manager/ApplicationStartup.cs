/*
 * Drives one report run for a host design application, from command-line arguments to a shown
 * report or a launched program. SetArgument must run after the constructor and before
 * ReportManagerStartup, which loads shared resources and then picks a report in one of three ways:
 * from a dialog, by id, or by a direct path. RunReport(XmlNode) takes a report's settings node
 * through several steps: option loading, a rights check, data retrieval around an options dialog,
 * configurable event lists and resource merging. It then shows a viewer for ".rpx" paths or starts
 * a process for ".exe" paths. Fields such as rptPath, RptFolder, silentopt and CommonResXFile
 * carry state between these steps.
 */
using System;
using System.Reflection;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Windows.Forms;
using _branoVo.Report.Utilities;
using _branoVo.ReportAR6.UI;
using Microsoft.Win32;
using jaldeRix.Report.Manager;

namespace _jaldeRix.Report.Manager
{
	/// <summary>
	/// Start up class of the Report manager
	/// </summary>
    class ApplicationStartup
    {
        public const int VersionXSLAlain = 0;
        /// <summary>
        /// Set only by a CALLER argument, and upper-cased there. ReportManagerStartup does report
        /// work only when this equals "DESIGN".
        /// </summary>
        private string caller;
        /// <summary>
        /// True only after SILENT=Y. It replaces the report dialog with a lookup by REPORTID, or
        /// with a direct run of rptPath when no id was given.
        /// </summary>
        private bool silent;
        /// <summary>
        /// Set by SILENTOPT=Y, and also forced true inside RunReport when the XSL file is missing
        /// or the options carry Mode="Silent"; while true, the options dialog is skipped. Because
        /// it is a field, a value forced during one run stays set for any later run on the same
        /// instance.
        /// </summary>
        private bool silentopt;
        /// <summary>
        /// Helpers for paths, registry, logging and resource lookup. The constructor creates them,
        /// and every method after it assumes they are non-null.
        /// </summary>
        private CommUtil commUtil = null;
        private RegUtil regUtil = null;
        private MsgUtil msgUtil = null;
        private XMLUtil xmlUtil = null;
        /// <summary>
        /// Resource document queried for every user-facing string through xmlUtil.GetRessource,
        /// whose third argument is the default text. It is loaded in ReportManagerStartup, extended
        /// with report-specific entries by GetResXFiles, and passed by ref to the dialogs.
        /// CopyResXInGetData later copies its entries into the report data.
        /// </summary>
        private XmlDocument CommonResXFile = null;
        /// <summary>
        /// Kept across runs so that RunReport can dispose a viewer left from a previous report
        /// before it creates the next one.
        /// </summary>
        private ReportViewer rptViewer = null;

        /// <summary>
        /// Full path of the report layout or program. Its last four characters pick the output at
        /// the end of RunReport, so it must hold at least four characters by then.
        /// </summary>
        private string rptPath = "";
        /// <summary>
        /// Registry subpath given by REGVERSION. Registry lookups append \design or
        /// \Design\Settings to it, and launched programs receive it, quoted, as their only
        /// argument. The constructor resets it to "", so SetArgument must follow construction.
        /// </summary>
        private string DesignRegPath = "";
        private string rptIdentification = "";
        /// <summary>
        /// Report folder and its program-data folder. Both stay empty until RunReport derives them
        /// from the selected report's Path and OptionsPath nodes.
        /// </summary>
        private string RptFolder = "";
        private string RptProgDataFolder = "";
        /// <summary>
        /// Folder handed to the constructor. It is passed on to the options dialog, to the event
        /// lists as a library search folder, and to every commUtil.SetPath call.
        /// </summary>
        private string RptManagerFolder = "";
        /// <summary>
        /// Resolved OptionsPath of the current report, used only as an argument to
        /// SetDesignWaitCursor.
        /// </summary>
        private string l_rptPath = "";

        public ApplicationStartup(string _RptManagerFolder)
        {
            // Field initializers set all these fields to null before the constructor body runs, so
            // each check here always creates a fresh instance.
            if (commUtil == null)
            {
                commUtil = new CommUtil();
            }
            if (regUtil == null)
            {
                regUtil = new RegUtil();
            }
            if (msgUtil == null)
            {
                msgUtil = new MsgUtil();
            }
            if (xmlUtil == null)
            {
                xmlUtil = new XMLUtil();
            }
            if (CommonResXFile == null)
            {
                CommonResXFile = new XmlDocument();
                // With XmlResolver set to null, this document resolves no external entities or
                // DTDs when loaded. Every XmlDocument in this class that loads from a file path
                // gets the same setting.
                CommonResXFile.XmlResolver = null;
            }
            caller = "";
            DesignRegPath = "";
            RptManagerFolder = _RptManagerFolder;
            // RptFolder and RptProgDataFolder are still "" here, so this call registers only the
            // manager folder. RunReport repeats SetPath once the selected report's folders are
            // known.
            commUtil.SetPath(RptManagerFolder, RptFolder, RptProgDataFolder);
            // Both flags start false; SetArgument turns silent on, and SetArgument or RunReport
            // turn silentopt on.
            silent = false;
            silentopt = false;
        }
        /// <summary>
        /// The finalizer only drops its references to the helpers and the viewer; it calls no
        /// Dispose.
        /// </summary>
        ~ApplicationStartup()
        {
            commUtil = null;
            regUtil = null;
            msgUtil = null;
            xmlUtil = null;

            CommonResXFile = null;

            if (rptViewer != null)
            {
                rptViewer = null;
            }
        }

        public void ReportManagerStartup()
        {
            // Becomes true once a report was launched or a silent lookup finished. If it is still
            // false at the end, one generic error box is shown, so each early return in this
            // method skips that box.
            bool bRetVal = false;
            // Both registry reads use DesignRegPath, so SetArgument must have supplied REGVERSION
            // first. The log setting turns the log file on only when it reads exactly "-1"; any
            // other value, including an empty one, turns it off.
            string rptResXRegInfo = regUtil.GetRptResXRegInfo(DesignRegPath);
            string rptLogRegInfo = regUtil.GetRptLogRegInfo(DesignRegPath);

            if (rptLogRegInfo == "-1")
            {
                msgUtil.SetDoLogFile(true);
            }
            else
            {
                msgUtil.SetDoLogFile(false);
            }

            // Log files go under the design DataPath with the fixed folder name from the code
            // appended, so a DataPath of C:\Data gives C:\Data\ plus that name. An empty DataPath
            // still yields a rooted path, because PathAddBack turns "" into a single backslash.
            msgUtil.SetProgDataPath(Path.Combine(PathAddBack(GetRegistryKeyValue(DesignRegPath + "\\design", "DataPath")), "2020Reports"));

            // This startup entry is written before the resource file is loaded, so its lookup runs
            // against a CommonResXFile that is still empty.
            WriteLog(xmlUtil.GetRessource(CommonResXFile, "LBL AppStartUp", "Application start up."), "ReportManager(ReportManagerStartUp)");
            // An empty resource path or a missing file is not an error: startup continues with the
            // empty document. Only a file that exists but fails to load aborts startup, with a
            // message box and without the generic error box.
            if (rptResXRegInfo != "")
            {
                if (File.Exists(rptResXRegInfo))
                {
                    try
                    {
                        CommonResXFile.Load(rptResXRegInfo);
                    }
                    catch
                    {
                        MessageBox.Show("Failed to load the common ResX File as ressources.");
                        return;
                    }
                }
            }

            msgUtil.WriteClearLog();

            try
            {
                WriteLog(xmlUtil.GetRessource(CommonResXFile, "LBL ReportCaller", "Report caller is ") + caller.ToString(), "ReportManager(ReportManagerStartUp)");

                // Any caller other than "DESIGN", including no caller at all, skips all report
                // work. bRetVal then stays false and the method ends with the generic error box.
                if (caller == "DESIGN")
                {
                    ReportDialog ReportDialog;
                    XmlNode xnode;
                    // Interactive path: the dialog is filled from the registry report list and the
                    // DataPath folder, and the user picks one entry.
                    if (!silent)
                    {
                        ReportDialog = new ReportDialog(ref CommonResXFile);
                        ReportDialog.subKeyRptList = regUtil.GetReportList(DesignRegPath);
                        ReportDialog.PopulateListBox(PathAddBack(this.GetRegistryKeyValue(DesignRegPath + "\\design", "DataPath")), DesignRegPath);
                        ReportDialog.Text = xmlUtil.GetRessource(CommonResXFile, "MSG ReportDialog", "Report Dialog");
                        // Cancel returns at once, without the error box. Any result other than OK
                        // or Cancel falls out of the switch with bRetVal false, so the error box
                        // follows.
                        switch (ReportDialog.ShowDialog())
                        {
                            case DialogResult.OK:
                                WriteLog(xmlUtil.GetRessource(CommonResXFile, "LBL ReportSelected", "Report selected"), "ReportManager(ReportManagerStartUp)");
                                // The selected item's runtime type is compared by its full name as
                                // a string. Only ListXML entries run; any other selection leaves
                                // bRetVal false.
                                if (ReportDialog.rptSelected.GetType().ToString() == "jaldeRix.Report.Manager.ListXML")
                                {
                                    WriteLog(xmlUtil.GetRessource(CommonResXFile, "LBL ReportInListXML", "Report in the list is XML Type settings"), "ReportManager(ReportManagerStartUp)");
                                    XmlNode xmlNode = ((ListXML)ReportDialog.rptSelected).CurrentNode;
                                    // rptPath becomes the resolved Path plus a backslash plus
                                    // RptName: a Path resolving to C:\R\Sales and RptName
                                    // Sales.rpx give C:\R\Sales\Sales.rpx. An empty or absent Path
                                    // leaves rptPath as it was, possibly from an RPTPATH argument.
                                    // A missing RptName node throws, and the outer catch logs it.
                                    if ((xmlNode.SelectSingleNode("Path") != null) && (xmlNode.SelectSingleNode("Path").InnerText.ToString().Length > 0))
                                    {
                                        rptPath = FormatRepPath(xmlNode.SelectSingleNode("Path").InnerText.ToString());
                                        rptPath = rptPath + "\\" + xmlNode.SelectSingleNode("RptName").InnerText.ToString();
                                    }
                                    bRetVal = RunReport(xmlNode);
                                    // RunReport's own result is replaced by true, so failures
                                    // inside it are reported only by its own message boxes, never
                                    // by the generic box.
                                    bRetVal = true;
                                }
                                break;
                            case DialogResult.Cancel:
                                return;
                        }
                        ReportDialog.Dispose();
                        ReportDialog = null;
                    }
                    else
                    {
                        // Silent path with a REPORTID: the list the dialog would show is built
                        // without showing the dialog, then searched.
                        if (!rptIdentification.Equals(""))
                        {
                            ReportDialog = new ReportDialog(ref CommonResXFile);
                            ReportDialog.subKeyRptList = regUtil.GetReportList(DesignRegPath);
                            ReportDialog.PopulateListBox(PathAddBack(this.GetRegistryKeyValue(DesignRegPath + "\\design", "DataPath")), DesignRegPath);
                            ListXML[] list = ReportDialog.GetReportList();
                            bool boolFound = false;
                            int j = 0;
                            xnode = null;
                            // Linear search in which the first entry whose UniqueId or Name text
                            // equals the id exactly, case-sensitively, wins. An entry lacking
                            // either child node throws on InnerText, which ends the search in the
                            // outer catch.
                            while (!boolFound && j < list.Length)
                            {
                                if ((list[j].CurrentNode.SelectSingleNode("UniqueId").InnerText.ToString().Equals(rptIdentification))
                                    || (list[j].CurrentNode.SelectSingleNode("Name").InnerText.ToString().Equals(rptIdentification)))
                                {
                                    xnode = list[j].CurrentNode;
                                    boolFound = true;
                                }
                                j++;
                            }
                            if (boolFound)
                            {
                                // rptPath is set from the found report as the interactive
                                // branch sets it from the picked one.
                                rptPath = FormatRepPath(xnode.SelectSingleNode("Path").InnerText.ToString()) + "\\" + xnode.SelectSingleNode("RptName").InnerText.ToString();
                                bRetVal = RunReport(xnode);
                            }
                            else
                            {
                                // An id that matches nothing shows a message box ending with the
                                // id itself; its title and prefix come from the resource file.
                                MessageBox.Show(xmlUtil.GetRessource(CommonResXFile, "LBL CannotFindReport", "Report caller is ") + rptIdentification, xmlUtil.GetRessource(CommonResXFile, "LBL ReportInManager", "Report Manager"));
                            }
                            // Set true whether or not the report was found or ran, so the generic
                            // error box never follows this branch.
                            bRetVal = true;
                            ReportDialog.Dispose();
                            ReportDialog = null;
                        }
                        else
                        {
                            // With no id given, the RPTPATH value is started as a program through
                            // RunReport(string), but only when SILENTOPT=Y was passed as well.
                            // Otherwise nothing runs and the generic box is shown.
                            if ((rptPath.Trim().Length > 0) && (silentopt == true))
                            {
                                bRetVal = RunReport(rptPath);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any branch are logged here. The generic box then follows unless
                // bRetVal was already true.
                WriteLog(ex.Message.ToString(), "ReportManager(ReportManagerStartUp)");
            }

            if (!bRetVal)
            {
                MessageBox.Show("An Error occured while generating report. Please see log file for more information.");
            }
            return;
        }

        /// <summary>
        /// Launch the execution of an external report file (.EXE)
        /// </summary>
        /// <returns>a boolean value that indicates if the report ran successfuly</returns>
        private bool RunReport(string ReportName)
        {
            // Starts ReportName as a process, with DesignRegPath wrapped in double quotes as its
            // only argument; a DesignRegPath of Software\App is passed as "Software\App" with the
            // quotes. The result is true once Process.Start returns without throwing, and the
            // started program's outcome is not awaited. Any exception, such as one for a missing
            // file, is logged and yields false.
            bool bRetVal = false;
            try
            {
                WriteLog(xmlUtil.GetRessource(CommonResXFile, "LBL LaunchExternalEXE", "Launch external EXE file: ") + ReportName.ToString(), "ReportManager(RunReport)");
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(ReportName);
                startInfo.Arguments = "\"" + DesignRegPath + "\"";
                System.Diagnostics.Process.Start(startInfo);
                bRetVal = true;
                startInfo = null;
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message.ToString(), "ReportManager(RunReport)");
            }
            return bRetVal;
        }

        #region RunReport for XML Report Type Settings

        /// <summary>
        /// Run the Report selected in the Report List
        /// </summary>
        /// <returns>a boolean value that indicates if the report ran successfuly</returns>
        private bool RunReport(XmlNode p_ReportInfo)
        {
            // Holds the report data returned by the GetData calls. It starts empty, and the later
            // checks treat an empty OuterXml as no data, which skips the event lists that act on
            // data.
            XmlDocument GetData = new XmlDocument();
            GetData.XmlResolver = null;
            XmlDocument OptionsData = null;
            XmlDocument OptionsDataList = null;
            XmlNode xnSilentReport = null;
            // One-element array passed by ref so that the GetData readers can hand back the
            // returned XML string in slot 0.
            string[] RepData = new string[1];
            string XslPath = "";
            bool bRetVal = false;

            // Registry value for the report folder, later passed on as the ReportPath argument.
            // GetResXFile skips the report-specific resources when this value is "".
            string regKey = regUtil.GetRptFolderRegInfo(DesignRegPath);

            // These fields must be set before SetPath and the wait cursor calls, which read them.
            // RptProgDataFolder is the parent of the options file: an OptionsPath resolving to
            // C:\R\Opts\a.xml gives C:\R\Opts. A missing Path or OptionsPath node throws here,
            // outside any try, so the exception reaches the caller's catch.
            RptFolder = FormatRepPath(p_ReportInfo.SelectSingleNode("Path").InnerText.ToString());
            RptProgDataFolder = Directory.GetParent(FormatRepPath(p_ReportInfo.SelectSingleNode("OptionsPath").InnerText.ToString())).FullName.ToString();
            l_rptPath = FormatRepPath(p_ReportInfo.SelectSingleNode("OptionsPath").InnerText.ToString());
            commUtil.SetPath(RptManagerFolder, RptFolder, RptProgDataFolder);

            // The first argument is 1 before busy work and -1 just before the dialog, the viewer
            // or the launched program. The calls alternate in that way through the run.
            commUtil.SetDesignWaitCursor(1, l_rptPath, DesignRegPath, RptFolder, RptProgDataFolder);

            try
            {
                // GenerateOptionsXML returns true even when the options file is missing. In that
                // case OptionsData stays null and the whole options and data block below is
                // skipped.
                if (GenerateOptionsXML(p_ReportInfo, regKey, RptFolder, RptProgDataFolder, ref OptionsData) == false)
                {
                    WriteLog(xmlUtil.GetRessource(CommonResXFile, "LBL GenerateOptionList", "Generate options list of the report."), "ReportManager(RunReport)");
                    MessageBox.Show(xmlUtil.GetRessource(CommonResXFile, "LBL GenerateOptionList", "Generate options list of the report."), xmlUtil.GetRessource(CommonResXFile, "LBL ReportInManager", "Report Manager"));
                    return bRetVal;
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message.ToString(), "ReportManager(RunReport)");
                MessageBox.Show(ex.Message.ToString(), xmlUtil.GetRessource(CommonResXFile, "LBL ReportInManager", "Report Manager"));
                return bRetVal;
            }
            if (OptionsData != null)
            {
                // When the options root carries SecurMgr="1", the user needs at least one of the
                // two rights codes checked below. The report stops only when both checks return
                // "0".
                XmlNode xSecurMgr = OptionsData.SelectSingleNode("ReportOptions/@SecurMgr");
                if (xSecurMgr != null)
                {
                    if (xSecurMgr.InnerText.Equals("1"))
                    {
                        string bUserRights = regUtil.UserHasRights("7000", DesignRegPath);
                        string bUserRightsRen = regUtil.UserHasRights("7100", DesignRegPath);
                        if ((bUserRights.Equals("0")) && (bUserRightsRen.Equals("0")))
                        {
                            WriteLog("Invalid User Rights", "ReportManager(RunReport)");
                            MessageBox.Show(xmlUtil.GetRessource(CommonResXFile, "LBL ErrorSecurity", "Access right restricted."), xmlUtil.GetRessource(CommonResXFile, "LBL ReportInManager", "Report Manager"));
                            return bRetVal;
                        }
                    }
                }
            }

            try
            {
                // A true result with an empty slot leaves GetData empty, which is normal when
                // DataBeforeDialog is absent or "0". A false result, or a returned string that is
                // not well-formed XML, stops the run with a message box.
                if (ReadGetDataBeforeDialog(ref p_ReportInfo, ref RepData, RptFolder, RptProgDataFolder) == true)
                {
                    if (RepData[0] != null)
                    {
                        if (RepData[0].Length > 0)
                        {
                            GetData.LoadXml(RepData[0].ToString());
                        }
                    }
                }
                else
                {
                    MessageBox.Show(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorFirstEventList", "An error occured while executing the first list of events."), xmlUtil.GetRessource(CommonResXFile, "LBL ReportInManager", "Report Manager"));
                    return bRetVal;
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message.ToString(), "ReportManager(RunReport)");
                MessageBox.Show(ex.Message.ToString(), xmlUtil.GetRessource(CommonResXFile, "LBL ReportInManager", "Report Manager"));
                return bRetVal;
            }

            try
            {
                // XslPath is optional. When the node names a file that does not exist, the path is
                // blanked and silentopt is forced true, so the options dialog is not shown for
                // this report.
                if (p_ReportInfo.SelectSingleNode("XslPath") != null)
                {
                    XslPath = FormatRepPath(p_ReportInfo.SelectSingleNode("XslPath").InnerText.ToString());
                    if (File.Exists(XslPath) == false)
                    {
                        XslPath = "";
                        silentopt = true;
                    }
                    WriteLog(xmlUtil.GetRessource(CommonResXFile, "LBL ReportXslPath", "Report XslPath value:") + XslPath, "ReportManager(RunReport)");
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message.ToString(), "ReportManager(RunReport)");
                MessageBox.Show(ex.Message.ToString(), xmlUtil.GetRessource(CommonResXFile, "LBL ReportInManager", "Report Manager"));
                return bRetVal;
            }

            try
            {
                // Merges the report's own resources into CommonResXFile before the options dialog
                // is built, so the dialog and all later messages use the merged entries.
                GetResXFile(p_ReportInfo, regKey);
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message.ToString(), "ReportManager(RunReport)");
                MessageBox.Show(ex.Message.ToString(), xmlUtil.GetRessource(CommonResXFile, "LBL ReportInManager", "Report Manager"));
                return bRetVal;
            }

            // Everything from here down to SetLanguageInGetData needs an options document. Without
            // one, the run goes straight to the resource copy with xnSilentReport still null.
            if (OptionsData != null)
            {
                // OptionsData is a loaded, non-null document here, so its OuterXml is never empty.
                // The pre-dialog events therefore run whether or not data was fetched before the
                // dialog.
                if ((GetData != null && !GetData.OuterXml.ToString().Equals("")) || !OptionsData.OuterXml.ToString().Equals(""))
                {
                    // Launch the list of command line to run before the dialog
                    TypeEventReturn bEventsList = EventListBeforeDialog(DesignRegPath, PathAddBack(FormatRepPath(p_ReportInfo.SelectSingleNode("Path").InnerText.ToString())), RptManagerFolder, RptFolder, RptProgDataFolder, ref OptionsData, ref GetData);
                    // ERROR shows a message box and CANCEL returns quietly; either way the run
                    // stops with false.
                    if (bEventsList == TypeEventReturn.ERROR)
                    {
                        WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorEventList", "An error occured in Event List."), "ReportManager(RunReport)");
                        MessageBox.Show(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorEventList", "An error occured in Event List."), xmlUtil.GetRessource(CommonResXFile, "LBL ReportInManager", "Report Manager"));
                        return bRetVal;
                    }
                    else
                    {
                        if (bEventsList == TypeEventReturn.CANCEL)
                        {
                            return bRetVal;
                        }
                    }
                }

                // Show the Options dialog
                try
                {
                    // An earlier silentopt, from SILENTOPT=Y or a missing XSL file, takes
                    // precedence. Otherwise the options root's Mode attribute decides, and only
                    // the exact value "Silent" skips the dialog.
                    if (silentopt == false)
                    {
                        xnSilentReport = OptionsData.SelectSingleNode("ReportOptions/@Mode");
                        if (xnSilentReport != null)
                        {
                            silentopt = (xnSilentReport.InnerText.ToString().Equals("Silent"));
                        }
                    }
                    if (silentopt == false)
                    {
                        _jaldeRix.Report.OptionDialog.OptionDialog optDlgOptions = new _jaldeRix.Report.OptionDialog.OptionDialog(ref OptionsData, XslPath, GetData, ref CommonResXFile, RptManagerFolder, RptFolder, RptProgDataFolder, DesignRegPath);
                        optDlgOptions.Text = "";
                        // The title is a description followed by the localized word for options. A
                        // ResXDesc attribute is looked up in the resources; otherwise the
                        // Description text is used as is, so Description "Sales" gives "Sales
                        // Options" with the default text.
                        xnSilentReport = p_ReportInfo.SelectSingleNode("Description/@ResXDesc");
                        if (xnSilentReport != null)
                        {
                            optDlgOptions.Text = xmlUtil.GetRessource(CommonResXFile, xnSilentReport.InnerText.ToString(), "") + " ";
                        }
                        else
                        {
                            xnSilentReport = p_ReportInfo.SelectSingleNode("Description");
                            if (xnSilentReport != null)
                            {
                                optDlgOptions.Text = xnSilentReport.InnerText.ToString() + " ";
                            }
                        }
                        optDlgOptions.Text = optDlgOptions.Text + xmlUtil.GetRessource(CommonResXFile, "MSG OptionsDialogTitle", "Options");
                        // The wait cursor is reset just before the modal dialog and set again once
                        // the dialog returns.
                        commUtil.SetDesignWaitCursor(-1, l_rptPath, DesignRegPath, RptFolder, RptProgDataFolder);
                        optDlgOptions.ShowDialog();
                        // Status is matched by substring, so any status containing "SAVE" or "OK"
                        // triggers the save. OptionsDataList is only tested for null;
                        // SaveOptionsXML writes from OptionsData, which the dialog received by
                        // ref.
                        if (optDlgOptions.GetStatus().IndexOf("SAVE") >= 0 || optDlgOptions.GetStatus().IndexOf("OK") >= 0)
                        {
                            OptionsDataList = optDlgOptions.GetOptionsListXML();
                            if (OptionsDataList != null)
                            {
                                if (SaveOptionsXML(p_ReportInfo, regKey, RptFolder, RptProgDataFolder, ref OptionsData) == false)
                                {
                                    MessageBox.Show(xmlUtil.GetRessource(CommonResXFile, "MSG FailedSaveMacro", "Failed to save Design Macro."), xmlUtil.GetRessource(CommonResXFile, "LBL ReportInManager", "Report Manager"));
                                    return bRetVal;
                                }
                            }
                        }
                        // A cancelled dialog ends the run with true, so ReportManagerStartup shows
                        // no error box, and no data is fetched or shown.
                        if (optDlgOptions.GetStatus().IndexOf("CANCELLED") >= 0)
                        {
                            optDlgOptions.Dispose();
                            optDlgOptions = null;
                            return true;
                        }
                        optDlgOptions.Dispose();
                        optDlgOptions = null;
                    }
                }
                catch (Exception ex)
                {
                    WriteLog(ex.Message.ToString(), "ReportManager(RunReport)");
                    MessageBox.Show(ex.Message.ToString(), xmlUtil.GetRessource(CommonResXFile, "LBL ReportInManager", "Report Manager"));
                    return bRetVal;
                }

                commUtil.SetDesignWaitCursor(1, l_rptPath, DesignRegPath, RptFolder, RptProgDataFolder);
               

                // Post-dialog events marked to run before data retrieval run only when data was
                // already fetched before the dialog.
                if (GetData != null && !GetData.OuterXml.ToString().Equals(""))
                {
                    // Launch the list of command line to run after the dialog, before the GetData request
                    TypeEventReturn bEventsList = EventListAfterDialog(true, DesignRegPath, PathAddBack(FormatRepPath(p_ReportInfo.SelectSingleNode("Path").InnerText.ToString())), RptManagerFolder, RptFolder, RptProgDataFolder, ref OptionsData, ref GetData);
                    if (bEventsList == TypeEventReturn.ERROR)
                    {
                        WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorEventList", "An error occured in Event List."), "ReportManager(RunReport)");
                        MessageBox.Show(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorEventList", "An error occured in Event List."), xmlUtil.GetRessource(CommonResXFile, "LBL ReportInManager", "Report Manager"));
                        return bRetVal;
                    }
                    else
                    {
                        if (bEventsList == TypeEventReturn.CANCEL)
                        {
                            return bRetVal;
                        }
                    }
                }


                // The first Standard element anywhere in the options is handed to GetData as its
                // input parameters; if there is none, an empty string is passed.
                string ParameterXml = "";
                XmlNode standardOptions = OptionsData.SelectSingleNode(@"//Standard");
                if (standardOptions != null)
                {
                    ParameterXml = standardOptions.OuterXml.ToString();
                }

                // Call GetData
                bool retVal = ReadGetDataAfterDialog(ref p_ReportInfo, ref RepData, RptFolder, RptProgDataFolder, ParameterXml);
                if (retVal == true)
                {
                    if (RepData[0] != null && RepData[0].Length > 0)
                    {
                        GetData.LoadXml(RepData[0].ToString());
                    }
                }
                else
                {
                    MessageBox.Show(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorRetrievingGetData", "An error happened while requesting data."), xmlUtil.GetRessource(CommonResXFile, "LBL ReportInManager", "Report Manager"));
                    return bRetVal;
                }

                // Set Language information in Xml created by GetData module
                xnSilentReport = SetLanguageInGetData(ref GetData, ref OptionsData);
            }
            // Copy ResX data in Xml Design Data 
            xnSilentReport = CopyResXInGetData(GetData, xnSilentReport);
          
            // Launch the list of command line to run after the dialog, after the GetData request
            if ((GetData != null) && (string.IsNullOrEmpty(GetData.OuterXml) == false))
            {
                // Second group of post-dialog events: those without Before or with Before=0. They
                // run on the final data after the resources were copied in, and ERROR or CANCEL
                // stops the run as before.
                TypeEventReturn bEventsList = EventListAfterDialog(false, DesignRegPath, PathAddBack(FormatRepPath(p_ReportInfo.SelectSingleNode("Path").InnerText.ToString())), RptManagerFolder, RptFolder, RptProgDataFolder, ref OptionsData, ref GetData);
                
                if (bEventsList == TypeEventReturn.ERROR)
                {
                    WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorEventList", "An error occured in Event List."), "ReportManager(RunReport)");
                    MessageBox.Show(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorEventList", "An error occured in Event List."), xmlUtil.GetRessource(CommonResXFile, "LBL ReportInManager", "Report Manager"));
                    return bRetVal;
                }
                else
                {
                    if (bEventsList == TypeEventReturn.CANCEL)
                    {
                        return bRetVal;
                    }
                }
            }

            // Only the last four characters decide the output, compared case-insensitively.
            // Both report branches set rptPath from the report's Path and RptName before this run;
            // it must hold at least four characters, or Substring throws. This line
            // is outside any try block here, so the exception reaches the caller's catch.
            if (this.rptPath.Trim().Substring(this.rptPath.Trim().Length - 4).ToLower().CompareTo(".rpx") == 0)
            {
                // Viewer branch: the catalog check, the optional debug copy and the viewer
                // construction all report failures through this catch, which ends the run with
                // false.
                try
                {
                    // The data must contain a Catalog element with at least one Item child;
                    // without one, the viewer is not opened.
                    xnSilentReport = GetData.SelectSingleNode("//Catalog[Item]");
                    if (xnSilentReport == null)
                    {
                        WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorNoCatalogInXML", "The report XML output does not have any catalog content."), "ReportManager(RunReport)");
                        MessageBox.Show(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorNoCatalogInXML", "The report XML output does not have any catalog content."), xmlUtil.GetRessource(CommonResXFile, "LBL ReportInManager", "Report Manager"));
                        return bRetVal;
                    }

                    // A file named RequestXmlOutput.txt beside the report layout acts as a switch.
                    // When it is present, the final data is saved beside it as
                    // XmlOutputForTesting.xml, overwriting any earlier copy.
                    if (File.Exists(PathAddBack(Path.GetDirectoryName(this.rptPath)) + "RequestXmlOutput.txt") == true)
                    {
                        GetData.Save(PathAddBack(Path.GetDirectoryName(this.rptPath)) + "XmlOutputForTesting.xml");
                    }

                    // Add field name to XML
                    XmlNodeList xRPXRefFields = null;
                    if (OptionsData != null)
                    {
                        // The RPXReference names stay null when there is no options document, and
                        // the viewer receives that null by ref.
                        xRPXRefFields = OptionsData.SelectNodes("ReportOptions/RPXReference/Name");
                    }
                    // pdbPath is the value commUtil reads from the design registry key; manPath is
                    // the folder of the running assembly.
                    string pdbPath = commUtil.GetRegistryValue(DesignRegPath + "\\design");
                    string manPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                    #region Action 14530-273179
                    // A viewer from an earlier run on this instance is disposed before the new one
                    // replaces it.
                    if (this.rptViewer != null)
                    {
                        this.rptViewer.Dispose();
                        this.rptViewer = null;
                    }
                    this.rptViewer = new ReportViewer(DesignRegPath, rptPath, manPath, RptProgDataFolder, pdbPath, ref GetData, ref OptionsData, ref xRPXRefFields);
                    #endregion Action 14530-273179

                    commUtil.SetDesignWaitCursor(-1, l_rptPath, DesignRegPath, RptFolder, RptProgDataFolder);
                    // Show is not modal, so RunReport returns true while the viewer stays open.
                    this.rptViewer.Show();

                    bRetVal = true;
                }
                catch (Exception ex)
                {
                    WriteLog(ex.Message.ToString(), "ReportManager(RunReport)");
                    MessageBox.Show(ex.Message.ToString(), xmlUtil.GetRessource(CommonResXFile, "LBL ReportInManager", "Report Manager"));
                    return bRetVal;
                }
            }
            else
            {
                try
                {
                    // Only an ".exe" tail starts a process, with DesignRegPath quoted as its
                    // argument as in RunReport(string). Any other extension leaves the result
                    // false without a message here.
                    commUtil.SetDesignWaitCursor(-1, l_rptPath, DesignRegPath, RptFolder, RptProgDataFolder);
                    if (this.rptPath.Trim().Substring(this.rptPath.Trim().Length - 4).ToLower().CompareTo(".exe") == 0)
                    {
                        System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(this.rptPath);
                        startInfo.Arguments = "\"" + this.DesignRegPath + "\"";
                        System.Diagnostics.Process.Start(startInfo);
                        bRetVal = true;
                        startInfo = null;
                    }
                }
                catch (Exception ex)
                {
                    WriteLog(ex.Message.ToString(), "ReportManager(RunReport)");
                    MessageBox.Show(ex.Message.ToString(), xmlUtil.GetRessource(CommonResXFile, "LBL ReportInManager", "Report Manager"));
                    return bRetVal;
                }
            }

            GetData = null;
            RepData = null;
            return bRetVal;
        }

        /// <summary>
        /// Set the Language in the Getdata using the callback Function
        /// </summary>
        /// <param name="xmlDesDoc">xmldocument</param>
        /// <param name="xmlOptionsList">xmldocument</param>
        /// <returns>an XML node to add to the XMLDesDoc</returns>
        private XmlNode SetLanguageInGetData(ref XmlDocument xmlDesDoc, ref XmlDocument xmlOptionsList)
        {
            #region Language Information
            // Each of the four style settings is written into ReportOptions/Options/General,
            // updating an existing node or adding one; CreateChild adds nothing when General
            // itself is missing. The values come from GetFontInfo, which always returns true, so
            // this block always runs, using "" for unset fields and "0" for an unset alignment.
            XmlNode tmpnode;
            string StyleCharset = "";
            string StyleFontSize = "";
            string StyleFontName = "";
            string StyleAlign = "0";

            if (GetFontInfo(ref StyleAlign, ref StyleCharset, ref StyleFontSize, ref StyleFontName))
            {
                tmpnode = xmlOptionsList.SelectSingleNode("ReportOptions/Options/General/StyleAlignment");
                if (tmpnode != null)
                {
                    tmpnode.InnerText = StyleAlign;
                }
                else
                {
                    this.CreateChild(ref xmlOptionsList, "ReportOptions/Options/General", "StyleAlignment", StyleAlign);
                }
                tmpnode = xmlOptionsList.SelectSingleNode("ReportOptions/Options/General/StyleCharset");
                if (tmpnode != null)
                {
                    tmpnode.InnerText = StyleCharset.ToString();
                }
                else
                {
                    this.CreateChild(ref xmlOptionsList, "ReportOptions/Options/General", "StyleCharset", StyleCharset.ToString());
                }

                tmpnode = xmlOptionsList.SelectSingleNode("ReportOptions/Options/General/StyleFontSize");
                if (tmpnode != null)
                {
                    tmpnode.InnerText = StyleFontSize.ToString();
                }
                else
                {
                    this.CreateChild(ref xmlOptionsList, "ReportOptions/Options/General", "StyleFontSize", StyleFontSize.ToString());
                }

                tmpnode = xmlOptionsList.SelectSingleNode("ReportOptions/Options/General/StyleFontName");
                if (tmpnode != null)
                {
                    tmpnode.InnerText = StyleFontName.ToString();
                }
                else
                {
                    this.CreateChild(ref xmlOptionsList, "ReportOptions/Options/General", "StyleFontName", StyleFontName);
                }
            }
            #endregion Language Information

            // Create Currency Node
            string sCurrencyCode = "USD";
            // Currency defaults to "USD" and is replaced by the data's Design/Pricing/CurrencyCode
            // when that node exists. The result is then stored under
            // ReportOptions/Options/Currency.
            tmpnode = xmlDesDoc.SelectSingleNode(@"//Design/Pricing/CurrencyCode");
            if (tmpnode != null)
            {
                sCurrencyCode = tmpnode.InnerText.ToString();
            }

            tmpnode = xmlOptionsList.SelectSingleNode("ReportOptions/Options/Currency");
            if (tmpnode != null)
            {
                tmpnode.InnerText = sCurrencyCode;
            }
            else
            {
                this.CreateChild(ref xmlOptionsList, "ReportOptions/Options", "Currency", sCurrencyCode);
            }

            // Create ProgramDataPath
            tmpnode = xmlOptionsList.SelectSingleNode("ReportOptions/Options/ProgramDataPath");
            // ProgramDataPath receives RptProgDataFolder, the options file's parent folder set in
            // RunReport.
            if (tmpnode != null)
            {
                tmpnode.InnerText = RptProgDataFolder;
            }
            else
            {
                this.CreateChild(ref xmlOptionsList, "ReportOptions/Options", "ProgramDataPath", RptProgDataFolder);
            }

            // Merge getdata returned Xml with xmloptionslist xml
            if (xmlDesDoc != null && !xmlDesDoc.OuterXml.ToString().Equals("") && xmlOptionsList != null)
            {
                // The whole Options block, including the nodes just added, is deep-copied into
                // Project/Design of the data. This needs non-empty data; if Project/Design is
                // absent, SelectSingleNode returns null and AppendChild throws.
                tmpnode = xmlOptionsList.SelectSingleNode("ReportOptions/Options");
                if (tmpnode != null)
                {
                    XmlNode xmlNode = xmlDesDoc.ImportNode(tmpnode, true);
                    xmlDesDoc.SelectSingleNode("Project/Design").AppendChild(xmlNode);
                }
            }
            // The returned node is the Options node when the merge ran. Otherwise it is the result
            // of the ProgramDataPath lookup, which is null when that node was just created.
            return tmpnode;
        }

        /// <summary>
        /// Copy the resx data in the getdata xml file
        /// </summary>
        /// <param name="xmlDesDoc">xmldocument</param>
        /// <param name="tmpnode">xmlnode</param>
        /// <returns>xmlnode</returns>
        private XmlNode CopyResXInGetData(XmlDocument xmlDesDoc, XmlNode tmpnode)
        {
            // Create node with ressources
            if ((xmlDesDoc != null) && (!xmlDesDoc.OuterXml.ToString().Equals(""))
                && (CommonResXFile != null && CommonResXFile.SelectSingleNode("root") != null)
                && (xmlDesDoc.SelectSingleNode("Project/Design") != null))
            {
                // Runs only when the data is non-empty, the resource document has a top-level root
                // element, and the data has Project/Design; otherwise the incoming node is
                // returned unchanged. A new root element collects deep copies of every data entry
                // from the resources and is appended under Project/Design. Because the entries are
                // copied, later changes to CommonResXFile do not reach the data.
                tmpnode = xmlDesDoc.CreateElement("root");
                XmlNodeList xnList = CommonResXFile.SelectNodes("//data");
                if (tmpnode != null && xnList != null)
                {
                    for (int ii = 0; ii < xnList.Count; ii++)
                    {
                        tmpnode.AppendChild(xmlDesDoc.ImportNode(xnList.Item(ii), true));
                    }
                }
                if (tmpnode != null)
                {
                    xmlDesDoc.SelectSingleNode("Project/Design").AppendChild(tmpnode);
                }
                xnList = null;
            }
            return tmpnode;
        }

        private void GetResXFile(XmlNode p_ReportInfo, string ReportPath)
        {
            // Only reports whose settings have a ResXPath node go further. The report's file is
            // used only when ReportPath, the report-folder registry value, is non-empty and the
            // resolved file exists. Otherwise GetResXFiles receives "" and only logs that there is
            // no report-specific file.
            if (p_ReportInfo.SelectSingleNode("ResXPath") != null)
            {
                string CustResXFile = "";
                // Only retreive report resx if report path found
                if (ReportPath != "")
                {
                    if (File.Exists(FormatRepPath(p_ReportInfo.SelectSingleNode("ResXPath").InnerText.ToString())) == true)
                    {
                        CustResXFile = FormatRepPath(p_ReportInfo.SelectSingleNode("ResXPath").InnerText.ToString());
                    }
                }

                if (CommonResXFile == null)
                {
                    CommonResXFile = new XmlDocument();
                    CommonResXFile.XmlResolver = null;
                }
                GetResXFiles(ref CommonResXFile, CustResXFile);
            }
        }

        private void CreateChild(ref XmlDocument xmlDoc, string ParentName, string NodeName, string NodeValue)
        {
            // Appends a new element with the given text under the first node matching ParentName.
            // If no node matches, the element is created but never attached, so the document does
            // not change.
            XmlNode xTmp = xmlDoc.CreateElement(NodeName);
            if (xTmp != null)
            {
                xTmp.InnerText = NodeValue;
                XmlNode xParent = xmlDoc.SelectSingleNode(ParentName);
                if (xParent != null)
                {
                    xParent.AppendChild(xTmp);
                }
            }
        }

        /// <summary>
        /// Convert the numvalue passed to a Integer
        /// </summary>
        /// <param name="numvalue">string</param>
        /// <returns>the integer</returns>
        private int CvtToInt(string numvalue)
        {
            // Tries Convert.ToInt32 first and, on any exception, parses again with
            // XmlConvert.ToInt32. An exception from that second parse is not caught and reaches
            // the caller, while a null string gives 0 from Convert.ToInt32.
            int retval = 0;
            try
            {
                retval = Convert.ToInt32(numvalue);
            }
            catch
            {
                retval = XmlConvert.ToInt32(numvalue);
            }
            return retval;
        }

        /// <summary>
        /// Retreive the Font Name, Charset, Size and alignment
        /// (RTL or LTR) for the 20-20 Design User Language
        /// </summary>
        /// <param name="StyleAlign">alignment for charset values</param>
        /// <param name="StyleCharset"></param>
        /// <param name="StyleFontSize"></param>
        /// <param name="StyleFontName"></param>
        /// <returns>true if successful</returns>
        private bool GetFontInfo(ref string StyleAlign, ref string StyleCharset, ref string StyleFontSize, ref string StyleFontName)
        {
            // Reads four values from the Settings subkey of the design registry path through
            // GetRegistryKeyValue, which checks the current-user hive before the local-machine
            // one. Each ref argument changes only when its value is non-empty, so the caller's
            // defaults survive otherwise, and the result is always true.
            bool boolRet = true;

            GetRegistryKeyValue(DesignRegPath + "\\design", "Language");
            string CsetVal = GetRegistryKeyValue(DesignRegPath + "\\Design\\Settings", "DefaultReportFontCharSet");
            if (CsetVal.CompareTo("") != 0)
            {
                StyleCharset = CsetVal;
            }

            string FSZVal = GetRegistryKeyValue(DesignRegPath + "\\Design\\Settings", "DefaultReportFontSize");
            if (FSZVal.CompareTo("") != 0)
            {
                StyleFontSize = FSZVal;
            }

            string FNMVal = GetRegistryKeyValue(DesignRegPath + "\\Design\\Settings", "DefaultReportFontName");
            if (FNMVal.CompareTo("") != 0)
            {
                StyleFontName = FNMVal;
            }

            string RightVal = GetRegistryKeyValue(DesignRegPath + "\\Design\\Settings", "DefaultReportRightToLeft");
            if (RightVal.CompareTo("") != 0)
            {
                StyleAlign = RightVal;

            }
            return boolRet;
        }

        /// <summary>
        /// Read Before Dialog call to the GetData module
        /// </summary>
        /// <param name="p_ReportInfo">node containing the report information from the registry</param>
        /// <param name="xmlRet">string array that holds the xml values</param>
        /// <param name="RptFolder">report folder</param>
        /// <param name="RptProgDataFolder">ProgramData/2020Reports folder</param>
        /// <returns>true is successful, otherwise false</returns>
        private bool ReadGetDataBeforeDialog(ref XmlNode p_ReportInfo, ref string[] xmlRet, string RptFolder, string RptProgDataFolder)
        {
            // Returns true without fetching when DataBeforeDialog is absent or its text is exactly
            // "0". Otherwise commUtil fetches the data: GetDesignXML for ordinary reports, or the
            // manager variant when the report has the manager node checked below, in which case
            // the result also passes through DecriptGetData. True needs a non-empty string in slot
            // 0, whose XML is not checked here, and any exception is logged and gives false.
            bool boolRetVal = false;
            string strOptXML = "";
            bool boolXpr = true;
            try
            {
                strOptXML = FormatRepPath(p_ReportInfo.SelectSingleNode("OptionsPath").InnerText.ToString());
                XmlNode xnGetData = p_ReportInfo.SelectSingleNode("DataBeforeDialog");
                if (xnGetData != null)
                {
                    if (xnGetData.InnerText.ToString().Equals("0") == false)
                    {
                        if (p_ReportInfo.SelectSingleNode("GetDataXprtManager") == null)
                        {
                            string strLocalFile = "";
                            // An optional FileName attribute names a local data file in the
                            // options file's folder: options C:\R\opt.xml and FileName d.xml give
                            // C:\R\d.xml. An empty or absent attribute passes "".
                            XmlNode LocalFileOpt = xnGetData.SelectSingleNode("@FileName");
                            if (LocalFileOpt != null)
                            {
                                if (LocalFileOpt.InnerText.ToString().CompareTo("") != 0)
                                {
                                    strLocalFile = PathAddBack(Path.GetDirectoryName(strOptXML));
                                    strLocalFile += LocalFileOpt.InnerText.ToString();
                                }
                            }
                            boolXpr = commUtil.GetDesignXML(strOptXML, DesignRegPath + "\\design", RptFolder, RptProgDataFolder, strLocalFile, "");
                        }
                        else
                        {
                            boolXpr = commUtil.GetDesignXMLXprtMgr(strOptXML, xmlUtil, CommonResXFile);
                        }

                        if (boolXpr == true)
                        {
                            // Unlike ReadGetDataAfterDialog, this reader does not reset commUtil's
                            // XML buffer after copying it.
                            xmlRet[0] = commUtil.GetXmlString();
                            if (p_ReportInfo.SelectSingleNode("GetDataXprtManager") != null)
                            {
                                commUtil.DecriptGetData(ref xmlRet);
                            }

                            // VALIDATE IF GETDATA RETURNED VALID XML
                            if (xmlRet[0].Length > 0)
                            {
                                boolRetVal = true;
                            }
                            else
                            {
                                WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorInvalidGetData", "Invalid GetData XML."), "ReportManager(ReadGetDataBeforeDialog)");
                            }
                        }
                        else
                        {
                            WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorInvalidGetDataXML", "Error retreiving GetData xml information."), "ReportManager(ReadGetDataBeforeDialog)");
                        }
                    }
                    else
                    {
                        boolRetVal = true;
                    }
                }
                else
                {
                    boolRetVal = true;
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message.ToString(), "ReportManager(ReadGetDataBeforeDialog)");
            }
            return boolRetVal;
        }

        /// <summary>
        /// Read data after dialog in the Getdata module
        /// </summary>
        /// <param name="p_ReportInfo"></param>
        /// <param name="xmlRet"></param>
        /// <param name="RptFolder"></param>
        /// <param name="RptProgDataFolder"></param>
        /// <param name="InputParameterXml"></param>
        /// <returns></returns>
        private bool ReadGetDataAfterDialog(ref XmlNode p_ReportInfo, ref string[] xmlRet, string RptFolder, string RptProgDataFolder, string InputParameterXml)
        {
            // Differs from the before-dialog reader in three ways. An absent DataAfterDialog node
            // still triggers a fetch, and only the text "0" skips it. InputParameterXml is passed
            // to GetDesignXML, no local file name is used, and commUtil's buffer is cleared after
            // each read.
            bool boolRetVal = false;
            string strOptXML = "";
            bool boolXpr = true;
            try
            {
                strOptXML = FormatRepPath(p_ReportInfo.SelectSingleNode("OptionsPath").InnerText.ToString());
                XmlNode xnGetData = p_ReportInfo.SelectSingleNode("DataAfterDialog");
                if (xnGetData != null)
                {
                    if (xnGetData.InnerText.ToString().Equals("0") == false)
                    {
                        XmlNode xSecurVer = p_ReportInfo.SelectSingleNode("GetDataXprtManager");
                        if (xSecurVer == null)
                        {
                            boolXpr = commUtil.GetDesignXML(strOptXML, DesignRegPath + "\\design", RptFolder, RptProgDataFolder, "", InputParameterXml);
                        }
                        else
                        {
                            boolXpr = commUtil.GetDesignXMLXprtMgr(strOptXML, xmlUtil, CommonResXFile);
                        }

                        if (boolXpr == true)
                        {
                            xmlRet[0] = commUtil.GetXmlString();
                            if (xSecurVer != null)
                            {
                                commUtil.DecriptGetData(ref xmlRet);
                            }

                            // Clear out GetData xml buffer
                            commUtil.SetXmlString("");

                            // VALIDATE IF GETDATA RETURNED VALID XML
                            if (xmlRet[0].Length > 0)
                            {
                                boolRetVal = true;
                            }
                            else
                            {
                                WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorInvalidGetData", "Invalid GetData XML."), "ReportManager(ReadGetDataAfterDialog)");
                            }
                        }
                        else
                        {
                            WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorInvalidGetDataXML", "Error retreiving GetData xml information."), "ReportManager(ReadGetDataAfterDialog)");
                        }
                    }
                    else
                    {
                        boolRetVal = true;
                    }
                }
                else
                {
                    // The branch for an absent DataAfterDialog node repeats the fetch, the
                    // decryption, the buffer reset and the length check above.
                    XmlNode xSecurVer = p_ReportInfo.SelectSingleNode("GetDataXprtManager");
                    if (xSecurVer == null)
                    {
                        boolXpr = commUtil.GetDesignXML(strOptXML, DesignRegPath + "\\design", RptFolder, RptProgDataFolder, "", InputParameterXml);
                    }
                    else
                    {
                        boolXpr = commUtil.GetDesignXMLXprtMgr(strOptXML, xmlUtil, CommonResXFile);
                    }

                    if (boolXpr == true)
                    {
                        xmlRet[0] = commUtil.GetXmlString();
                        if (xSecurVer != null)
                        {
                            commUtil.DecriptGetData(ref xmlRet);
                        }

                        // Clear out GetData xml buffer
                        commUtil.SetXmlString("");

                        // VALIDATE IF GETDATA RETURNED VALID XML
                        if (xmlRet[0].Length > 0)
                        {
                            boolRetVal = true;
                        }
                        else
                        {
                            WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorInvalidGetData", "Invalid GetData XML."), "ReportManager(ReadGetDataAfterDialog)");
                        }
                    }
                    else
                    {
                        WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorInvalidGetDataXML", "Error retreiving GetData xml information."), "ReportManager(ReadGetDataAfterDialog)");
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message.ToString(), "ReportManager(ReadGetDataAfterDialog)");
            }
            return boolRetVal;
        }

        /// <summary>
        /// Launch the list of command to execute before the Options dialog.
        /// </summary>
        /// <param name="DesignRegistryKey"></param>
        /// <param name="ReportPath"></param>
        /// <param name="RptOptionPath"></param>
        /// <param name="RptFolder"></param>
        /// <param name="RptProgDataFolder"></param>
        /// <param name="OptionsDoc"></param>
        /// <param name="xmlDesDoc"></param>
        /// <returns>TypeEventReturn indicating if the user clicked cancel or if the transformation completed</returns>
        private TypeEventReturn EventListBeforeDialog(string DesignRegistryKey, string ReportPath, string RptOptionPath, string RptFolder, string RptProgDataFolder, ref XmlDocument OptionsDoc, ref XmlDocument xmlDesDoc)
        {
            // Runs each ReportOptions/PreDialogEvents/Event in document order, dispatching on its
            // Type attribute, compared case-insensitively with XSL, COMFUNCTION or FUNCTION; other
            // types, and events without Type, are skipped. The result starts as OK and ends as the
            // last value set, and an ERROR or CANCEL ends the loop. Exceptions give ERROR.
            TypeEventReturn bRetVal = TypeEventReturn.OK;
            // sProcName, Obj_Name and sFuncName live outside the loop. An event with an empty or
            // absent Name, Object or Function therefore reuses the value left by an earlier event.
            string sProcName = "";
            string Obj_Name = "";
            string sFuncName = "";
            string sFilePath;
            XmlNode xnProcName;
            XmlNode attrType;
            XmlNode xnFilePath;
            XmlNode xnObjName;
            XmlNode xnFuncName;
            try
            {
                string sXpath = "";

                sXpath = "ReportOptions/PreDialogEvents/Event";
                XmlNodeList xEventCommands = OptionsDoc.SelectNodes(sXpath);
                if (xEventCommands != null && xEventCommands.Count > 0)
                {
                    for (int ii = 0; ii < xEventCommands.Count; ii++)
                    {
                        sFilePath = "";
                        attrType = xEventCommands.Item(ii).Attributes.GetNamedItem("Type");
                        if (attrType != null)
                        {
                            if (attrType.InnerText.ToUpper().CompareTo("XSL") == 0)
                            {
                                xnFilePath = xEventCommands.Item(ii).SelectSingleNode("FilePath");
                                if (xnFilePath != null)
                                {
                                    // ReportPath already ends with a backslash, so FilePath is
                                    // appended directly, as in C:\R\Sales\ plus pre.xsl. A missing
                                    // file is skipped without any message and leaves the result
                                    // unchanged.
                                    sFilePath = ReportPath + xnFilePath.InnerText.ToString();
                                    if (File.Exists(sFilePath) == true)
                                    {
                                        if (!LaunchXSLTransformation(ref sFilePath, ref xmlDesDoc))
                                        {
                                            WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorCallingXSL", "Error calling XSL transformation on XML."), "ReportManager(EventListAfterDialog)");
                                            bRetVal = TypeEventReturn.ERROR;
                                        }
                                    }
                                }
                            }
                            else if (attrType.InnerText.ToUpper().CompareTo("COMFUNCTION") == 0)
                            {
                                xnObjName = xEventCommands.Item(ii).SelectSingleNode("Object");
                                if (xnObjName != null)
                                {
                                    if (xnObjName.InnerText.ToString().Length > 0)
                                    {
                                        Obj_Name = xnObjName.InnerText.ToString();
                                    }
                                }
                                xnFuncName = xEventCommands.Item(ii).SelectSingleNode("Function");
                                if (xnFuncName != null)
                                {
                                    if (xnFuncName.InnerText.ToString().Length > 0)
                                    {
                                        sFuncName = xnFuncName.InnerText.ToString();
                                    }
                                }
                                if (Obj_Name.Length > 0 && sFuncName.Length > 0)
                                {
                                    // A COMFUNCTION event replaces the data document with the XML
                                    // the component returns, and any failure sets ERROR.
                                    if (!LaunchFunctionCallCOM(Obj_Name, sFuncName, ref xmlDesDoc))
                                    {
                                        WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorExternalProcess", "Error executing external process call."), "ReportManager(EventListAfterDialog)");
                                        bRetVal = TypeEventReturn.ERROR;
                                    }
                                }
                            }
                            else if (attrType.InnerText.ToUpper().CompareTo("FUNCTION") == 0)
                            {
                                xnProcName = xEventCommands.Item(ii).SelectSingleNode("Name");
                                if (xnProcName != null)
                                {
                                    if (xnProcName.InnerText.ToString().Length > 0)
                                    {
                                        sProcName = xnProcName.InnerText.ToString();
                                    }
                                }
                                xnObjName = xEventCommands.Item(ii).SelectSingleNode("Object");
                                if (xnObjName != null)
                                {
                                    if (xnObjName.InnerText.ToString().Length > 0)
                                    {
                                        Obj_Name = xnObjName.InnerText.ToString();
                                    }
                                }
                                xnFuncName = xEventCommands.Item(ii).SelectSingleNode("Function");
                                if (xnFuncName != null)
                                {
                                    if (xnFuncName.InnerText.ToString().Length > 0)
                                    {
                                        sFuncName = xnFuncName.InnerText.ToString();
                                    }
                                }
                                if (sProcName.Length > 0 && Obj_Name.Length > 0 && sFuncName.Length > 0)
                                {
                                    // A FUNCTION event calls a method in a .NET library that may
                                    // rewrite both the data and the options document. Its return
                                    // value becomes the loop's result directly.
                                    bRetVal = LaunchFunctionCallBeforeOptDlg(sProcName, Obj_Name, sFuncName, DesignRegistryKey, RptOptionPath, RptFolder, RptProgDataFolder, ref OptionsDoc, ref xmlDesDoc);
                                    if (bRetVal == TypeEventReturn.ERROR)
                                    {
                                        WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorExternalProcess", "Error executing external process call."), "ReportManager(EventListAfterDialog)");
                                    }
                                }
                            }
                        }
                        switch (bRetVal)
                        {
                            case TypeEventReturn.CANCEL:
                                // Setting ii to 2147483645 ends the loop: the loop's increment
                                // makes it 2147483646, which fails ii < Count unless the list
                                // holds more events than that.
                                ii = 2147483645;
                                break;
                            case TypeEventReturn.ERROR:
                                ii = 2147483645;
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message.ToString(), "ReportManager(EventListAfterDialog)");
                bRetVal = TypeEventReturn.ERROR;
            }
            return bRetVal;
        }

        /// <summary>
        /// Launch the list of command to execute after the Options dialog.
        /// </summary>
        private TypeEventReturn EventListAfterDialog(bool BeforeGetData, string DesignRegistryKey, string ReportPath, string RptOptionPath, string RptFolder, string RptProgDataFolder, ref XmlDocument OptionsDoc, ref XmlDocument xmlDesDoc)
        {
            // Same dispatch and loop exit as EventListBeforeDialog, applied to
            // ReportOptions/PostDialogEvents/Event and split into two groups by the Before
            // attribute. BeforeGetData selects the group that runs before data retrieval.
            TypeEventReturn bRetVal = TypeEventReturn.OK;
            string sProcName = "";
            string Obj_Name = "";
            string sFuncName = "";
            string sFilePath;
            XmlNode xnProcName;
            XmlNode attrType;
            XmlNode xnFilePath;
            XmlNode xnObjName;
            XmlNode xnFuncName;
            try
            {
                string sXpath = "";

                // Call only Event before data (value of attribute Before=1)
                if (BeforeGetData == true)
                {
                    // @Before!=0 is true only when the attribute exists and differs from 0, while
                    // the second filter takes events with no Before or with Before=0. The two
                    // groups are complementary, so each event runs exactly once: Before="1" runs
                    // before retrieval, and an event without Before runs after it.
                    sXpath = "ReportOptions/PostDialogEvents/Event[@Before!=0]";
                }
                else
                {
                    sXpath = "ReportOptions/PostDialogEvents/Event[not(@Before) or @Before=0]";
                }

                XmlNodeList xEventCommands = OptionsDoc.SelectNodes(sXpath);
                if (xEventCommands != null && xEventCommands.Count > 0)
                {
                    for (int ii = 0; ii < xEventCommands.Count; ii++)
                    {
                        sFilePath = "";
                        attrType = xEventCommands.Item(ii).Attributes.GetNamedItem("Type");
                        if (attrType != null)
                        {
                            if (attrType.InnerText.ToUpper().CompareTo("XSL") == 0)
                            {
                                xnFilePath = xEventCommands.Item(ii).SelectSingleNode("FilePath");
                                if (xnFilePath != null)
                                {
                                    sFilePath = ReportPath + xnFilePath.InnerText.ToString();
                                    if (File.Exists(sFilePath) == true)
                                    {
                                        if (!LaunchXSLTransformation(ref sFilePath, ref xmlDesDoc))
                                        {
                                            WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorCallingXSL", "Error calling XSL transformation on XML."), "ReportManager(EventListAfterDialog)");
                                            bRetVal = TypeEventReturn.ERROR;
                                        }
                                    }
                                }
                            }
                            else if (attrType.InnerText.ToUpper().CompareTo("COMFUNCTION") == 0)
                            {
                                xnObjName = xEventCommands.Item(ii).SelectSingleNode("Object");
                                if (xnObjName != null)
                                {
                                    if (xnObjName.InnerText.ToString().Length > 0)
                                    {
                                        Obj_Name = xnObjName.InnerText.ToString();
                                    }
                                }
                                xnFuncName = xEventCommands.Item(ii).SelectSingleNode("Function");
                                if (xnFuncName != null)
                                {
                                    if (xnFuncName.InnerText.ToString().Length > 0)
                                    {
                                        sFuncName = xnFuncName.InnerText.ToString();
                                    }
                                }
                                if (Obj_Name.Length > 0 && sFuncName.Length > 0)
                                {
                                    if (!LaunchFunctionCallCOM(Obj_Name, sFuncName, ref xmlDesDoc))
                                    {
                                        WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorExternalProcess", "Error executing external process call."), "ReportManager(EventListAfterDialog)");
                                        bRetVal = TypeEventReturn.ERROR;
                                    }
                                }
                            }
                            else if (attrType.InnerText.ToUpper().CompareTo("FUNCTION") == 0)
                            {
                                xnProcName = xEventCommands.Item(ii).SelectSingleNode("Name");
                                if (xnProcName != null)
                                {
                                    if (xnProcName.InnerText.ToString().Length > 0)
                                    {
                                        sProcName = xnProcName.InnerText.ToString();
                                    }
                                }
                                xnObjName = xEventCommands.Item(ii).SelectSingleNode("Object");
                                if (xnObjName != null)
                                {
                                    if (xnObjName.InnerText.ToString().Length > 0)
                                    {
                                        Obj_Name = xnObjName.InnerText.ToString();
                                    }
                                }
                                xnFuncName = xEventCommands.Item(ii).SelectSingleNode("Function");
                                if (xnFuncName != null)
                                {
                                    if (xnFuncName.InnerText.ToString().Length > 0)
                                    {
                                        sFuncName = xnFuncName.InnerText.ToString();
                                    }
                                }
                                if (sProcName.Length > 0 && Obj_Name.Length > 0 && sFuncName.Length > 0)
                                {
                                    // FUNCTION events in the first group work on the options
                                    // document, because data retrieval has not happened yet. Those
                                    // in the second group work on the data document.
                                    if (BeforeGetData)
                                    {
                                        bRetVal = LaunchFunctionCall(sProcName, Obj_Name, sFuncName, DesignRegistryKey, RptOptionPath, RptFolder, RptProgDataFolder, ref OptionsDoc);
                                        if (bRetVal == TypeEventReturn.ERROR)
                                        {
                                            WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorExternalProcess", "Error executing external process call."), "ReportManager(EventListAfterDialog)");
                                        }
                                    }
                                    else
                                    {
                                        bRetVal = LaunchFunctionCall(sProcName, Obj_Name, sFuncName, DesignRegistryKey, RptOptionPath, RptFolder, RptProgDataFolder, ref xmlDesDoc);
                                        if (bRetVal == TypeEventReturn.ERROR)
                                        {
                                            WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorExternalProcess", "Error executing external process call."), "ReportManager(EventListAfterDialog)");
                                        }
                                    }
                                }
                            }
                        }
                        switch (bRetVal)
                        {
                            case TypeEventReturn.CANCEL:
                                ii = 2147483645;
                                break;
                            case TypeEventReturn.ERROR:
                                ii = 2147483645;
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message.ToString(), "ReportManager(EventListAfterDialog)");
                bRetVal = TypeEventReturn.ERROR;
            }
            return bRetVal;
        }

        /// <summary>
        /// Launch an XSL transformation on the getdata xml using the XSL file passed in parameter
        /// </summary>
        /// <param name="FilePath">the XSL filepath</param>
        /// <param name="xmlDesDoc">the xmldocument to TRANSFORM</param>
        /// <returns>true is successful, otherwise false</returns>
        private bool LaunchXSLTransformation(ref string FilePath, ref XmlDocument xmlDesDoc)
        {
            // Loads the stylesheet from FilePath, transforms xmlDesDoc into a memory stream, and
            // reloads xmlDesDoc in place from the output text. A load or transform exception is
            // only logged, and a failed transform leaves the stream empty, which logs an empty
            // result and returns false with the document untouched. True needs non-empty output
            // that parses as XML.
            bool bRetVal = false;
            XslTransform _Trans = null;
            MemoryStream _Output_Stream = new MemoryStream();
            try
            {
                _Trans = new XslTransform();
                _Trans.Load(FilePath);
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message.ToString(), "ReportManager(LaunchXSLTransform)");
            }
            if (xmlDesDoc != null && _Trans != null)
            {
                try
                {
                    _Trans.Transform(xmlDesDoc, null, _Output_Stream);
                }
                catch (Exception ex)
                {
                    WriteLog(ex.Message.ToString(), "ReportManager(LaunchXSLTransform)");
                }
            }
            else
            {
                if (xmlDesDoc == null)
                {
                    WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorInvalidXMLforXSL", "Invalid xml file for XSL transformation."), "ReportManager(LaunchXSLTransform)");
                }
                if (_Trans == null)
                {
                    WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorCreatingXSLObject", "Error creating XSL transformation object."), "ReportManager(LaunchXSLTransform)");
                }
                return bRetVal;
            }

            _Output_Stream.Position = 0;
            StreamReader stReader = new StreamReader(_Output_Stream);
            string xmlOutput = stReader.ReadToEnd().ToString();
            if (xmlOutput.Length > 0)
            {
                try
                {
                    // Any text before an XML declaration, such as leading whitespace, is cut off.
                    // Output that starts with the declaration, or has none, is used as is.
                    int iPosStart = xmlOutput.IndexOf("<?xml");
                    if (iPosStart > 0)
                    {
                        xmlOutput = xmlOutput.Substring(iPosStart);
                    }
                    xmlDesDoc.LoadXml(xmlOutput.ToString());
                    bRetVal = true;
                }
                catch (Exception ex)
                {
                    WriteLog(ex.Message.ToString(), "ReportManager(LaunchXSLTransform)");
                }
            }
            else
            {
                WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorXSLResultEmpty", "XSL transformation result is empty."), "ReportManager(LaunchXSLTransform)");
            }
            _Trans = null;
            _Output_Stream.Dispose();
            _Output_Stream = null;
            stReader.Dispose();
            stReader = null;
            xmlOutput = "";
            return bRetVal;
        }

        /// <summary>
        /// Save the resulting options list after the dialog, into the report macro of the design.
        /// </summary>
        /// <param name="p_ReportInfo"></param>
        /// <param name="ReportPath"></param>
        /// <param name="RptFolder"></param>
        /// <param name="RptProgDataFolder"></param>
        /// <param name="xmlOptionsList"></param>
        /// <returns></returns>
        private bool SaveOptionsXML(XmlNode p_ReportInfo, string ReportPath, string RptFolder, string RptProgDataFolder, ref XmlDocument xmlOptionsList)
        {
            // Writes the dialog's choices back in a fixed order. Input parameters go into the
            // options file and the options list, and Design-scope values go into a per-design
            // macro keyed by the report's UniqueId. Window geometry and Report-scope values go
            // into the options file, and SaveDesignInfo values go into the job info. Each step
            // logs its own errors and continues, and true is returned only after the options file
            // is saved.
            bool boolRetVal = false;
            XmlDocument LocalFileOpt = null;
            XmlNodeList CurrentNodeValueList;
            XmlNode nodexml = null;
            XmlNode tmpNode;
            string nodeName = "";
            string parentName = "";
            string strRptId = "";
            string strLocalOpt = "";
            string strOpt = "";
            string sOpt = "";
            string strOptPath = "";
            try
            {
                // LocalFileOpt stays null when the options file is missing. The later steps then
                // throw and log inside their try blocks, and the final Save throws to the caller.
                if (p_ReportInfo.SelectSingleNode("OptionsPath") != null)
                {
                    strOptPath = FormatRepPath(p_ReportInfo.SelectSingleNode("OptionsPath").InnerText.ToString());
                    if (File.Exists(strOptPath))
                    {
                        LocalFileOpt = new XmlDocument();
                        LocalFileOpt.XmlResolver = null;
                        LocalFileOpt.Load(strOptPath);
                    }
                    else
                    {
                        WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG MissingFile", "Missing file: ") + strOptPath, "ReportManager(SaveOptionsXML)");
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message.ToString(), "ReportManager(SaveOptionsXML)");
                return boolRetVal;
            }

            if (UpdateInputParameter(ref xmlOptionsList, ref LocalFileOpt) == false)
            {
                WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG FailedInputParameter", "Failed to update input parameter."), "ReportManager(SaveOptionsXML)");
            }

            // SAVE THE DESIGN MACRO
            CurrentNodeValueList = null;
            try
            {
                CurrentNodeValueList = xmlOptionsList.SelectNodes(@"//*[@Scope='Design']");
                if (CurrentNodeValueList != null)
                {
                    nodeName = "";
                    parentName = "";
                    strRptId = p_ReportInfo.SelectSingleNode("UniqueId").InnerText.ToString();
                    strLocalOpt = "<ReportOptions><Options>";
                    // Each Design-scope node is wrapped in copies of its ancestors up to Options,
                    // with its text in CDATA. A node Color with text red under Options/General
                    // gives <General><Color Scope='Design'><![CDATA[red]]></Color></General>.
                    // Fragments are concatenated inside one ReportOptions/Options wrapper, so two
                    // nodes under General produce two separate General elements.
                    for (int ii = 0; ii < CurrentNodeValueList.Count; ii++)
                    {
                        nodexml = CurrentNodeValueList.Item(ii);
                        nodeName = nodexml.Name;
                        tmpNode = nodexml.ParentNode;
                        if (tmpNode != null)
                        {
                            parentName = tmpNode.Name;
                            if (nodeName != "" && parentName != "")
                            {
                                strOpt = "<" + nodeName.ToString() + " Scope='Design'><![CDATA[";
                                strOpt += nodexml.InnerText.ToString();
                                strOpt = strOpt + "]]></" + nodeName.ToString() + ">";
                                while (!parentName.Equals("Options") && !parentName.Equals(""))
                                {
                                    strOpt = "<" + parentName.ToString() + ">" + strOpt + "</" + parentName.ToString() + ">";
                                    tmpNode = tmpNode.ParentNode;
                                    parentName = tmpNode.Name;
                                }
                                strLocalOpt = strLocalOpt + strOpt;
                            }
                        }
                    }
                    strLocalOpt = strLocalOpt + "</Options></ReportOptions>";
                    sOpt = FormatRepPath(p_ReportInfo.SelectSingleNode("OptionsPath").InnerText.ToString());
                    // The macro key is "ReportDialog" plus the UniqueId, the same key
                    // GenerateOptionsXML reads back. A failed write is logged and the rest of the
                    // save continues.
                    if (commUtil.SetDesignMacro(sOpt, DesignRegPath + "\\design", RptFolder, RptProgDataFolder, "ReportDialog" + strRptId, strLocalOpt) == false)
                    {
                        WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG FailedSaveMacro", "Failed to save Design Macro."), "ReportManager(SaveOptionsXML)");
                    }
                }

            }
            catch (Exception ex)
            {
                WriteLog(ex.Message.ToString(), "ReportManager(SaveOptionsXML)");
            }

            // Height, Width, Top and Left are copied from the options list into the file, creating
            // any missing element under ReportOptions/Options first. A node missing from the
            // options list throws and skips the remaining fields.
            try
            {
                if (LocalFileOpt.SelectSingleNode("ReportOptions/Options/Height") == null)
                {
                    LocalFileOpt.SelectSingleNode("ReportOptions/Options").AppendChild(LocalFileOpt.CreateElement("Height"));
                }
                LocalFileOpt.SelectSingleNode("ReportOptions/Options/Height").InnerText = xmlOptionsList.SelectSingleNode("ReportOptions/Options/Height").InnerText.ToString();
                if (LocalFileOpt.SelectSingleNode("ReportOptions/Options/Width") == null)
                {
                    LocalFileOpt.SelectSingleNode("ReportOptions/Options").AppendChild(LocalFileOpt.CreateElement("Width"));
                }
                LocalFileOpt.SelectSingleNode("ReportOptions/Options/Width").InnerText = xmlOptionsList.SelectSingleNode("ReportOptions/Options/Width").InnerText.ToString();
                if (LocalFileOpt.SelectSingleNode("ReportOptions/Options/Top") == null)
                {
                    LocalFileOpt.SelectSingleNode("ReportOptions/Options").AppendChild(LocalFileOpt.CreateElement("Top"));
                }
                LocalFileOpt.SelectSingleNode("ReportOptions/Options/Top").InnerText = xmlOptionsList.SelectSingleNode("ReportOptions/Options/Top").InnerText.ToString();
                if (LocalFileOpt.SelectSingleNode("ReportOptions/Options/Left") == null)
                {
                    LocalFileOpt.SelectSingleNode("ReportOptions/Options").AppendChild(LocalFileOpt.CreateElement("Left"));
                }
                LocalFileOpt.SelectSingleNode("ReportOptions/Options/Left").InnerText = xmlOptionsList.SelectSingleNode("ReportOptions/Options/Left").InnerText.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message.ToString(), "ReportManager(SaveOptionsXML)");
            }

            // SET THE NODE VALUES (ONLY REPORT OPTIONS)
            CurrentNodeValueList = xmlOptionsList.SelectNodes(@"//*[@Scope='Report']");
            if (CurrentNodeValueList != null)
            {
                nodeName = "";
                parentName = "";
                XmlNode NewNodeValue = null;
                try
                {
                    for (int ii = 0; ii < CurrentNodeValueList.Count; ii++)
                    {
                        nodexml = CurrentNodeValueList.Item(ii);
                        nodeName = nodexml.Name;
                        parentName = nodexml.ParentNode.Name;
                        if (nodeName != "" && parentName != "")
                        {
                            // The file node is found by parent name, node name and Scope='Report'
                            // anywhere in the document, as in //General/Color[@Scope='Report'].
                            // Its content is replaced by one CDATA section holding the new text,
                            // and nodes without a match are logged and left alone.
                            NewNodeValue = LocalFileOpt.SelectSingleNode("//" + parentName + "/" + nodeName + "[@Scope='Report']");
                            if (NewNodeValue != null)
                            {
                                NewNodeValue.InnerText = "";
                                NewNodeValue.AppendChild(LocalFileOpt.CreateCDataSection((nodexml.InnerText).ToString()));
                            }
                            else
                            {
                                WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG UnableToUpdateNode", "Unable to update node: ") + "//" + parentName + "/" + nodeName + "[@Scope='Report']", "ReportManager(SaveOptionsXML)");
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    WriteLog(ex.Message.ToString(), "ReportManager(SaveOptionsXML)");
                }

                // Nodes carrying SaveDesignInfo copy their text into the job info XML, at the
                // XPath that attribute gives. The job info is written back only when at least one
                // XPath matched, and an empty job info string skips the step.
                if (xmlOptionsList.SelectNodes(@"//*[@SaveDesignInfo]").Count >= 1)
                {
                    XmlDocument xTmp = new XmlDocument();
                    string strTmp = commUtil.GetXmlJobInfo(null);
                    if (!strTmp.Trim().Equals(""))
                    {
                        try
                        {
                            xTmp.LoadXml(strTmp);
                            XmlNodeList xjobNode = xmlOptionsList.SelectNodes(@"//*[@SaveDesignInfo]");
                            string strJobNode = "";
                            string strJobValue = "";
                            XmlNode xjobNodeValue = null;
                            XmlNode xjobNodeReplace = null;
                            bool bJobSave = false;
                            for (int k = 0; k < xjobNode.Count; k++)
                            {
                                xjobNodeValue = xjobNode[k];
                                if (xjobNodeValue != null)
                                {
                                    strJobNode = xjobNodeValue.SelectSingleNode(@"@SaveDesignInfo").InnerText.ToString();
                                    strJobValue = xjobNodeValue.InnerText.ToString();
                                    xjobNodeReplace = xTmp.SelectSingleNode(strJobNode);
                                    if (xjobNodeReplace != null)
                                    {
                                        xjobNodeReplace.InnerText = strJobValue;
                                        bJobSave = true;
                                    }
                                }
                            }
                            if (bJobSave == true)
                            {
                                commUtil.SetXmlJobInfo(null, xTmp.OuterXml.ToString());
                            }
                        }
                        catch (Exception ex)
                        {
                            WriteLog(ex.Message.ToString(), "ReportManager(SaveOptionsXML)");
                        }
                    }
                    xTmp = null;
                }

                // strOptPath is "" only when the report has no OptionsPath node. In that case
                // nothing is saved and false is returned.
                if (strOptPath != "")
                {
                    LocalFileOpt.Save(strOptPath);
                    boolRetVal = true;
                }
                else
                {
                    WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorSaveOptions", "Unable to save Options, missing file name."), "ReportManager(SaveOptionsXML)");
                }
            }
            LocalFileOpt = null;
            return boolRetVal;
        }

        /// <summary>
        /// Update the Input parameter in the storage XML file
        /// </summary>
        /// <param name="xmlOptionsList"></param>
        /// <param name="LocalFileOpt"></param>
        private bool UpdateInputParameter(ref XmlDocument xmlOptionsList, ref XmlDocument LocalFileOpt)
        {
            // For each element with an InputParam attribute, that value is appended to //Standard
            // to find the target, so InputParam "/Customer" gives //Standard/Customer. Type "Node"
            // copies the element's text into the target's text, Type "Attrib" copies it into the
            // target's attribute named by the Name attribute, and other types are logged. The
            // update is applied to the options file and to the options list, each only where the
            // target exists, and false is returned only after an exception.
            bool boolRet = true;
            int i = 0;
            int j = 0;
            try
            {
                XmlNodeList CurrentNodeValueList = xmlOptionsList.SelectNodes(@"//*[@InputParam]");
                if (CurrentNodeValueList != null)
                {
                    string strType;
                    string nodeName;
                    string NodeValue;
                    XmlNode attrNode;
                    XmlNode NewNodeValue = null;
                    XmlNode nodexml = null;
                    i = 0;
                    while (i < CurrentNodeValueList.Count)
                    {
                        NodeValue = "";
                        strType = "";
                        nodeName = "";
                        if (CurrentNodeValueList.Item(i).Attributes.Count > 0)
                        {
                            for (j = 0; j < CurrentNodeValueList.Item(i).Attributes.Count; j++)
                            {
                                attrNode = CurrentNodeValueList.Item(i).Attributes.Item(j);
                                if (attrNode != null)
                                {
                                    if (attrNode.Name == "InputParam")
                                    {
                                        NodeValue = attrNode.InnerText.ToString();
                                    }
                                    if (attrNode.Name == "Type")
                                    {
                                        strType = attrNode.InnerText.ToString();
                                    }
                                    if (attrNode.Name == "Name")
                                    {
                                        nodeName = attrNode.InnerText.ToString();
                                    }
                                }
                            }
                        }
                        if (NodeValue != "")
                        {
                            nodexml = LocalFileOpt.SelectSingleNode(@"//Standard" + NodeValue);
                            if (nodexml != null)
                            {
                                if (strType == "Node")
                                {
                                    nodexml.InnerText = CurrentNodeValueList.Item(i).InnerText.ToString();
                                }
                                else if (strType == "Attrib")
                                {
                                    if (nodexml.Attributes.Count > 0)
                                    {
                                        NewNodeValue = nodexml.Attributes.GetNamedItem(nodeName);
                                        if (NewNodeValue != null)
                                        {
                                            NewNodeValue.InnerText = CurrentNodeValueList.Item(i).InnerText.ToString();
                                        }
                                    }
                                }
                                else
                                {
                                    WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorUnsupportedType", "Unsupported type:") + strType, "ReportManager(UpdateInputParameter)");
                                }
                            }
                            nodexml = xmlOptionsList.SelectSingleNode(@"//Standard" + NodeValue);
                            if (nodexml != null)
                            {
                                if (strType == "Node")
                                {
                                    nodexml.InnerText = CurrentNodeValueList.Item(i).InnerText.ToString();
                                }
                                else if (strType == "Attrib")
                                {
                                    if (nodexml.Attributes.Count > 0)
                                    {
                                        NewNodeValue = nodexml.Attributes.GetNamedItem(nodeName);
                                        if (NewNodeValue != null)
                                        {
                                            NewNodeValue.InnerText = CurrentNodeValueList.Item(i).InnerText.ToString();
                                        }
                                    }
                                }
                                else
                                {
                                    WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorUnsupportedType", "Unsupported type:") + strType, "ReportManager(UpdateInputParameter)");
                                }
                            }
                        }
                        else
                        {
                            WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorInputParamEmpty", "Input parameter is empty."), "ReportManager(UpdateInputParameter)");
                        }
                        i = i + 1;
                    }
                }
                else
                {
                    WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorOptionListMissingInput", "Options list file does not contain the InputParameter."), "ReportManager(UpdateInputParameter)");
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message.ToString(), "ReportManager(UpdateInputParameter)");
                boolRet = false;
            }
            return boolRet;
        }

        /// <summary>
        /// Change the $Registry$ path in actual Path
        /// </summary>
        /// <param name="CurrentPath"></param>
        /// <returns></returns>
        private string FormatRepPath(string CurrentPath)
        {
            // Replaces a leading placeholder with a folder read from the registry: the reports
            // placeholder with the report folder, the design one with the design key's value, and
            // the program-data one with DataPath. Each Substring drops as many characters as its
            // placeholder has (13, 12 and 14), so the placeholder must start the string, and one
            // backslash after it is dropped too. A path starting with the reports placeholder and
            // continuing \Sales\a.rpx, with report folder C:\R, gives C:\R\Sales\a.rpx.
            string strTmp = CurrentPath;
            if (CurrentPath.IndexOf("%2020Reports%") >= 0)
            {
                CurrentPath = CurrentPath.Substring(13);
                if (CurrentPath.StartsWith("\\"))
                {
                    CurrentPath = CurrentPath.Substring(1);
                }

                strTmp = Path.Combine(regUtil.GetRptFolderRegInfo(DesignRegPath), CurrentPath);
            }
            // Later checks test the already shortened string, so when several placeholders match,
            // the last one decides the result. A path without any placeholder is returned
            // unchanged.
            if (CurrentPath.IndexOf("%2020Design%") >= 0)
            {
                CurrentPath = CurrentPath.Substring(12);
                if (CurrentPath.StartsWith("\\"))
                {
                    CurrentPath = CurrentPath.Substring(1);
                }

                strTmp = Path.Combine(commUtil.GetRegistryValue(DesignRegPath + "\\design"), CurrentPath);
            }
            if (CurrentPath.IndexOf("%2020ProgData%") >= 0)
            {
                CurrentPath = CurrentPath.Substring(14);
                if (CurrentPath.StartsWith("\\"))
                {
                    CurrentPath = CurrentPath.Substring(1);
                }
                strTmp = Path.Combine(commUtil.GetRegistryValue(DesignRegPath + "\\design", "DataPath"), CurrentPath);
            }
            return strTmp;
        }

        /// <summary>
        /// Generate the Options list for the report. This will be used in the options dialog.
        /// This function will populate the xmlOptionsList node retrieved from the report registry
        /// dynamic branch.
        /// </summary>
        /// <param name="p_ReportInfo"></param>
        /// <param name="ReportPath"></param>
        /// <param name="RptFolder"></param>
        /// <param name="RptProgDataFolder"></param>
        /// <param name="xmlOptionsList"></param>
        /// <returns></returns>
        private bool GenerateOptionsXML(XmlNode p_ReportInfo, string ReportPath, string RptFolder, string RptProgDataFolder, ref XmlDocument xmlOptionsList)
        {
            // Loads the options file named by OptionsPath into a new document, then overlays the
            // Design-scope values that SaveOptionsXML stored earlier in the design macro. A
            // missing options file is only logged: the document stays as passed in and the method
            // still returns true. False follows an exception while loading the file, reading the
            // macro or applying it.
            bool boolRetVal = false;
            string strOptPath;
            try
            {
                if (p_ReportInfo.SelectSingleNode("OptionsPath") != null)
                {
                    strOptPath = FormatRepPath(p_ReportInfo.SelectSingleNode("OptionsPath").InnerText.ToString());
                    if (File.Exists(strOptPath))
                    {
                        if (xmlOptionsList != null)
                        {
                            xmlOptionsList = null;
                        }
                        xmlOptionsList = new XmlDocument();
                        xmlOptionsList.XmlResolver = null;
                        xmlOptionsList.Load(strOptPath);
                    }
                    else
                    {
                        WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG MissingFile", "Missing file: ") + strOptPath, "ReportManager(GenerateOptionsXML)");
                    }
                }
                else
                {
                    WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorOptionFilePathMissing", "Options file path is missing in report settings."), "ReportManager(GenerateOptionsXML)");
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message.ToString(), "ReportManager(GenerateOptionsXML)");
                return boolRetVal;
            }

            // Check for values from the local macro in the design
            string strMacro = "";
            // UniqueId is read outside any try, so a report without it throws to RunReport's
            // catch.
            string strRptId = p_ReportInfo.SelectSingleNode("UniqueId").InnerText.ToString();
            try
            {
                string sOpt = FormatRepPath(p_ReportInfo.SelectSingleNode("OptionsPath").InnerText.ToString());
                commUtil.GetDesignMacro(sOpt, DesignRegPath + "\\design", RptFolder, RptProgDataFolder, "ReportDialog" + strRptId, ref strMacro);
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message.ToString(), "ReportManager(GenerateOptionsXML)");
                return boolRetVal;
            }

            try
            {
                if (xmlOptionsList != null && strMacro != "")
                {
                    XmlDocument xTmp = new XmlDocument();
                    xTmp.LoadXml(strMacro);
                    XmlNode xDesign = xTmp.SelectSingleNode(@"ReportOptions/Options");
                    if (xDesign.ChildNodes.Count > 0)
                    {
                        XmlNode xDesChild = null;
                        string currentXPath = "";
                        string currentNode = "";
                        string currentParent = "";
                        XmlNode tmpNode;
                        XmlNodeList ValueList;

                        for (int nodeInd = 0; nodeInd < xDesign.ChildNodes.Count; nodeInd++)
                        {
                            xDesChild = xDesign.ChildNodes.Item(nodeInd);
                            if (xDesChild != null)
                            {
                                // For every Design-scope node in the macro, the path below Options
                                // is rebuilt from its ancestors: a node Color under
                                // Options/General/Colors gives
                                // ReportOptions/Options/General/Colors/Color[@Scope='Design'].
                                // Only nodes already present in the options file with
                                // Scope='Design' receive the saved text, and the rest are ignored.
                                ValueList = xDesChild.SelectNodes(@".//*[@Scope='Design']");
                                if (ValueList.Count > 0)
                                {
                                    for (int nodeCount = 0; nodeCount < ValueList.Count; nodeCount++)
                                    {
                                        currentXPath = "";
                                        currentNode = ValueList[nodeCount].Name;
                                        tmpNode = ValueList[nodeCount].ParentNode;
                                        currentParent = tmpNode.Name;
                                        while (!currentParent.Equals("Options") && !currentParent.Equals(""))
                                        {
                                            if (!currentXPath.Equals(""))
                                            {
                                                currentXPath = @"/" + currentXPath;
                                            }
                                            currentXPath = @"" + currentParent + currentXPath;
                                            tmpNode = tmpNode.ParentNode;
                                            currentParent = tmpNode.Name;
                                        }

                                        if (xmlOptionsList.SelectSingleNode("ReportOptions/Options/" + currentXPath + "/" + currentNode + "[@Scope='Design']") != null)
                                        {
                                            xmlOptionsList.SelectSingleNode("ReportOptions/Options/" + currentXPath + "/" + currentNode + "[@Scope='Design']").InnerText = ValueList[nodeCount].InnerText.ToString();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // A macro whose Options element has no children is logged, yet the method
                        // still returns true.
                        WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorNoOptionsSettings", "No options are found in the report settings."), "ReportManager(GenerateOptionsXML)");
                    }

                    xTmp = null;
                    boolRetVal = true;
                }
                else
                {
                    boolRetVal = true;
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message.ToString(), "ReportManager(GenerateOptionsXML)");
            }
            return boolRetVal;
        }

        /// <summary>
        /// Add or replace the resx data file in the default report resx file
        /// </summary>
        /// <param name="RepResX"></param>
        /// <param name="CustomResXFile"></param>
        private void GetResXFiles(ref XmlDocument RepResX, string CustomResXFile)
        {
            // Merges a report's resource file into RepResX in two passes. First, every existing
            // data entry whose name matches an entry in the custom file is removed; then all
            // custom entries are imported and appended. Names come from each entry's first
            // attribute. A name containing a single quote breaks the XPath, and an empty RepResX
            // has no DocumentElement; either exception is logged and leaves the merge partly done.
            try
            {
                if ((CustomResXFile != "") && (File.Exists(CustomResXFile)))
                {
                    XmlDocument xmlCResXFile = new XmlDocument();
                    xmlCResXFile.XmlResolver = null;
                    xmlCResXFile.Load(CustomResXFile);
                    if (xmlCResXFile != null)
                    {
                        XmlNode dataList = xmlCResXFile.SelectSingleNode("//root");
                        string sAtt = "";
                        XmlNodeList xmlList = xmlCResXFile.SelectNodes("//data");
                        XmlNodeList xMatchNodeList;
                        XmlNode xdelNode;
                        XmlNode newNode;
                        for (int jj = 0; jj < xmlList.Count; jj++)
                        {
                            newNode = xmlList.Item(jj);
                            sAtt = newNode.Attributes.Item(0).InnerText.ToString();
                            xMatchNodeList = RepResX.DocumentElement.SelectNodes("data[@name='" + sAtt + "']");
                            for (int ii = 0; ii < xMatchNodeList.Count; ii++)
                            {
                                xdelNode = xMatchNodeList.Item(ii);
                                RepResX.DocumentElement.RemoveChild(xdelNode);
                            }
                        }
                        for (int jj = 0; jj < xmlList.Count; jj++)
                        {
                            newNode = RepResX.ImportNode(xmlList.Item(jj), true);
                            RepResX.DocumentElement.AppendChild(newNode);
                        }
                    }
                    else
                    {
                        WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG NoSpecificResX", "No report specific resx file for this report."), "ReportManager(GetResXFiles)");
                    }
                    xmlCResXFile = null;
                }
                else
                {
                    WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG NoSpecificResX", "No report specific resx file for this report."), "ReportManager(GetResXFiles)");
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message.ToString(), "ReportManager(GetResXFiles)");
            }
        }

        /// <summary>
        /// Get the registry key value associated with the passed registry key/value pair
        /// </summary>
        /// <param name="RegName"></param>
        /// <param name="regValue"></param>
        /// <returns></returns>
        private string GetRegistryKeyValue(string RegName, string regValue)
        {
            // Looks in HKEY_CURRENT_USER first and falls back to HKEY_LOCAL_MACHINE when the key
            // is missing there or gives no non-empty value. "xyz123" is passed as the default so
            // that a missing value can be recognized, and a stored value equal to it counts as
            // missing. Registry errors are logged and give "".
            string RetValue = "";
            try
            {
                RegistryKey _key = Registry.CurrentUser.OpenSubKey(RegName);
                if (_key != null)
                {
                    object keyValue = _key.GetValue(regValue, "xyz123");
                    _key.Close();
                    if (keyValue.ToString().Equals("xyz123") == false)
                    {
                        RetValue = keyValue.ToString();
                    }
                }
                if (RetValue.Equals(""))
                {
                    _key = Registry.LocalMachine.OpenSubKey(RegName);
                    if (_key != null)
                    {
                        object keyValue = _key.GetValue(regValue, "xyz123");
                        _key.Close();
                        if (keyValue.ToString().Equals("xyz123") == false)
                        {
                            RetValue = keyValue.ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message.ToString(), "ReportManager(GetRegistryKeyValue)");
            }
            return RetValue;
        }

        /// <summary>
        /// Add a '\\' to the filepath passed as parameter
        /// </summary>
        /// <param name="value">filepath</param>
        /// <returns>string</returns>
        private string PathAddBack(string value)
        {
            // Adds one trailing backslash when it is missing: C:\R gives C:\R\, C:\R\ stays
            // unchanged, and "" gives a single backslash. A null value throws.
            if (value.EndsWith("\\") == false)
            {
                value = value + "\\";
            }
            return value;
        }
        #endregion RunReport for XML Report Type Settings

        /// <summary>
        /// Set the global values for the start-up of the report manager
        /// </summary>
        /// <param name="i">argument number</param>
        /// <param name="argVal">argument value</param>
        public void SetArgument(int i, string argVal)
        {
            // Each argument has the form KEY=VALUE with a case-insensitive key; arguments without
            // "=" and unknown keys are ignored, and i is never read. Only the text between the
            // first and second "=" is kept, so "RPTPATH=a=b" stores "a" and "CALLER=" stores "".
            // SILENT and SILENTOPT only switch their flags on, for a value of Y in either case,
            // and exceptions are logged.
            try
            {
                if (argVal.IndexOf("=") >= 0)
                {
                    string[] sargs = argVal.Split(new char[] { '=' });
                    switch (sargs[0].ToUpper().ToString())
                    {
                        case "REGVERSION":
                            this.DesignRegPath = sargs[1].ToString();
                            break;
                        case "CALLER":
                            this.caller = sargs[1].ToUpper().ToString();
                            break;
                        case "SILENT":
                            if (sargs[1].ToUpper().CompareTo("Y") == 0)
                            {
                                silent = true;
                            }
                            break;
                        case "SILENTOPT":
                            if (sargs[1].ToUpper().CompareTo("Y") == 0)
                            {
                                silentopt = true;
                            }
                            break;
                        case "RPTPATH":
                            // argVal contains "=" here, so it is never empty and this check always
                            // passes.
                            if (argVal.Trim().Length > 0)
                            {
                                this.rptPath = sargs[1].Trim().ToString();
                            }
                            break;
                        case "REPORTID":		// This is functionality for the 20-20 Report Center
                            this.rptIdentification = sargs[1].ToString();
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message.ToString(), "ReportManager(SetArgument)");
            }
        }

        /// <summary>
        /// Retrieved the arguments passed to the function
        /// </summary>
        /// <param name="EventList"> a list of EventInfo node</param>
        /// <param name="Args"> XML string to process</param>
        /// <param name="Args2"> second XML string to process</param>
        /// <returns> True if the call was successful</returns>
        private bool GetEventCall(XmlNodeList EventList, ref string Args, ref string Args2)
        {
            // Works only on lists of two or more entries; a one-entry list returns false without
            // running anything. Each entry names an object in Calls and a method in Method. An
            // object ending in ".xsl" is a stylesheet, applied to Args for Method "Option" and to
            // Args2 for "GetData"; any other object is a COM ProgID called through
            // LaunchObjectFunction. The result is true when any call succeeded, and names carry
            // over between entries when an entry lacks one.
            bool bRetVal = false;
            string ObjectName = "";
            string ProcName = "";

            try
            {
                if (EventList.Count > 1)
                {
                    for (int i = 0; i < EventList.Count; i++)
                    {
                        if (EventList.Item(i) != null)
                        {
                            // Set the Application Name
                            if (EventList.Item(i).SelectSingleNode("Calls") != null)
                            {
                              ObjectName = EventList.Item(i).SelectSingleNode("Calls").InnerText.ToString();
                            }
                            else
                            {
                              WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG MissingNodeCalls", "Missing node 'Calls' in XML settings."), "ReportManager(GetEventCall)");
                            }
                            // Set the Method Name
                            if (EventList.Item(i).SelectSingleNode("Method") != null)
                            {
                              ProcName = EventList.Item(i).SelectSingleNode("Method").InnerText.ToString();
                            }
                            else
                            {
                              WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG MissingNodeMethod", "Missing node 'Method' in XML settings."), "ReportManager(GetEventCall)");
                            }

                            // Launch the procedure only if both the object and the method are set
                            if (ObjectName != "" && ProcName != "")
                            {
                                if (ObjectName.EndsWith(".xsl"))
                                {
                                    if (ProcName == "Option")
                                    {
                                        if (LaunchTransformation(ObjectName, ref Args) == true)
                                        {
                                            bRetVal = true;
                                        }
                                    }
                                    if (ProcName == "GetData")
                                    {
                                        if (LaunchTransformation(ObjectName, ref Args2) == true)
                                        {
                                            bRetVal = true;
                                        }
                                    }
                                }
                                else
                                {
                                    if (LaunchObjectFunction(ObjectName, ProcName, ref Args, ref Args2) == true)
                                    {
                                        bRetVal = true;
                                    }
                                }
                            }
                            else
                            {
                                WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG MissingInfoEvent", "Missing information on the event."), "ReportManager(GetEventCall)");
                                WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ObjectName", "Object name: ") + ObjectName, "ReportManager(GetEventCall)");
                                WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ProcedureName", "Procedure name: ") + ProcName, "ReportManager(GetEventCall)");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message.ToString(), "ReportManager(GetEventCall)");
            }
            return bRetVal;
        }

        /// <summary>
        /// This method launches a transformation for the report using the xsl
        /// file passed in the GetEventCall method
        /// </summary>
        /// <param name="ObjectName"> The fileName of the xsl</param>
        /// <param name="Args"> The XML string to be processed</param>
        /// <returns> True if the call was successful</returns>
        private bool LaunchTransformation(string ObjectName, ref string Args)
        {
            // Parses Args, applies the stylesheet at ObjectName, and replaces Args with the raw
            // output text. Unlike LaunchXSLTransformation, it keeps any text before an XML
            // declaration. If Args fails to parse, the exception is logged and the transform runs
            // on the empty document. True needs non-empty output, and on failure Args is left
            // unchanged.
            bool bRetVal = false;
            XslTransform _Trans = null;
            MemoryStream _Output_Stream = new MemoryStream();
            XmlDocument xmlTemp = new XmlDocument();

            // Load the Xml
            try
            {
                xmlTemp.LoadXml(Args);
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message.ToString(), "ReportManager(LaunchTransformation)");
            }

            // Create the XSL Transformation object
            try
            {
                _Trans = new XslTransform();
                _Trans.Load(ObjectName);
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message.ToString(), "ReportManager(LaunchTransformation)");
            }

            // Process the XSL Transformation
            if (xmlTemp != null && _Trans != null)
            {
                try
                {
                    _Trans.Transform(xmlTemp, null, _Output_Stream);
                }
                catch (Exception ex)
                {
                    WriteLog(ex.Message.ToString(), "ReportManager(LaunchTransformation)");
                }
            }
            else
            {
                WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorXSLTransformation", "Error in the XSL transformation process."), "ReportManager(LaunchTransformation)");
                if (xmlTemp != null)
                {
                    WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG MissingXMLInfo", "Missing XMl information to process the XML Transformation."), "ReportManager(LaunchTransformation)");
                }
                if (_Trans != null)
                {
                    WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorCreatingXSLObject", "Error creating XSL transformation object."), "ReportManager(LaunchTransformation)");
                }
            }

            _Output_Stream.Position = 0;
            StreamReader stReader = new StreamReader(_Output_Stream);
            string xmlOutput = stReader.ReadToEnd().ToString();

            // Save XSL results
            if (xmlOutput.Length > 0)
            {
                try
                {
                    // Save return values
                    Args = xmlOutput.ToString();
                    bRetVal = true;
                }
                catch (Exception ex)
                {
                    WriteLog(ex.Message.ToString(), "ReportManager(LaunchTransformation)");
                }
            }
            else
            {
                WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorXSLResultEmpty", "XSL transformation result is empty."), "ReportManager(LaunchTransformation)");
            }

            // Close the working objects
            _Output_Stream.Dispose();
            _Output_Stream = null;
            stReader.Dispose();
            stReader = null;
            xmlTemp = null;
            _Trans = null;

            return bRetVal;
        }

        /// <summary>
        /// This method launches a external object function using late binding instanciation
        /// </summary>
        /// <param name="ObjectName"> name of the external object</param>
        /// <param name="ProcName"> name of the method to be called</param>
        /// <param name="p_Value"> first object parameter</param>
        /// <param name="p_Value2"> second object parameter</param>
        /// <returns> True if the call was successful</returns>
        private bool LaunchObjectFunction(string ObjectName, string ProcName, ref string p_Value, ref string p_Value2)
        {
            // Creates a COM object from its ProgID and calls ProcName by late binding, with both
            // strings marked by-ref through the ParameterModifier, then reads both back trimmed so
            // the object can rewrite them. True follows once an instance exists, even when the
            // call itself threw; that exception is logged and the strings stay unchanged.
            bool bRetVal = false;
            try
            {
                System.Type tpe = System.Type.GetTypeFromProgID(ObjectName);
                if (tpe != null)
                {
                    object oReturn = Activator.CreateInstance(tpe);
                    if (oReturn != null)
                    {
                      ParameterModifier[] oParamMod = new ParameterModifier[1] { new ParameterModifier(2) };
                      oParamMod[0][0] = true;
                      oParamMod[0][1] = true;
                      object[] Params = new object[] { p_Value, p_Value2 };
                      try
                      {
                        tpe.InvokeMember(ProcName, BindingFlags.InvokeMethod, null, oReturn, Params, oParamMod, null, null);
                        p_Value = Params[0].ToString().Trim();
                        p_Value2 = Params[1].ToString().Trim();
                      }
                      catch (Exception ex)
                      {
                        WriteLog(ex.Message.ToString(), "ReportManager(LaunchObjectFunction)");
                      }
                      Params = null;
                      bRetVal = true;
                    }
                    else
                    {
                        WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorCreatingInstance", "Unable to create an instance of") + " '" + ObjectName + "'", "ReportManager(LaunchObjectFunction)");
                    }
                }
                else
                {
                    WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorCreate", "Unable to create") + " '" + ObjectName + "'", "ReportManager(LaunchObjectFunction)");
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message.ToString(), "ReportManager(LaunchObjectFunction)");
            }
            return bRetVal;
        }

        /// <summary>
        /// Gets the a macro file from 20-20 design utility
        /// </summary>
        /// <param name="sMacroName"> name of the macro</param>
        /// <param name="sarg"> return string</param>
        /// <returns> True if the call was successful</returns>
        private bool GetDesignMacro(string sMacroName, out string sarg)
        {
            // Reads a named macro through the COM utility named by the ProgID, in three calls. A
            // running check must return "True", a document-name request must return a non-empty
            // name in its by-ref parameter, and then the read itself runs with its second
            // parameter by-ref. sarg is set only when the read returns "True" and otherwise stays
            // "". True follows once a document name was found, whatever the read did.
            bool bRetVal = false;
            sarg = "";
            System.Type tpe;
            try
            {
                tpe = System.Type.GetTypeFromProgID("XprtManager.XMUtility");
                if (tpe != null)
                {
                    object oReturn = Activator.CreateInstance(tpe);
                    if (oReturn != null)
                    {
                        string bICCRunning = "";
                        try
                        {
                            object iIsRunning = tpe.InvokeMember("Is2020DesignRunning", BindingFlags.InvokeMethod, null, oReturn, null);
                            bICCRunning = iIsRunning.ToString();
                        }
                        catch
                        {
                        }

                        if (bICCRunning == "True")
                        {
                            ParameterModifier[] oParamMod = new ParameterModifier[1] { new ParameterModifier(1) };
                            oParamMod[0][0] = true;

                            object[] Params = new object[1] { "" };
                            string sDocName = "";
                            try
                            {
                                tpe.InvokeMember("GetCurrDocName", BindingFlags.InvokeMethod, null, oReturn, Params, oParamMod, null, null);
                                sDocName = Params[0].ToString().Trim();
                            }
                            catch
                            {
                            }

                            if (sDocName.Length > 0)
                            {
                                Params = null;
                                string sMacVarVal = "";
                                oParamMod = new ParameterModifier[1] { new ParameterModifier(2) };
                                oParamMod[0][0] = false;
                                oParamMod[0][1] = true;
                                Params = new object[2];
                                Params[0] = sMacroName;
                                Params[1] = sMacVarVal;
                                try
                                {
                                    object bParamRet = tpe.InvokeMember("ReadCustomDocMacro", BindingFlags.InvokeMethod, null, oReturn, Params, oParamMod, null, null);
                                    if (bParamRet.ToString() == "True")
                                    {
                                        sarg = Params[1].ToString().Trim();
                                    }
                                    else
                                    {
                                        WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorReadMacro", "Unable to Read Macro") + " '" + sMacroName.ToString() + "'", "ReportManager(GetDesignMacro)");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    WriteLog(ex.Message.ToString(), "ReportManager(GetDesignMacro)");
                                }

                                Params = null;
                                bRetVal = true;
                            }
                            else
                            {
                                WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorDocumentName", "Error retreiving Document name."), "ReportManager(GetDesignMacro)");
                                return bRetVal;
                            }
                        }
                        else
                        {
                            WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG DesignNotRunning", "20-20 Design is not running."), "ReportManager(GetDesignMacro)");
                        }
                    }
                    else
                    {
                        WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorCreatingInstanceXprtManager", "Unable to create an instance of XprtManager Utility."), "ReportManager(GetDesignMacro)");
                    }
                }
                else
                {
                    WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorCreatingXprtManager", "Unable to create XprtManager Utility."), "ReportManager(GetDesignMacro)");
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message.ToString(), "ReportManager(GetDesignMacro)");
            }
            return bRetVal;
        }

        /// <summary>
        /// Sets the a macro file from 20-20 design utility
        /// </summary>
        /// <param name="sMacroName"> name of the macro</param>
        /// <param name="sarg"> string to save</param>
        /// <returns> True if the call was successful</returns>
        private bool SetDesignMacro(string sMacroName, string sarg)
        {
            // Writes sarg under sMacroName, with both parameters passed by value, after the same
            // running check as GetDesignMacro. The result depends only on that check: true once
            // the write was attempted while the check returned "True".
            bool bRetVal = false;
            try
            {
                System.Type tpe = System.Type.GetTypeFromProgID("XprtManager.XMUtility");
                if (tpe != null)
                {
                    object oReturn = Activator.CreateInstance(tpe);
                    if (oReturn != null)
                    {
                        string bICCRunning = "";
                        try
                        {
                            object iIsRunning = tpe.InvokeMember("Is2020DesignRunning", BindingFlags.InvokeMethod, null, oReturn, null);
                            bICCRunning = iIsRunning.ToString();
                        }
                        catch
                        {
                        }
                        if (bICCRunning == "True")
                        {
                            ParameterModifier[] oParamMod = new ParameterModifier[1] { new ParameterModifier(2) };
                            oParamMod[0][0] = false;
                            oParamMod[0][1] = false;
                            object[] Params = new object[2];
                            Params[0] = sMacroName;
                            Params[1] = sarg;
                            try
                            {
                                object bParamRet = tpe.InvokeMember("WriteCustomDocMacro", BindingFlags.InvokeMethod, null, oReturn, Params, oParamMod, null, null);
                                bool boolRetVal = bParamRet.ToString() == "True";
                            }
                            catch (Exception ex)
                            {
                                WriteLog(ex.Message.ToString(), "ReportManager(SetDesignMacro)");
                            }
                            Params = null;
                            bRetVal = true;
                        }
                        else
                        {
                            WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG DesignNotRunning", "20-20 Design is not running."), "ReportManager(SetDesignMacro)");
                        }
                    }
                    else
                    {
                        WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorCreatingInstanceXprtManager", "Unable to create an instance of XprtManager Utility."), "ReportManager(SetDesignMacro)");
                    }
                }
                else
                {
                    WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG ErrorCreatingXprtManager", "Unable to create XprtManager Utility."), "ReportManager(SetDesignMacro)");
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message.ToString(), "ReportManager(SetDesignMacro): ");
            }
            return bRetVal;
        }

        /// <summary>
        /// This method launches a external object function using late binding instanciation
        /// </summary>
        /// <param name="sName">name of the library</param>
        /// <param name="sObject"> name of the external object</param>
        /// <param name="sFunction"> name of the method to be called</param>
        /// <returns> True if the call was successful</returns>
        private TypeEventReturn LaunchFunctionCallBeforeOptDlg(string sName, string sObject, string sFunction, string DesignRegistryKey, string RptOptionPath, string RptFolder, string RptProgDataFolder, ref XmlDocument xmlOptDoc, ref XmlDocument xmlDesDoc)
        {
            // Loads the library sName from the first folder where it exists, in this order: report
            // folder, program-data folder, RptOptionPath (the manager folder in RunReport's
            // calls), then the running assembly's folder. If none has it, a message box names the
            // object and the result stays OK. sObject is a full type name, and a type that is not
            // found also leaves the result OK, with no message.
            TypeEventReturn bRetVal = TypeEventReturn.OK;
            Assembly objAssembly = null;
            System.Type objType = null;
            string strManagerAssemblyPath = PathAddBack(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

            if (File.Exists(PathAddBack(RptFolder) + sName) == true)
            {
                objAssembly = Assembly.LoadFrom(PathAddBack(RptFolder) + sName);
            }
            if (objAssembly == null && File.Exists(PathAddBack(RptProgDataFolder) + sName) == true)
            {
                objAssembly = Assembly.LoadFrom(PathAddBack(RptProgDataFolder) + sName);
            }
            if (objAssembly == null && File.Exists(PathAddBack(RptOptionPath) + sName) == true)
            {
                objAssembly = Assembly.LoadFrom(PathAddBack(RptOptionPath) + sName);
            }
            if (objAssembly == null && File.Exists(PathAddBack(strManagerAssemblyPath) + sName) == true)
            {
                objAssembly = Assembly.LoadFrom(PathAddBack(strManagerAssemblyPath) + sName);
            }
            if (objAssembly == null)
            {
                MessageBox.Show(xmlUtil.GetRessource(CommonResXFile, "ERR CUSTOM DLL", "Unable to load the library : ") + sObject);
            }

            if (objAssembly != null)
            {
                try
                {
                    objType = objAssembly.GetType(sObject);
                }
                catch
                {
                    MessageBox.Show(xmlUtil.GetRessource(CommonResXFile, "ERR CUSTOM METHOD DLL", "Unable to load library method : ") + sFunction);
                }

                if (objType != null)
                {
                    ConstructorInfo cKlass;
                    MethodInfo mKlass;
                    try
                    {
                        // The type needs a public parameterless constructor and a public method
                        // named sFunction taking six arguments: data XML, options XML, registry
                        // key, report folder, program-data folder and an error string. Slots 0, 1
                        // and 5 are read back after the call, so by-ref parameters there return
                        // new values. The return value is cast through int to TypeEventReturn, and
                        // null keeps OK.
                        cKlass = objType.GetConstructor(new System.Type[] { });
                        mKlass = objType.GetMethod(sFunction);
                        object[] arguments = new object[] { };
                        object objKlass = cKlass.Invoke(arguments);

                        string Valxml = xmlDesDoc.OuterXml.ToString();
                        string strOptions = xmlOptDoc.OuterXml.ToString();
                        string strRet = "";
                        object[] Parameters = new object[] { Valxml, strOptions, DesignRegistryKey, RptFolder, RptProgDataFolder, strRet };
                        object oMeth = mKlass.Invoke(objKlass, Parameters);

                        // Get Valxml back from the object
                        Valxml = Parameters[0].ToString();
                        strOptions = Parameters[1].ToString();
                        strRet = Parameters[5].ToString();

                        // Set retval
                        if (oMeth != null)
                        {
                            bRetVal = (TypeEventReturn)(int)oMeth;
                        }

                        // USER CLICKED OK
                        if (bRetVal == TypeEventReturn.OK)
                        {
                            // On OK, each returned string replaces its document only when
                            // non-empty, so a method can leave either document alone by returning
                            // "".
                            if (Valxml.Length > 0)
                            {
                                xmlDesDoc.LoadXml(Valxml);
                            }
                            if (strOptions.Length > 0)
                            {
                                xmlOptDoc.LoadXml(strOptions);
                            }
                        }
                        // USER EXITED WITH ERROR
                        if (bRetVal == TypeEventReturn.OK || bRetVal == TypeEventReturn.ERROR)
                        {
                            // On OK or ERROR, a non-empty error string is parsed as XML, and each
                            // ErrorList/Error text becomes one line of a message box. Showing that
                            // box turns the result into CANCEL. An error string without Error
                            // entries changes nothing, and unparsable error text throws into the
                            // catch below.
                            if (strRet.Length > 0)
                            {
                                XmlDocument xDoc = new XmlDocument();
                                xDoc.LoadXml(strRet);
                                strRet = "";
                                if (xDoc.InnerXml.ToString().Length > 0)
                                {
                                    XmlNodeList xnLists = xDoc.SelectNodes(@"ErrorList/Error");
                                    if (xnLists.Count > 0)
                                    {
                                        for (int ii = 0; ii < xnLists.Count; ii++)
                                        {
                                            strRet += xnLists[ii].InnerText.ToString() + System.Environment.NewLine;
                                        }
                                    }
                                }
                                if (strRet.Length > 0)
                                {
                                    MessageBox.Show(strRet);
                                    bRetVal = TypeEventReturn.CANCEL;
                                }
                                xDoc = null;
                            }
                        }
                        Parameters[0] = null;
                        Parameters[1] = null;
                        Parameters[2] = null;
                        Parameters[3] = null;
                        Parameters[4] = null;
                        Parameters[5] = null;
                        Parameters = null;
                        objKlass = null;
                        mKlass = null;
                        cKlass = null;
                    }
                    catch
                    {
                        // Any exception from construction, method lookup, invocation or the XML
                        // handling shows a message box and yields CANCEL, which stops the event
                        // list quietly.
                        MessageBox.Show(xmlUtil.GetRessource(CommonResXFile, "ERR CUSTOM METHOD DLL", "Unable to load library method : ") + sFunction);
                        bRetVal = TypeEventReturn.CANCEL;
                    }
                }
                objAssembly = null;
            }
            return bRetVal;
        }

        /// <summary>
        /// This method launches a external object function using late binding instanciation
        /// </summary>
        /// <param name="sName">name of the library</param>
        /// <param name="sObject"> name of the external object</param>
        /// <param name="sFunction"> name of the method to be called</param>
        /// <returns> True if the call was successful</returns>
        private TypeEventReturn LaunchFunctionCall(string sName, string sObject, string sFunction, string DesignRegistryKey, string RptOptionPath, string RptFolder, string RptProgDataFolder, ref XmlDocument xmlDesDoc)
        {
            // Same library search and error handling as LaunchFunctionCallBeforeOptDlg, but the
            // method takes five arguments: data XML, registry key, report folder, program-data
            // folder and error string. Slots 0 and 4 are read back. Only the one document passed
            // in can be replaced, and EventListAfterDialog chooses the options or the data
            // document.
            TypeEventReturn bRetVal = TypeEventReturn.OK;
            Assembly objAssembly = null;
            System.Type objType = null;
            string strManagerAssemblyPath = PathAddBack(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

            if (File.Exists(PathAddBack(RptFolder) + sName) == true)
            {
                objAssembly = Assembly.LoadFrom(PathAddBack(RptFolder) + sName);
            }
            if (objAssembly == null && File.Exists(PathAddBack(RptProgDataFolder) + sName) == true)
            {
                objAssembly = Assembly.LoadFrom(PathAddBack(RptProgDataFolder) + sName);
            }
            if (objAssembly == null && File.Exists(PathAddBack(RptOptionPath) + sName) == true)
            {
                objAssembly = Assembly.LoadFrom(PathAddBack(RptOptionPath) + sName);
            }
            if (objAssembly == null && File.Exists(PathAddBack(strManagerAssemblyPath) + sName) == true)
            {
                objAssembly = Assembly.LoadFrom(PathAddBack(strManagerAssemblyPath) + sName);
            }
            if (objAssembly == null)
            {
                MessageBox.Show(xmlUtil.GetRessource(CommonResXFile, "ERR CUSTOM DLL", "Unable to load the library : ") + sObject);
            }

            if (objAssembly != null)
            {
                try
                {
                    objType = objAssembly.GetType(sObject);
                }
                catch
                {
                    MessageBox.Show(xmlUtil.GetRessource(CommonResXFile, "ERR CUSTOM METHOD DLL", "Unable to load library method : ") + sFunction);
                }

                if (objType != null)
                {
                    ConstructorInfo cKlass;
                    MethodInfo mKlass;
                    try
                    {
                        cKlass = objType.GetConstructor(new System.Type[] { });
                        mKlass = objType.GetMethod(sFunction);
                        object[] arguments = new object[] { };
                        object objKlass = cKlass.Invoke(arguments);

                        string Valxml = xmlDesDoc.OuterXml.ToString();
                        string strRet = "";
                        object[] Parameters = new object[] { Valxml, DesignRegistryKey, RptFolder, RptProgDataFolder, strRet };
                        object oMeth = mKlass.Invoke(objKlass, Parameters);

                        // Get Valxml back from the object
                        Valxml = Parameters[0].ToString();
                        strRet = Parameters[4].ToString();

                        // Set retval
                        if (oMeth != null)
                        {
                            bRetVal = (TypeEventReturn)(int)oMeth;
                        }

                        // USER CLICKED OK USE XML MODIFIED
                        oMeth = null;
                        // The returned XML replaces the document only on OK and only when it is
                        // non-empty.
                        if (bRetVal == TypeEventReturn.OK && Valxml.Length > 0)
                        {
                            xmlDesDoc.LoadXml(Valxml);
                        }

                        // USER EXITED WITH ERROR
                        if (bRetVal == TypeEventReturn.OK || bRetVal == TypeEventReturn.ERROR)
                        {
                            if (strRet.Length > 0)
                            {
                                XmlDocument xDoc = new XmlDocument();
                                xDoc.LoadXml(strRet);
                                strRet = "";
                                if (xDoc.InnerXml.ToString().Length > 0)
                                {
                                    XmlNodeList xnLists = xDoc.SelectNodes(@"ErrorList/Error");
                                    if (xnLists.Count > 0)
                                    {
                                        for (int ii = 0; ii < xnLists.Count; ii++)
                                        {
                                            strRet += xnLists[ii].InnerText.ToString() + System.Environment.NewLine;
                                        }
                                    }
                                }
                                if (strRet.Length > 0)
                                {
                                    MessageBox.Show(strRet);
                                    bRetVal = TypeEventReturn.CANCEL;
                                }
                                xDoc = null;
                            }
                        }
                        Parameters[0] = null;
                        Parameters[1] = null;
                        Parameters[2] = null;
                        Parameters[3] = null;
                        Parameters[4] = null;
                        Parameters = null;
                        objKlass = null;
                        mKlass = null;
                        cKlass = null;
                    }
                    catch
                    {
                        MessageBox.Show(xmlUtil.GetRessource(CommonResXFile, "ERR CUSTOM METHOD DLL", "Unable to load library method : ") + sFunction);
                        bRetVal = TypeEventReturn.CANCEL;
                    }

                    objType = null;
                }
                objAssembly = null;
            }
            return bRetVal;
        }

        /// <summary>
        /// This method launches a external object function using late binding instanciation
        /// </summary>
        /// <param name="sObject"> name of the external object</param>
        /// <param name="sFunction"> name of the method to be called</param>
        /// <returns> True if the call was successful</returns>
        private bool LaunchFunctionCallCOM(string sObject, string sFunction, ref XmlDocument xmlDesDoc)
        {
            // Creates a COM object from its ProgID and calls sFunction with the document's XML and
            // an empty string, both marked by-ref. Only the first argument is read back: trimmed,
            // non-empty, well-formed XML replaces the document and gives true. An exception from
            // the call is swallowed and leaves the text empty, which is logged as a failed launch.
            bool bRetVal = false;
            System.Type tpe;
            try
            {
                tpe = System.Type.GetTypeFromProgID(sObject);
                if (tpe != null)
                {
                    object oReturn = Activator.CreateInstance(tpe);
                    if (oReturn != null)
                    {
                        string Valxml = xmlDesDoc.OuterXml.ToString();
                        string strRet = "";
                        ParameterModifier[] oParamMod = new ParameterModifier[1] { new ParameterModifier(2) };
                        oParamMod[0][0] = true;
                        oParamMod[0][1] = true;
                        object[] Params = new object[2];
                        Params[0] = Valxml;
                        Params[1] = strRet;
                        string sParamRet = "";
                        try
                        {
                            tpe.InvokeMember(sFunction, BindingFlags.InvokeMethod, null, oReturn, Params, oParamMod, null, null);
                            sParamRet = Params[0].ToString().Trim();
                        }
                        catch
                        {
                        }

                        if (sParamRet.Length <= 0)
                        {
                            WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG UnableToExternalModule", "Unable to Launch external module: ") + sFunction.ToString(), "ReportManager(XmlReturnValue)");
                        }
                        else
                        {
                            try
                            {
                                xmlDesDoc.LoadXml(sParamRet);
                                bRetVal = true;
                            }
                            catch (Exception ex)
                            {
                                WriteLog(ex.Message.ToString(), "ReportManager(LaunchFunctionCall): ");
                            }
                        }
                        Params[0] = null;
                        Params[1] = null;
                        Params = null;
                        oReturn = null;
                    }
                    else
                    {
                        WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG UnableToCreateInstanceObject", "Unable to create instance of Object: ") + sObject.ToString(), "ReportManager(LaunchFunctionCall)");
                    }
                    tpe = null;
                }
                else
                {
                    WriteLog(xmlUtil.GetRessource(CommonResXFile, "MSG UnableToCreateObject", "Unable to create Object: ") + sObject.ToString(), "ReportManager(LaunchFunctionCall)");
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message, "ReportManager(LaunchFunctionCall)");
            }
            return bRetVal;
        }

		/// <summary>
		/// This method is used to write error to the log file in the system log folder
		/// </summary>
		/// <param name="ErrorMessage">the error string</param>
		/// <param name="ApplicationName">the name of the application that generates the error</param>
        private void WriteLog(string ErrorMessage, string ApplicationName)
        {
            // Every log entry in this class goes through here, tagged with a method label. msgUtil
            // receives its log-file setting and path in ReportManagerStartup, before most of these
            // calls.
            msgUtil.WriteStringToLogFile(ErrorMessage, ApplicationName);
        }
    }
}
