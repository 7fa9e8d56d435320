/*
 * Handles member accounts: CheckLogin counts Member rows matching both username and password, and
 * Add inserts a new row; the password is compared and stored exactly as passed in.
 */
using System;
using MvcBBS.Code;

namespace MvcBBS.BLL
{
    /// <summary>
    /// 会员业务
    /// </summary>
    public class Member
    {
        /// <summary>
        /// 用户名与密码（MD5）是否相符
        /// </summary>
        public bool CheckLogin(string username, string password)
        {
            return Convert.ToInt32(SqliteHelper.Execute("SELECT COUNT(*) FROM Member WHERE Username=@p0 AND Password=@p1", username, password)) > 0;
        }

        public void Add(MvcBBS.Model.Member model)
        {
            SqliteHelper.Execute("INSERT INTO Member (Username, Password, EntryDate) VALUES (@p0, @p1, @p2)", model.Username, model.Password, model.EntryDate);
        }
    }
}
