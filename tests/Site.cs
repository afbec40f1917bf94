using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Dapper;
using Npgsql;

// The seeded admin has one session token at a time, and several tests log it in: they run one by one.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DrareVik.Tests;

// One browser on the running site: its cookies, its postbacks and its scripts' page-method calls.
public class Site
{
    public readonly HttpClient Http = new(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false })
    {
        BaseAddress = new Uri(Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080/")
    };

    public HttpResponseMessage Post(string pageMethod, object args) =>
        Http.PostAsync(pageMethod, new StringContent(JsonSerializer.Serialize(args), Encoding.UTF8, "application/json")).Result;

    public JsonElement Call(string pageMethod, object args)
    {
        var response = Post(pageMethod, args);
        var body = response.Content.ReadAsStringAsync().Result;
        Assert.True(response.IsSuccessStatusCode, pageMethod + ": " + body);
        return JsonDocument.Parse(body).RootElement.GetProperty("d");
    }

    // Posts the page's form back, with its hidden state fields and the given ones; the answer is not followed.
    public HttpResponseMessage PostBack(string page, params (string Name, string Value)[] fields)
    {
        var html = Http.GetStringAsync(page).Result;
        var state = Regex.Matches(html, "name=\"(__\\w+)\" id=\"\\w+\" value=\"([^\"]*)\"")
            .Select(m => new KeyValuePair<string, string>(m.Groups[1].Value, WebUtility.HtmlDecode(m.Groups[2].Value)));
        return Http.PostAsync(page, new FormUrlEncodedContent(state.Concat(fields.Select(f => KeyValuePair.Create(f.Name, f.Value))))).Result;
    }

    public HttpResponseMessage LogIn(string email, string password) =>
        PostBack("login.aspx", ("username", email), ("password", password), ("login_btn", "Log in"));

    public HttpResponseMessage AdminLogIn(string user, string password) =>
        PostBack("Admin/admin/login.aspx", ("username", user), ("password", password), ("login_btn", "Log in"));

    // A browser in which the admin that the schema seeds logged in, with the password that the README gives.
    public static Site Admin()
    {
        var site = new Site();
        Assert.Equal(HttpStatusCode.Found, site.AdminLogIn("admin", "Admin@2026").StatusCode);
        return site;
    }

    public static string Body(HttpResponseMessage response) => response.Content.ReadAsStringAsync().Result;
}

// A jobseeker who signed up through signup.aspx, as its script sends the form's four steps.
public record Jobseeker(int Id, string Email, string Password)
{
    public static Jobseeker SignUp(string name = "ravi kumar")
    {
        var site = new Site();
        var email = Guid.NewGuid().ToString("N") + "@example.com";
        int id = site.Call("signup.aspx/sign_personal", new { fullname = name, email, phone = "9876543210", password = "Pass#123", address = "Pune", gender = "male", dob = "1998-02-03", refer_by = "friend" }).GetInt32();
        var user = id.ToString();
        site.Call("signup.aspx/sign_education", new { qualification = "B.Sc", course = "CS", university = "Mumbai University", pyear = "2020", score = "7.5", user });
        site.Call("signup.aspx/sign_work", new { company = "Acme", designation = "Tester", from = "2020-07-01", to = "2022-07-01", team = "QA", discription = "tests", reporting_to = "Lead", contact = "", user });
        site.Call("signup.aspx/sign_job_loc", new { catagory1 = "Pune,Delhi", domain = "Finance", skills = "C#,SQL", user });
        return new Jobseeker(id, email, "Pass#123");
    }

    // A browser in which this jobseeker logged in, and the session token that login stored.
    public (Site Site, string Token) LogIn()
    {
        var site = new Site();
        Assert.Equal(HttpStatusCode.Found, site.LogIn(Email, Password).StatusCode);
        return (site, Db.Query<string>("select session_token from personal_data where id=@Id", this).Single());
    }
}

public static class Db
{
    static readonly string Connection = XDocument.Load(Path.Combine(Repo.Root, "src", "Web.config")).Descendants("add")
        .Single(a => (string?)a.Attribute("key") == "dbconnection").Attribute("value")!.Value;

    public static IEnumerable<T> Query<T>(string sql, object? args = null)
    {
        using var connection = new NpgsqlConnection(Connection);
        return connection.Query<T>(sql, args).ToList();
    }

    public static void Execute(string sql, object? args = null)
    {
        using var connection = new NpgsqlConnection(Connection);
        connection.Execute(sql, args);
    }
}

public static class Repo
{
    public static readonly string Root = FindRoot(AppContext.BaseDirectory);

    static string FindRoot(string dir) => File.Exists(Path.Combine(dir, "run.sh")) ? dir : FindRoot(Path.GetDirectoryName(dir)!);

    // The last message that the mail sink printed for this address.
    public static string MailTo(string email)
    {
        var log = File.ReadAllText(Environment.GetEnvironmentVariable("MAIL_LOG") ?? "/tmp/drarevik/mail.log");
        return log.Split("---------- MESSAGE FOLLOWS ----------").Last(m => m.Contains("To: " + email));
    }
}
