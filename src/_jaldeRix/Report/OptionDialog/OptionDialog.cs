/*
 * Builds the option rows in the constructor, pairing each options node with the text box that
 * edits it in FieldBoxes, and moves the form to any bounds saved by an earlier Ok. Ok copies every
 * box's text into its paired node, stores the form's size and place through SetOption, and sets
 * DialogStatus so that GetOptionsListXML hands back the options document. Cancel writes nothing.
 * Because OptionsList is the caller's own XmlDocument object, the caller sees each change without
 * any copy being made.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using _branoVo.Report.Utilities;
namespace _jaldeRix.Report.OptionDialog
{
    /// <summary>
    /// Shows the options of a report. The report's XSL, run over the options document with the
    /// data from before the dialog as its "GetData" parameter, lays the dialog out as
    /// &lt;Fields&gt;&lt;Field XPath="..." Caption="..."/&gt;&lt;/Fields&gt;: one caption and one
    /// text box per field, holding the text of the options node that XPath names. Ok writes the
    /// texts and the dialog's place back into the options document, which the caller holds.
    /// </summary>
    public class OptionDialog : Form
    {
        XMLUtil xmlUtil = new XMLUtil();

        /// <summary>
        /// OptionsData is kept as the same object, so every write made on Ok lands in the caller's
        /// document.
        /// </summary>
        public OptionDialog(ref XmlDocument OptionsData, string XslPath, XmlDocument GetData, ref XmlDocument ResXSource, string RptManagerFolder, string RptFolder, string RptProgDataFolder, string DesignRegPath)
        {
            // This must come first: pnlFields, btnOk and btnCancel are created here, and the lines
            // below use their Text and Width.
            InitializeComponent();
            OptionsList = OptionsData;
            // When the resx has no "BTN Ok" entry, or is empty, the button keeps the fallback
            // "Ok".
            btnOk.Text = xmlUtil.GetRessource(ResXSource, "BTN Ok", "Ok");
            btnCancel.Text = xmlUtil.GetRessource(ResXSource, "BTN Cancel", "Cancel");

            XslCompiledTransform xslLayout = new XslCompiledTransform();
            xslLayout.Load(XslPath);
            XsltArgumentList xslArgs = new XsltArgumentList();
            // GetData is passed as a navigator, so the XSL can read it as a node-set through a
            // parameter named GetData with no namespace.
            xslArgs.AddParam("GetData", "", GetData.CreateNavigator());
            StringWriter layoutText = new StringWriter();
            xslLayout.Transform(OptionsList, xslArgs, layoutText);
            XmlDocument layout = new XmlDocument();
            // The transform's text is parsed again so the layout can be queried. It must be one
            // well-formed document, or LoadXml throws.
            layout.LoadXml(layoutText.ToString());

            // Rows are 28 px apart, starting at 12. For example, the third field's box sits at 12
            // + 2*28 = 68, and its caption sits 3 px lower, at 71, to line up with the text.
            int top = 12;
            foreach (XmlElement field in layout.SelectNodes("Fields/Field"))
            {
                Label caption = new Label();
                caption.Text = field.GetAttribute("Caption");
                caption.SetBounds(12, top + 3, 120, 20);
                TextBox value = new TextBox();
                value.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                // The box starts at x = 136 and leaves a 12 px right margin: with the 384 px panel
                // its width is 384 - 148 = 236, and the right anchor widens it with the form.
                value.SetBounds(136, top, pnlFields.Width - 148, 20);
                // The field's XPath is run against the options document, not the layout, so the
                // box edits that options node directly.
                XmlNode optionNode = OptionsList.SelectSingleNode(field.GetAttribute("XPath"));
                value.Text = optionNode.InnerText;
                pnlFields.Controls.Add(caption);
                pnlFields.Controls.Add(value);
                FieldBoxes.Add(new KeyValuePair<XmlNode, TextBox>(optionNode, value));
                top += 28;
            }

            // The place saved by an earlier Ok, when all four values are there.
            int savedHeight, savedWidth, savedTop, savedLeft;
            // Because && stops at the first failure, one missing or non-numeric value (GetOption
            // gives "" when a node is absent) keeps the designer's CenterScreen start.
            if (int.TryParse(GetOption("Height"), out savedHeight) && int.TryParse(GetOption("Width"), out savedWidth)
                && int.TryParse(GetOption("Top"), out savedTop) && int.TryParse(GetOption("Left"), out savedLeft))
            {
                // Without Manual, CenterScreen would move the form when it is shown, overriding
                // the saved place.
                StartPosition = FormStartPosition.Manual;
                SetBounds(savedLeft, savedTop, savedWidth, savedHeight);
            }
        }

        public string GetStatus()
        {
            return DialogStatus;
        }

        /// <summary>The options to save after Ok, otherwise null.</summary>
        public XmlDocument GetOptionsListXML()
        {
            return DialogStatus == "OK" ? OptionsList : null;
        }

        private string GetOption(string Name)
        {
            // The name is appended to a fixed path, so "Height" reads
            // ReportOptions/Options/Height.
            XmlNode option = OptionsList.SelectSingleNode("ReportOptions/Options/" + Name);
            return option == null ? "" : option.InnerText;
        }

        private void SetOption(string Name, int Value)
        {
            XmlNode option = OptionsList.SelectSingleNode("ReportOptions/Options/" + Name);
            if (option == null)
            {
                // A missing value element is created under ReportOptions/Options, so the next
                // constructor finds all four values.
                option = OptionsList.SelectSingleNode("ReportOptions/Options").AppendChild(OptionsList.CreateElement(Name));
            }
            option.InnerText = Value.ToString();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            foreach (KeyValuePair<XmlNode, TextBox> field in FieldBoxes)
            {
                field.Key.InnerText = field.Value.Text;
            }
            // These are the outer bounds the constructor passes back to SetBounds, so the next
            // dialog opens at the same size and place.
            SetOption("Height", Height);
            SetOption("Width", Width);
            SetOption("Top", Top);
            SetOption("Left", Left);
            DialogStatus = "OK";
            // DialogStatus is set before DialogResult, because setting DialogResult closes the
            // modal form.
            DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogStatus = "CANCELLED";
            DialogResult = DialogResult.Cancel;
        }

        #region Visual Studio Code
        private System.ComponentModel.IContainer components = null;
        private Panel pnlFields;
        private Button btnOk;
        private Button btnCancel;
        private XmlDocument OptionsList;
        /// <summary>
        /// This stays "" until a button is clicked. Since ControlBox is off, Enter and Esc (the
        /// AcceptButton and CancelButton) and the two buttons are the usual ways to close the form.
        /// </summary>
        private string DialogStatus = "";
        private List<KeyValuePair<XmlNode, TextBox>> FieldBoxes = new List<KeyValuePair<XmlNode, TextBox>>();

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
            this.pnlFields = new System.Windows.Forms.Panel();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // pnlFields
            // 
            this.pnlFields.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlFields.AutoScroll = true;
            this.pnlFields.Location = new System.Drawing.Point(0, 0);
            this.pnlFields.Name = "pnlFields";
            this.pnlFields.Size = new System.Drawing.Size(384, 220);
            this.pnlFields.TabIndex = 0;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Location = new System.Drawing.Point(226, 228);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(68, 22);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "Ok";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(304, 228);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(68, 22);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // OptionDialog
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 261);
            this.ControlBox = false;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.pnlFields);
            this.MinimumSize = new System.Drawing.Size(260, 160);
            this.Name = "OptionDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "OptionDialog";
            this.TopMost = true;
            this.ResumeLayout(false);

        }
        #endregion
    }
}
