// Part of the stand-in for the outside utilities library: see RegUtil.cs.
using System.Xml;

namespace _branoVo.Report.Utilities
{
    public class XMLUtil
    {
        /// <summary>
        /// The value of the resx entry root/data[@name=Key], or Fallback when the document is
        /// empty or holds no such entry.
        /// </summary>
        public string GetRessource(XmlDocument ResX, string Key, string Fallback)
        {
            if (ResX != null && ResX.DocumentElement != null)
            {
                foreach (XmlElement data in ResX.SelectNodes("root/data"))
                {
                    XmlNode value = data.SelectSingleNode("value");
                    if (data.GetAttribute("name") == Key && value != null)
                    {
                        return value.InnerText;
                    }
                }
            }
            return Fallback;
        }
    }
}
