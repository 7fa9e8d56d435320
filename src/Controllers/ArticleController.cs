/*
 * Serves the forum's board and thread pages plus Ajax endpoints that post replies, create threads
 * and delete them. Read actions return a full view for normal requests and a partial list for Ajax
 * ones. That way one action feeds both the first page load and later in-place refreshes. Write
 * actions are gated by VaildateLogin and answer non-Ajax calls with a plain message. Ajax callers
 * get "1" on success or message text otherwise, so client script must test for "1".
 */
using System;
using System.Web;
using System.Web.Mvc;
using MvcBBS.Code;
namespace MvcBBS.Controllers
{
    public class ArticleController : MasterController
    {
        /// <summary>
        /// 首页
        /// </summary>
        public ActionResult Index()
        {
            return View();
        }
        /// <summary>
        /// 板块展示
        /// </summary>
        public ActionResult Sort(int id)
        {
            ViewData["SortID"] = id;
            MvcBBS.BLL.Article BLL = new MvcBBS.BLL.Article();
            ViewData.Model = BLL.GetParentModelList(id);
            // Ajax requests get only the ArticleList partial built from the same list.
            if (!Request.IsAjaxRequest())
                return View();
            else
                return PartialView("ArticleList", ViewData.Model);
        }
        /// <summary>
        /// 查看文章细节
        /// </summary>
        public ActionResult Read(int id)
        {
            MvcBBS.BLL.Article BLL = new MvcBBS.BLL.Article();
            // A full page load fetches the thread post and its replies and raises the read count.
            // An Ajax call only re-renders replies through ChildAtList, so refreshing replies does
            // not count as a read.
            if (!Request.IsAjaxRequest())
            {
                ViewData["ID"] = id.ToString();
                ViewData["ParentData"] = BLL.GetModel(id);
                ViewData["childData"] = BLL.GetChildModelList(id);
                BLL.UpdateRead(id);//回复查看次数
                return View();
            }
            else
            {
                ViewData["childData"] = BLL.GetChildModelList(id);
                return PartialView("ChildAtList", ViewData["childData"]);
            }

        }
        /// <summary>
        /// Input validation is off so reply bodies containing HTML reach the action. Only tickets
        /// whose UserData is User or Admin get through the filter.
        /// </summary>
        [ValidateInput(false)]
        [AcceptVerbs(HttpVerbs.Post)]
        [VaildateLogin(Role = "User,Admin")]
        public ActionResult Reply(int id, string ArticleContent)
        {
            if (Request.IsAjaxRequest())
            {
                string msg = string.Empty;
                // If Add returns zero or less, msg is still empty, and the response is an empty
                // string instead of "1".
                if (string.IsNullOrEmpty(ArticleContent))
                {
                    msg = "内容不能为空!";
                }
                else
                {
                    MvcBBS.Model.Article model = new MvcBBS.Model.Article();
                    // A reply is an Article whose ParentID is the thread id. No Title or Sort is
                    // set for it here.
                    model.ParentID = id;
                    model.ArticleContent = ArticleContent;
                    model.EntryDate = DateTime.Now;
                    // The author is the user name that login stored in the forms ticket.
                    model.Author = HttpContext.User.Identity.Name;
                    MvcBBS.BLL.Article BLL = new MvcBBS.BLL.Article();
                    if (BLL.Add(model) > 0)
                    {
                        // The parent's reply count is raised only after the insert reports at
                        // least one row.
                        BLL.UpdateReply(id);//回复统计
                        return Content("1");
                    }
                }
                return Content(msg);
            }
            else
                return Content("请不要非法访问，这是不道德的行为！");
        }
        [ValidateInput(false)]
        [VaildateLogin(Role = "User,Admin")]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Add(string Title, string ArticleContent, int SortID)
        {
            if (Request.IsAjaxRequest())
            {
                string msg = string.Empty;
                if (string.IsNullOrEmpty(Title))
                {
                    msg = "标题不能为空!";
                }
                else if (string.IsNullOrEmpty(ArticleContent))
                {
                    msg = "内容不能为空!";
                }
                else
                {
                    MvcBBS.Model.Article model = new MvcBBS.Model.Article();
                    model.Title = Title;
                    model.ArticleContent = ArticleContent;
                    model.Sort = SortID;
                    model.EntryDate = DateTime.Now;
                    model.Author = User.Identity.Name;
                    // A new thread starts with zero reads, zero replies and IsTop 0.
                    model.ReadNum = 0;
                    model.ReplyNum = 0;
                    model.IsTop = 0;
                    MvcBBS.BLL.Article BLL = new MvcBBS.BLL.Article();
                    if (BLL.Add(model) > 0)
                        return Content("1");
                }
                return Content(msg);
            }
            else
                return Content("请不要非法访问，这是不道德的行为！");
        }
        /// <summary>
        /// Only Admin tickets pass, and the anti-forgery token must also be posted for the action
        /// to run.
        /// </summary>
        [VaildateLogin(Role = "Admin")]
        [AcceptVerbs(HttpVerbs.Post)]
        [ValidateAntiForgeryToken]
        public ActionResult Delete(int ID, int SortID)
        {
            if (Request.IsAjaxRequest())
            {
                MvcBBS.BLL.Article BLL = new MvcBBS.BLL.Article();
                BLL.DeleteParentItem(ID);
                // After the delete, the board list for SortID is reloaded and returned as the
                // ArticleList partial, so the caller can replace the list in place.
                ViewData.Model = BLL.GetParentModelList(SortID);
                return PartialView("ArticleList", ViewData.Model);
            }
            else
                return Content("请不要非法访问，这是不道德的行为！");
        }
    }
}
