/*
 * Holds one jobseeker as the admin's user list shows them, with every field as text; the admin
 * tests read the id as a string and college_name as the university from the education step.
 */
namespace EmploymentExpress_BLL.BLL
{
    // A jobseeker as the admin's user list shows them.
    public class User_admin
    {
        public string id { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string phone { get; set; }
        public string dob { get; set; }
        public string address { get; set; }
        public string gender { get; set; }
        public string referred_by { get; set; }
        public string college_name { get; set; }
    }
}
