/*
 * Handles the admin login form. It looks up the typed username in admin_table, decrypts the stored
 * pass with AES and compares it with the typed password. On a match it draws a random
 * ten-character token, writes it to admin_table.session_token and to Session["admin_name"], then
 * redirects to userprofile.html. The admin page methods check that session key, and admin_profile
 * uses it to find the admin row again. A wrong password, and any exception including an unknown
 * username, each end in a browser alert.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DrareVik.Admin.admin
{
    public partial class login : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Reverses the Courses page's encrypt: same key string and salt, 32-byte key then 16-byte
        /// IV from one PBKDF2 stream, and UTF-16 decoding of the plain bytes.
        /// </summary>
        public string Decrypt(string cipherText)
        {
            string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
            // A '+' in Base64 text can arrive as a space after URL decoding; restoring it lets
            // FromBase64String accept the value. Invalid Base64 still throws here.
            cipherText = cipherText.Replace(" ", "+");
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            using (System.Security.Cryptography.Aes encryptor = System.Security.Cryptography.Aes.Create())
            {
                System.Security.Cryptography.Rfc2898DeriveBytes pdb = new System.Security.Cryptography.Rfc2898DeriveBytes(EncryptionKey, new byte[] {0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d});
                encryptor.Key = pdb.GetBytes(32);
                encryptor.IV = pdb.GetBytes(16);
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                {
                    using (System.Security.Cryptography.CryptoStream cs = new System.Security.Cryptography.CryptoStream(ms, encryptor.CreateDecryptor(), System.Security.Cryptography.CryptoStreamMode.Write))
                    {
                        cs.Write(cipherBytes, 0, cipherBytes.Length);
                        // Closing flushes the last block and checks its padding, so a wrong key or
                        // damaged ciphertext throws CryptographicException at this point.
                        cs.Close();
                    }
                    cipherText = System.Text.Encoding.Unicode.GetString(ms.ToArray());
                }
            }
            return cipherText;
        }
        protected void login_btn_Click(object sender, EventArgs e)
        {
            using (Npgsql.NpgsqlConnection conn = new Npgsql.NpgsqlConnection(System.Configuration.ConfigurationManager.AppSettings["dbconnection"]))
            {
                // Decrypt is an instance method; this separate instance exists only to call it.
                login obj = new login();
                try
                {
                    conn.Open();
                    string sqlQuery = "select username,pass from admin_table where username=@user;";
                    // Single throws when the username has no row, or more than one; the catch
                    // below then shows the username alert.
                    var result = Dapper.SqlMapper.Query<EmploymentExpress_BLL.Dapper.admin_table>(conn, sqlQuery, new { user = username.Text }).Single();

                    string p = obj.Decrypt(result.pass.ToString());

                    // Ordinal, case-sensitive comparison of the decrypted stored password with the
                    // typed one.
                    if (p.Equals(password.Text))
                    {
                        // Generating token for session variable and query
                        string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
                        string data = "";
                        byte[] randomBytes = new byte[40];
                        using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create())
                        {
                            rng.GetBytes(randomBytes);
                        }
                        // Same token scheme as course approval: ten characters, each from its own
                        // 4-byte slice of the 40 random bytes, taken modulo 62.
                        for (int i = 0; i < 10; i++)
                        {
                            var index = (int)(BitConverter.ToUInt32(randomBytes, i * 4) % chars.Length);
                            data += chars[index];
                        }

                        string sqlQuerys = "update admin_table set session_token=@s where username=@u";
                        Dapper.SqlMapper.Execute(conn, sqlQuerys, new { s = data, u = username.Text });

                        // The session stores the token, not the username; admin_profile looks the
                        // admin up again by matching this value against session_token.
                        Session["admin_name"] = data;

                        Response.Redirect("userprofile.html");
                    }
                    else
                    {
                        string myStringVariable = "Enter correct Password!";
                        ClientScript.RegisterStartupScript(this.GetType(), "myalert", "alert('" + myStringVariable + "');", true);
                    }
                }
                catch
                {
                    // Reached on any exception in the try, not only an unknown username. A failed
                    // connection or a decryption error shows this same message.
                    string myStringVariable = "Enter correct Username!";
                    ClientScript.RegisterStartupScript(this.GetType(), "myalert", "alert('" + myStringVariable + "');", true);
                }

            }
        }
    }
}
