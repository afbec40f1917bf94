/*
 * Exposes a page method that writes a course counter into one user's cyber_basic row. The WHERE
 * clause requires the passed user_id to equal the personal_data id tied to the session's token, so
 * a mismatched or missing session changes zero rows.
 */
using Dapper;
using Npgsql;
using System;
using System.Configuration;
using System.Web;
using System.Web.Services;
using System.Web.UI;

namespace DrareVik.jobseeker.Course_content
{
    public partial class incr_page : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
        [WebMethod]
        public static void incr_count1(string user_id,string count1)
        {
            using (NpgsqlConnection dbcon = new NpgsqlConnection(ConfigurationManager.AppSettings["dbconnection"]))
            {
                dbcon.Open();

                string query0 = "update cyber_basic set count1=@cou where user_id=@user and user_id=(select id from personal_data where session_token=@s);";
                dbcon.Execute(query0, new { cou = Convert.ToDecimal(count1), user = Convert.ToDecimal(user_id), s = (string)HttpContext.Current.Session["username"] });
            }
        }
    }
}
