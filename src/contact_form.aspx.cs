/*
 * Stores a visitor's contact enquiry. The page method takes the form fields, turns the phone into
 * a number, inserts one enquiry_table row and returns a fixed acknowledgement.
 */
using Dapper;
using Npgsql;
using System;
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace DrareVik
{
    public partial class contact_form : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        [System.Web.Services.WebMethod]
        public static string contact_enquiry(string name, string email, string phone,string message)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(System.Configuration.ConfigurationManager.AppSettings["dbconnection"]))
            {
                // Phone stays 0 when the field is blank. A non-empty value must parse as a decimal
                // or Convert throws before the insert; for example, "98765" is stored as 98765.
                decimal p = 0;
                if (!phone.Equals("")){ p = System.Convert.ToDecimal(phone);}
                connection.Open();
                var query = "insert into enquiry_table(name, email, phone_no, message) values(@n, @e, @p, @m);";
                connection.Execute(query, new
                {
                    n = name,
                    e = email,
                    p = p,
                    m = message
                });
                return "Thank You";
            }
        }
    }
}
