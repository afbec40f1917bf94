/*
 * Checks the Cyber Security - Basics course from both sides. The jobseeker side covers progress,
 * the quiz and the certificate. The admin side covers listing, approving, denying and scoring
 * requests. Each test inserts a pending cyber_basic row for a new jobseeker. Jobseeker calls take
 * the session token as user_id, admin calls take the numeric id. Approval and denial are checked
 * in the table and in the mail log.
 */
using System.Net;
using System.Text.RegularExpressions;

namespace DrareVik.Tests;

public class CourseTests
{
    // A course request comes from outside this code: a row of cyber_basic for the jobseeker.
    static Jobseeker Requested(string name = "priya shah")
    {
        var user = Jobseeker.SignUp(name);
        // approved 0 marks a request that is still pending.
        Db.Execute("insert into cyber_basic (user_id, name, email, approved) values (@Id, @name, @Email, 0)", new { user.Id, name, user.Email });
        return user;
    }

    [Fact]
    public void Course_progress_stores_count1()
    {
        var user = Requested();
        var (site, _) = user.LogIn();

        site.Call("jobseeker/Course_content/incr_page.aspx/incr_count1", new { user_id = user.Id.ToString(), count1 = "3" });
        // The same call from a browser without a session is ignored, so the stored value stays 3.
        new Site().Call("jobseeker/Course_content/incr_page.aspx/incr_count1", new { user_id = user.Id.ToString(), count1 = "9" });

        Assert.Equal(3m, Db.Query<decimal>("select count1 from cyber_basic where user_id=@Id", user).Single());
    }

    [Fact]
    public void Quiz_answers_the_cyber_security_questions_and_stores_the_score()
    {
        var user = Requested();
        var (site, token) = user.LogIn();

        var questions = site.Call("jobseeker/Course_content/set_quiz.aspx/get_ques", new { });
        // submit_score takes the session token as user_id, not the numeric id.
        site.Call("jobseeker/Course_content/set_quiz.aspx/submit_score", new { user_id = token, correct = "3" });

        Assert.Equal(4, questions.GetArrayLength());
        Assert.All(questions.EnumerateArray(), q => Assert.Equal("cyber security", q.GetProperty("quiz_name").GetString()));
        var (score, doneOn) = Db.Query<(string, DateTime)>("select score1, done_on from cyber_basic where user_id=@Id", user).Single();
        Assert.Equal("3", score);
        Assert.True(DateTime.Now - doneOn < TimeSpan.FromMinutes(5));
    }

    [Fact]
    public void Certificate_shows_name_date_and_score_from_50_up()
    {
        var user = Requested("priya shah");
        var (site, token) = user.LogIn();
        site.Call("jobseeker/Course_content/set_quiz.aspx/submit_score", new { user_id = token, correct = "50" });

        var page = site.Http.GetAsync("jobseeker/Certificate.aspx").Result;

        Assert.Equal(HttpStatusCode.OK, page.StatusCode);
        var text = Site.Body(page);
        // The certificate shows the jobseeker's name in capitals.
        Assert.Contains("This is to certify that PRIYA SHAH", text);
        // The date uses the dd/MM/yyyy pattern and is today's date, because submit_score stores
        // done_on at the time of the call.
        Assert.Contains("completed the course on " + DateTime.Now.ToString("dd/MM/yyyy"), text);
        // A stored score of 50 is shown as 50%; 50 is the lowest score that shows a certificate.
        Assert.Contains("with a score of 50%", text);
    }

    [Fact]
    public void Certificate_sends_no_score_or_below_50_to_the_quiz_and_no_session_to_login()
    {
        var user = Requested();
        var (site, token) = user.LogIn();

        // With no score yet, the certificate page redirects to the course page. A score of 49
        // redirects there too, and a browser without a session is sent to the login page.
        Assert.Equal("cyber_security_basic.html", RedirectOf(site));
        site.Call("jobseeker/Course_content/set_quiz.aspx/submit_score", new { user_id = token, correct = "49" });
        Assert.Equal("cyber_security_basic.html", RedirectOf(site));
        Assert.Equal("../login.aspx", RedirectOf(new Site()));
    }

