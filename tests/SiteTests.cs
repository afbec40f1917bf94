/*
 * xUnit test checking that three sign-up endpoints each return an array containing one expected
 * value.
 */
namespace DrareVik.Tests;

public class SiteTests
{
    [Fact]
    public void Sign_up_form_lists_the_seeded_job_locations_domains_and_skills()
    {
        var site = new Site();

        // Each call sends an empty object; Contains passes if any element's property matches.
        Assert.Contains(site.Call("signup.aspx/job_locate", new { }).EnumerateArray(), r => r.GetProperty("location").GetString() == "Pune");
        Assert.Contains(site.Call("signup.aspx/domains", new { }).EnumerateArray(), r => r.GetProperty("domain").GetString() == "Finance");
        Assert.Contains(site.Call("signup.aspx/skills", new { }).EnumerateArray(), r => r.GetProperty("skill").GetString() == "SQL");
    }
}
