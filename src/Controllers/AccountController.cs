/*
 * Handles member and administrator sign-in, registration and sign-out with forms authentication.
 * Both logins lower-case and MD5-hash the password, then check it through their BLL class. On
 * success they issue a hand-built 30-minute ticket whose UserData holds the role string that
 * VaildateLoginAttribute compares. Register stores the same kind of hash, so all three actions
 * must hash identically for accounts to match. Failures re-render the view with a ModelState error
 * or ViewData["u"]. Successes return an alert script that navigates on.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Configuration;
using System.Web.Routing;
using System.Web.Security;
using MvcBBS.Code;

namespace MvcBBS.Controllers
{
    [Error]
    public class AccountController : MasterController
    {
        public ActionResult Index()
        {
            return View();
        }
        #region 登录
        /// <summary>
        /// 用户登录
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Login()
        {
            return View();
        }

        /// <summary>
        /// 用户登录
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Login(string username, string password)
        {
            // Checks run in order and stop at the first failure, so one post adds at most one
            // ModelState error.
            if (string.IsNullOrEmpty(username))
            {
                ModelState.AddModelError("UserName", "用户名不能为空!");
            }
            else if (string.IsNullOrEmpty(password))
            {
                ModelState.AddModelError("Password", "密码不能为空!");
            }
            else
            {
                MvcBBS.BLL.Member BLL = new MvcBBS.BLL.Member();
                // Lower-casing before hashing makes passwords that differ only in letter case
                // equal, and the hash must match what Register stored.
                if (BLL.CheckLogin(username, FormsAuthentication.HashPasswordForStoringInConfigFile(password.ToLower(), FormsAuthPasswordFormat.MD5.ToString())))
                {
                    string userData = "User";
                    // Version 1 ticket for the user name: issued now, expires in 30 minutes, not
                    // persistent, path "/". UserData "User" is the role the login filter checks.
                    FormsAuthenticationTicket formsAuthenticationTicket = new FormsAuthenticationTicket(1, username, DateTime.Now, DateTime.Now.AddMinutes(30), false, userData, "/");
                    string encryptedTicket = FormsAuthentication.Encrypt(formsAuthenticationTicket);
                    // The cookie gets no Expires value, so it is a session cookie, while the
                    // ticket's own expiry still limits it to 30 minutes.
                    HttpCookie httpcookie = new HttpCookie(FormsAuthentication.FormsCookieName, encryptedTicket);
                    Response.Cookies.Add(httpcookie);
                    // Only a local ReturnUrl is followed, and a missing or external one falls back
                    // to the root. The local value is JavaScript-string-encoded because it sits
                    // inside a quoted script literal.
                    if (!Url.IsLocalUrl(Request["ReturnUrl"]))
                        return Content("<script>alert('登录成功！');location.href='/';</script>");
                    else
                        return Content("<script>alert('登录成功！');location.href='" + HttpUtility.JavaScriptStringEncode(Request["ReturnUrl"]) + "';</script>");
                }
                else
                    ViewData["u"] = "用户或密码错误！拒绝登录。";
            }
            // Reached on any validation or credential failure, so the login view is shown again
            // with the message.
            return View();
        }
        #endregion
        #region 管理员登录
        /// <summary>
        /// 管理员登录
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult AdminLogin()
        {
            return View();
        }

        /// <summary>
        /// 管理员登录
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult AdminLogin(string username, string password)
        {
            if (string.IsNullOrEmpty(username))
            {
                ModelState.AddModelError("UserName", "用户名不能为空!");
            }
            else if (string.IsNullOrEmpty(password))
            {
                ModelState.AddModelError("Password", "密码不能为空!");
            }
            else
            {
                MvcBBS.BLL.Admin BLL = new MvcBBS.BLL.Admin();
                // Same hashing as member login, but checked against the administrator store.
                if (BLL.CheckLogin(username, FormsAuthentication.HashPasswordForStoringInConfigFile(password.ToLower(), FormsAuthPasswordFormat.MD5.ToString())))
                {   
                    // The session flag is set beside the ticket, and LogOff clears it by
                    // abandoning the session.
                    Session["Flag"]="1";
                    // UserData "Admin" lets this ticket pass filters whose Role list contains
                    // Admin, such as article deletion.
                    string userData = "Admin";
                    FormsAuthenticationTicket formsAuthenticationTicket = new FormsAuthenticationTicket(1, username, DateTime.Now, DateTime.Now.AddMinutes(30), false, userData, "/");
                    string encryptedTicket = FormsAuthentication.Encrypt(formsAuthenticationTicket);
                    HttpCookie httpcookie = new HttpCookie(FormsAuthentication.FormsCookieName, encryptedTicket);
                    Response.Cookies.Add(httpcookie);
                    if (!Url.IsLocalUrl(Request["ReturnUrl"]))
                        return Content("<script>alert('登录成功！');location.href='/';</script>");
                    else
                        return Content("<script>alert('登录成功！');location.href='" + HttpUtility.JavaScriptStringEncode(Request["ReturnUrl"]) + "';</script>");
                }
                else
                    ViewData["u"] = "用户或密码错误！拒绝登录。";
            }
            return View();
        }
        #endregion
        /// <summary>
        /// 用户注册
        /// </summary>
        public ActionResult Register()
        {
            return View();
        }
        /// <summary>
        /// 用户注册
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Register(string username, string password, string confirmPassword)
        {
            if (string.IsNullOrEmpty(username))
            {
                ModelState.AddModelError("UserName", "用户名不能为空!");
            }
            else if (string.IsNullOrEmpty(password))
            {
                ModelState.AddModelError("Password", "密码不能为空!");
            }
            else if (string.IsNullOrEmpty(confirmPassword) || password != confirmPassword)
            {
                // A mismatched confirmation is reported with the same "cannot be empty" message as
                // a missing one.
                ModelState.AddModelError("confirmPassword", "确认密码不能为空!");
            }
            else
            {
                MvcBBS.BLL.Member BLL = new MvcBBS.BLL.Member();
                
                MvcBBS.Model.Member model = new MvcBBS.Model.Member();
                model.Username=username;
                // This hash must equal what Login computes for the same password, or the new
                // account can never sign in.
                model.Password = FormsAuthentication.HashPasswordForStoringInConfigFile(password.ToLower(), FormsAuthPasswordFormat.MD5.ToString());
                model.EntryDate = DateTime.Now;
                BLL.Add(model);
                // Success returns a script rather than a view, alerting and then sending the
                // browser to the login page.
                return Content("<script>alert('注册成功！欢迎登录！');location.href='/Account/Login';</script>");
                
            }
            return View();
        }
        #region 退出
        /// <summary>
        /// 用户退出
        /// </summary>
        public ActionResult LogOff()
        {
            // Removing the forms cookie ends the role checks, and abandoning the session drops the
            // admin flag.
            FormsAuthentication.SignOut();
            Session.Abandon();   //注销Session
            return Redirect("/");
           
        }
        #endregion
        /// <summary>
        /// Without pid, the PID key is never added to ViewData, rather than being stored as null.
        /// </summary>
        public ActionResult GetText(int id, int? pid)
        {
            ViewData["ID"] = id;
            if(pid.HasValue)
                ViewData["PID"] = pid;
            return View();
        }
    }


}
