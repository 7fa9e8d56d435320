/*
 * Carries the columns that Member.Add inserts for a new account.
 */
using System;

namespace MvcBBS.Model
{
    /// <summary>
    /// 会员
    /// </summary>
    public class Member
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public DateTime EntryDate { get; set; }
    }
}
