using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using jaldeRix.Report.Manager;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ReportManager.Tests
{
    /// <summary>
    /// The example installation of stubs/example, laid out in a temporary folder under a registry
    /// key of its own, and runs of the report manager on it as the design application starts it.
    /// Each modal dialog of a run is handed to the test's answer; message boxes are closed and
    /// their texts kept.
    /// </summary>
    public sealed class Installation : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "ReportManagerTest" + Guid.NewGuid().ToString("N"));
        public readonly string Key = @"Software\ReportManagerTests\" + Guid.NewGuid().ToString("N");
        public readonly List<string> Messages = new List<string>();
        public string ViewerTitle;
        public int ViewerRows = -1;

        public Installation()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "ReportManager.slnx")))
            {
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            }
            Process install = Process.Start(new ProcessStartInfo("bash", "\"" + Path.Combine(root, "stubs/example/install.sh") + "\" \"" + Folder + "\" '" + Key + "'") { UseShellExecute = false, RedirectStandardOutput = true });
            install.StandardOutput.ReadToEnd();
            install.WaitForExit();
            Assert.Equal(0, install.ExitCode);
            Environment.SetEnvironmentVariable("REPORTMANAGER_OPEN_DESIGN", PathOf("Design/OpenDesign.xml"));
        }

        public string PathOf(string Relative)
        {
            return Path.Combine(Folder, Relative);
        }

        public XmlDocument Load(string Relative)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(PathOf(Relative));
            return doc;
        }

        public void Edit(string Relative, Action<XmlDocument> Change)
        {
            XmlDocument doc = Load(Relative);
            Change(doc);
            doc.Save(PathOf(Relative));
        }

        /// <summary>Appends the XML text to the node that ParentXPath names in the file.</summary>
        public void Append(string Relative, string ParentXPath, string Xml)
        {
            Edit(Relative, doc =>
            {
                XmlDocumentFragment fragment = doc.CreateDocumentFragment();
                fragment.InnerXml = Xml;
                doc.SelectSingleNode(ParentXPath).AppendChild(fragment);
            });
        }

        public void SetRegistry(string SubKey, string Name, string Value)
        {
            Registry.CurrentUser.CreateSubKey(Key + "\\" + SubKey).SetValue(Name, Value);
        }

        /// <summary>
        /// Runs Manager.StartManager with RegVersion and Caller=DESIGN on a thread of its own; a
        /// viewer it leaves open is read and closed. Returns the exit code.
        /// </summary>
        public int Run(Action<Form> Answer, params string[] Args)
        {
            List<string> args = new List<string> { "RegVersion=" + Key, "Caller=DESIGN" };
            args.AddRange(Args);
            int exitCode = -1;
            ViewerTitle = null;
            ViewerRows = -1;
            Thread ui = new Thread(() =>
            {
                HashSet<Form> answered = new HashSet<Form>();
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
                timer.Interval = 100;
                timer.Tick += (sender, e) =>
                {
                    foreach (Form form in OpenForms())
                    {
                        if (form.Modal && form.Visible && answered.Add(form))
                        {
                            if (form.GetType().Name == "MessageBoxForm")
                            {
                                Messages.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form));
                                form.Close();
                            }
                            else
                            {
                                Answer(form);
                            }
                        }
                    }
                };
                timer.Start();
                exitCode = new Manager().StartManager(args.ToArray());
                timer.Stop();
                foreach (Form form in OpenForms())
                {
                    ViewerTitle = form.Text;
                    ViewerRows = ((ListView)form.Controls.Find("lvRows", true)[0]).Items.Count;
                    form.Close();
                }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(ui.Join(60000), "The run did not end.");
            return exitCode;
        }

        /// <summary>Clicks Ok in the report dialog and in the options dialog.</summary>
        public static void Ok(Form Dialog)
        {
            Click(Dialog, "btnOk");
        }

        public static void Click(Form Dialog, string Button)
        {
            ((Button)Dialog.Controls.Find(Button, true)[0]).PerformClick();
        }

        /// <summary>The options dialog's text boxes, in the order of its fields.</summary>
        public static List<TextBox> Fields(Form Dialog)
        {
            List<TextBox> boxes = new List<TextBox>();
            foreach (Control control in Dialog.Controls.Find("pnlFields", true)[0].Controls)
            {
                if (control is TextBox)
                {
                    boxes.Add((TextBox)control);
                }
            }
            return boxes;
        }

        private static List<Form> OpenForms()
        {
            List<Form> forms = new List<Form>();
            foreach (Form form in Application.OpenForms)
            {
                forms.Add(form);
            }
            return forms;
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(Key, false);
            Directory.Delete(Folder, true);
        }
    }
}
