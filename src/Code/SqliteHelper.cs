/*
 * Runs parameterized SQL against the SQLite database named by the MvcBBS connection string,
 * opening a fresh connection per call and disposing it before returning.
 */
using System.Configuration;
using System.Data;
using Mono.Data.Sqlite;

namespace MvcBBS.Code
{
    /// <summary>
    /// SQLite 数据访问，参数依次为 @p0、@p1……
    /// </summary>
    public static class SqliteHelper
    {
        private static SqliteCommand Command(SqliteConnection conn, string sql, object[] values)
        {
            SqliteCommand cmd = new SqliteCommand(sql, conn);
            // Binds values by position: values[0] becomes @p0, values[1] becomes @p1, and so on.
            for (int i = 0; i < values.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, values[i]);
            return cmd;
        }

        private static SqliteConnection Open()
        {
            SqliteConnection conn = new SqliteConnection(ConfigurationManager.ConnectionStrings["MvcBBS"].ConnectionString);
            conn.Open();
            return conn;
        }

        /// <summary>
        /// 执行 SQL，返回第一行第一列
        /// </summary>
        public static object Execute(string sql, params object[] values)
        {
            // Yields the first column of the first row, or null when the statement returns no
            // rows.
            using (SqliteConnection conn = Open())
                return Command(conn, sql, values).ExecuteScalar();
        }

        public static DataTable Query(string sql, params object[] values)
        {
            using (SqliteConnection conn = Open())
            {
                DataTable table = new DataTable();
                // Load reads every row into memory before the connection is disposed, so the table
                // stays usable afterwards.
                table.Load(Command(conn, sql, values).ExecuteReader());
                return table;
            }
        }
    }
}
