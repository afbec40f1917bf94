/*
 * Backs the admin user pages with page methods. They return a summary of all registered users
 * sorted by name, full personal, education and work records for one user id, the token table, the
 * current admin's id, and logout. Every data method except admin_profile throws
 * UnauthorizedAccessException when Session["admin_name"] is missing. admin_profile uses that
 * session value as the session_token to find the admin row. logout clears the session, so every
 * guarded method refuses afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DrareVik.Admin.admin
{
    public partial class UserData : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        [System.Web.Services.WebMethod]
        public static List<EmploymentExpress_BLL.BLL.User_admin>UserDetails()
        {
            if (System.Web.HttpContext.Current.Session["admin_name"] == null) throw new UnauthorizedAccessException();
            using (Npgsql.NpgsqlConnection conn = new Npgsql.NpgsqlConnection(System.Configuration.ConfigurationManager.AppSettings["dbconnection"]))
            {
                conn.Open();
                List<EmploymentExpress_BLL.BLL.User_admin> obj = new List<EmploymentExpress_BLL.BLL.User_admin>();
                string sqlQuery = "select * from personal_data order by fullname";
                var result = Dapper.SqlMapper.Query<EmploymentExpress_BLL.Dapper.registerP>(conn, sqlQuery, new { }).ToList<EmploymentExpress_BLL.Dapper.registerP>();

                for (int i = 0; i < result.Count; i++)
                {
                    EmploymentExpress_BLL.BLL.User_admin user = new EmploymentExpress_BLL.BLL.User_admin();
                    string sQ = "select university from education where user_id=@ids order by id";
                    // Education rows come back ordered by id, so college_name takes the university
                    // of the lowest-id row, or an empty string when the user has none.
                    var res = Dapper.SqlMapper.Query<EmploymentExpress_BLL.Dapper.education>(conn, sQ, new { ids = result[i].id }).ToList();

                    user.name = result[i].fullname.ToString();
                    user.email = result[i].email.ToString();
                    user.phone = result[i].phone.ToString();
                    user.dob = result[i].dob.ToString();
                    user.address = result[i].address.ToString();
                    user.gender = result[i].gender.ToString();
                    user.referred_by = result[i].referred_by.ToString();
                    user.college_name = res.Count > 0 ? res[0].university.ToString() : "";
                    user.id = result[i].id.ToString();
                    obj.Add(user);
                }

                return obj;
            }
        }
        [System.Web.Services.WebMethod]
        public static EmploymentExpress_BLL.Dapper.registerP UserInfo(string user_id)
        {
            if (System.Web.HttpContext.Current.Session["admin_name"] == null) throw new UnauthorizedAccessException();
            using (Npgsql.NpgsqlConnection conn = new Npgsql.NpgsqlConnection(System.Configuration.ConfigurationManager.AppSettings["dbconnection"]))
            {
                // A non-numeric user_id throws FormatException here, before the query; Single then
                // throws when no personal_data row has that id.
                decimal id = Convert.ToDecimal(user_id);
                conn.Open();
                string sqlQuery = "select * from personal_data where id=@ids";
                var result = Dapper.SqlMapper.Query<EmploymentExpress_BLL.Dapper.registerP>(conn, sqlQuery, new { ids = id }).Single();

                return result;
            }
        }

        [System.Web.Services.WebMethod]
        public static List<EmploymentExpress_BLL.Dapper.education> Education(string user_id)
        {
            if (System.Web.HttpContext.Current.Session["admin_name"] == null) throw new UnauthorizedAccessException();
            using (Npgsql.NpgsqlConnection conn = new Npgsql.NpgsqlConnection(System.Configuration.ConfigurationManager.AppSettings["dbconnection"]))
            {
                decimal id = Convert.ToDecimal(user_id);
                conn.Open();
                string sqlQuery = "select * from education where user_id=@ids order by id";
                // An unknown id yields an empty list rather than an exception; the order by id
                // gives the same row order that UserDetails relies on for college_name.
                var result = Dapper.SqlMapper.Query<EmploymentExpress_BLL.Dapper.education>(conn, sqlQuery, new { ids = id }).ToList<EmploymentExpress_BLL.Dapper.education>();
                return result;
            }
        }

        [System.Web.Services.WebMethod]
        public static List<EmploymentExpress_BLL.Dapper.work_experience> WorkExperience(string user_id)
        {
            if (System.Web.HttpContext.Current.Session["admin_name"] == null) throw new UnauthorizedAccessException();
            using (Npgsql.NpgsqlConnection conn = new Npgsql.NpgsqlConnection(System.Configuration.ConfigurationManager.AppSettings["dbconnection"]))
            {
                decimal id = Convert.ToDecimal(user_id);
                conn.Open();
                // Unlike Education, there is no ORDER BY, so rows come back in whatever order the
                // database returns.
                string sqlQuery = "select * from work_experience where user_id=@ids";
                var result = Dapper.SqlMapper.Query<EmploymentExpress_BLL.Dapper.work_experience>(conn, sqlQuery, new { ids = id }).ToList<EmploymentExpress_BLL.Dapper.work_experience>();
                return result;
            }
        }
        [System.Web.Services.WebMethod]
        public static List<EmploymentExpress_BLL.Dapper.token_table> Get_Token()
        {
            if (System.Web.HttpContext.Current.Session["admin_name"] == null) throw new UnauthorizedAccessException();
            using (Npgsql.NpgsqlConnection conn = new Npgsql.NpgsqlConnection(System.Configuration.ConfigurationManager.AppSettings["dbconnection"]))
            {
                conn.Open();
                string sqlQuery = "select * from token_table";
                // Returns the whole token_table with no filter or ordering.
                var result = Dapper.SqlMapper.Query<EmploymentExpress_BLL.Dapper.token_table>(conn, sqlQuery, new { }).ToList();
                return result;
            }
        }
        [System.Web.Services.WebMethod]
        public static EmploymentExpress_BLL.Dapper.admin_table admin_profile()
        {
            // Fallback returned from the catch, with every property at its default value.
            EmploymentExpress_BLL.Dapper.admin_table obj = new EmploymentExpress_BLL.Dapper.admin_table();
            // There is no session check here. A missing session value makes session.ToString()
            // throw inside the try, so the caller gets the default object instead of an error.
            var session = System.Web.HttpContext.Current.Session["admin_name"];
            try
            {
                using (Npgsql.NpgsqlConnection conn = new Npgsql.NpgsqlConnection(System.Configuration.ConfigurationManager.AppSettings["dbconnection"]))
                {
                    conn.Open();
                    // Only id is selected, so the other properties of the returned admin_table
                    // keep their defaults. Zero or several matching tokens make Single throw,
                    // which also falls back to the default object.
                    string sqlQuery = "select id from admin_table where session_token=@user;";
                    var result = Dapper.SqlMapper.Query<EmploymentExpress_BLL.Dapper.admin_table>(conn, sqlQuery, new { user = session.ToString() }).Single();

                    return result;
                }
            }
            catch
            {
                return obj;
            }
        }
        [System.Web.Services.WebMethod]
        public static void logout()
        {
            // RemoveAll drops admin_name and every other key but keeps the session itself; the
            // session_token column in admin_table is left unchanged.
            System.Web.HttpContext.Current.Session.RemoveAll();
        }
    }
}
