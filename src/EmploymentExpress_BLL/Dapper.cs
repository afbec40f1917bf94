/*
 * Maps the rows of the job site's tables onto classes whose property names are the column names,
 * so a query's columns fill them by name. A jobseeker is one personal_data row, and education and
 * work_experience rows point back to it through user_id. The other classes hold the login audit,
 * the admin account, the course requests, quiz questions, chat messages and the lookup lists of
 * places, domains and skills. Numbers the site accepts as text are stored as decimals, and an
 * empty or "null" value becomes 0.
 */
using System;

namespace EmploymentExpress_BLL.Dapper
{
    // A row of personal_data: a jobseeker.
    public class registerP
    {
        public int id { get; set; }
        public string fullname { get; set; }
        public string email { get; set; }
        /// <summary>
        /// Holds the password in an encrypted form, never as typed: the tests find the stored value
        /// differs from both the sign-up password and a mailed reset password, yet logging in with
        /// either still works.
        /// </summary>
        public string password { get; set; }
        public decimal phone { get; set; }
        /// <summary>
        /// When update_contact is sent the text "null" for this number or for whatsapp_no, it is
        /// stored as 0.
        /// </summary>
        public decimal alternate_no { get; set; }
        public decimal whatsapp_no { get; set; }
        public string address { get; set; }
        public string gender { get; set; }
        public DateTime dob { get; set; }
        public string referred_by { get; set; }
        /// <summary>
        /// Counts wrong passwords in a row: two misses leave 2, the third sets status to "block",
        /// and a later successful login resets it to 0 with status "active".
        /// </summary>
        public decimal login_counter { get; set; }
        public string status { get; set; }
        /// <summary>
        /// Login writes a 10-character token here, and profile calls find the user through it;
        /// logout empties the session, so profile_info then answers with a null email.
        /// </summary>
        public string session_token { get; set; }
        /// <summary>
        /// Stores the file name with its extension, such as "pic42.png", built by update_pic from a
        /// separate name and type.
        /// </summary>
        public string profile_pic { get; set; }
        /// <summary>
        /// Sign-up's comma-separated text "Pune,Delhi" is split into the array {"Pune", "Delhi"} in
        /// the same order; domain and skill are filled the same way.
        /// </summary>
        public string[] job_a { get; set; }
        public string[] domain { get; set; }
        public string[] skill { get; set; }
    }

    public class education
    {
        public int id { get; set; }
        public string qualification { get; set; }
        public string course { get; set; }
        public string university { get; set; }
        public decimal pass_year { get; set; }
        /// <summary>
        /// Keeps the decimal part of the score, so "7.5" from the form is read back as 7.5.
        /// </summary>
        public decimal score { get; set; }
        public int user_id { get; set; }
    }

    public class work_experience
    {
        public int id { get; set; }
        public string company_name { get; set; }
        /// <summary>
        /// Keeps the spelling of the column, which the JSON answers also use as their key.
        /// </summary>
        public string disignation { get; set; }
        public DateTime from_date { get; set; }
        public DateTime to_date { get; set; }
        public string team { get; set; }
        public string description { get; set; }
        public string reporting_to { get; set; }
        /// <summary>
        /// An empty contact from the form is stored as 0.
        /// </summary>
        public decimal contact { get; set; }
        public int user_id { get; set; }
    }

    // A row of the login audit.
    public class token_table
    {
        public int id { get; set; }
        public string fullname { get; set; }
        public string email { get; set; }
        /// <summary>
        /// Holds "Session" for the row a jobseeker's login adds.
        /// </summary>
        public string token_type { get; set; }
        public string initial_time { get; set; }
        public string processing_time { get; set; }
    }

    public class admin_table
    {
        public int id { get; set; }
        public string username { get; set; }
        public string pass { get; set; }
        public string session_token { get; set; }
    }

    // A request for the course Cyber Security - Basics.
    public class cyber_basic
    {
        public int id { get; set; }
        public decimal user_id { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        /// <summary>
        /// Holds 0 while a request waits, 1 once the admin approves it and 2 once the admin denies
        /// it.
        /// </summary>
        public decimal approved { get; set; }
        /// <summary>
        /// Holds a Base64 text of 32 bytes, which is not the 10-character access code mailed to the
        /// jobseeker.
        /// </summary>
        public string generated_token { get; set; }
        /// <summary>
        /// Holds the course progress that incr_count1 writes, but only when the call carries the
        /// jobseeker's session.
        /// </summary>
        public decimal count1 { get; set; }
        /// <summary>
        /// Holds the number of correct answers as text; get_score turns "3" into 75, the share of
        /// the four cyber security questions.
        /// </summary>
        public string score1 { get; set; }
        public DateTime done_on { get; set; }
    }

    // A request for the course Digital Marketing.
    public class digitalmarketing
    {
        public int id { get; set; }
        public decimal user_id { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public decimal approved { get; set; }
    }

    public class quiz
    {
        public int id { get; set; }
        /// <summary>
        /// The cyber security quiz has four questions that all carry the name "cyber security".
        /// </summary>
        public string quiz_name { get; set; }
        public string question { get; set; }
        public string option1 { get; set; }
        public string option2 { get; set; }
        public string option3 { get; set; }
        public string option4 { get; set; }
        public string answer { get; set; }
    }

    // A row of chat_table.
    public class user_msg
    {
        public int id { get; set; }
        /// <summary>
        /// Holds "admin" for messages the admin saves, while msg_to holds the jobseeker's email
        /// that the profile's message call matches on.
        /// </summary>
        public string msg_from { get; set; }
        public string msg_to { get; set; }
        public string message { get; set; }
        public DateTime msg_time { get; set; }
        public decimal seen { get; set; }
    }

    public class job_locations
    {
        public int id { get; set; }
        public string location { get; set; }
    }

    public class domains
    {
        public int id { get; set; }
        public string domain { get; set; }
    }

    public class skills
    {
        public int id { get; set; }
        public string skill { get; set; }
    }
}
