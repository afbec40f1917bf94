/*
 * Serves admin-only page methods for course enrolment. It lists digital-marketing and cyber-basics
 * rows, approves or refuses a cyber-basics request, and turns a user's quiz score into a
 * percentage. Each static web method first checks that the session holds admin_name, which the
 * login page sets after a password match; if it is missing, the method throws
 * UnauthorizedAccessException before touching the database. Every call opens its own Npgsql
 * connection from the dbconnection app setting and maps rows with Dapper. Approval draws a random
 * ten-character code, stores its AES-encrypted form as generated_token, then reads the row back
 * and emails the plain code to the user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DrareVik.Admin.admin
{
    public partial class Courses : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Encrypts with AES, taking the key and IV from one PBKDF2 (Rfc2898DeriveBytes) stream
        /// over the key string and the fixed salt, so the same input always yields the same Base64
        /// output. Text is encoded as UTF-16 (Encoding.Unicode) first. The login page's Decrypt
        /// uses the same key string, salt, GetBytes order and encoding, so both must change
        /// together to read each other's output.
        /// </summary>
        public string encrypt(string encryptString)
        {
            string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";

            byte[] clearBytes = System.Text.Encoding.Unicode.GetBytes(encryptString);
            using (System.Security.Cryptography.Aes encryptor = System.Security.Cryptography.Aes.Create())
            {
                System.Security.Cryptography.Rfc2898DeriveBytes pdb = new System.Security.Cryptography.Rfc2898DeriveBytes(EncryptionKey, new byte[] {0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d});
                // Key must be drawn before IV: the PBKDF2 stream is read in order, so swapping
                // these two calls gives both different bytes.
                encryptor.Key = pdb.GetBytes(32);
                encryptor.IV = pdb.GetBytes(16);
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                {
                    using (System.Security.Cryptography.CryptoStream cs = new System.Security.Cryptography.CryptoStream(ms, encryptor.CreateEncryptor(), System.Security.Cryptography.CryptoStreamMode.Write))
                    {
                        cs.Write(clearBytes, 0, clearBytes.Length);
                        // Closing the CryptoStream flushes the final padded block into ms, so
                        // ms.ToArray below sees the complete ciphertext.
                        cs.Close();
                    }
                    encryptString = Convert.ToBase64String(ms.ToArray());
                }
            }
            return encryptString;
        }

        [System.Web.Services.WebMethod]
        public static List<EmploymentExpress_BLL.Dapper.digitalmarketing> get_digitalmarket()
        {
            if (System.Web.HttpContext.Current.Session["admin_name"] == null) throw new UnauthorizedAccessException();
            using (Npgsql.NpgsqlConnection conn = new Npgsql.NpgsqlConnection(System.Configuration.ConfigurationManager.AppSettings["dbconnection"]))
            {
                conn.Open();
                string sqlQuery = "select * from digitalmarketing";
                // Columns map to digitalmarketing properties by name; an empty table gives an
                // empty list, not null.
                var result = Dapper.SqlMapper.Query<EmploymentExpress_BLL.Dapper.digitalmarketing>(conn, sqlQuery, new { }).ToList<EmploymentExpress_BLL.Dapper.digitalmarketing>();
                return result;
            }
        }

        [System.Web.Services.WebMethod]
        public static List<EmploymentExpress_BLL.Dapper.cyber_basic> get_cyber_security()
        {
            if (System.Web.HttpContext.Current.Session["admin_name"] == null) throw new UnauthorizedAccessException();
            using (Npgsql.NpgsqlConnection conn = new Npgsql.NpgsqlConnection(System.Configuration.ConfigurationManager.AppSettings["dbconnection"]))
            {
                conn.Open();
                string sqlQuery = "select * from cyber_basic";
                var result = Dapper.SqlMapper.Query<EmploymentExpress_BLL.Dapper.cyber_basic>(conn, sqlQuery, new { }).ToList<EmploymentExpress_BLL.Dapper.cyber_basic>();
                return result;
            }
        }
        [System.Web.Services.WebMethod]
        public static void approve_cyber_basic(string user_id)
        {
            if (System.Web.HttpContext.Current.Session["admin_name"] == null) throw new UnauthorizedAccessException();
            string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            string data = "";
            byte[] randomBytes = new byte[40];
            using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                rng.GetBytes(randomBytes);
            }
            // Each of the ten characters uses its own 4-byte slice of randomBytes (offsets 0, 4,
            // ..., 36), so all 40 bytes are consumed. The uint modulo 62 picks the character; for
            // example, a slice value of 100 gives index 38, which is 'M'.
            for (int i = 0; i < 10; i++)
            {
                var index = (int)(BitConverter.ToUInt32(randomBytes, i * 4) % chars.Length);
                data += chars[index];
            }

            EmploymentExpress_BLL.Dapper.cyber_basic result;
            using (Npgsql.NpgsqlConnection conn = new Npgsql.NpgsqlConnection(System.Configuration.ConfigurationManager.AppSettings["dbconnection"]))
            {
                // encrypt is an instance method, so a throwaway Courses instance is created to
                // call it from this static method.
                Courses obj = new Courses();
                conn.Open();
                string sqlQuery = "update cyber_basic set approved=@app, generated_token=@tok where user_id=@user";
                // Approval writes approved = 1 (refusal writes 2). Convert.ToDecimal runs while
                // building the parameters, so a non-numeric user_id throws FormatException before
                // the update is sent.
                Dapper.SqlMapper.Execute(conn, sqlQuery, new { app = Convert.ToDecimal(1), tok = obj.encrypt(data), user = Convert.ToDecimal(user_id) });

                string sqlQueryT = "select * from cyber_basic where user_id=@user";
                // Single throws if no row or more than one row matches, which stops before any
                // email is sent; the update above has already run by then.
                result = Dapper.SqlMapper.Query<EmploymentExpress_BLL.Dapper.cyber_basic>(conn, sqlQueryT, new { user = Convert.ToDecimal(user_id) }).Single();
            }
            try
            {
                using (System.Net.Mail.MailMessage mm = new System.Net.Mail.MailMessage("info@courses.example", result.email))
                using (System.Net.Mail.SmtpClient smtp = new System.Net.Mail.SmtpClient())
                {
                    mm.Subject = "Welcome to Employment Express: Cyber Security - Basics";
                    // Upper-cases the first letter of name, so an empty name makes name[0] throw.
                    // The mail carries the plain code, while the table holds only its encrypted
                    // form.
                    string body = "Hi " + (result.name[0].ToString().ToUpper() + result.name.Substring(1)) + "<br/>The code to access the content of Cyber Security - Basics : " + data + "<br/><br/>Regards <br/>Team Employment Express";
                    mm.Body = body;
                    mm.IsBodyHtml = true;
                    // The parameterless SmtpClient takes host and port from the application's mail
                    // settings; only the credentials are set here.
                    smtp.EnableSsl = false;
                    System.Net.NetworkCredential NetworkCred = new System.Net.NetworkCredential();
                    NetworkCred.UserName = "info@courses.example";
                    NetworkCred.Password = "SMTP_PASSWORD_PLACEHOLDER";
                    smtp.Credentials = NetworkCred;
                    smtp.Send(mm);

                }
            }
            catch { throw; }
        }

        [System.Web.Services.WebMethod]
        public static void disapprove_cyber_basic(string user_id)
        {
            if (System.Web.HttpContext.Current.Session["admin_name"] == null) throw new UnauthorizedAccessException();
            EmploymentExpress_BLL.Dapper.cyber_basic result;
            using (Npgsql.NpgsqlConnection conn = new Npgsql.NpgsqlConnection(System.Configuration.ConfigurationManager.AppSettings["dbconnection"]))
            {
                conn.Open();
                string sqlQuery = "update cyber_basic set approved=@app where user_id=@user";
                // Refusal only changes approved to 2 and leaves any generated_token in place; the
                // same Single lookup and mail flow as approval follows.
                Dapper.SqlMapper.Execute(conn, sqlQuery, new { app = Convert.ToDecimal(2), user = Convert.ToDecimal(user_id) });

                string sqlQueryT = "select * from cyber_basic where user_id=@user";
                result = Dapper.SqlMapper.Query<EmploymentExpress_BLL.Dapper.cyber_basic>(conn, sqlQueryT, new { user = Convert.ToDecimal(user_id) }).Single();
            }
            try
            {
                using (System.Net.Mail.MailMessage mm = new System.Net.Mail.MailMessage("info@courses.example", result.email))
                using (System.Net.Mail.SmtpClient smtp = new System.Net.Mail.SmtpClient())
                {
                    mm.Subject = "Welcome to Employment Express: Cyber Security - Basics";
                    string body = "Hi " + (result.name[0].ToString().ToUpper() + result.name.Substring(1)) + "<br/>Your course request is denied by administrator. Please contact to our administrator<br/> (+91) 5550100000 <br/><br/>Regards <br/>Team Employment Express";
                    mm.Body = body;
                    mm.IsBodyHtml = true;
                    smtp.EnableSsl = false;
                    System.Net.NetworkCredential NetworkCred = new System.Net.NetworkCredential();
                    NetworkCred.UserName = "info@courses.example";
                    NetworkCred.Password = "SMTP_PASSWORD_PLACEHOLDER";
                    smtp.Credentials = NetworkCred;
                    smtp.Send(mm);

                }
            }
            catch { throw; }
        }

        [System.Web.Services.WebMethod]
        public static int get_score(string user_id)
        {
            if (System.Web.HttpContext.Current.Session["admin_name"] == null) throw new UnauthorizedAccessException();
            using (Npgsql.NpgsqlConnection conn = new Npgsql.NpgsqlConnection(System.Configuration.ConfigurationManager.AppSettings["dbconnection"]))
            {
                conn.Open();
                string sqlQuery = "select * from quiz where quiz_name=@qn";
                // The number of quiz rows named "cyber security" serves as the question count for
                // the percentage below.
                var result = Dapper.SqlMapper.Query<EmploymentExpress_BLL.Dapper.quiz>(conn, sqlQuery, new { qn = "cyber security" }).ToList<EmploymentExpress_BLL.Dapper.quiz>();
                string sqlQueryT = "select score1 from cyber_basic where user_id=@user";
                var res = Dapper.SqlMapper.Query<EmploymentExpress_BLL.Dapper.cyber_basic>(conn, sqlQueryT, new { user = Convert.ToDecimal(user_id) }).Single();

                // Integer percentage, truncated. A score1 of 7 with 20 quiz rows gives 700 / 20 =
                // 35, and 2 of 3 gives 200 / 3 = 66. With no matching quiz rows, Count is 0 and
                // the division throws DivideByZeroException.
                return Convert.ToInt32(res.score1) * 100 / result.Count;
            }
        }
    }
}
