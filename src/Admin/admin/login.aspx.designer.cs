namespace DrareVik.Admin.admin
{
    public partial class login
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.TextBox username;

        protected global::System.Web.UI.WebControls.TextBox password;

        protected global::System.Web.UI.WebControls.Button login_btn;
    }
}
