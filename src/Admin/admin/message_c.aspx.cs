/*
 * Exposes admin page methods for the chat. They list distinct senders, return the whole
 * chat_table, and store an admin reply to one user. Each method throws UnauthorizedAccessException
 * when the session lacks admin_name, and opens its own connection from the dbconnection setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DrareVik.Admin.admin
{
    public partial class message_c : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        [System.Web.Services.WebMethod]
        public static List<EmploymentExpress_BLL.Dapper.user_msg> get_users()
        {
            if (System.Web.HttpContext.Current.Session["admin_name"] == null) throw new UnauthorizedAccessException();
            using (Npgsql.NpgsqlConnection conn = new Npgsql.NpgsqlConnection(System.Configuration.ConfigurationManager.AppSettings["dbconnection"]))
            {
                conn.Open();
                // Each sender appears once. Because save_message stores replies with msg_from
                // "admin", that name is listed too once any reply exists.
                string sqlQuery = "select DISTINCT msg_from from chat_table";
                var result = Dapper.SqlMapper.Query<EmploymentExpress_BLL.Dapper.user_msg>(conn, sqlQuery, new { }).ToList<EmploymentExpress_BLL.Dapper.user_msg>();
                return result;
            }
        }
        [System.Web.Services.WebMethod]
        public static List<EmploymentExpress_BLL.Dapper.user_msg> get_all_chat()
        {
            if (System.Web.HttpContext.Current.Session["admin_name"] == null) throw new UnauthorizedAccessException();
            using (Npgsql.NpgsqlConnection conn = new Npgsql.NpgsqlConnection(System.Configuration.ConfigurationManager.AppSettings["dbconnection"]))
            {
                conn.Open();
                // Returns every message of every conversation in id order; picking out one user's
                // thread is left to the caller.
                string sqlQuery = "select * from chat_table order by id";
                var result = Dapper.SqlMapper.Query<EmploymentExpress_BLL.Dapper.user_msg>(conn, sqlQuery, new { }).ToList();
                return result;
            }
        }
        [System.Web.Services.WebMethod]
        public static void save_message(string message,string user_name)
        {
            if (System.Web.HttpContext.Current.Session["admin_name"] == null) throw new UnauthorizedAccessException();
            using (Npgsql.NpgsqlConnection conn = new Npgsql.NpgsqlConnection(System.Configuration.ConfigurationManager.AppSettings["dbconnection"]))
            {
                conn.Open();
                string sqlQuery = "insert into chat_table (msg_from,msg_to,message,msg_time,seen) values(@f, @t, @m, @ti, @s );";
                // The sender is the literal "admin" rather than the session value, msg_time is the
                // server's local time from DateTime.Now, and seen starts at 0.
                Dapper.SqlMapper.Execute(conn, sqlQuery, new { f = "admin", t = user_name, m = message, ti = DateTime.Now, s = Convert.ToDecimal(0) });
            }
        }
    }
}
