/*
 * Registers a jobseeker through a series of page methods called from the sign-up page.
 * sign_personal inserts the personal_data row, with the password encrypted by encrypt, and stores
 * the new id in Session["signed_up"]. sign_education, sign_work and sign_job_loc accept a user id
 * only if it equals that session value, so sign_personal must succeed in the same session first.
 * job_locate, domains and skills return lookup lists for the form and need no session.
 */
using Dapper;
using EmploymentExpress_BLL.Dapper;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace DrareVik
{
    public partial class sign_frm : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Uses the same AES scheme as login.encrypt, so login.Decrypt can recover the password
        /// stored here.
        /// </summary>
        public string encrypt(string encryptString)
        {
            string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
            byte[] clearBytes = System.Text.Encoding.Unicode.GetBytes(encryptString);
            using (System.Security.Cryptography.Aes encryptor = System.Security.Cryptography.Aes.Create())
            {
                System.Security.Cryptography.Rfc2898DeriveBytes pdb = new System.Security.Cryptography.Rfc2898DeriveBytes(EncryptionKey, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
                encryptor.Key = pdb.GetBytes(32);
                encryptor.IV = pdb.GetBytes(16);
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                {
                    using (System.Security.Cryptography.CryptoStream cs = new System.Security.Cryptography.CryptoStream(ms, encryptor.CreateEncryptor(), System.Security.Cryptography.CryptoStreamMode.Write))
                    {
                        cs.Write(clearBytes, 0, clearBytes.Length);
                        cs.Close();
                    }
                    encryptString = Convert.ToBase64String(ms.ToArray());
                }
            }
            return encryptString;
        }

        /// <summary>
        /// Returns the new account id, or 0 when the insert throws.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static int sign_personal(string fullname,string email, string phone, string password, string address,string gender,string dob,string refer_by)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(System.Configuration.ConfigurationManager.AppSettings["dbconnection"]))
            {
                // Unlike the phone fields in the other methods, this one is required. An empty or
                // non-numeric value throws before the try, so the call fails instead of returning
                // 0.
                decimal p1 = System.Convert.ToDecimal(phone);
                connection.Open();
                // A page object is created only to call the instance method encrypt.
                sign_frm page = new sign_frm();
                string encrypted = page.encrypt(password);
                try
                {
                    // New accounts start as active with login_counter 0, which are the values
                    // login.aspx counts failed attempts from.
                    string status = "active";

                    var query = "insert into personal_data (fullname,email,password,phone,address,gender,dob,referred_by,login_counter,status) values(@f, @e, @pass, @pno, @add, @g, @dob, @ref_by, @lc, @st );";
                    // dob is converted inside the try, so an unparsable date also returns 0.
                    connection.Execute(query, new
                    {
                        f = fullname,
                        e=email,
                        pass = encrypted,
                        pno = p1,
                        add=address,
                        g=gender,
                        dob=System.Convert.ToDateTime(dob),
                        ref_by=refer_by,
                        lc=System.Convert.ToDecimal(0),
                        st=status
                    });

                }
                catch
                {
                    return 0;
                }

                var query1 = "select id from personal_data where email=@em";
                // Reads the id back by email. Single throws if more than one row has this email.
                var id = connection.Query<registerP>(query1, new { em = email }).Single();
                // Later steps compare their user argument with this value, which ties them to the
                // session that signed up.
                HttpContext.Current.Session["signed_up"] = id.id;

                return id.id;                 
            }
        }

        [System.Web.Services.WebMethod]
        public static string sign_education(string qualification, string course, string university, string pyear, string score,string user)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(System.Configuration.ConfigurationManager.AppSettings["dbconnection"]))
            {
                int usr = System.Convert.ToInt32(user);
                // Equals(object, object) compares the boxed int in the session with usr. Session
                // 42 with user "42" passes; a missing session value or a different id returns
                // error.
                if (!Equals(HttpContext.Current.Session["signed_up"], usr)) { return "error"; }
                // pyear and score must be numeric. This method has no catch, so a bad value throws
                // to the caller.
                decimal py = System.Convert.ToDecimal(pyear);
                decimal sc = System.Convert.ToDecimal(score);
                connection.Open();
                var query = "insert into education (qualification, course, university, pass_year, score, user_id) values(@q, @c, @u, @py, @sc, @user );";
                // Score is rounded to two places before storing; for example, 78.456 becomes
                // 78.46.
                connection.Execute(query, new
                {
                    q = qualification,
                    c = course,
                    u = university,
                    py= py,
                    sc = Math.Round(sc,2),
                    user=usr
                });

                return "success";
            }
        }

        [System.Web.Services.WebMethod]
        public static string sign_work(string company, string designation, string from, string to, string team, string discription,string reporting_to,string contact,string user)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(System.Configuration.ConfigurationManager.AppSettings["dbconnection"]))
            {
                int usr = System.Convert.ToInt32(user);
                if (!Equals(HttpContext.Current.Session["signed_up"], usr)) { return "error"; }
                // contact defaults to 0 when blank. from and to must parse as dates or the call
                // throws.
                decimal cont = 0;
                if (contact != "") { cont = System.Convert.ToDecimal(contact); }
                connection.Open();
                var query = "insert into work_experience (company_name, disignation, from_date, to_date, team, description, reporting_to, contact, user_id) values(@c, @desig, @f, @t, @team, @descrip, @report, @contact, @us);";
                connection.Execute(query, new
                {
                    c = company,
                    desig = designation,
                    f = System.Convert.ToDateTime(from),
                    t = System.Convert.ToDateTime(to),
                    team = team,
                    descrip = discription,
                    report = reporting_to,
                    contact = cont,
                    us=usr
                });

                return "success";
            }
        }

        [System.Web.Services.WebMethod]
        public static string sign_job_loc(string catagory1, string domain,string skills,string user)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(System.Configuration.ConfigurationManager.AppSettings["dbconnection"]))
            {
                // Unlike the other steps, any failure here, including a non-numeric user, returns
                // error.
                try
                {
                    int usr = System.Convert.ToInt32(user);
                    if (!Equals(HttpContext.Current.Session["signed_up"], usr)) { return "error"; }
                    // Each comma-separated list becomes a string array that Npgsql sends as an
                    // array parameter; for example, "a,b" becomes {a,b}.
                    string[] cat1 = catagory1.Split(',');
                    string[] dom = domain.Split(',');
                    string[] sk = skills.Split(',');
                    connection.Open();
                    // Updates by id rather than by email, using the id the session check has just
                    // confirmed.
                    var query = "update personal_data set job_a=@job_a, domain=@dom, skill=@sk where id=@uid";
                    connection.Execute(query, new
                    {
                        job_a = cat1,
                        dom = dom,
                        sk = sk,
                        uid = usr
                    });
                    return "success";
                }
                catch
                {
                    return "error";
                }
            }
        }

        /// <summary>
        /// Returns every job_locations row. An empty table gives an empty list.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static List<job_locations> job_locate()
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(System.Configuration.ConfigurationManager.AppSettings["dbconnection"]))
            {
                connection.Open();
                var query = "select * from job_locations;";
                var output = connection.Query<job_locations>(query, new { }).ToList();
                return output;
            }
        }

        /// <summary>
        /// Returns every domains row for the form, with no session check.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static List<domains> domains()
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(System.Configuration.ConfigurationManager.AppSettings["dbconnection"]))
            {
                connection.Open();
                var query = "select * from domains;";
                var output = connection.Query<domains>(query, new { }).ToList();
                return output;
            }
        }

        /// <summary>
        /// Returns every skills row for the form, with no session check.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static List<skills> skills()
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(System.Configuration.ConfigurationManager.AppSettings["dbconnection"]))
            {
                connection.Open();
                var query = "select * from skills;";
                var output = connection.Query<skills>(query, new { }).ToList();
                return output;
            }
        }
    }
}
