using System;
using System.IO;
using System.Web;
using System.Web.Http;

namespace DrareVik.jobseeker.Controllers
{
    public class FileUploadController : ApiController
    {
         [HttpPostAttribute]
        public String uploadFiles()
        {
            HttpFileCollection httpRequest = HttpContext.Current.Request.Files;
            HttpPostedFile f = httpRequest[0];
            string fielName = "~/upload/" + Path.GetFileName(httpRequest.AllKeys[0]);
            if (Array.IndexOf(new[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp" }, Path.GetExtension(fielName).ToLowerInvariant()) < 0) throw new HttpResponseException(System.Net.HttpStatusCode.BadRequest);
            f.SaveAs(HttpContext.Current.Server.MapPath(fielName));
            return "Successfully Updated";
        }
    }
}
