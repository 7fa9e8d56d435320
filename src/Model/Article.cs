/*
 * Holds one Article row as GetList maps it; Sort is the board ID, ReadNum and ReplyNum are
 * counters raised in SQL, and a nonzero IsTop sorts a topic first.
 */
using System;

namespace MvcBBS.Model
{
    /// <summary>
    /// 文章：ParentID 为 0 是主题，否则是对该主题的回复
    /// </summary>
    public class Article
    {
        public int ID { get; set; }
        public int ParentID { get; set; }
        public string Title { get; set; }
        public string ArticleContent { get; set; }
        public int Sort { get; set; }
        public DateTime EntryDate { get; set; }
        public string Author { get; set; }
        public int ReadNum { get; set; }
        public int ReplyNum { get; set; }
        public int IsTop { get; set; }
    }
}
