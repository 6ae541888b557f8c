/*
 * Tests whole report manager runs against an example installation that each test builds afresh. A
 * test edits the installation's files or registry values, starts a run through Installation.Run
 * with a callback that answers the modal dialogs, and then checks the exit code, the message-box
 * texts, the viewer the run left open, and the files the run wrote: options, open design, log and
 * ExeReport.txt. TitlePlugin is not called by the tests directly. The manager loads it from a copy
 * of this assembly as a FUNCTION event.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace ReportManager.Tests
{
    /// <summary>A FUNCTION plug-in of the tests: it sets the report's title in the options.</summary>
    public class TitlePlugin
    {
        /// <summary>
        /// Only the Options string is rewritten: it is parsed, its General/Title is set, and it is
        /// serialized back. Data comes back unchanged.
        /// </summary>
        public int Run(ref string Data, ref string Options, string RegistryKey, string RptFolder, string RptProgDataFolder, ref string Errors)
        {
            XmlDocument options = new XmlDocument();
            options.LoadXml(Options);
            options.SelectSingleNode("ReportOptions/Options/General/Title").InnerText = "Set by plug-in";
            Options = options.OuterXml;
            return 0;
        }
    }

    public class ManagerTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a class instance per test, so each test gets its own folder and registry
        /// key, and Dispose removes both.
        /// </summary>
        private readonly Installation install = new Installation();
        private const string CatalogOptions = "Data/2020Reports/Catalog/Options.xml";

        public void Dispose()
        {
            install.Dispose();
        }

        private string ExeReportArgument()
        {
            // The loop polls for up to 100 * 100 ms = 10 s, because the file may not exist yet
            // when the run returns. It gives null if the file never appears.
            string written = install.PathOf("Reports/Export/ExeReport.txt");
            for (int wait = 0; wait < 100 && !File.Exists(written); wait++)
            {
                Thread.Sleep(100);
            }
            return File.Exists(written) ? File.ReadAllText(written) : null;
        }

        /// <summary>The final data of a silent Catalog run, saved through RequestXmlOutput.txt.</summary>
        private XmlDocument SilentCatalogOutput()
        {
            // The request file must exist before the run. No answer is passed, so these arguments
            // are expected to open no dialog other than message boxes.
            File.WriteAllText(install.PathOf("Reports/Catalog/RequestXmlOutput.txt"), "");
            Assert.Equal(0, install.Run(null, "Silent=Y", "ReportId=CAT01", "SilentOpt=Y"));
            Assert.Empty(install.Messages);
            return install.Load("Reports/Catalog/XmlOutputForTesting.xml");
        }

        [Fact]
        public void DesignRunPicksReportInDialogAndShowsItsRows()
        {
            string dialogTitle = null;
            Assert.Equal(0, install.Run(form =>
            {
                // Only the first dialog's title is kept. Later dialogs, such as the options
                // dialog, are answered with Ok but don't overwrite it.
                dialogTitle = dialogTitle ?? form.Text;
                Installation.Ok(form);
            }));
            Assert.Empty(install.Messages);
            Assert.Equal("Reports", dialogTitle);
            Assert.Equal("Catalog.rpx", install.ViewerTitle);
            // The two rows are the two Catalog/Item elements of the example design; the viewer's
            // title is the .rpx file name.
            Assert.Equal(2, install.ViewerRows);
        }

        [Fact]
        public void SilentReportIdRunsTheFoundReportOrSaysItIsMissing()
        {
            Assert.Equal(0, install.Run(null, "Silent=Y", "ReportId=EXP01"));
            Assert.Equal(install.Key, ExeReportArgument());

            // The exit code of the run with an unknown id is not checked; only its single message
            // is.
            install.Run(null, "Silent=Y", "ReportId=NONE");
            Assert.Equal(new[] { "Report caller is NONE" }, install.Messages);
        }

        [Fact]
        public void SilentRptPathStartsTheExeWithTheRegistryKey()
        {
            Assert.Equal(0, install.Run(null, "Silent=Y", "RptPath=" + install.PathOf("Reports/Export/ExeReport.exe"), "SilentOpt=Y"));
            Assert.Empty(install.Messages);
            Assert.Equal(install.Key, ExeReportArgument());
        }

        [Fact]
        public void XslEventChangesTheData()
        {
            // This is an identity copy that appends one more Item to Catalog, so the example's 2
            // items become 3.
            File.WriteAllText(install.PathOf("Reports/Catalog/AddItem.xsl"),
                "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'>"
                + "<xsl:template match='@*|node()'><xsl:copy><xsl:apply-templates select='@*|node()'/></xsl:copy></xsl:template>"
                + "<xsl:template match='Catalog'><xsl:copy><xsl:apply-templates/><Item><Code>T100</Code></Item></xsl:copy></xsl:template>"
                + "</xsl:stylesheet>");
            // FilePath is given as a bare name and the file was written into Reports/Catalog, so
            // the event has to find it beside the report.
            install.Append(CatalogOptions, "ReportOptions",
                "<PostDialogEvents><Event Type='XSL'><FilePath>AddItem.xsl</FilePath></Event></PostDialogEvents>");

            Assert.Equal(3, SilentCatalogOutput().SelectNodes("//Catalog/Item").Count);
        }

        [Fact]
        public void FunctionPluginEventChangesTheOptions()
        {
            // The test assembly is copied beside the report so the event can load it by Name.
            // Object is the full type name and Function is the method to call.
            File.Copy(typeof(TitlePlugin).Assembly.Location, install.PathOf("Reports/Catalog/ReportManager.Tests.dll"));
            install.Append(CatalogOptions, "ReportOptions",
                "<PreDialogEvents><Event Type='FUNCTION'><Name>ReportManager.Tests.dll</Name>"
                + "<Object>ReportManager.Tests.TitlePlugin</Object><Function>Run</Function></Event></PreDialogEvents>");

            // The plug-in's change reaches the final data under Project/Design/Options.
            Assert.Equal("Set by plug-in", SilentCatalogOutput().SelectSingleNode("Project/Design/Options/General/Title").InnerText);
        }

        [Fact]
        public void FinalDataHoldsTheOptionsAndResources()
        {
            XmlDocument output = SilentCatalogOutput();
            Assert.Equal("EUR", output.SelectSingleNode("Project/Design/Options/Currency").InnerText);
            // The final data carries both the report's options (Currency) and the resx entries,
            // copied under Design/root.
            Assert.Equal("Reports", output.SelectSingleNode("Project/Design/root/data[@name='MSG ReportDialog']/value").InnerText);
        }

        [Fact]
        public void RegistryValidationHidesReportUntilTheValueMatches()
        {
            // RegPath is read under the test's own key: SetRegistry below writes
            // install.Key\Options, value Export. EXP01 stays hidden (1 listed) until the value
            // equals 1 (2 listed).
            install.Append("Data/2020Reports/ReportListing.xml", "//Report[UniqueId='EXP01']",
                "<RegistryValidation><RegPath>Options</RegPath><RegKey>Export</RegKey><ValueEqual>1</ValueEqual></RegistryValidation>");
            int listed = -1;
            Action<Form> countAndCancel = form =>
            {
                listed = ((ListBox)form.Controls.Find("lstBox", true)[0]).Items.Count;
                Installation.Click(form, "btnCancel");
            };

            install.Run(countAndCancel);
            Assert.Equal(1, listed);

            install.SetRegistry("Options", "Export", "1");
            install.Run(countAndCancel);
            Assert.Equal(2, listed);
            Assert.Empty(install.Messages);
        }

        [Fact]
        public void LibraryIsFoundInTheManagerFolderAndMissingInBothExitsWith100()
        {
            string lone = install.PathOf("Manager");
            Directory.CreateDirectory(lone);
            // Every build file except the utilities library (the dll and any same-named files) is
            // copied, and the manager runs as a separate mono process, so its library lookup is
            // exercised for real.
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
            {
                if (!Path.GetFileName(file).StartsWith("_branoVo.Report.Utilities."))
                {
                    File.Copy(file, Path.Combine(lone, Path.GetFileName(file)));
                }
            }
            Func<int> start = () =>
            {
                Process manager = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(lone, "ReportManager.exe") + "\" \"RegVersion=" + install.Key
                    + "\" Caller=DESIGN Silent=Y \"RptPath=" + install.PathOf("Reports/Export/ExeReport.exe") + "\" SilentOpt=Y") { UseShellExecute = false });
                Assert.True(manager.WaitForExit(60000));
                return manager.ExitCode;
            };

            // With the library in neither place the run exits with 100; once the library is placed
            // in Reports/ReportManager, the same start gives 0 and the exe receives the key.
            Assert.Equal(100, start());

            Directory.CreateDirectory(install.PathOf("Reports/ReportManager"));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "_branoVo.Report.Utilities.dll"), install.PathOf("Reports/ReportManager/_branoVo.Report.Utilities.dll"));
            Assert.Equal(0, start());
            Assert.Equal(install.Key, ExeReportArgument());
        }

        [Fact]
        public void OptionsOkSavesEachScopeAndTheNextRunReadsTheDesignScopeBack()
        {
            Assert.Equal(0, install.Run(form =>
            {
                if (form.Name == "OptionDialog")
                {
                    // The boxes follow the field order, so 0, 1 and 2 are Title, Units and
                    // Customer, as the asserts below show.
                    Installation.Fields(form)[0].Text = "Kitchen";
                    Installation.Fields(form)[1].Text = "cm";
                    Installation.Fields(form)[2].Text = "Smith";
                }
                Installation.Ok(form);
            }));
            Assert.Empty(install.Messages);
            XmlDocument options = install.Load(CatalogOptions);
            Assert.Equal("Kitchen", options.SelectSingleNode("ReportOptions/Options/General/Title").InnerText);
            // Units is still "mm" in the options file while "cm" went to the design's
            // ReportDialogCAT01 macro, so each option is saved in its own scope.
            Assert.Equal("mm", options.SelectSingleNode("ReportOptions/Options/General/Units").InnerText);
            Assert.Equal("Smith", options.SelectSingleNode("ReportOptions/Options/Standard/Customer").InnerText);
            Assert.Contains("cm", install.Load("Design/OpenDesign.xml").SelectSingleNode("OpenDesign/Macros/Macro[@Name='ReportDialogCAT01']").InnerText);
            Assert.DoesNotContain("Failed to save Design Macro.", File.ReadAllText(install.PathOf("Data/2020Reports/ReportManager.log")));

            string units = null;
            install.Run(form =>
            {
                if (form.Name == "OptionDialog")
                {
                    units = Installation.Fields(form)[1].Text;
                    // All four bounds were saved on Ok, so the reopened dialog starts at the saved
                    // Left.
                    Assert.Equal(options.SelectSingleNode("ReportOptions/Options/Left").InnerText, form.Left.ToString());
                }
                Installation.Ok(form);
            });
            Assert.Equal("cm", units);
        }

        [Fact]
        public void OptionsCancelSavesNothingAndShowsNoError()
        {
            string before = File.ReadAllText(install.PathOf(CatalogOptions));
            // Cancel is clicked only in the options dialog; any other dialog gets Ok. No viewer
            // opens, and the options file stays byte-identical.
            Assert.Equal(0, install.Run(form => Installation.Click(form, form.Name == "OptionDialog" ? "btnCancel" : "btnOk")));
            Assert.Empty(install.Messages);
            Assert.Null(install.ViewerTitle);
            Assert.Equal(before, File.ReadAllText(install.PathOf(CatalogOptions)));
        }

        [Fact]
        public void LogFileIsWrittenOnlyWhenTheLogFlagIsMinusOne()
        {
            string log = install.PathOf("Data/2020Reports/ReportManager.log");
            string[] exeRun = { "Silent=Y", "RptPath=" + install.PathOf("Reports/Export/ExeReport.exe"), "SilentOpt=Y" };
            // The first run logs under the example installation's own LogToFile value. After that
            // value is set to "0", no log file is written.
            install.Run(null, exeRun);
            Assert.Contains("Report caller is DESIGN", File.ReadAllText(log));

            File.Delete(log);
            install.SetRegistry(@"Design\20-20 Reports", "LogToFile", "0");
            install.Run(null, exeRun);
            Assert.False(File.Exists(log));
        }

        [Fact]
        public void SecuredReportIsRefusedWhileNeitherRightIsRecorded()
        {
            // SecurMgr="1" on the options root secures the report. Recording right 7100 as "1"
            // under Design\Rights lets the same run through.
            install.Edit(CatalogOptions, doc => ((XmlElement)doc.DocumentElement).SetAttribute("SecurMgr", "1"));
            install.Run(null, "Silent=Y", "ReportId=CAT01", "SilentOpt=Y");
            Assert.Equal(new[] { "Access right restricted." }, install.Messages);
            Assert.Null(install.ViewerTitle);

            install.Messages.Clear();
            install.SetRegistry(@"Design\Rights", "7100", "1");
            install.Run(null, "Silent=Y", "ReportId=CAT01", "SilentOpt=Y");
            Assert.Empty(install.Messages);
            Assert.Equal(2, install.ViewerRows);
        }

        [Fact]
        public void RpxReportWithoutCatalogItemsIsRefused()
        {
            // Emptying Catalog leaves the .rpx report with no rows, which the run refuses with a
            // message.
            install.Edit("Design/OpenDesign.xml", doc => doc.SelectSingleNode("//Catalog").RemoveAll());
            install.Run(null, "Silent=Y", "ReportId=CAT01", "SilentOpt=Y");
            Assert.Equal(new[] { "The report XML output does not have any catalog content." }, install.Messages);
            Assert.Null(install.ViewerTitle);
        }

        [Fact]
        public void EncodedDataRequestGivesTheSameRows()
        {
            // The GetDataXprtManager marker switches the run to the encoded data request, which
            // must yield the same two rows.
            install.Append("Data/2020Reports/ReportListing.xml", "//Report[UniqueId='CAT01']", "<GetDataXprtManager/>");
            Assert.Equal(0, install.Run(null, "Silent=Y", "ReportId=CAT01", "SilentOpt=Y"));
            Assert.Empty(install.Messages);
            Assert.Equal(2, install.ViewerRows);
        }

        [Fact]
        public void RunWithoutAnOpenDesignStopsAtTheDataRequest()
        {
            // With the variable unset no design counts as open, so the data request in the first
            // event list fails. The next test's Installation sets the variable again.
            Environment.SetEnvironmentVariable("REPORTMANAGER_OPEN_DESIGN", null);
            install.Run(null, "Silent=Y", "ReportId=CAT01", "SilentOpt=Y");
            Assert.Equal(new[] { "An error occured while executing the first list of events." }, install.Messages);
            Assert.Null(install.ViewerTitle);
        }
    }
}
