/*
 * Action filter that gates controller actions by a comma-separated role list. An unauthenticated
 * request is redirected to the forms login URL, carrying its own raw URL as ReturnUrl. For an
 * authenticated request, the forms ticket's UserData is looked up in that list, and a miss gets
 * the UserAuthorizedError view instead of the action. Applying the filter without a Role throws
 * InvalidOperationException.
 */
using System;
using System.Web.Mvc;
using System.Web;
using System.Web.Security;
using System.Web.Routing;

namespace MvcBBS.Code
{
    /// <summary>
    /// 用户登录检测权限，没有登录的转到默认登录页面，登录后没有权限的转到无权限提示页面
    /// </summary>
    public class VaildateLoginAttribute : ActionFilterAttribute
    {
        private string _roles;

        /// <summary>
        /// Comma-separated role names such as "User,Admin". Each entry is compared exactly with the
        /// ticket's UserData, so a space after a comma becomes part of the next name.
        /// </summary>
        public string Role
        {
            get { return _roles; }
            set { _roles = value; }
        }
        /// <summary>
        /// 初始化action执行前操作
        /// </summary>
        /// <param name="filterContext"></param>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            if (!string.IsNullOrEmpty(Role))
            {
                // The redirect uses endResponse true, which ends the request before the action
                // runs. Otherwise the single role that login wrote into UserData is searched in
                // the split list. For example, Role "User,Admin" with UserData "Admin" passes,
                // while Role "Admin" with "User" sets the error view as the result, and the action
                // is skipped.
                if (!filterContext.HttpContext.User.Identity.IsAuthenticated)
                {
                    //需要验证权限时转向登录页面，同时传递当前访问的地址，以便登录之后直接跳转到该页面。
                    string returnUrl = filterContext.HttpContext.Request.RawUrl;
                    // The raw URL is URL-encoded so a path with its own query string stays one
                    // ReturnUrl value.
                    string url = string.Format("?ReturnUrl={0}", HttpUtility.UrlEncode(returnUrl));
                    string loginUrl = FormsAuthentication.LoginUrl + url;
                    //重定向到登录范围
                    filterContext.HttpContext.Response.Redirect(loginUrl, true);
                }
                else
                {
                    //得到验证过的用户窗体标识
                    var identity = (FormsIdentity)HttpContext.Current.User.Identity;
                    //得到验证票据
                    FormsAuthenticationTicket ticket = identity.Ticket;
                    //得到身份验证后的用户数据
                    string userdata = ticket.UserData;
                    //将传入权限以逗号分开形成权限数组
                    string[] roles = Role.Split(',');
                    //设置默认没有权限
                    bool isMatch = false;
                    //看看传递过来的权限有没有用户的权限，如果有，指定有此权限
                    if (Array.IndexOf(roles, userdata) > -1)
                        isMatch = true;
                    else
                        isMatch = false;
                    //如果没有权限，转向无权限提示页面
                    if (!isMatch)
                        filterContext.Result = new ViewResult { ViewName = "UserAuthorizedError" };
                }
            }
            else
            {
                //检查有无指定角色
                throw new InvalidOperationException("没有指定角色");
            }
        }
    }
}
