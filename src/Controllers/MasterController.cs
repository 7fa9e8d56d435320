using System.Web.Mvc;

namespace MvcBBS.Controllers
{
    /// <summary>
    /// 控制器基类
    /// </summary>
    public class MasterController : Controller
    {
    }
}
