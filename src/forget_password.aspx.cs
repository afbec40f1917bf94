/*
 * Resets a forgotten password. The button handler builds a random 10-character password, stores
 * its encrypted form on the account with the entered email, and mails the plain form to that
 * account's address. encrypt produces Base64 AES ciphertext with a key and IV derived from a fixed
 * passphrase, in the same way as login.encrypt, so login.Decrypt can reverse it. NextIndex
 * supplies the random character positions. If no row matches the email, the handler stops with an
 * alert before any mail is built.
 */
using Dapper;
using EmploymentExpress_BLL.Dapper;
using Npgsql;
using System;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace DrareVik
{
    public partial class forget_password : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected TextBox username;
        protected Button login_btn;

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Encodes the text as UTF-16, encrypts it with AES using a key and IV drawn from one
        /// PBKDF2 (Rfc2898DeriveBytes) stream, and returns Base64. The derivation must match
        /// login.Decrypt byte for byte.
        /// </summary>
        public string encrypt(string encryptString)
        {
            string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
            byte[] clearBytes = System.Text.Encoding.Unicode.GetBytes(encryptString);
            using (System.Security.Cryptography.Aes encryptor = System.Security.Cryptography.Aes.Create())
            {
                System.Security.Cryptography.Rfc2898DeriveBytes pdb = new System.Security.Cryptography.Rfc2898DeriveBytes(EncryptionKey, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
                // The 32 key bytes are read before the 16 IV bytes from the same derived stream,
                // so swapping these calls changes both values.
                encryptor.Key = pdb.GetBytes(32);
                encryptor.IV = pdb.GetBytes(16);
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                {
                    using (System.Security.Cryptography.CryptoStream cs = new System.Security.Cryptography.CryptoStream(ms, encryptor.CreateEncryptor(), System.Security.Cryptography.CryptoStreamMode.Write))
                    {
                        cs.Write(clearBytes, 0, clearBytes.Length);
                        // Closing the CryptoStream flushes the final padded block into ms. Reading
                        // ms before this point would drop that block.
                        cs.Close();
                    }
                    encryptString = Convert.ToBase64String(ms.ToArray());
                }
            }
            return encryptString;
        }

        /// <summary>
        /// Returns a value from 0 to max-1 by taking four random bytes as an unsigned integer
        /// modulo max. For example, max 62 and a raw value of 130 give 6. A max of 0 throws
        /// DivideByZeroException.
        /// </summary>
        private static int NextIndex(int max)
        {
            using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[4];
                rng.GetBytes(buffer);
                return (int)(BitConverter.ToUInt32(buffer, 0) % (uint)max);
            }
        }

        protected void forget_pswd(object sender, EventArgs e)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(ConfigurationManager.AppSettings["dbconnection"]))
            {
                // A separate page object is created only to reach the instance method encrypt.
                forget_password page = new forget_password();
                connection.Open();
                string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
                string finalString = "";
                // Picks one of the 62 letters and digits per pass, ten times.
                for (int i = 0; i < 10; i++)
                {
                    var x = NextIndex(chars.Length);
                    finalString = finalString + chars[x];
                }

                var query = "update personal_data set password=@p where email=@e";
                var add = connection.Execute(query, new
                {
                    p = page.encrypt(finalString),
                    e = username.Text
                });
                // Execute returns the number of rows changed. A result of 0 means no account has
                // this email, so the user gets an alert and no mail is sent.
                if (add == 0) { Response.Write("<script>alert('Enter correct Username!');</script>"); return; }


                var query1 = "select * from personal_data where email=@e";
                // Single throws if more than one row shares the email.
                var output = connection.Query<registerP>(query1, new { e = username.Text }).Single();

                using (System.Net.Mail.MailMessage mm = new System.Net.Mail.MailMessage("info@sender.example", output.email))
                using (SmtpClient smtp = new SmtpClient())
                {
                    mm.Subject = "Welcome to LanriTo";
                    // Capitalises the first letter of the stored full name. An empty fullname
                    // would throw on index 0.
                    string message = "Hi " + output.fullname[0].ToString().ToUpper() + output.fullname.Substring(1) + "<br/>Your remote password : " + finalString + "<br/>You can change your password after login.<br/><br/>Regards <br/>Team LanriTo";
                    mm.Body = message;
                    mm.IsBodyHtml = true;
                    smtp.EnableSsl = false;
                    NetworkCredential NetworkCred = new NetworkCredential("info@sender.example", "SMTP_PASSWORD_PLACEHOLDER");
                    smtp.Credentials = NetworkCred;
                    // No host or port is set here, so SmtpClient uses the application's
                    // mailSettings configuration.
                    smtp.Send(mm);
                }
                // The script shows a confirmation and then sends the browser to login.aspx.
                Response.Write("<script>alert('Remote password is send to your email.');window.location = 'login.aspx';</script>");
            }
        }
    }
}
