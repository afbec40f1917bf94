// Stand-in for the FastReport report engine, which no package registry serves here.
// It is not a renderer: it loads a report template (.frx), puts the parameter values
// into the [parameter] places of its texts, and the web control shows those texts as HTML.
// There is no PDF engine behind ExportPdf.
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Linq;

namespace FastReport
{
    public class Report
    {
        private XDocument template;
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        internal List<string> PreparedTexts { get; } = new List<string>();

        public void Load(string fileName)
        {
            template = XDocument.Load(fileName);
        }

        public void SetParameterValue(string complexName, object value)
        {
            parameters[complexName] = value;
        }

        public void Refresh()
        {
            PreparedTexts.Clear();
            foreach (XAttribute text in template.Descendants().Attributes("Text"))
            {
                string value = text.Value;
                foreach (var parameter in parameters)
                {
                    value = value.Replace("[" + parameter.Key + "]", System.Convert.ToString(parameter.Value));
                }
                PreparedTexts.Add(value);
            }
        }
    }
}

namespace FastReport.Web
{
    public class WebReport : WebControl
    {
        public Report Report { get; } = new Report();

        public bool ShowExports { get; set; } = true;

        public void ExportPdf()
        {
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            foreach (string text in Report.PreparedTexts)
            {
                writer.Write("<div>" + HttpUtility.HtmlEncode(text) + "</div>");
            }
        }
    }
}
