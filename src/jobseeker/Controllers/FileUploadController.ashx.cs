/*
 * Saves the first file of a POST into the upload folder, named after the first form key cut down
 * to its last path segment. An extension outside the six image types listed ends the request with
 * 400 Bad Request before anything is saved.
 */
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
            HttpFileCollection files = HttpContext.Current.Request.Files;
            HttpPostedFile file = files[0];
            string fileName = "~/upload/" + Path.GetFileName(files.AllKeys[0]);
            if (Array.IndexOf(new[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp" }, Path.GetExtension(fileName).ToLowerInvariant()) < 0) throw new HttpResponseException(System.Net.HttpStatusCode.BadRequest);
            file.SaveAs(HttpContext.Current.Server.MapPath(fileName));
            return "Successfully Updated";
        }
    }
}