    /// <summary>
    /// Requires a 302 and gives its target relative to /jobseeker. For example
    /// "/jobseeker/cyber_security_basic.html" gives "cyber_security_basic.html", and "/login.aspx"
    /// gives "../login.aspx".
    /// </summary>
    static string RedirectOf(Site site)
    {
        var page = site.Http.GetAsync("jobseeker/Certificate.aspx").Result;
        Assert.Equal(HttpStatusCode.Found, page.StatusCode);
        return Path.GetRelativePath("/jobseeker", page.Headers.Location!.OriginalString);
    }

    [Fact]
    public void Admin_lists_course_requests()
    {
        var user = Requested();
        // The digital marketing request is also inserted directly, with the same user id and
        // email.
        Db.Execute("insert into digitalmarketing (user_id, name, email, approved) values (@Id, 'dm', @Email, 0)", user);
        var admin = Site.Admin();

        Assert.Contains(admin.Call("Admin/admin/Courses.aspx/get_cyber_security", new { }).EnumerateArray(), r => r.GetProperty("email").GetString() == user.Email);
        Assert.Contains(admin.Call("Admin/admin/Courses.aspx/get_digitalmarket", new { }).EnumerateArray(), r => r.GetProperty("email").GetString() == user.Email);
    }

    [Fact]
    public void Approval_stores_the_access_code_encrypted_and_mails_it()
    {
        var user = Requested();
        var nameless = Requested("");
        // Approval without an admin session fails with 500 and leaves approved at 0.
        Assert.Equal(HttpStatusCode.InternalServerError, new Site().Post("Admin/admin/Courses.aspx/approve_cyber_basic", new { user_id = user.Id.ToString() }).StatusCode);
        Assert.Equal(0m, Db.Query<decimal>("select approved from cyber_basic where user_id=@Id", user).Single());
        var admin = Site.Admin();
        // Approving the request of a jobseeker with an empty name fails with 500, even with the
        // admin session.
        Assert.Equal(HttpStatusCode.InternalServerError, admin.Post("Admin/admin/Courses.aspx/approve_cyber_basic", new { user_id = nameless.Id.ToString() }).StatusCode);

        admin.Call("Admin/admin/Courses.aspx/approve_cyber_basic", new { user_id = user.Id.ToString() });

        var (approved, stored) = Db.Query<(decimal, string)>("select approved, generated_token from cyber_basic where user_id=@Id", user).Single();
        Assert.Equal(1m, approved);
        var code = Regex.Match(Repo.MailTo(user.Email), "Cyber Security - Basics : (\\w+)").Groups[1].Value;
        Assert.Equal(10, code.Length);
        // The access code is mailed as 10 characters, but the stored generated_token is a
        // different value that decodes from Base64 to 32 bytes.
        Assert.NotEqual(code, stored);
        Assert.Equal(32, Convert.FromBase64String(stored).Length);
    }

    [Fact]
    public void Disapproval_is_stored_and_mailed()
    {
        var user = Requested();

        Site.Admin().Call("Admin/admin/Courses.aspx/disapprove_cyber_basic", new { user_id = user.Id.ToString() });

        // Denial stores 2 and mails a notice to the jobseeker.
        Assert.Equal(2m, Db.Query<decimal>("select approved from cyber_basic where user_id=@Id", user).Single());
        Assert.Contains("Your course request is denied by administrator", Repo.MailTo(user.Email));
    }

    [Fact]
    public void Score_is_the_share_of_the_cyber_security_questions()
    {
        var user = Requested();
        Db.Execute("update cyber_basic set score1='3' where user_id=@Id", user);

        // A score1 of "3" out of the four questions gives 3 / 4 = 75.
        Assert.Equal(75, Site.Admin().Call("Admin/admin/Courses.aspx/get_score", new { user_id = user.Id.ToString() }).GetInt32());
    }
}
