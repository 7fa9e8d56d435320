/*
 * Checks an administrator's login by counting Admin rows whose username and password both equal
 * the given strings exactly as passed in.
 */
using System;
using MvcBBS.Code;

namespace MvcBBS.BLL
{
    /// <summary>
    /// 管理员业务
    /// </summary>
    public class Admin
    {
        /// <summary>
        /// 用户名与密码（MD5）是否相符
        /// </summary>
        public bool CheckLogin(string username, string password)
        {
            return Convert.ToInt32(SqliteHelper.Execute("SELECT COUNT(*) FROM Admin WHERE Username=@p0 AND Password=@p1", username, password)) > 0;
        }
    }
}
