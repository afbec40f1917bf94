/*
 * When the application starts, this passes the Web API configuration to WebApiConfig.Register so
 * routes exist before any request is served.
 */
using System.Web;
using System.Web.Http;
using System.Web.Routing;
using System.Web.Security;
using System.Web.SessionState;

namespace DrareVik
{
    public class WebApiApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
                GlobalConfiguration.Configure(WebApiConfig.Register);
        }
    }
}
