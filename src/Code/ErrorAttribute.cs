using System.Web.Mvc;

namespace MvcBBS.Code
{
    /// <summary>
    /// 出错时显示 Views/Shared/Error
    /// </summary>
    public class ErrorAttribute : HandleErrorAttribute
    {
    }
}
