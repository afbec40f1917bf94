/*
 * Builds a completion certificate for the signed-in user. The token in Session["username"] is
 * matched to a personal_data row, and that user's cyber_basic result is then loaded. A score of at
 * least 50 fills the FastReport template and exports it as a PDF. A missing score, or one below
 * 50, redirects to the quiz page. Any exception, such as no matching row, redirects to the login
 * page.
 */
using Dapper;
using EmploymentExpress_BLL.Dapper;
using Npgsql;
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace DrareVik.jobseeker
{
    public partial class Certificate : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected FastReport.Web.WebReport WebReport1;

        protected void Page_Load(object sender, EventArgs e)
        {
            cyber_basic output;
            // This is the token that login.aspx stores at sign-in. When it is null, the lookup
            // finds no row and Single throws into the catch.
            object s = HttpContext.Current.Session["username"];
            try
            {
                
                using (NpgsqlConnection connection = new NpgsqlConnection(System.Configuration.ConfigurationManager.AppSettings["dbconnection"]))
                {
                    connection.Open();
                    var query = "select id from personal_data where session_token=@em";
                    var output1 = connection.Query<registerP>(query, new { em = s }).Single();

                    var query1 = "select * from cyber_basic where user_id=@idd";
                    output = connection.Query<cyber_basic>(query1, new { idd = output1.id }).Single();
                }
                // Keeps only the text before the first space of done_on and reformats it as
                // day/month/year. An empty or null done_on ends in the catch and its login
                // redirect.
                string dt = output.done_on.ToString().Split(' ')[0];
                string do_on = (Convert.ToDateTime(dt).ToString("dd/MM/yyyy"));

                // Passing false stops Redirect from raising ThreadAbortException. That exception
                // would be caught by the bare catch below, which would replace the redirect with
                // the login page.
                if (output.score1 == null)
                { Response.Redirect("cyber_security_basic.html", false); }
                else if (Convert.ToInt32(output.score1) >= 50)
                {
                    WebReport1.Report.Load(Server.MapPath("Report/certi.frx"));
                    WebReport1.Width = Unit.Pixel(1200);
                    WebReport1.Height = Unit.Pixel(600);
                    WebReport1.ShowExports = false;
                    WebReport1.Report.SetParameterValue("name_para", output.name.ToUpper());
                    WebReport1.Report.SetParameterValue("date_para", do_on);
                    WebReport1.Report.SetParameterValue("score_para", output.score1 + "%");
                    // Refresh applies the three parameters before ExportPdf renders the report.
                    WebReport1.Report.Refresh();
                    WebReport1.ExportPdf();

                }
                else { Response.Redirect("cyber_security_basic.html", false); }
            }
            catch
            {
                // Reached for any failure above, including a missing session token or a missing
                // cyber_basic row.
                Response.Redirect("../login.aspx");
            }
        }
    }
}
