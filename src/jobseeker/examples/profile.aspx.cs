/*
 * Backs the profile page with static page methods that read and edit one job seeker's
 * personal_data row and the education, work_experience and chat_table rows linked to it. Most
 * methods receive a session token as their user argument and either match it directly against
 * session_token or first resolve it to personal_data.id with a select that Single requires to
 * match exactly one row. update_education, sign_work_exp and update_work_exp instead read the
 * token from the ASP.NET session, take user as a numeric id, and report "error" unless exactly one
 * row changed. Each call opens and disposes its own PostgreSQL connection, and the only in-process
 * state they touch is the session.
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

namespace DrareVik.jobseeker.examples
{
    public partial class profile : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Looks up the profile by the token kept in Session["username"]. Any failure is caught and
        /// answered with an empty registerP instead of an exception, including a missing session
        /// (the token is null, so ToString throws), no matching row, or a database error.
        /// </summary>
        [WebMethod]
        public static registerP profile_info(string user_email)
        {
            registerP reg = new registerP();
            object token = HttpContext.Current.Session["username"];
            try
            {
                using (NpgsqlConnection dbcon = new NpgsqlConnection(ConfigurationManager.AppSettings["dbconnection"]))
                {
                    dbcon.Open();

                    string query = "select * from personal_data where session_token=@s;";
                    var result = dbcon.Query<registerP>(query, new { s = token.ToString() }).Single();
                    // Reading the profile also resets login_counter to 0 and sets status to
                    // 'active', keyed by the email just read, so every successful call changes the
                    // row as a side effect.
                    string update_status = "update personal_data set login_counter=@l,status=@s where email=@user;";
                    dbcon.Execute(update_status, new { l = Convert.ToDecimal(0), s = "active", user = result.email.ToString() });

                    return result;
                }
            }
            catch
            {
                return reg;
            }

        }

        /// <summary>
        /// user_id carries the session token, which is turned into personal_data.id. Every
        /// education row with that user_id is returned, or an empty list when there are none.
        /// </summary>
        [WebMethod]
        public static List<education> profile_info_ed(string user_id)
        {
            using (NpgsqlConnection dbcon = new NpgsqlConnection(ConfigurationManager.AppSettings["dbconnection"]))
            {
                dbcon.Open();
                string query0 = "select id from personal_data where session_token=@s";
                var result0 = dbcon.Query<registerP>(query0, new { s = user_id }).Single();

                string query = "select * from education where user_id=@ids;";
               var result = dbcon.Query<education>(query, new { ids = result0.id });
                return result.ToList();
            }

        }

        /// <summary>
        /// Uses the same two-step lookup as profile_info_ed and returns the caller's
        /// work_experience rows.
        /// </summary>
        [WebMethod]
        public static List<work_experience> profile_info_work(string user_id)
        {
            using (NpgsqlConnection dbcon = new NpgsqlConnection(ConfigurationManager.AppSettings["dbconnection"]))
            {
                dbcon.Open();
                string query0 = "select id from personal_data where session_token=@s";
                var result0 = dbcon.Query<registerP>(query0, new { s = user_id }).Single();
                string query = "select * from work_experience where user_id=@ids;";
                var result = dbcon.Query<work_experience>(query, new { ids = result0.id });
                return result.ToList();
            }

        }

        /// <summary>
        /// Updates name, birth date, gender and referrer on the row whose session_token equals
        /// user; an unknown token updates nothing yet still returns "success". Convert.ToDateTime
        /// parses dob with the current culture and throws FormatException before the connection is
        /// opened if it cannot.
        /// </summary>
        [WebMethod]
        public static string personal_info(string fullname, string dob, string gender, string referred,string user)
        {
            using (NpgsqlConnection dbcon = new NpgsqlConnection(ConfigurationManager.AppSettings["dbconnection"]))
            {
                DateTime dobs = Convert.ToDateTime(dob);
                dbcon.Open();

                string query = "UPDATE personal_data SET fullname=@f, dob=@dob, gender=@g, referred_by=@r WHERE session_token=@ids";
                dbcon.Execute(query, new { f = fullname, dob = dobs, g = gender, r = referred, ids = user });

                return "success";
            }
        }

        [WebMethod]
        public static string update_contact(string address, string mobileno, string altno, string whatsappno,string user)
        {
            using (NpgsqlConnection dbcon = new NpgsqlConnection(ConfigurationManager.AppSettings["dbconnection"]))
            {
                // Each number defaults to 0 when the client sends the literal string "null": altno
                // "null" stores 0, while "12345" stores 12345. Any other non-numeric text makes
                // Convert.ToDecimal throw.
                decimal whatsapp = 0;
                decimal alt = 0;
                decimal mobile = 0;
                if (!mobileno.Equals("null"))
                {
                    mobile = Convert.ToDecimal(mobileno);
                }
                if (!altno.Equals("null"))
                {
                    alt = Convert.ToDecimal(altno);
                }
                if (!whatsappno.Equals("null"))
                {
                    whatsapp = Convert.ToDecimal(whatsappno);
                }
                
                dbcon.Open();

                string query = "UPDATE personal_data SET address=@a, phone=@p, alternate_no=@alt, whatsapp_no=@wht WHERE session_token=@ids";
                dbcon.Execute(query, new { a = address, p = mobile, alt = alt, ids = user, wht = whatsapp });

                return "success";
            }
        }
        /// <summary>
        /// Adds a new education row for the user resolved from the token. pyear and score are
        /// parsed as decimals first, so "85.5" becomes 85.5, while a blank value throws before any
        /// database work.
        /// </summary>
        [WebMethod]
        public static string sign_education(string qualification, string course, string university, string pyear, string score,string user)
        {
            using (NpgsqlConnection dbcon = new NpgsqlConnection(ConfigurationManager.AppSettings["dbconnection"]))
            {
                decimal passyear = Convert.ToDecimal(pyear);
                decimal scores = Convert.ToDecimal(score);
                dbcon.Open();
                string query0 = "select id from personal_data where session_token=@s";
                var result0 = dbcon.Query<registerP>(query0, new { s = user}).Single();
               
                string query = "insert into education (qualification, course, university, pass_year, score, user_id) values(@q, @c, @u, @py, @sc, @user );";
                dbcon.Execute(query, new { q = qualification, c = course, u = university, py = passyear, sc = scores, user = result0.id });

                return "success";
            }
        }
        /// <summary>
        /// Here user is the education row id, not a token. The subquery ties the change to the
        /// personal_data id that owns Session["username"], so a row of another user, or a missing
        /// session, changes zero rows and yields "error".
        /// </summary>
        [WebMethod]
        public static string update_education(string qualification, string course, string university, string pyear, string score,string user)
        {
            using (NpgsqlConnection dbcon = new NpgsqlConnection(ConfigurationManager.AppSettings["dbconnection"]))
            {
                int ids = Convert.ToInt32(user);
                decimal passyear = Convert.ToDecimal(pyear);
                decimal scores = Convert.ToDecimal(score);
                dbcon.Open();

                string query = "UPDATE education SET qualification=@q, course=@c, university=@u, pass_year=@py, score=@sc WHERE id=@ids and user_id=(select id from personal_data where session_token=@s)";
                int aff_rows = dbcon.Execute(query, new { q = qualification, c = course, u = university, py = passyear, sc = scores, ids = ids, s = (string)HttpContext.Current.Session["username"] });

                return aff_rows == 1 ? "success" : "error";
            }
        }
        /// <summary>
        /// Inserts an education row through INSERT ... SELECT. The WHERE lets the SELECT yield a
        /// row only when user equals the personal_data id of the session token; otherwise nothing
        /// is inserted, Execute returns 0 and the method answers "error".
        /// </summary>
        [WebMethod]
        public static string sign_work_exp(string qualification, string course, string university, string pyear, string score,string user)
        {
            using (NpgsqlConnection dbcon = new NpgsqlConnection(ConfigurationManager.AppSettings["dbconnection"]))
            {
                int ids = Convert.ToInt32(user);
                decimal passyear = Convert.ToDecimal(pyear);
                decimal scores = Convert.ToDecimal(score);
                dbcon.Open();

                string query = "insert into education (qualification, course, university, pass_year, score, user_id) select @q, @c, @u, @py, @sc, @user where @user=(select id from personal_data where session_token=@s);";
                int aff_rows = dbcon.Execute(query, new { q = qualification, c = course, u = university, py = passyear, sc = scores, user = ids, s = (string)HttpContext.Current.Session["username"] });

                return aff_rows == 1 ? "success" : "error";
            }
        }
        /// <summary>
        /// user is the work_experience row id, and an empty con is stored as contact 0. As in
        /// update_education, the session-token subquery limits the update to the caller's own row,
        /// and only exactly one changed row counts as success.
        /// </summary>
        [WebMethod]
        public static string update_work_exp(string Cname,string des,string fr, string too,string tm,string dis, string rep_to, string con,string user)
        {
            using (NpgsqlConnection dbcon = new NpgsqlConnection(ConfigurationManager.AppSettings["dbconnection"]))
            {
                int id = Convert.ToInt32(user);
                decimal contact;
                if (con=="")
                {
                    contact = Convert.ToDecimal(0);
                }
                else
                {
                    contact = Convert.ToDecimal(con);
                }

                dbcon.Open();

               
                string query = "UPDATE work_experience SET company_name=@c, disignation=@di, from_date=@fd, to_date=@td, team=@t, description=@de, reporting_to=@rt,contact=@co  WHERE id=@ids and user_id=(select id from personal_data where session_token=@s)";
                // The from and to dates are parsed with Convert.ToDateTime inside the parameter
                // object, so unparseable text throws after the connection has been opened; the
                // using block still disposes the connection.
                int aff_rows = dbcon.Execute(query, new { c= Cname, di= des, fd=Convert.ToDateTime(fr), td = Convert.ToDateTime(too), t=tm,de= dis,rt= rep_to,co= contact, ids = id, s = (string)HttpContext.Current.Session["username"] });

                return aff_rows == 1 ? "success" : "error";
            }
        }
        /// <summary>
        /// Inserts a work_experience row for the user resolved from the token, with contact 0 when
        /// con is empty. It returns "success" without looking at the affected count, since the
        /// insert runs only after Single has found the user.
        /// </summary>
        [WebMethod]
        public static string add_work_exp(string Cname, string des, string fr, string too, string tm, string dis, string rep_to, string con,string user)
        {
            using (NpgsqlConnection dbcon = new NpgsqlConnection(ConfigurationManager.AppSettings["dbconnection"]))
            {
                decimal contact;
                if (con == "")
                {
                    contact = Convert.ToDecimal(0);
                }
                else
                {
                    contact = Convert.ToDecimal(con);
                }

                dbcon.Open();
                string query0 = "select id from personal_data where session_token=@s";
                var result0 = dbcon.Query<registerP>(query0, new { s = user }).Single();
                string query = "insert into work_experience (company_name, disignation, from_date, to_date, team, description, reporting_to, contact, user_id) values(@c, @di, @fd, @td, @t, @de, @rt, @co, @us );";
                dbcon.Execute(query, new { c = Cname, di = des, fd = Convert.ToDateTime(fr), td = Convert.ToDateTime(too),t = tm, de = dis, rt = rep_to, co = contact, us = result0.id });

                return "success";
            }
        }
        /// <summary>
        /// Stores only a file name built from the two parts: img_name "avatar" and data_type "png"
        /// give "avatar.png".
        /// </summary>
        [WebMethod]
        public static string update_pic(string img_name, string data_type,string user)
        {
            using (NpgsqlConnection dbcon = new NpgsqlConnection(ConfigurationManager.AppSettings["dbconnection"]))
            {

                dbcon.Open();

               
                string query = "UPDATE personal_data SET profile_pic=@pic WHERE session_token=@ids";
                dbcon.Execute(query, new { pic = img_name + "." + data_type, ids = user });

                return "success";
            }
        }
        /// <summary>
        /// Returns a registerP in which only job_a is filled, because Dapper maps just the selected
        /// column and leaves the other properties at their defaults. The id is fetched first and
        /// then used in a second select on the same table.
        /// </summary>
        [WebMethod]

        public static registerP get_job(string more_job, string user)
        {


            using (NpgsqlConnection dbcon = new NpgsqlConnection(ConfigurationManager.AppSettings["dbconnection"]))
            {
                dbcon.Open();
               
                string query0 = "select id from personal_data where session_token=@s";
                var result0 = dbcon.Query<registerP>(query0, new { s = user }).Single();
                string get_jb = "select job_a from personal_data where id=@ids";
                var result_jb = dbcon.Query<registerP>(get_jb, new { ids = result0.id }).Single();
                return result_jb;
            }
        }

        [WebMethod]
        public static string update_job(string more_job,string user)
        {
            using (NpgsqlConnection dbcon = new NpgsqlConnection(ConfigurationManager.AppSettings["dbconnection"]))
            {

                // Split keeps spaces and empty pieces, so "java, sql," becomes ["java", " sql",
                // ""]. Npgsql sends the string[] as a PostgreSQL text array, which replaces the
                // stored value as a whole.
                string[] jb = more_job.Split(',');
                dbcon.Open();
                string query0 = "select id from personal_data where session_token=@s";
                var result0 = dbcon.Query<registerP>(query0, new { s = user }).Single();

                string update_jb = "update personal_data set job_a=@job where id=@ids";
                dbcon.Execute(update_jb, new {job = jb, ids = result0.id });
                return "Update Successfully!!!";
            }
        }

        /// <summary>
        /// Follows the same pattern as get_job for the skill column.
        /// </summary>
        [WebMethod]

        public static registerP get_skill(string more_skill, string user)
        {
            using (NpgsqlConnection dbcon = new NpgsqlConnection(ConfigurationManager.AppSettings["dbconnection"]))
            {
                dbcon.Open();
                string query0 = "select id from personal_data where session_token=@s";
                var result0 = dbcon.Query<registerP>(query0, new { s = user }).Single();

                string get_sk = "select skill from personal_data where id=@ids";
                var result_sk = dbcon.Query<registerP>(get_sk, new { ids = result0.id }).Single();
                return result_sk;
            }
        }

        [WebMethod]
        public static string update_skill(string more_skill, string user)
        {
            using (NpgsqlConnection dbcon = new NpgsqlConnection(ConfigurationManager.AppSettings["dbconnection"]))
            {

                // Uses the same comma split as update_job. The resulting array overwrites skill,
                // so the client must send the complete list, not only new entries.
                string[] sk = more_skill.Split(',');
                dbcon.Open();
                string query0 = "select id from personal_data where session_token=@s";
                var result0 = dbcon.Query<registerP>(query0, new { s = user }).Single();

                string update_sk = "update personal_data set skill=@s where id=@ids";
                dbcon.Execute(update_sk, new { s = sk, ids = result0.id });
                return "Update Successfully!!!";
            }
        }
        /// <summary>
        /// Follows the same pattern as get_job, filling only domain.
        /// </summary>
        [WebMethod]

        public static registerP get_domain(string more_domain, string user)
        {
            using (NpgsqlConnection dbcon = new NpgsqlConnection(ConfigurationManager.AppSettings["dbconnection"]))
            {
                dbcon.Open();
                string query0 = "select id from personal_data where session_token=@s";
                var result0 = dbcon.Query<registerP>(query0, new { s = user }).Single();

                string get_dom = "select domain from personal_data where id=@ids";
                var result_dom = dbcon.Query<registerP>(get_dom, new { ids = result0.id }).Single();
                return result_dom;
            }
        }

        [WebMethod]
        public static string update_domain(string more_domain, string user)
        {
            using (NpgsqlConnection dbcon = new NpgsqlConnection(ConfigurationManager.AppSettings["dbconnection"]))
            {

                // Uses the comma split of update_job. An empty more_domain yields a one-element
                // array holding an empty string, not an empty array.
                string[] d = more_domain.Split(',');
                dbcon.Open();
                string query0 = "select id from personal_data where session_token=@s";
                var result0 = dbcon.Query<registerP>(query0, new { s = user }).Single();

                string update_dom = "update personal_data set domain=@d where id=@ids";
                dbcon.Execute(update_dom, new { d = d, ids = result0.id });
                return "Update Successfully!!!";
            }
        }

        /// <summary>
        /// Clears every session value, so afterwards Session["username"] is null and the methods
        /// that read the token from the session match no row.
        /// </summary>
        [WebMethod]

        public static void logout()
        {
            HttpContext.Current.Session.RemoveAll();
        }
        /// <summary>
        /// Maps the token to the user's email and returns every chat_table row addressed to that
        /// email; email.ToString() throws if the stored email is null.
        /// </summary>
        [WebMethod]
        public static List<user_msg> message(string user_id)
        {
            using (NpgsqlConnection dbcon = new NpgsqlConnection(ConfigurationManager.AppSettings["dbconnection"]))
            {
                dbcon.Open();
                string query0 = "select email from personal_data where session_token=@s";
                var result0 = dbcon.Query<registerP>(query0, new { s = user_id }).Single();

                string query = "select * from chat_table where msg_to=@e";
                var result = dbcon.Query<user_msg>(query, new { e = result0.email.ToString() });
                return result.ToList();
            }
        }
    }
}
