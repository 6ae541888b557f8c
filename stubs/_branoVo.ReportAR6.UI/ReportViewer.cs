// Plain stand-in for the viewer of the report engine (a renderer that can't be had here). It
// lays out no .rpx design: it lists the report's rows, one per Catalog/Item of the data, one
// column per field, each cell that field's text.
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace _branoVo.ReportAR6.UI
{
    public class ReportViewer : Form
    {
        /// <summary>
        /// The fields are the RPXReference Name entries when the options give any, else the
        /// child elements of the items.
        /// </summary>
        public ReportViewer(string DesignRegPath, string RptPath, string ManagerPath, string RptProgDataFolder, string DesignPath, ref XmlDocument GetData, ref XmlDocument OptionsData, ref XmlNodeList RPXRefFields)
        {
            XmlNodeList items = GetData.SelectNodes("//Catalog/Item");
            List<string> fields = new List<string>();
            if (RPXRefFields != null)
            {
                foreach (XmlNode field in RPXRefFields)
                {
                    fields.Add(field.InnerText);
                }
            }
            if (fields.Count == 0)
            {
                foreach (XmlNode item in items)
                {
                    foreach (XmlNode child in item.SelectNodes("*"))
                    {
                        if (!fields.Contains(child.Name))
                        {
                            fields.Add(child.Name);
                        }
                    }
                }
            }

            ListView rows = new ListView();
            rows.Name = "lvRows";
            rows.View = View.Details;
            rows.Dock = DockStyle.Fill;
            foreach (string field in fields)
            {
                rows.Columns.Add(field, 120);
            }
            foreach (XmlNode item in items)
            {
                ListViewItem row = rows.Items.Add("");
                for (int i = 0; i < fields.Count; i++)
                {
                    XmlNode cell = item.SelectSingleNode(fields[i]);
                    string text = cell == null ? "" : cell.InnerText;
                    if (i == 0)
                    {
                        row.Text = text;
                    }
                    else
                    {
                        row.SubItems.Add(text);
                    }
                }
            }
            Controls.Add(rows);
            Text = Path.GetFileName(RptPath);
            Width = 640;
            Height = 400;
        }
    }
}
