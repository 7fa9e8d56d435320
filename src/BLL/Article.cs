/*
 * Reads and writes forum posts in the Article table through SqliteHelper, turning each result row
 * into a Model.Article via GetList. Topics are rows with ParentID 0 and replies carry their
 * topic's ID, so topic listing, reply listing and deletion all select on ParentID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MvcBBS.Code;

namespace MvcBBS.BLL
{
    /// <summary>
    /// 文章业务
    /// </summary>
    public class Article
    {
        /// <summary>
        /// 添加主题或回复，返回新 ID
        /// </summary>
        public int Add(MvcBBS.Model.Article model)
        {
            // The INSERT and the SELECT run as one command on one connection, so
            // last_insert_rowid() reports this row's ID and ExecuteScalar returns it.
            return Convert.ToInt32(SqliteHelper.Execute(
                "INSERT INTO Article (ParentID, Title, ArticleContent, Sort, EntryDate, Author, ReadNum, ReplyNum, IsTop) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8); SELECT last_insert_rowid();",
                model.ParentID, model.Title, model.ArticleContent, model.Sort, model.EntryDate, model.Author, model.ReadNum, model.ReplyNum, model.IsTop));
        }

        public MvcBBS.Model.Article GetModel(int id)
        {
            List<MvcBBS.Model.Article> list = GetList("SELECT * FROM Article WHERE ID=@p0", id);
            // Returns null when no row has the ID.
            return list.Count > 0 ? list[0] : null;
        }

        /// <summary>
        /// 板块的主题，置顶在前，新的在前
        /// </summary>
        public List<MvcBBS.Model.Article> GetParentModelList(int sortId)
        {
            // Nonzero IsTop values sort ahead, then higher IDs come first.
            return GetList("SELECT * FROM Article WHERE ParentID=0 AND Sort=@p0 ORDER BY IsTop DESC, ID DESC", sortId);
        }

        /// <summary>
        /// 主题的回复，旧的在前
        /// </summary>
        public List<MvcBBS.Model.Article> GetChildModelList(int id)
        {
            return GetList("SELECT * FROM Article WHERE ParentID=@p0 ORDER BY ID", id);
        }

        public void UpdateRead(int id)
        {
            // Incrementing inside SQL avoids a read-then-write in C#; an unknown ID updates no
            // rows.
            SqliteHelper.Execute("UPDATE Article SET ReadNum=ReadNum+1 WHERE ID=@p0", id);
        }

        public void UpdateReply(int id)
        {
            SqliteHelper.Execute("UPDATE Article SET ReplyNum=ReplyNum+1 WHERE ID=@p0", id);
        }

        /// <summary>
        /// 删除主题及其回复
        /// </summary>
        public void DeleteParentItem(int id)
        {
            // One parameter serves both conditions, removing the topic row and every row whose
            // ParentID names it.
            SqliteHelper.Execute("DELETE FROM Article WHERE ID=@p0 OR ParentID=@p0", id);
        }

        private static List<MvcBBS.Model.Article> GetList(string sql, params object[] values)
        {
            List<MvcBBS.Model.Article> list = new List<MvcBBS.Model.Article>();
            foreach (DataRow row in SqliteHelper.Query(sql, values).Rows)
            {
                // Numeric and date columns go through Convert, while text columns use as string so
                // a DBNull becomes null.
                list.Add(new MvcBBS.Model.Article
                {
                    ID = Convert.ToInt32(row["ID"]),
                    ParentID = Convert.ToInt32(row["ParentID"]),
                    Title = row["Title"] as string,
                    ArticleContent = row["ArticleContent"] as string,
                    Sort = Convert.ToInt32(row["Sort"]),
                    EntryDate = Convert.ToDateTime(row["EntryDate"]),
                    Author = row["Author"] as string,
                    ReadNum = Convert.ToInt32(row["ReadNum"]),
                    ReplyNum = Convert.ToInt32(row["ReplyNum"]),
                    IsTop = Convert.ToInt32(row["IsTop"])
                });
            }
            return list;
        }
    }
}
