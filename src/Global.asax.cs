/*
 * Starts the web application: it maps the default controller/action/id route, pointing at
 * Article/Index, and when App_Data/MvcBBS.db is absent it runs App_Data/schema.sql as one SQL
 * batch through SqliteHelper.
 */
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.Routing;
using MvcBBS.Code;

namespace MvcBBS
{
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}", new { controller = "Article", action = "Index", id = UrlParameter.Optional });
            //数据库文件不存在时按 schema.sql 建立
            if (!File.Exists(HostingEnvironment.MapPath("~/App_Data/MvcBBS.db")))
                SqliteHelper.Execute(File.ReadAllText(HostingEnvironment.MapPath("~/App_Data/schema.sql")));
        }
    }
}
