/*
 * Signs a user in by email and password. login_btn_Click loads the account, decrypts the stored
 * password with Decrypt and compares it with the typed one. On a match it creates a 10-character
 * session token, saves it to personal_data and Session["username"] (which Certificate.aspx reads),
 * logs a token_table row and redirects to the profile page. On a mismatch it raises login_counter;
 * the third failure on an active account blocks it, replaces the password with a random one and
 * mails that password to the user. encrypt and Decrypt share one key derivation, and NextIndex
 * supplies random character positions.
 */
using Dapper;
using EmploymentExpress_BLL.Dapper;
using Npgsql;
using System;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace DrareVik
{
    public partial class login : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected TextBox username;
        protected TextBox password;
        protected Button login_btn;

        protected void Page_Load(object sender, EventArgs e)
        {
           
        }

        /// <summary>
        /// Reverses encrypt in three steps: Base64 decoding, AES decryption with the same derived
        /// key and IV, then UTF-16 decoding. Spaces are turned back into '+' first, because Base64
        /// text that passes through a URL or form can arrive with '+' read as a space.
        /// </summary>
        public string Decrypt(string cipherText)
        {
            string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
            cipherText = cipherText.Replace(" ", "+");
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            using (Aes encryptor = Aes.Create())
            {
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(EncryptionKey, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
                // The key and then the IV come from one derived stream. This order must match
                // encrypt or decryption fails.
                encryptor.Key = pdb.GetBytes(32);
                encryptor.IV = pdb.GetBytes(16);
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(cipherBytes, 0, cipherBytes.Length);
                        // Close flushes the last block and removes padding. Corrupt ciphertext or
                        // a mismatched key throws here, and the click handler's outer catch then
                        // reports a wrong username.
                        cs.Close();
                    }
                    cipherText = System.Text.Encoding.Unicode.GetString(ms.ToArray());
                }
            }
            return cipherText;
        }

        /// <summary>
        /// Uses the same scheme as forget_password.encrypt. Here it stores the random password set
        /// when an account is blocked.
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
        /// Gives a random value from 0 to max-1 by taking four random bytes modulo max. max must be
        /// non-zero.
        /// </summary>
        private static int NextIndex(int max)
        {
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[4];
                rng.GetBytes(buffer);
                return (int)(BitConverter.ToUInt32(buffer, 0) % (uint)max);
            }
        }
       
        protected void login_btn_Click(object sender, EventArgs e)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(ConfigurationManager.AppSettings["dbconnection"]))
            {
                
                decimal lc = 0;
                string status = "active";
                try
                {
                    connection.Open();
                    var query = "select email,password,login_counter,status,fullname from personal_data where email=@user;";
                    // Single throws when no row, or more than one row, has this email. The outer
                    // catch turns that into the wrong-username alert.
                    var output = connection.Query<registerP>(query, new { user = username.Text }).Single();
                    lc = output.login_counter;
                    // A new page object is used only to reach the instance methods Decrypt and
                    // encrypt.
                    login login = new login();
                    string decrypt = login.Decrypt(output.password);
                    // string.Equals is an ordinal comparison, so case and surrounding spaces in
                    // the typed password count.
                    if (decrypt.Equals(password.Text))
                    {
                        bool flag = true;
                        // The loop body runs once: flag is cleared after the redirect, and the
                        // inner catch rethrows to the outer catch, so nothing is retried.
                        while (flag)
                        {
                            try
                            {
                                DateTime jt = DateTime.Now;

                                string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
                                string finalString = "";
                                for (int i = 0; i < 10; i++)
                                {
                                    var x = NextIndex(chars.Length);
                                    finalString = finalString + chars[x];
                                }

                                string session = "";
                                // The token is the first 10 characters of the 64-character
                                // lowercase hex SHA-256 digest of the random string.
                                using (SHA256 sha256Hash = SHA256.Create())
                                {
                                    byte[] bytes = sha256Hash.ComputeHash(System.Text.Encoding.UTF8.GetBytes(finalString));

                                    // Convert byte array to a string   
                                    session = BitConverter.ToString(bytes).Replace("-", "").ToLower();
                                }
                                finalString = session.Substring(0, 10);

                                DateTime ft = DateTime.Now;

                                // Overwrites any earlier token, so only the newest sign-in for
                                // this email matches the session_token lookup in Certificate.aspx.
                                var qry = "update personal_data set session_token=@s where email=@us";
                                connection.Execute(qry, new
                                {
                                    s = finalString,
                                    us = username.Text
                                });
                                
                                Session["username"] = finalString;

                                // Measures only the span from jt to ft, which covers token
                                // generation and not the database writes.
                                TimeSpan audit = ft - jt;

                                var query1 = "insert into token_table(fullname,email,token_type,initial_time,processing_time) values(@f,@e,@t,@i,@p);";
                                // initial_time is stored as day/month/year text and
                                // processing_time as TimeSpan text, such as 00:00:00.0012345.
                                connection.Execute(query1, new
                                {
                                    f = output.fullname,
                                    e = output.email,
                                    t = "Session",
                                    i = jt.ToString("dd/MM/yyyy HH:mm:ss"),
                                    p = audit.ToString()
                                });

                                // Passing false avoids ThreadAbortException. The rethrowing catch
                                // would otherwise pass that exception to the outer catch, which
                                // would show a wrong-username alert.
                                Response.Redirect("jobseeker/profile.html", false);
                                flag = false;
                            }
                            catch { throw; }
                        }
                    }
                    else
                    {
                        // lc includes this failure. From a stored 0, the first wrong try gives 1
                        // and the second gives 2, and both are saved. The third gives 3 and blocks
                        // the account.
                        lc = lc + 1;
                        if (lc < 3)
                        {
                            var query2 = "update personal_data set login_counter=@c where email=@user";
                            connection.Execute(query2, new
                            {
                                c = lc,
                                user = username.Text

                            });

                            string myStringVariable = "Enter correct Password!";
                            ClientScript.RegisterStartupScript(
                            this.GetType(), "myalert", "alert('" + myStringVariable + "');", true);
                        }
                        else if (lc == 3)
                        {
                            // Blocking happens only while the account is still active. A count
                            // above 3 skips both branches, leaves the counter unsaved, and falls
                            // through to the blocked alert below.
                            if (output.status.Equals("active"))
                            {
                                string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
                                string finalString = "";
                                for (int i = 0; i < 10; i++)
                                {
                                    var x = NextIndex(chars.Length);
                                    finalString = finalString + chars[x];
                                }

                                // Counter, status and password change in one update. After it, the
                                // old password no longer decrypts to a match.
                                var q = "update personal_data set login_counter=@c,status=@st,password=@p where email=@user";
                                connection.Execute(q, new
                                {
                                    c = lc,
                                    st = "block",
                                    p = login.encrypt(finalString),
                                    user = username.Text,

                                });

                                // output still holds the status from before the update. This local
                                // value lets the check below show the blocked alert in this same
                                // request.
                                status = "block";

                                try
                                {
                                    // Mail failures are caught so the block stays in place. Both
                                    // alerts use the key myalert, and ClientScript keeps only the
                                    // first script registered under a type and key, so this
                                    // failure alert takes the place of the one below.
                                    using (System.Net.Mail.MailMessage mm = new System.Net.Mail.MailMessage("info@sender.example", output.email))
                                    using (SmtpClient smtp = new SmtpClient())
                                    {
                                        mm.Subject = "Remote Password";
                                        // An empty fullname throws here inside the try, which
                                        // leads to the mail-failure alert.
                                        string message = "Hi " + output.fullname[0].ToString().ToUpper() + output.fullname.Substring(1) + "<br/>Your remote password : " + finalString + "<br/>You can change your password after login.<br/><br/>Regards <br/>Team LanriTo";
                                        mm.Body = message;
                                        mm.IsBodyHtml = true;
                                        smtp.EnableSsl = false;
                                        NetworkCredential NetworkCred = new NetworkCredential("info@sender.example", "SMTP_PASSWORD_PLACEHOLDER");
                                        smtp.Credentials = NetworkCred;
                                        smtp.Send(mm);
                                    }
                                }
                                catch { ClientScript.RegisterStartupScript(this.GetType(), "myalert", "alert('Your account is blocked due to multiple wrong attempt, the mail with your password could not be sent');", true); }
                            }
                        }

                        // Applies to accounts blocked earlier and to one blocked in this request.
                        if (output.status.Equals("block") || status.Equals("block"))
                        {
                            string myStringVariable = "Your account is blocked due to multiple wrong attempt, check your mail for password";
                            ClientScript.RegisterStartupScript(
                            this.GetType(), "myalert", "alert('" + myStringVariable + "');", true);
                        }
                    }
                }
                catch
                {
                    // Any exception from the lookup, decryption or updates ends here, so failures
                    // other than an unknown email also read as a wrong username.
                    string myStringVariable = "Enter correct Username!";
                    ClientScript.RegisterStartupScript(
                       this.GetType(), "myalert", "alert('" + myStringVariable + "');", true);
                }
            }
        }
    }
}
