/*
 * Shows a list of reports read from 2020Reports\ReportListing.xml under the design program-data
 * folder and records the one the user picks. PopulateListBox must run first: it sizes the dialog
 * from attributes on the ReportServer root, labels each Report node from the resource document and
 * filters entries by registry checks. Visible entries go into the list box, and Mode='silent' ones
 * are kept apart. OK or a double-click stores the selection in rptSelected and sets DialogResult,
 * and OK also writes the current size back into the listing file. GetReportList then returns
 * visible entries followed by hidden ones, each a ListXML wrapping a cloned Report node.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using jaldeRix.Report.Manager.Properties;
using _branoVo.Report.Utilities;
namespace jaldeRix.Report.Manager
{
    public class ReportDialog : Form
    {
        //-------Start User define----------
        RegUtil regUtil=new RegUtil();
        XMLUtil xmlUtil = new XMLUtil();

        /// <summary>
        /// Keeps the resource document for the label lookups in PopulateListBox, and reads the
        /// button captions from it under the keys BTN Ok and BTN Cancel.
        /// </summary>
        public ReportDialog(ref  XmlDocument ResXSource)
        {
            InitializeComponent();
            ResXRessource = ResXSource;
            btnOk.Text = xmlUtil.GetRessource(ResXRessource, "BTN Ok", "Ok");
            btnCancel.Text = xmlUtil.GetRessource(ResXRessource, "BTN Cancel", "Cancel");
        }

        ~ReportDialog()
        {
            regUtil = null;
            xmlUtil = null;
            if(HiddenRpt!=null)
            {
                HiddenRpt=null;
            }
        }

        /// <summary>
        /// DesignProgDataPath must end in a backslash because the listing file name is appended to
        /// it directly. If the file is missing, the list stays empty and OK is disabled. The path
        /// is kept for SaveDialogDimensions.
        /// </summary>
        internal void PopulateListBox(string DesignProgDataPath, string DesignRegistryPath)
        {
            sDesignProgDataPath = DesignProgDataPath;
            if (File.Exists(DesignProgDataPath + @"2020Reports\ReportListing.xml"))
            {
                XmlDocument xmlDocReportList = new XmlDocument();
                xmlDocReportList.Load(DesignProgDataPath + @"2020Reports\ReportListing.xml");
                if (xmlDocReportList != null)
                {
                    XmlNode xmlNdOne = null; ;
                    string label = "";
                    
                    //Dialog dimensions
                    xmlNdOne = xmlDocReportList.SelectSingleNode(@"ReportServer/@Height");
                    // A Height attribute that does not parse as an integer leaves the current
                    // height in place, and the same holds for Width below.
                    int oldHeight = Height;
                    if (xmlNdOne != null)
                    {
                        try
                        {
                            Height = Int32.Parse(xmlNdOne.InnerText.ToString());
                        }
                        catch
                        {
                            Height = oldHeight;
                        }
                    }

                    xmlNdOne = xmlDocReportList.SelectSingleNode(@"ReportServer/@Width");
                    int oldWidth = Width;
                    if (xmlNdOne != null)
                    {
                        try
                        {
                            Width = Int32.Parse(xmlNdOne.InnerText.ToString());
                        }
                        catch
                        {
                            Width = oldWidth;
                        }
                    }


                    //Find out Hidden Report count
                    int iCount = xmlDocReportList.SelectNodes(@"ReportServer/ReportAvailableList/Report[@Mode='silent']").Count;
                    // Sized by the count of Report nodes whose Mode is silent.
                    HiddenRpt = new ListXML[iCount];
                    int iPos = 0;

                    bool Hidden = false;
                    foreach (XmlNode Rpt in xmlDocReportList.SelectNodes(@"ReportServer/ReportAvailableList/Report"))
                    {
                        //Alternative Description Support for AR6
                        xmlNdOne = Rpt.SelectSingleNode(@"Description/@ResXDesc");
                        // The label comes from the resource document under the key in
                        // Description/@ResXDesc. An empty label makes ListXML show the Description
                        // text instead.
                        if (xmlNdOne != null)
                        {
                            label = xmlUtil.GetRessource(ResXRessource, xmlNdOne.InnerText.ToString(), "");
                        }
                        else
                        {
                            label = "";
                        }


                        //Is this a hidden Report?
                        Hidden = false;
                        // Only the exact lowercase value silent hides a report from the list box,
                        // and such a report is still returned by GetReportList.
                        xmlNdOne = Rpt.SelectSingleNode(@"@Mode");
                        if (xmlNdOne != null && xmlNdOne.InnerText.ToString().Equals("silent"))
                        {
                            Hidden = true;
                        }



                        //**************** RegistryValidation support Start ************
                        bool showReport = true;
                        // A report with a RegistryValidation element is filtered only when it
                        // names both RegPath and RegKey. A missing or empty RegPath or RegKey
                        // leaves the report shown.
                        xmlNdOne = Rpt.SelectSingleNode(@"RegistryValidation");
                        if (xmlNdOne != null)
                        {
                            string regkeyPath = "";
                            string regValueName = "";
                            // Marker for a value that could not be read, the same string
                            // GetRegValue returns. Without a DefaultValue element, an unreadable
                            // value therefore hides the report.
                            string regDefaultValue = "|~Invalid~|";

                            xmlNdOne = Rpt.SelectSingleNode(@"RegistryValidation/DefaultValue");
                            if (xmlNdOne != null)
                            {
                                regDefaultValue = xmlNdOne.InnerText.ToString();
                            }

                            xmlNdOne = Rpt.SelectSingleNode(@"RegistryValidation/RegPath");
                            if (xmlNdOne != null)
                            {
                                regkeyPath=xmlNdOne.InnerText.ToString();

                                xmlNdOne = Rpt.SelectSingleNode(@"RegistryValidation/RegKey");
                                if (xmlNdOne != null)
                                {
                                    regValueName = xmlNdOne.InnerText.ToString();

                                    if(!regkeyPath.Equals("") && !regValueName.Equals(""))
                                    {
                                        string currentValue = "";
                                        // RegPath is relative to DesignRegistryPath and is looked
                                        // up in CurrentUser, then in LocalMachine.
                                        currentValue = GetRegValue(DesignRegistryPath + @"\" + regkeyPath, regValueName);
                                        currentValue = currentValue.Equals("|~Invalid~|") ? regDefaultValue : currentValue;
                                        // Hidden when the value is unreadable, or when ValueEqual
                                        // elements exist and none matches, or when there are none
                                        // and some ValueNotEqual element matches, so ValueNotEqual
                                        // is ignored whenever ValueEqual exists. Matching is exact
                                        // and case-sensitive. For example, ValueEqual 1 and 2 with
                                        // registry value 3 hides the report, and ValueNotEqual 3
                                        // alone with value 3 also hides it.
                                        if(currentValue.Equals("|~Invalid~|") || (Rpt.SelectSingleNode(@"RegistryValidation/ValueEqual")!=null && !HasValidationValue(Rpt, "ValueEqual", currentValue)) || (Rpt.SelectSingleNode(@"RegistryValidation/ValueEqual")==null && HasValidationValue(Rpt, "ValueNotEqual", currentValue)))
                                        {
                                            showReport=false;
                                        }
                                    }
                                }
                            }
                        }
                        //**************** RegistryValidation support End ************

                        if (showReport)
                        {
                            //Add Reports to the Report List
                            if (Hidden != true)
                            {
                                // Entries hold deep clones, so they do not depend on the listing
                                // document loaded here.
                                ListXML itemToAdd = new ListXML(Rpt.CloneNode(true), label);
                                lstBox.Items.Add(itemToAdd);
                            }
                            else
                            {
                                HiddenRpt[iPos] = new ListXML(Rpt.CloneNode(true), label);
                                iPos += 1;
                            }
                        }
                    }
                }
            }

            // Preselects the first entry so OK acts on a report at once.
            if (lstBox.Items.Count > 0)
            {
                lstBox.SelectedIndex = 0;
                btnOk.Enabled = true;
            }
            else
            {
                btnOk.Enabled = false;
            }
        }

        /// <summary>
        /// Returns the trimmed value from CurrentUser if present, otherwise from LocalMachine,
        /// otherwise the |~Invalid~| marker. A key that exists but lacks the value falls through to
        /// the next hive, and xyz123 is the GetValue default that signals absence.
        /// </summary>
        public string GetRegValue(string RegPath, string regValue)
        {
            object rValue = new object();
            string ret = "";

            Microsoft.Win32.RegistryKey rKeyCU, rKeyLM;
            rKeyCU = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(RegPath);
            if (rKeyCU != null)
            {
                rValue = rKeyCU.GetValue(regValue, "xyz123");
                rKeyCU.Close();
                if (!rValue.ToString().Equals("xyz123"))
                {
                    ret = rValue.ToString().Trim();
                    return ret;
                }
            }

            rKeyLM = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegPath);
            if (rKeyLM != null)
            {
                rValue = rKeyLM.GetValue(regValue, "xyz123");
                rKeyLM.Close();
                if (!rValue.ToString().Equals("xyz123"))
                {
                    ret = rValue.ToString().Trim();
                    return ret;
                }
                else
                {
                    return "|~Invalid~|";
                }
            }
            else
            {
                return "|~Invalid~|";
            }
        }

        /// <summary>
        /// True when any RegistryValidation child with the given name has inner text exactly equal
        /// to value, and false when there are no such children.
        /// </summary>
        private static bool HasValidationValue(XmlNode Rpt, string nodeName, string value)
        {
            foreach (XmlNode valueNode in Rpt.SelectNodes(@"RegistryValidation/" + nodeName))
            {
                if (valueNode.InnerText.Equals(value))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Saves the size before setting DialogResult, which closes a form shown modally.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            SaveDialogDimensions();
            rptSelected = lstBox.SelectedItem;
            this.DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void lstBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (lstBox.SelectedIndex != -1)
            {
                // The selection is taken only when the double-click lands on the selected item's
                // rectangle, so a double-click on empty space below the items does nothing.
                if (lstBox.GetItemRectangle(lstBox.SelectedIndex).Contains(e.Location))
                {
                    rptSelected = lstBox.SelectedItem;
                    this.DialogResult = DialogResult.OK;
                }
            }
        }

        /// <summary>
        /// Rewrites the Height and Width attributes of the ReportServer root, creating them when
        /// absent, and saves the listing file. It relies on the path stored by PopulateListBox, and
        /// does nothing when the file no longer exists.
        /// </summary>
        private void SaveDialogDimensions()
        {
            if (File.Exists(sDesignProgDataPath + @"2020Reports\ReportListing.xml"))
            {
                XmlDocument xmlDocReportList = new XmlDocument();
                xmlDocReportList.Load(sDesignProgDataPath + @"2020Reports\ReportListing.xml");
                if (xmlDocReportList != null)
                {
                    XmlNode xmlNdOne = null; ;
                    //Dialog dimensions
                    xmlNdOne = xmlDocReportList.SelectSingleNode(@"ReportServer/@Height");
                    if (xmlNdOne != null)
                    {
                        xmlNdOne.InnerText = Height.ToString();
                    }
                    else
                    {
                        //height
                        XmlAttribute newHeight = xmlDocReportList.CreateAttribute("Height");
                        newHeight.InnerText = Height.ToString();
                        XmlNode parentH = xmlDocReportList.SelectSingleNode("ReportServer");
                        if (parentH != null)
                        {
                            parentH.Attributes.Append(newHeight);
                        }
                    }


                    xmlNdOne = xmlDocReportList.SelectSingleNode(@"ReportServer/@Width");
                    if (xmlNdOne != null)
                    {
                        xmlNdOne.InnerText = Width.ToString();
                    }
                    else
                    {
                        //Width
                        XmlAttribute newWidth = xmlDocReportList.CreateAttribute("Width");
                        newWidth.InnerText = Width.ToString();
                        XmlNode parent = xmlDocReportList.SelectSingleNode("ReportServer");
                        if (parent != null)
                        {
                            parent.Attributes.Append(newWidth);
                        }
                    }
                }
                xmlDocReportList.Save(sDesignProgDataPath + @"2020Reports\ReportListing.xml");
            }
        }

        public ListXML[] GetReportList()
        {
            int iCount = lstBox.Items.Count;
            if (HiddenRpt != null)
            {
                iCount += HiddenRpt.Length;
            }
            ListXML[] RptLst = new ListXML[iCount];

            for (int I = 0; I < lstBox.Items.Count; I++)
            {
                RptLst[I] = (ListXML)lstBox.Items[I];
            }

            if (HiddenRpt != null)
            {
                int iPos = lstBox.Items.Count - 1;
                for (int I = 1; I <= HiddenRpt.Length; I++)
                {
                    RptLst[iPos + I] = HiddenRpt[(I - 1)];
                }
            }

            return RptLst;
        }

        #region Visual Studio Code
        private System.ComponentModel.IContainer components = null;
        private ListBox lstBox;
        private Button btnOk;
        private Button btnCancel;
        public string[] subKeyRptList;
        /// <summary>
        /// Set to the selected ListXML on OK or a double-click, and left unchanged on Cancel.
        /// </summary>
        public object rptSelected;
        //AR6: Support alternative Ressource
        private XmlDocument ResXRessource;
        private string sDesignProgDataPath;
        /// <summary>
        /// Silent reports kept out of the list box, null until PopulateListBox finds the listing
        /// file.
        /// </summary>
        private ListXML[] HiddenRpt;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportDialog));
            this.lstBox = new System.Windows.Forms.ListBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lstBox
            // 
            this.lstBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstBox.FormattingEnabled = true;
            this.lstBox.Location = new System.Drawing.Point(9, 19);
            this.lstBox.Margin = new System.Windows.Forms.Padding(2);
            this.lstBox.Name = "lstBox";
            this.lstBox.Size = new System.Drawing.Size(151, 173);
            this.lstBox.TabIndex = 0;
            this.lstBox.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lstBox_MouseDoubleClick);
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnOk.Location = new System.Drawing.Point(170, 20);
            this.btnOk.Margin = new System.Windows.Forms.Padding(2);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(68, 22);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "Ok";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(170, 52);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(2);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(68, 22);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // ReportDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(244, 211);
            this.ControlBox = false;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.lstBox);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(260, 249);
            this.Name = "ReportDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ReportDialog";
            this.TopMost = true;
            this.ResumeLayout(false);

        }
        #endregion
    }
    /// <summary>
    /// Pairs a cloned Report node with its resource label, and the list box shows each entry
    /// through ToString.
    /// </summary>
    public class ListXML
    {
        public XmlNode CurrentNode;
        private string DisplayLabel = "";
        public ListXML(XmlNode Item, string label)
        {
            CurrentNode = Item;
            DisplayLabel = label;
        }
        /// <summary>
        /// Prefers the resource label, then the text of the node's Description child, and returns
        /// null when no node is held.
        /// </summary>
        public override string ToString()
        {
            if (CurrentNode != null)
            {
                if (DisplayLabel.CompareTo("") != 0)
                {
                    return DisplayLabel;
                }
                else
                {
                    return CurrentNode.SelectSingleNode("Description").InnerText.ToString();
                }
            }
            else
            {
                return null;
            }
        }
    }
}
