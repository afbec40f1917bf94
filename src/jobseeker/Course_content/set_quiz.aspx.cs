/*
 * Serves the cyber security quiz and records its result. get_ques returns every quiz row whose
 * quiz_name is 'cyber security'. submit_score resolves a session token to a personal_data id and
 * writes the score with the current time into that user's cyber_basic row.
 */
using Dapper;
using EmploymentExpress_BLL.Dapper;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;

namespace DrareVik.jobseeker.Course_content
{
    public partial class set_quiz : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        [WebMethod]

        public static List<quiz> get_ques()
        {
            using (NpgsqlConnection dbcon = new NpgsqlConnection(ConfigurationManager.AppSettings["dbconnection"]))
            {
                
                dbcon.Open();

                string query3 = "select * from quiz where quiz_name=@qn";
                var result3 = dbcon.Query<quiz>(query3, new { qn = "cyber security" });
                return result3.ToList();
            }
        }
        [WebMethod]
        public static void submit_score(string user_id, string correct)
        {
            using (NpgsqlConnection dbcon = new NpgsqlConnection(ConfigurationManager.AppSettings["dbconnection"]))
            {
                dbcon.Open();

                string query5 = "select id from personal_data where session_token=@s";
                // The user_id argument is matched against session_token, not against an id; Single
                // throws when no row or more than one row carries that token, and then no score is
                // written.
                var result5 = dbcon.Query<EmploymentExpress_BLL.Dapper.registerP>(query5, new { s = user_id }).Single();

                string query4 = "update cyber_basic set score1=@sc,done_on=@d where user_id=@us";
                dbcon.Execute(query4, new { sc = correct,d = DateTime.Now,us = Convert.ToDecimal(result5.id) });
            }
        }
    }
}
