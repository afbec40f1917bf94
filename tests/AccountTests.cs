/*
 * Checks the jobseeker account pages of the running site from outside: sign-up, login, blocking,
 * password reset and the contact form. Each test creates a fresh jobseeker with a unique email, so
 * tests never share a row. The test then checks the result over HTTP and directly in the database
 * and the mail log. Login and reset go through form postbacks that are not followed, so a 302
 * means success and a 200 carries an alert script. The other steps are JSON page methods.
 */
using System.Net;
using System.Text.RegularExpressions;

namespace DrareVik.Tests;

public class AccountTests
{
    [Fact]
    public void Sign_up_stores_the_four_steps_and_refuses_a_taken_email()
    {
        var user = Jobseeker.SignUp();

        Assert.True(user.Id > 0);
        // Sending the last sign-up step again for a finished user answers "error", and the next
        // query shows the stored lists are not replaced by these values.
        Assert.Equal("error", new Site().Call("signup.aspx/sign_job_loc", new { catagory1 = "Goa", domain = "Law", skills = "Go", user = user.Id.ToString() }).GetString());
        // The value tuple is filled by column position, so the select order must match Item1 to
        // Item5.
        var stored = Db.Query<(string, string, string[], string[], string[])>("select fullname, password, job_a, domain, skill from personal_data where id=@Id", user).Single();
        Assert.Equal("ravi kumar", stored.Item1);
        Assert.NotEqual(user.Password, stored.Item2);
        Assert.Equal(new[] { "Pune", "Delhi" }, stored.Item3);
        Assert.Equal(new[] { "Finance" }, stored.Item4);
        Assert.Equal(new[] { "C#", "SQL" }, stored.Item5);
        Assert.Equal(7.5m, Db.Query<decimal>("select score from education where user_id=@Id", user).Single());
        // The work step was sent with an empty contact, which is stored as 0.
        Assert.Equal(0m, Db.Query<decimal>("select contact from work_experience where user_id=@Id", user).Single());

        // A second sign-up with an email that is already taken answers 0 instead of a new id, so
        // no second row is made for the address.
        var again = new Site().Call("signup.aspx/sign_personal", new { fullname = "other", email = user.Email, phone = "1", password = "x", address = "x", gender = "x", dob = "2000-01-01", refer_by = "x" });
        Assert.Equal(0, again.GetInt32());
    }

    [Fact]
    public void Log_in_with_the_right_password_stores_a_session_and_an_audit_row()
    {
        var user = Jobseeker.SignUp();
        var site = new Site();

        // Redirects are not followed, so the 302 and its Location header stay visible.
        var response = site.LogIn(user.Email, user.Password);

        Assert.Equal(HttpStatusCode.Found, response.StatusCode);
        Assert.Equal("/jobseeker/profile.html", response.Headers.Location!.OriginalString);
        var token = Db.Query<string>("select session_token from personal_data where id=@Id", user).Single();
        Assert.Equal(10, token.Length);
        // profile_info is sent an empty email, yet it answers this jobseeker, so the session
        // cookie alone identifies the user.
        Assert.Equal(token, site.Call("jobseeker/examples/profile.aspx/profile_info", new { user_email = "" }).GetProperty("session_token").GetString());
        Assert.Equal("Session", Db.Query<string>("select token_type from token_table where email=@Email", user).Single());
    }

    [Fact]
    public void Three_wrong_passwords_block_the_account_and_mail_a_new_password()
    {
        var user = Jobseeker.SignUp();
        var site = new Site();

        Assert.Contains("alert('Enter correct Password!')", Site.Body(site.LogIn(user.Email, "wrong")));
        Assert.Contains("alert('Enter correct Password!')", Site.Body(site.LogIn(user.Email, "wrong")));
        // After two misses the counter is 2 and the account is still open; the third miss below
        // blocks it.
        Assert.Equal(2m, Db.Query<decimal>("select login_counter from personal_data where id=@Id", user).Single());
        Assert.Contains("Your account is blocked", Site.Body(site.LogIn(user.Email, "wrong")));

        Assert.Equal("block", Db.Query<string>("select status from personal_data where id=@Id", user).Single());
        // After the block the old password no longer works: login answers 200 with an alert
        // instead of the 302 redirect.
        Assert.Equal(HttpStatusCode.OK, site.LogIn(user.Email, user.Password).StatusCode);
        // The block mails a new password; the last mail to this address holds it after the label
        // "Your remote password :".
        var mailed = Regex.Match(Repo.MailTo(user.Email), "Your remote password : (\\w+)").Groups[1].Value;
        Assert.Equal(HttpStatusCode.Found, new Site().LogIn(user.Email, mailed).StatusCode);
    }

    [Fact]
    public void Block_alert_tells_when_the_new_password_could_not_be_mailed()
    {
        // A jobseeker with an empty name makes the block mail fail, and the third miss then
        // reports this in the alert.
        var user = Jobseeker.SignUp(name: "");
        var site = new Site();
        site.LogIn(user.Email, "wrong");
        site.LogIn(user.Email, "wrong");

        Assert.Contains("the mail with your password could not be sent", Site.Body(site.LogIn(user.Email, "wrong")));
    }

    [Fact]
    public void Log_in_with_an_unknown_email_alerts()
    {
        Assert.Contains("alert('Enter correct Username!')", Site.Body(new Site().LogIn("nobody@example.com", "x")));
    }

    [Fact]
    public void Forgotten_password_is_stored_encrypted_and_mailed()
    {
        var user = Jobseeker.SignUp();

        // PostBack first loads the page to copy its hidden state fields, because the form post is
        // refused without them.
        var body = Site.Body(new Site().PostBack("forget_password.aspx", ("username", user.Email), ("login_btn", "Send")));

        Assert.Contains("window.location = 'login.aspx'", body);
        var mailed = Regex.Match(Repo.MailTo(user.Email), "Your remote password : (\\w+)").Groups[1].Value;
        Assert.Equal(10, mailed.Length);
        // The mailed 10-character password is stored in another form, yet logging in with it works
        // while the old password now gets a 200.
        Assert.NotEqual(mailed, Db.Query<string>("select password from personal_data where id=@Id", user).Single());
        Assert.Equal(HttpStatusCode.Found, new Site().LogIn(user.Email, mailed).StatusCode);
        Assert.Equal(HttpStatusCode.OK, new Site().LogIn(user.Email, user.Password).StatusCode);
        Assert.Contains("alert('Enter correct Username!')", Site.Body(new Site().PostBack("forget_password.aspx", ("username", "nobody@example.com"), ("login_btn", "Send"))));
    }

    [Fact]
    public void Contact_enquiry_stores_a_row_with_an_empty_phone_as_0()
    {
        var email = Guid.NewGuid().ToString("N") + "@example.com";

        // The phone is sent as an empty string and is stored as 0 in enquiry_table's phone_no.
        var answer = new Site().Call("contact_form.aspx/contact_enquiry", new { name = "Meera", email, phone = "", message = "Any openings?" });

        Assert.Equal("Thank You", answer.GetString());
        Assert.Equal((0m, "Any openings?"), Db.Query<(decimal, string)>("select phone_no, message from enquiry_table where email=@email", new { email }).Single());
    }
}
