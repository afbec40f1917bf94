/*
 * Checks the admin pages: admin login and logout, the jobseeker data screens, the login audit and
 * the chat. The tests use the one seeded admin account, which holds one session token at a time,
 * so the tests run one after another. Site.Admin gives a browser with the admin logged in. Calls
 * made from a browser without an admin session must fail with 500, and the tests check this.
 */
using System.Net;
using System.Text.Json;

namespace DrareVik.Tests;

public class AdminTests
{
    /// <summary>
    /// Prefix of the page-method URLs of the user data page.
    /// </summary>
    const string UserData = "Admin/admin/userdata.aspx/";

    [Fact]
    public void Admin_log_in_stores_a_session_and_redirects()
    {
        var site = new Site();

        var response = site.AdminLogIn("admin", "Admin@2026");

        Assert.Equal(HttpStatusCode.Found, response.StatusCode);
        Assert.Equal("/Admin/admin/userprofile.html", response.Headers.Location!.OriginalString);
        Assert.NotNull(Db.Query<string>("select session_token from admin_table where username='admin'").Single());
        // admin_profile answers id 1 while the admin session exists and id 0 after logout, so it
        // answers in both cases and the id shows which.
        Assert.Equal(1, site.Call(UserData + "admin_profile", new { }).GetProperty("id").GetInt32());
        site.Call(UserData + "logout", new { });
        Assert.Equal(0, site.Call(UserData + "admin_profile", new { }).GetProperty("id").GetInt32());
    }

    [Fact]
    public void Admin_log_in_alerts_a_wrong_password_or_user()
    {
        Assert.Contains("alert('Enter correct Password!')", Site.Body(new Site().AdminLogIn("admin", "wrong")));
        Assert.Contains("alert('Enter correct Username!')", Site.Body(new Site().AdminLogIn("nobody", "Admin@2026")));
    }

    [Fact]
    public void User_data_answers_the_jobseekers_their_rows_and_the_login_audit()
    {
        var user = Jobseeker.SignUp("anil mehta");
        user.LogIn();
        var admin = Site.Admin();
        var id = new { user_id = user.Id.ToString() };
        // A sign-up that stops after the first step still makes a personal_data row, and it must
        // still appear in UserDetails without an education row.
        var unfinished = Guid.NewGuid().ToString("N") + "@example.com";
        new Site().Call("signup.aspx/sign_personal", new { fullname = "left early", email = unfinished, phone = "1", password = "x", address = "x", gender = "x", dob = "2000-01-01", refer_by = "x" });
        // Without an admin session the page method fails with 500 instead of answering.
        Assert.Equal(HttpStatusCode.InternalServerError, new Site().Post(UserData + "UserInfo", id).StatusCode);

        // Single checks that the list holds exactly one entry for this email.
        var listed = admin.Call(UserData + "UserDetails", new { }).EnumerateArray().Single(u => u.GetProperty("email").GetString() == user.Email);

        // college_name comes from the university of the sign-up's education step.
        Assert.Equal("Mumbai University", listed.GetProperty("college_name").GetString());
        Assert.Contains(admin.Call(UserData + "UserDetails", new { }).EnumerateArray(), u => u.GetProperty("email").GetString() == unfinished);
        Assert.Equal(user.Id.ToString(), listed.GetProperty("id").GetString());
        Assert.Equal("anil mehta", admin.Call(UserData + "UserInfo", id).GetProperty("fullname").GetString());
        Assert.Equal("B.Sc", admin.Call(UserData + "Education", id)[0].GetProperty("qualification").GetString());
        Assert.Equal("Tester", admin.Call(UserData + "WorkExperience", id)[0].GetProperty("disignation").GetString());
        Assert.Contains(admin.Call(UserData + "Get_Token", new { }).EnumerateArray(), t => t.GetProperty("email").GetString() == user.Email);
    }

    [Fact]
    public void Messages_are_saved_from_admin_and_listed_in_order()
    {
        // A fresh recipient address keeps this test's messages apart from every other row in
        // chat_table.
        var to = Guid.NewGuid().ToString("N") + "@example.com";
        var admin = Site.Admin();
        Assert.Equal(HttpStatusCode.InternalServerError, new Site().Post("Admin/admin/message_c.aspx/save_message", new { message = "not admin", user_name = to }).StatusCode);
        Assert.Equal(HttpStatusCode.InternalServerError, new Site().Post("Admin/admin/message_c.aspx/get_all_chat", new { }).StatusCode);

        admin.Call("Admin/admin/message_c.aspx/save_message", new { message = "first", user_name = to });
        admin.Call("Admin/admin/message_c.aspx/save_message", new { message = "second", user_name = to });

        var mine = admin.Call("Admin/admin/message_c.aspx/get_all_chat", new { }).EnumerateArray().Where(m => m.GetProperty("msg_to").GetString() == to);
        // Messages come back in the order they were saved.
        Assert.Equal(new[] { "first", "second" }, mine.Select(m => m.GetProperty("message").GetString()));
        Assert.All(mine, m => Assert.Equal("admin", m.GetProperty("msg_from").GetString()));
        // get_users lists the senders, and "admin" is among them once the admin has saved a
        // message.
        Assert.Contains(admin.Call("Admin/admin/message_c.aspx/get_users", new { }).EnumerateArray(), u => u.GetProperty("msg_from").GetString() == "admin");
    }
}
