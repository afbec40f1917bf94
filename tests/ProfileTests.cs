/*
 * Checks the jobseeker profile page methods: reading the profile, editing personal, contact,
 * education and work data, uploading a picture, storing the job, skill and domain lists, reading
 * messages and logging out. Calls identify the user by the session token, except where they change
 * an existing education or work row, which is named by its row id. Calls from another jobseeker's
 * session answer "error", and the test then checks the rows did not change.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text.Json;

namespace DrareVik.Tests;

public class ProfileTests
{
    /// <summary>
    /// Prefix of the profile page-method URLs.
    /// </summary>
    const string Profile = "jobseeker/examples/profile.aspx/";

    [Fact]
    public void Profile_answers_the_session_user_and_puts_the_login_counter_back()
    {
        var user = Jobseeker.SignUp();
        // One wrong password first, so the counter is 1 before the good login below resets it.
        new Site().LogIn(user.Email, "wrong");
        var (site, token) = user.LogIn();

        var profile = site.Call(Profile + "profile_info", new { user_email = "" });

        Assert.Equal(user.Email, profile.GetProperty("email").GetString());
        // Reading the profile after login finds the counter at 0 and the status "active".
        Assert.Equal((0m, "active"), Db.Query<(decimal, string)>("select login_counter, status from personal_data where id=@Id", user).Single());
        // profile_info_ed and profile_info_work take the session token as user_id and answer
        // arrays of rows.
        Assert.Equal("Mumbai University", site.Call(Profile + "profile_info_ed", new { user_id = token })[0].GetProperty("university").GetString());
        Assert.Equal("Acme", site.Call(Profile + "profile_info_work", new { user_id = token })[0].GetProperty("company_name").GetString());
        // A browser without a session gets a profile whose email is null, not an error.
        Assert.Equal(JsonValueKind.Null, new Site().Call(Profile + "profile_info", new { user_email = "" }).GetProperty("email").ValueKind);
    }

    [Fact]
    public void Personal_info_and_contact_change_the_row_with_null_numbers_as_0()
    {
        var user = Jobseeker.SignUp();
        var (site, token) = user.LogIn();

        site.Call(Profile + "personal_info", new { fullname = "Ravi K", dob = "1997-05-06", gender = "male", referred = "college", user = token });
        // The text "null" for the alternate and WhatsApp numbers is stored as 0.
        site.Call(Profile + "update_contact", new { address = "Nagpur", mobileno = "9123456789", altno = "null", whatsappno = "null", user = token });

        var row = Db.Query<(string, string, DateTime, string, decimal, decimal, decimal)>(
            "select fullname, referred_by, dob, address, phone, alternate_no, whatsapp_no from personal_data where id=@Id", user).Single();
        Assert.Equal(("Ravi K", "college", new DateTime(1997, 5, 6), "Nagpur", 9123456789m, 0m, 0m), row);
    }

    [Fact]
    public void Education_is_added_by_token_and_by_user_id_and_changed_by_row_id()
    {
        var user = Jobseeker.SignUp();
        var (site, token) = user.LogIn();

        site.Call(Profile + "sign_education", new { qualification = "M.Sc", course = "CS", university = "Delhi University", pyear = "2022", score = "8", user = token });
        // sign_work_exp also adds an education row, but takes the numeric user id instead of the
        // token.
        site.Call(Profile + "sign_work_exp", new { qualification = "PhD", course = "AI", university = "IIT", pyear = "2025", score = "9", user = user.Id.ToString() });
        var first = Db.Query<int>("select id from education where user_id=@Id order by id", user).First();
        // update_education's user argument is the education row id; here it is the first row, the
        // one made at sign-up.
        site.Call(Profile + "update_education", new { qualification = "B.Sc", course = "Maths", university = "Pune University", pyear = "2019", score = "6.5", user = first.ToString() });
        var (other, _) = Jobseeker.SignUp().LogIn();
        Assert.Equal("error", other.Call(Profile + "update_education", new { qualification = "X", course = "X", university = "X", pyear = "2000", score = "1", user = first.ToString() }).GetString());
        // With another jobseeker's session, adding to this user's id answers "error" and adds
        // nothing.
        Assert.Equal("error", other.Call(Profile + "sign_work_exp", new { qualification = "X", course = "X", university = "X", pyear = "2000", score = "1", user = user.Id.ToString() }).GetString());

        var rows = Db.Query<(string, string, decimal)>("select qualification, university, score from education where user_id=@Id order by id", user);
        // Ordered by id: the sign-up row, now changed to B.Sc, then the two added rows.
        Assert.Equal(new[] { ("B.Sc", "Pune University", 6.5m), ("M.Sc", "Delhi University", 8m), ("PhD", "IIT", 9m) }, rows);
    }

    [Fact]
    public void Work_experience_is_added_by_token_and_changed_by_row_id_with_an_empty_contact_as_0()
    {
        var user = Jobseeker.SignUp();
        var (site, token) = user.LogIn();

        site.Call(Profile + "add_work_exp", new { Cname = "Globex", des = "Dev", fr = "2022-08-01", too = "2024-01-31", tm = "Web", dis = "sites", rep_to = "CTO", con = "9000000000", user = token });
        var added = Db.Query<int>("select id from work_experience where user_id=@Id and company_name='Globex'", user).Single();
        // update_work_exp's user argument is the work_experience row id, and the empty contact is
        // stored as 0.
        site.Call(Profile + "update_work_exp", new { Cname = "Globex Ltd", des = "Senior Dev", fr = "2022-08-01", too = "2024-06-30", tm = "Web", dis = "sites", rep_to = "CTO", con = "", user = added.ToString() });
        var (other, _) = Jobseeker.SignUp().LogIn();
        Assert.Equal("error", other.Call(Profile + "update_work_exp", new { Cname = "X", des = "X", fr = "2000-01-01", too = "2000-01-02", tm = "X", dis = "X", rep_to = "X", con = "", user = added.ToString() }).GetString());

        Assert.Equal(("Senior Dev", new DateTime(2024, 6, 30), 0m), Db.Query<(string, DateTime, decimal)>("select disignation, to_date, contact from work_experience where id=@added", new { added }).Single());
        // Two rows: the one from sign-up and the one added here.
        Assert.Equal(2, Db.Query<int>("select count(*) from work_experience where user_id=@Id", user).Single());
    }

    [Fact]
    public void Picture_is_saved_under_upload_and_its_name_stored()
    {
        var user = Jobseeker.SignUp();
        var (site, token) = user.LogIn();
        var name = "pic" + user.Id;
        var form = new MultipartFormDataContent();
        var file = new ByteArrayContent(new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 });
        file.Headers.ContentType = new MediaTypeHeaderValue("image/png");
        // The file name is also the form field name.
        form.Add(file, name + ".png", name + ".png");

        var response = site.Http.PostAsync("api/FileUpload", form).Result;
        var notes = new MultipartFormDataContent { { new StringContent("notes"), name + ".txt", name + ".txt" } };
        // A .txt upload is refused with 400 and is not written to the upload folder.
        Assert.Equal(HttpStatusCode.BadRequest, site.Http.PostAsync("api/FileUpload", notes).Result.StatusCode);
        Assert.False(File.Exists(Path.Combine(Repo.Root, "src", "upload", name + ".txt")));
        // update_pic takes the name and the type separately and stores them joined as "name.png".
        site.Call(Profile + "update_pic", new { img_name = name, data_type = "png", user = token });

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var saved = Path.Combine(Repo.Root, "src", "upload", name + ".png");
        Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 }, File.ReadAllBytes(saved));
        // Deletes the saved file so it does not stay in the upload folder.
        File.Delete(saved);
        Assert.Equal(name + ".png", Db.Query<string>("select profile_pic from personal_data where id=@Id", user).Single());
    }

    [Fact]
    public void Job_areas_skills_and_domains_are_stored_as_lists_and_read_back()
    {
        var user = Jobseeker.SignUp();
        var (site, token) = user.LogIn();

        site.Call(Profile + "update_job", new { more_job = "Mumbai,Pune", user = token });
        site.Call(Profile + "update_skill", new { more_skill = "SQL", user = token });
        site.Call(Profile + "update_domain", new { more_domain = "Finance,Marketing", user = token });

        // The get calls need their argument even though it is empty; each answers the stored list
        // as a JSON array in the order given.
        Assert.Equal("[\"Mumbai\",\"Pune\"]", site.Call(Profile + "get_job", new { more_job = "", user = token }).GetProperty("job_a").GetRawText());
        Assert.Equal("[\"SQL\"]", site.Call(Profile + "get_skill", new { more_skill = "", user = token }).GetProperty("skill").GetRawText());
        Assert.Equal("[\"Finance\",\"Marketing\"]", site.Call(Profile + "get_domain", new { more_domain = "", user = token }).GetProperty("domain").GetRawText());
    }

    [Fact]
    public void Messages_are_those_sent_to_my_email()
    {
        var user = Jobseeker.SignUp();
        var (site, token) = user.LogIn();
        var admin = Site.Admin();
        admin.Call("Admin/admin/message_c.aspx/save_message", new { message = "Your interview is on Monday", user_name = user.Email });
        // A message to another address is saved too, and must not reach this jobseeker.
        admin.Call("Admin/admin/message_c.aspx/save_message", new { message = "Not for you", user_name = "someone@example.com" });

        var messages = site.Call(Profile + "message", new { user_id = token });

        // message takes the session token and answers only the messages whose msg_to is this
        // jobseeker's email.
        Assert.Equal("Your interview is on Monday", Assert.Single(messages.EnumerateArray()).GetProperty("message").GetString());
    }

    [Fact]
    public void Log_out_empties_the_session()
    {
        var (site, _) = Jobseeker.SignUp().LogIn();

        site.Call(Profile + "logout", new { });

        // After logout the same browser's session no longer names a user, so the profile email is
        // null.
        Assert.Equal(JsonValueKind.Null, site.Call(Profile + "profile_info", new { user_email = "" }).GetProperty("email").ValueKind);
    }
}
